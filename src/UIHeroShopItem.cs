/*
 * Shows one hero offered in the shop (a ShopHero) and sells it for either dia or hero points,
 * depending on its buyDia flag. Setting Data fills the portrait, frame, stars, stats and name, and
 * shows only the matching buy button. Both purchase paths follow the same order. They deduct the
 * currency and remove the offer from ShopHeroList, then create a HeroLiveData with the next
 * lastHeroId and attach its metadata. They add it to HeroLiveDatas, save, refresh the shop's hero
 * list, log, update the network user and show HeroPop. A 3-star hero also triggers a cloud save
 * when that popup closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 히어로 샵 아이템
/// </summary>
public class UIHeroShopItem : UEListComponent
{
    [SerializeField] Image thumbImage;
    [SerializeField] Image frameImage;
    [SerializeField] Text nameText;
    [SerializeField] Text atkText;
    [SerializeField] Text hpText;
    [SerializeField] Text defText;
    [SerializeField] UIStar star;

    // 다이아 구매 그룹
    [SerializeField] Text priceDiaText;

    // 영웅포인트 구매 그룹
    [SerializeField] Text priceHerpText;
    /// <summary>
    /// Exactly one of these two buttons is active after SetData, chosen by buyDia.
    /// </summary>
    [SerializeField] GameObject diaBtn;
    [SerializeField] GameObject herPBtn;

    private ShopHero data;
    /// <summary>
    /// The setter goes through SetData, which also redraws the row and activates its GameObject.
    /// </summary>
    public ShopHero Data
    {
        get { return data; }
        set { SetData(value); }
    }

    public void OnClickDia()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);

        // The price is recomputed at click time from the hero metadata, the same call SetData used
        // for priceDiaText.
        int price = GameObjectSingleton<DataManager>.Instance.GetHeroCostDia(data.MetaData);

        if (price > GameObjectSingleton<DataManager>.Instance.UserData.dia)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_DIA);
            string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
            string cancelText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);

            MessagePop.ShowPopup(title, content, okText, () =>
            {
                GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
                UIShopContent.Instance.ShowDiaTab();
            }, cancelText);
        }
        else
        {
            // If PurchaseUsingDia returns false, no hero is created and no message is shown.
            if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(price))
            {
                // Currency is saved, then the offer is removed from the shop list and saved,
                // before the new hero exists. This keeps a bought offer from staying listed.
                GameObjectSingleton<DataManager>.Instance.SaveUserData();
                GameObjectSingleton<DataManager>.Instance.ShopHeroList.shopHeroes.Remove(data);
                GameObjectSingleton<DataManager>.Instance.SaveShopHeroData();

                // The post-increment gives the hero the current counter value and then advances
                // it. For example, lastHeroId 41 creates hero 41 and leaves the counter at 42.
                HeroLiveData newHeroData = new HeroLiveData(GameObjectSingleton<DataManager>.Instance.UserData.lastHeroId++,
                                                            data.MetaData.id).SetState(HeroState.NONE);
                // The lambda's data parameter shadows the field; both lookups match on the new
                // hero's metaId.
                newHeroData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(data => data.id == newHeroData.metaId));
                newHeroData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(data => data.id == newHeroData.metaId));
                GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Add(newHeroData);
                GameObjectSingleton<DataManager>.Instance.SaveHeroData();

                UIShopContent.Instance.RefreshHeroList();

                AnalyticsManager.PurchaseHero(newHeroData.metaId);
                AnalyticsManager.UseDia(price, AnalyticsManager.DIA_CAT_USE.BUY_HERO);

                // The update result is ignored; the callback is empty.
                GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, updated =>
                {

                });

                HeroPop popup = HeroPop.ShowPopup(newHeroData, HeroPopType.NEW);
                popup.SetOnCompleteHide(() =>
                {
                    // Only 3-star heroes trigger the cloud save, and only after the hero popup
                    // hides.
                    if (newHeroData.MetaData.star == 3)
                    {
                        // 영웅 3성 구매 시 저장
                        GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false, (success) =>
                        {
                        });
                    }
                });

                // 미션 - 새로운 히어로
                GameObjectSingleton<MissionManager>.Instance.NewHero();
            }
        }
    }

    /// <summary>
    /// Unlike OnClickDia, a shortfall shows no popup: when hero points are insufficient, the only
    /// effect is the click sound.
    /// </summary>
    public void OnClickHerP()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);

        if (GameObjectSingleton<DataManager>.Instance.GetHeroCostHeroPoint(data.MetaData) <= GameObjectSingleton<DataManager>.Instance.UserData.heroP)
        {
            // The cost is computed again here and is expected to equal the value just checked.
            GameObjectSingleton<DataManager>.Instance.UserData.heroP -= GameObjectSingleton<DataManager>.Instance.GetHeroCostHeroPoint(data.MetaData);
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            GameObjectSingleton<DataManager>.Instance.ShopHeroList.shopHeroes.Remove(data);
            GameObjectSingleton<DataManager>.Instance.SaveShopHeroData();

            HeroLiveData newHeroData = new HeroLiveData(GameObjectSingleton<DataManager>.Instance.UserData.lastHeroId++,
                                                        data.MetaData.id).SetState(HeroState.NONE);
            newHeroData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(data => data.id == newHeroData.metaId));
            newHeroData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(data => data.id == newHeroData.metaId));
            GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Add(newHeroData);
            GameObjectSingleton<DataManager>.Instance.SaveHeroData();

            UIShopContent.Instance.RefreshHeroList();

            AnalyticsManager.PurchaseHero(newHeroData.metaId);

            GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser();

            HeroPop popup = HeroPop.ShowPopup(newHeroData, HeroPopType.NEW);
            popup.SetOnCompleteHide(() =>
            {
                if (newHeroData.MetaData.star == 3)
                {
                    // 영웅 3성 구매 시 저장
                    GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false);
                }
            });

            // 미션 - 새로운 히어로
            GameObjectSingleton<MissionManager>.Instance.NewHero();
        }
    }

    /// <summary>
    /// Stores the offer, then draws every element from its MetaData. It is called through the Data
    /// setter.
    /// </summary>
    private void SetData(ShopHero data)
    {
        this.data = data;

        thumbImage.sprite = ImageLoader.LoadHeroIcon(this.data.MetaData.id);
        // SetNativeSize resizes each image to its new sprite, so the layout follows the sprite
        // size.
        thumbImage.SetNativeSize();
        frameImage.sprite = ImageLoader.LoadHeroFrame(this.data.MetaData.attr, this.data.MetaData.star);
        frameImage.SetNativeSize();

        // 별 표시
        star.SetStar(this.data.MetaData.star);

        atkText.text = this.data.MetaData.atk.ToString();
        hpText.text = this.data.MetaData.hp.ToString();
        defText.text = this.data.MetaData.def.ToString();

        nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? this.data.MetaData.nameK : this.data.MetaData.nameE;

        // buyDia decides which currency this offer is sold for, and therefore which click handler
        // is reachable.
        diaBtn.SetActive(this.data.buyDia);
        herPBtn.SetActive(!this.data.buyDia);
        // Both price labels are filled even though one of their buttons is hidden.
        priceDiaText.text = GameObjectSingleton<DataManager>.Instance.GetHeroCostDia(this.data.MetaData).ToString();
        priceHerpText.text = GameObjectSingleton<DataManager>.Instance.GetHeroCostHeroPoint(this.data.MetaData).ToString();

        // The row is activated only after it is filled, so it never appears with stale content.
        gameObject.SetActive(true);
    }
}

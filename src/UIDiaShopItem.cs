/*
 * Shows one real-money dia pack and sells it through PurchaseManager. Assigning DiaShopData fills
 * the name, the amount breakdown, the store price and the event badge. GetProductId picks the
 * store product from diaShopType, or from diaShopEventType while DataManager reports a shop event.
 * On a successful purchase, sumAmount dia is added, saved and logged, a popup is shown, and a
 * cloud save runs once the popup hides. In the editor the store is skipped and the dia is granted
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 다이아 샵 아이템
/// </summary>
public class UIDiaShopItem : UEListComponent
{
    [SerializeField] Text nameText;
    [SerializeField] Text contentText;
    [SerializeField] Text buttonText;

    [SerializeField] Image eventImageKR;
    [SerializeField] Image eventImageEN;

    /// <summary>
    /// The normal pack type and its event counterpart. IsShopEvent is read each time GetProductId
    /// runs, so the choice follows the current event state.
    /// </summary>
    public DiaShopType diaShopType;
    public DiaShopType diaShopEventType;

    private DiaShopData diaShopData;
    public DiaShopData DiaShopData
    {
        get { return diaShopData; }
        // The setter calls SetData immediately, so the serialized Text and Image references must
        // already be wired when data is assigned.
        set
        {
            diaShopData = value;
            SetData();
        }
    }


    public void OnClickBuy()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);

        // In the editor, dia is granted without any store call, and no cloud save follows the
        // popup.
        if (Application.isEditor)
        {
            // sumAmount is what the player receives. The label instead lists originalAmount, bonus
            // and eventAmount as separate parts.
            GameObjectSingleton<DataManager>.Instance.UserData.AddDia(diaShopData.sumAmount);
            GameObjectSingleton<DataManager>.Instance.SaveUserData();

            // 분석 - 다이아수급
            AnalyticsManager.GetDia(diaShopData.sumAmount, AnalyticsManager.DIA_CAT_PAID.DIA_SHOP);

            AudioManager.PlaySFX(SFX_UI.sfx_get_dia);

            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string content = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_DIA_PURCHASE), diaShopData.sumAmount);
            string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

            MessagePop.ShowPopup(title, content, okText);
            return;
        }

        // The callback receives whether the store purchase succeeded. Dia is granted only inside
        // it.
        GameObjectSingleton<PurchaseManager>.Instance.BuyItem(GetProductId(), success =>
        {
            if (success)
            {
                GameObjectSingleton<DataManager>.Instance.UserData.AddDia(diaShopData.sumAmount);
                GameObjectSingleton<DataManager>.Instance.SaveUserData();

                // 분석 - 다이아수급
                AnalyticsManager.GetDia(diaShopData.sumAmount, AnalyticsManager.DIA_CAT_PAID.DIA_SHOP);

                AudioManager.PlaySFX(SFX_UI.sfx_get_dia);

                string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string content = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_DIA_PURCHASE) , diaShopData.sumAmount);
                string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

                MessagePop popup = MessagePop.ShowPopup(title, content, okText);
                // The cloud save is deferred until the popup has hidden.
                popup.SetOnCompleteHide(() =>
                {
                    GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false);
                });
            }
            else
            {
                string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_PURCHASE);
                string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

                MessagePop.ShowPopup(title, content, okText);
            }
        });
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine. WaitUntil checks IsLoaded once per frame,
    /// and the price is then read again because SetData may have run before the store loaded.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return new WaitUntil(() => GameObjectSingleton<PurchaseManager>.Instance.IsLoaded);

        buttonText.text = GameObjectSingleton<PurchaseManager>.Instance.GetProductPrice(GetProductId());
    }

    private void SetData()
    {
        nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? diaShopData.nameK : diaShopData.nameE;

        //OriginalAmount + <color="">BonusAmount</color>
        if (diaShopData.bonus > 0)
        {
            // "n0" adds group separators with no decimals. For example, originalAmount 1000 and
            // bonus 100 show as "1,000", the localized bonus word, then "+100".
            contentText.text = diaShopData.originalAmount.ToString("n0") + " " + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BONUS) + " +" + diaShopData.bonus.ToString("n0");
        }
        else
        {
            contentText.text = diaShopData.originalAmount.ToString("n0");
        }

        if (diaShopData.eventAmount > 0)
        {
            // The event amount is appended in a rich-text color tag after whichever text the
            // branch above produced.
            contentText.text += "<color=#eac800>" + " +" + diaShopData.eventAmount.ToString("n0") + "</color>";
        }

        buttonText.text = GameObjectSingleton<PurchaseManager>.Instance.GetProductPrice(GetProductId());

        // At most one badge is visible, picked by language, and none when there is no shop event.
        eventImageKR.enabled = GameObjectSingleton<DataManager>.Instance.IsShopEvent && GameObjectSingleton<GameManager>.Instance.Language == Language.KR;
        eventImageEN.enabled = GameObjectSingleton<DataManager>.Instance.IsShopEvent && GameObjectSingleton<GameManager>.Instance.Language != Language.KR;
    }

    private string GetProductId()
    {
        // The id stays empty when the selected type matches none of the cases below; that value is
        // returned as is.
        string id = "";

        // Each DiaShopType value maps to one fixed product constant. Only the field that feeds the
        // switch depends on the event state.
        switch (GameObjectSingleton<DataManager>.Instance.IsShopEvent ? this.diaShopEventType : this.diaShopType)
        {
            case DiaShopType.DIA_100:
                id = Products.diamonds_099;
                break;
            case DiaShopType.DIA_500:
                id = Products.diamonds_449;
                break;
            case DiaShopType.DIA_1000:
                id = Products.diamonds_999;
                break;
            case DiaShopType.DIA_3000:
                id = Products.diamonds_1999;
                break;
            case DiaShopType.DIA_5000:
                id = Products.diamonds_3999;
                break;
            case DiaShopType.DIA_13000:
                id = Products.diamonds_8999;
                break;
            case DiaShopType.DIA_100_E:
                id = Products.e_diamonds_099;
                break;
            case DiaShopType.DIA_500_E:
                id = Products.e_diamonds_449;
                break;
            case DiaShopType.DIA_1000_E:
                id = Products.e_diamonds_999;
                break;
            case DiaShopType.DIA_3000_E:
                id = Products.e_diamonds_1999;
                break;
            case DiaShopType.DIA_5000_E:
                id = Products.e_diamonds_3999;
                break;
            case DiaShopType.DIA_13000_E:
                id = Products.e_diamonds_8999;
                break;
        }

        return id;
    }
}

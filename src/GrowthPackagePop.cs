/*
 * Shows a purchasable growth package whose rewards can be claimed once it is bought and the
 * player's stage progress reaches each reward's stage. Show runs the base show and then Init,
 * which rebuilds every label and button state from the growthPackage01 record in the user data.
 * The purchase path and the claim path both change that record, save it and call Init again, so
 * the view always matches the saved state. In the editor a purchase is granted directly; elsewhere
 * it goes through the purchase manager and its callback. Claiming grants diamonds, keys or a new
 * hero, marks the reward as taken, saves locally, pushes the user to the network, and saves to the
 * cloud after the notice closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrowthPackagePop : UEPopup
{
    [SerializeField] Text titleText;
    [SerializeField] Text nameText;
    [SerializeField] Text priceText;
    [SerializeField] GameObject priceBtnObj;
    /// <summary>
    /// Init indexes the goal and button arrays by reward position, so each must hold at least as
    /// many elements as growthPackage01.rewards has entries.
    /// </summary>
    [SerializeField] GameObject[] getBtnObjs;
    [SerializeField] GameObject[] getDisBtnObjs;
    [SerializeField] GameObject[] doneBtnObjs;
    [SerializeField] Text[] goalTexts;
    [SerializeField] Text[] rewardTexts;
    [SerializeField] Text[] getBtnTexts;
    [SerializeField] Text[] getDisBtnTexts;

    public static void ShowPopup()
    {
        var popup = GetInstantiateComponent<GrowthPackagePop>("Prefabs/UI/Pop/GrowthPackagePop");
        popup.Show();
    }

    /// <summary>
    /// Init runs on every Show, so the view is rebuilt from the current user data each time it
    /// opens.
    /// </summary>
    public void Show()
    {
        base.Show(DEFAULT_TWEEN_DURATION, true);
        Init();
    }
    public void Hide()
    {
        base.Hide(DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickBuy()
    {
        PurchasePackage();
    }

    /// <summary>
    /// Each OnClickGetN passes the reward at index N-1. Eligibility is enforced only by which
    /// button Init leaves active; the handler itself grants whatever reward sits at that index.
    /// </summary>
    public void OnClickGet1()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.rewards[0]);
    }
    public void OnClickGet2()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.rewards[1]);
    }
    public void OnClickGet3()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.rewards[2]);
    }
    public void OnClickGet4()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.rewards[3]);
    }
    public void OnClickGet5()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.rewards[4]);
    }

    protected override void OnCompleteShow()
    {
        // none
    }

    // private methods
    private void Init()
    {
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GROWTH_TITLE);
        nameText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GOOWTH_NAME_1);
        priceText.text = GameObjectSingleton<PurchaseManager>.Instance.GetProductPrice(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.productId);

        // The buy button is hidden once the package is purchased, so it cannot be bought again
        // from this view.
        priceBtnObj.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.purchased);

        // The enabled and disabled claim buttons share the same localized label; they differ only
        // in which object is active.
        foreach (var text in getBtnTexts)
        {
            text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_GET);
        }
        foreach (var text in getDisBtnTexts)
        {
            text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_GET);
        }

        for (int i = 0; i < GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.rewards.Count; i++)
        {
            var reward = GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.rewards[i];
            // The fifth reward (index 4) gets a two-line goal prefixed with STAGE and no amount
            // text. Indexes 0 to 3 also write an amount with the n0 format, so 1500 becomes x1,500
            // under a culture that groups digits with commas.
            if(i == 4)
            {
                goalTexts[i].text = "STAGE\n" +  reward.stage + " " + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GOOWTH_DONE_STAGE);
            }
            else
            {
                goalTexts[i].text = reward.stage + " " + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GOOWTH_DONE_STAGE);
                rewardTexts[i].text =  "x" + reward.amount.ToString("n0");
            }

            // Progress is the larger of maxStage and the current stage, so a reward stays
            // reachable even when the current stage is below the best stage reached.
            int nowStage = Mathf.Max(GameObjectSingleton<DataManager>.Instance.UserData.maxStage, GameObjectSingleton<DataManager>.Instance.UserData.stage);

            // Example: purchased, nowStage 30, reward.stage 25, not rewarded gives disabled false,
            // get true and done false. With reward.stage 40 the row is disabled only. Once the
            // reward is claimed, only done is active.
            getDisBtnObjs[i].SetActive(
                !GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.purchased || reward.stage > nowStage);
            getBtnObjs[i].SetActive(
                GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.purchased 
                && !reward.rewarded
                && !(reward.stage > nowStage) );

            doneBtnObjs[i].SetActive(reward.rewarded);
        }
    }

    private void PurchasePackage()
    {
        // In the editor the store is bypassed and the package is granted at once, without the
        // cloud save that follows a real purchase.
        if (Application.isEditor)
        {
            PostPurchasePackage();
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_SUCCESS_PURCHASE);
            string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, msg, btn, null, null, null);
            return;
        }

        // BuyItem reports through a callback. On success the package is marked purchased before
        // the notice appears, and the cloud save runs only after the player closes that notice.
        GameObjectSingleton<PurchaseManager>.Instance.BuyItem(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.productId , (success) => {
            if (success)
            {
                PostPurchasePackage();
                string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_SUCCESS_PURCHASE);
                string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, msg, btn, null, null, null)
                    .SetOnCompleteHide(() =>
                    {
                        GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false);
                    });
            }
            else
            {
                string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_PURCHASE);
                string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, msg, btn, null, null, null);
            }
        });
    }

    /// <summary>
    /// Marks the package purchased, saves it, refreshes the shop's package list and re-runs Init,
    /// so the buy button disappears and the claim buttons for reached stages become active.
    /// </summary>
    private void PostPurchasePackage()
    {
        GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.purchased = true;
        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        UIShopContent.Instance.RefreshPackageList();
        Init();
    }

    /// <summary>
    /// Every granting branch sets reward.rewarded and saves before Init redraws, so the row
    /// switches to its done state. A type other than DIA, KEY or HERO grants nothing and is not
    /// marked, but the method still redraws, plays the click, pushes the user and shows the reward
    /// notice.
    /// </summary>
    private void GetReward(GrowthReward reward)
    {
        // give reward
        if (reward.type == RewardType.DIA)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.AddDia(reward.amount);
            reward.rewarded = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();

            // Diamonds from this package are logged under the paid category.
            AnalyticsManager.GetDia(reward.amount, AnalyticsManager.DIA_CAT_PAID.GROWTH_PACKAGE_01);

            AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
        }
        else if (reward.type == RewardType.KEY)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.AddKey(reward.amount);
            reward.rewarded = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
        }
        else if (reward.type == RewardType.HERO)
        {
            // The post-increment gives the new hero the current lastHeroId and advances the
            // counter, so the next hero gets a distinct id; for example, lastHeroId 12 gives this
            // hero 12 and leaves 13.
            var liveData = new HeroLiveData(GameObjectSingleton<DataManager>.Instance.UserData.lastHeroId++, reward.itemId)
                .SetState(HeroState.NONE);
            // Meta and cost data are looked up by the hero's metaId, which comes from
            // reward.itemId.
            liveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(
                data => data.id == liveData.metaId));
            liveData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(
                data => data.id == liveData.metaId));
            GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Add(liveData);
            GameObjectSingleton<DataManager>.Instance.SaveHeroData();
            UIShopContent.Instance.RefreshHeroList();

            reward.rewarded = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();

            // The hero popup is opened before the generic reward notice at the end of this method.
            HeroPop.ShowPopup(liveData, HeroPopType.NEW);

            GameObjectSingleton<MissionManager>.Instance.NewHero();
        }

        Init();

        AudioManager.PlaySFX(SFX.sfx_check_click);

        // The result of the network update is ignored.
        GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (updated) => { });

        string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        string msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_REWARD);
        string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(title, msg, btn, null, null, null)
        .SetOnCompleteHide(() =>
        {
            GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false);
        });
    }
}

/*
 * Shows the second growth package: a store product whose rewards unlock by stage and are claimed
 * one at a time. Init redraws every label and button from UserData.growthPackage02, so it runs
 * after show, after purchase and after each claim. Buying goes through PurchaseManager, or
 * straight through in the editor, and then PostPurchasePackage marks the package purchased and
 * saves. Claiming grants DIA, KEY or HERO rewards, marks the reward claimed and saves. It then
 * sends a network update and saves to the cloud once the message closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrowthPackageExPop : UEPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text priceText;
    [SerializeField] private GameObject priceBtnObj;
    /// <summary>
    /// The button and text arrays are indexed by reward position and need at least as many entries
    /// as rewards. rewardTexts is offset by one, as set in Init.
    /// </summary>
    [SerializeField] private GameObject[] getBtnObjs;
    [SerializeField] private GameObject[] getDisBtnObjs;
    [SerializeField] private GameObject[] doneBtnObjs;
    [SerializeField] private Text[] goalTexts;
    [SerializeField] private Text[] rewardTexts;
    [SerializeField] private Text[] getBtnTexts;
    [SerializeField] private Text[] getDisBtnTexts;

    public static void ShowPopup()
    {
        GrowthPackageExPop pop = UEPopup.GetInstantiateComponent<GrowthPackageExPop>("Prefabs/UI/Pop/GrowthPackageExPop");
        pop.Show();
    }

    public void Show()
    {
        base.Show(UEPopup.DEFAULT_TWEEN_DURATION, true);
        Init();
    }

    public void Hide()
    {
        base.Hide(UEPopup.DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickBuy()
    {
        PurchasePackage();
    }

    public void OnClickGet1()
    {
        // Each OnClickGet handler claims a fixed index, 0 to 4, so button n claims rewards[n-1]
        // and the list needs at least five rewards.
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.rewards[0]);
    }

    public void OnClickGet2()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.rewards[1]);
    }

    public void OnClickGet3()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.rewards[2]);
    }

    public void OnClickGet4()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.rewards[3]);
    }

    public void OnClickGet5()
    {
        GetReward(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.rewards[4]);
    }

    /// <summary>
    /// Overridden with an empty body, so the base class's show-complete step does not run for this
    /// popup.
    /// </summary>
    protected override void OnCompleteShow()
    {
    }

    private void Init()
    {
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GROWTH_TITLE);
        nameText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GOOWTH_NAME_2);
        priceText.text = GameObjectSingleton<PurchaseManager>.Instance.GetProductPrice(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.productId);
        priceBtnObj.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.purchased);

        foreach(Text text in getBtnTexts)
        {
            text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_GET);
        }

        foreach (Text text in getDisBtnTexts)
        {
            text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_GET);
        }

        for (int i=0; i< GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.rewards.Count; ++i)
        {
            GrowthReward reward = GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.rewards[i];
            // The first reward is granted immediately with no stage goal and has no rewardTexts
            // slot. Later rewards write to rewardTexts[i-1].
            if (i == 0)
            {
                goalTexts[i].text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GOOWTH_IMMEDIATE);
            }
            else
            {
                goalTexts[i].text = reward.stage + " " + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GOOWTH_DONE_STAGE);
                rewardTexts[i-1].text = "x" + reward.amount.ToString("n0");
            }

            // Progress is the higher of the best stage reached and the current stage.
            int stage = Mathf.Max(GameObjectSingleton<DataManager>.Instance.UserData.maxStage, GameObjectSingleton<DataManager>.Instance.UserData.stage);

            // Disabled shows when the package is unbought or the stage is not reached, and Get
            // shows when it is bought, unclaimed and reached. Done shows once claimed. For
            // example, a goal of 50 with progress 40 on a bought package shows Disabled only.
            getDisBtnObjs[i].SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.purchased || reward.stage > stage);
            getBtnObjs[i].SetActive(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.purchased && !reward.rewarded && !(reward.stage > stage));
            doneBtnObjs[i].SetActive(reward.rewarded);
        }
    }

    private void PurchasePackage()
    {
        // In the editor the store is skipped and the purchase is treated as successful.
        if (Application.isEditor)
        {
            PostPurchasePackage();
            string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_SUCCESS_PURCHASE);
            string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(notics, message, ok, null);

            return;
        }

        GameObjectSingleton<PurchaseManager>.Instance.BuyItem(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.productId, (success) => {
            if (success)
            {
                PostPurchasePackage();
                string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_SUCCESS_PURCHASE);
                string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                // The cloud save waits until the success message has closed.
                MessagePop.ShowPopup(notics, message, ok, null).SetOnCompleteHide(() =>
                {
                    GameObjectSingleton<DataManager>.Instance.SaveDataToCloud();
                });
            }
            else
            {
                string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_PURCHASE);
                string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(notics, message, ok, null);
            }
        });
    }

    private void PostPurchasePackage()
    {
        GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.purchased = true;
        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        UIShopContent.Instance.RefreshPackageList();
        Init();
    }

    /// <summary>
    /// Relies on Init having shown a Get button only for a bought, reached, unclaimed reward. This
    /// method does not check purchased, stage or rewarded itself.
    /// </summary>
    private void GetReward(GrowthReward reward)
    {
        //DIA
        if (reward.type == RewardType.DIA)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.AddDia(reward.amount);
            reward.rewarded = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            AnalyticsManager.GetDia(reward.amount, AnalyticsManager.DIA_CAT_PAID.GROWTH_PACKAGE_02);
            AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
        }
        //KEY
        else if (reward.type == RewardType.KEY)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.AddKey(reward.amount);
            reward.rewarded = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
        }
        //Character
        else if (reward.type == RewardType.HERO)
        {
            // Post-increment gives the new hero the current lastHeroId and advances the counter.
            // For example, 12 becomes hero id 12 with the counter at 13, and the counter is saved
            // by SaveUserData below.
            HeroLiveData liveData = new HeroLiveData(GameObjectSingleton<DataManager>.Instance.UserData.lastHeroId++, reward.itemId).SetState(HeroState.NONE);
            liveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(data => data.id == liveData.metaId));
            liveData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(data => data.id == liveData.metaId));
            GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Add(liveData);
            GameObjectSingleton<DataManager>.Instance.SaveHeroData();
            UIShopContent.Instance.RefreshHeroList();
            reward.rewarded = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            HeroPop.ShowPopup(liveData, HeroPopType.NEW);
            GameObjectSingleton<MissionManager>.Instance.NewHero();
        }
        // Buttons are redrawn after the grant, and the sound and message below follow for every
        // reward type.
        Init();
        AudioManager.PlaySFX(SFX.sfx_check_click);

        // The update result is ignored; the callback is empty.
        GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (updated) =>
        {

        });

        string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_REWARD);
        string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(notics, message, ok, null).SetOnCompleteHide(() =>
        {
            GameObjectSingleton<DataManager>.Instance.SaveDataToCloud();
        }); ;
    }
}

/*
 * Shows one buff offer chosen by buffShopType: a timed game-speed buff bought by watching a reward
 * ad or by paying dia, or an instant gold grant bought by ad (followed by a cooldown) or by dia.
 * OnClickBuy first checks whether the running speed buff or the gold-ad cooldown blocks the press,
 * then hands it to one handler. Each handler grants the reward through DataManager, reports to
 * AnalyticsManager and MissionManager where relevant, and saves user data. Update redraws the
 * name, remaining time and disabled overlay every frame from the shared SpeedBuffData and
 * GameManager.GoldByAdleftTime. It does nothing until BuffShopData is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 버프샵 아이템
/// </summary>
public class UIBuffShopItem : UEListComponent
{
    [SerializeField] Text nameText;
    [SerializeField] Text contentText;
    [SerializeField] Image btnDisabled;
    [SerializeField] Text buttonSubText;

    /// <summary>
    /// Selects both the click handler in OnClickBuy and the display branch in UpdateData. A value
    /// outside the four handled types only plays the click sound and draws the name.
    /// </summary>
    public BuffShopType buffShopType;

    private BuffShopData buffShopData;
    /// <summary>
    /// Plain pass-through with no refresh, unlike UIDiaShopItem's setter. The next Update call
    /// picks up new data.
    /// </summary>
    public BuffShopData BuffShopData
    {
        get { return buffShopData; }
        set { buffShopData = value; }
    }


    /// <summary>
    /// Blocked speed presses return early with the disabled sound, so only one sound plays. Every
    /// other path ends with the click sound, including a gold-ad press during cooldown, which does
    /// nothing else, and a dia purchase that fails.
    /// </summary>
    public void OnClickBuy()
    {
        if (buffShopType == BuffShopType.SPEED_2X)
        {
            // A positive finishTime means a speed buff is running. A buff of any speed blocks this
            // ad option.
            if (GameObjectSingleton<DataManager>.Instance.SpeedBuffData.finishTime > 0)
            {
                AudioManager.PlaySFX(SFX_UI.button_disabled);

                return;
            }

            OnClickSpeedBuffWatchAd();
        }
        else if (buffShopType == BuffShopType.SPEED_3X)
        {
            // Blocked only when the running buff already has this item's gameSpeed. With a buff of
            // another speed active, the purchase goes ahead.
            if (GameObjectSingleton<DataManager>.Instance.SpeedBuffData.finishTime > 0 && GameObjectSingleton<DataManager>.Instance.SpeedBuffData.speed == this.buffShopData.gameSpeed)
            {
                AudioManager.PlaySFX(SFX_UI.button_disabled);

                return;
            }

            OnClickSpeedBuffGoldDia();
        }
        else if (buffShopType == BuffShopType.GET_GOLD_AD)
        {
            // GoldByAdleftTime is the cooldown in seconds that OnClickGetGoldWatchAd sets after a
            // rewarded ad. While it is positive, no handler is called.
            if (GameObjectSingleton<GameManager>.Instance.GoldByAdleftTime <= 0f)
            {
                OnClickGetGoldWatchAd();
            }
        }
        else if (buffShopType == BuffShopType.GET_GOLD_DIA)
        {
            OnClickGetGoldDia();
        }

        AudioManager.PlaySFX(SFX_UI.button_click);
    }

    /// <summary>
    /// Runs every frame so the countdowns tick. The null check matters because UpdateData
    /// dereferences buffShopData.
    /// </summary>
    protected void Update()
    {
        if (buffShopData != null)
        {
            UpdateData();
        }
    }

    private void UpdateData()
    {
        // The Korean name is used only for Language.KR; every other language gets the English
        // name.
        nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? buffShopData.nameK : buffShopData.nameE;

        SpeedBuffData buffData = GameObjectSingleton<DataManager>.Instance.SpeedBuffData;

        if (buffShopType == BuffShopType.SPEED_2X)
        {
            // Matches the block in OnClickBuy: the overlay shows whenever any speed buff is
            // running.
            btnDisabled.enabled = buffData.finishTime > 0;

            if (buffData.finishTime > 0)
            {
                // finishTime and GameManager.Now.Ticks are both tick counts, so their difference
                // becomes whole seconds, truncated. For example, 754 seconds left gives min 12 and
                // sec 34, shown as "12:34".
                long time = (long)System.TimeSpan.FromTicks(buffData.finishTime - GameManager.Now.Ticks).TotalSeconds;

                // The float division followed by the int cast truncates, which matches integer
                // division for positive time. The "00" format pads but never cuts, so 100 minutes
                // shows as "100".
                int min = (int)(time / 60f);
                int sec = (int)(time % 60);

                contentText.text = min.ToString("00") + ":" + sec.ToString("00");
            }
            else
            {
                contentText.text = "-- : --";
            }
        }
        else if (buffShopType == BuffShopType.SPEED_3X)
        {
            // The overlay shows only when the running buff's speed equals this item's gameSpeed,
            // the same condition that blocks the dia purchase.
            btnDisabled.enabled = buffData.finishTime > 0 && GameObjectSingleton<DataManager>.Instance.SpeedBuffData.speed == this.buffShopData.gameSpeed;

            // The countdown is shown for any running buff, even one of another speed, while the
            // button stays enabled.
            if (buffData.finishTime > 0)
            {
                long time = (long)System.TimeSpan.FromTicks(buffData.finishTime - GameManager.Now.Ticks).TotalSeconds;

                int min = (int)(time / 60f);
                int sec = (int)(time % 60);

                contentText.text = min.ToString("00") + ":" + sec.ToString("00");
            }
            else
            {
                contentText.text = "-- : --";
            }
        }
        else if (buffShopType == BuffShopType.GET_GOLD_AD)
        {
            if (GameObjectSingleton<GameManager>.Instance.GoldByAdleftTime > 0)
            {
                // GoldByAdleftTime is a float number of seconds. For example, 90.7 gives min 1 and
                // sec (int)30.7 = 30, shown as "01:30".
                int min = (int)(GameObjectSingleton<GameManager>.Instance.GoldByAdleftTime / 60f);
                int sec = (int)(GameObjectSingleton<GameManager>.Instance.GoldByAdleftTime % 60);

                buttonSubText.text = min.ToString("00") + ":" + sec.ToString("00");
            }
            else
            {
                buttonSubText.text = "";
            }

            btnDisabled.enabled = GameObjectSingleton<GameManager>.Instance.GoldByAdleftTime > 0;

            // Shows the gold a purchase would grant right now. It is the same product of quest
            // reward per second and goldMultiplier that the gold handlers pass to AddGold, so the
            // shown figure follows current progress each frame.
            contentText.text = new BigNumber(GameObjectSingleton<DataManager>.Instance.GetQuestRewardPerSec() * (decimal)this.buffShopData.goldMultiplier).ToString(1);
        }
        else if (buffShopType == BuffShopType.GET_GOLD_DIA)
        {
            contentText.text = new BigNumber(GameObjectSingleton<DataManager>.Instance.GetQuestRewardPerSec() * (decimal)this.buffShopData.goldMultiplier).ToString(1);
        }
    }

    /// <summary>
    /// CheckRewardBasedVideo decides whether a reward ad is ready, and RequestShowAd logs that
    /// result as true or false. When an ad is ready, the buff is granted only inside the PlayReward
    /// callback, once the ad has finished successfully.
    /// </summary>
    private void OnClickSpeedBuffWatchAd()
    {
        if (GameObjectSingleton<AdmobManager>.Instance.CheckRewardBasedVideo())
        {
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.GSD, true, 0, 0);

            GameObjectSingleton<AdmobManager>.Instance.PlayReward((bool success) =>
            {
                if (success == true)
                {
                    // ExitAd is logged only on success; a failed ad shows a popup and logs nothing
                    // here.
                    AnalyticsManager.ExitAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.GSD, success);

                    //광고 보상
                    GameObjectSingleton<DataManager>.Instance.SpeedBuffData.SetBuff((int)this.buffShopData.gameSpeed);

                    //광고보기(전면+리워드) 미션 추가
                    GameObjectSingleton<MissionManager>.Instance.ShowAd();

                    // 게임 배속(비디오) 미션 추가
                    GameObjectSingleton<MissionManager>.Instance.SpeedUp();

                    // 광고 보상 시청 횟수 업데이트
                    GameObjectSingleton<DataManager>.Instance.UserData.rewardAd += 1;
                    // Saved last so that the incremented rewardAd count is stored.
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();
                }
                else
                {
                    // 비디오 광고 실패 
                    string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                    string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_REWARD_AD);
                    string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

                    MessagePop.ShowPopup(title, content, okText);
                }
            });
        }
        else
        {
            // No ad is available: the unavailability is logged, a notice is shown, and no buff is
            // granted.
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.GSD, false, 0, 0);

            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_NO_AD);
            string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

            MessagePop.ShowPopup(title, content, okText);
        }
    }

    /// <summary>
    /// Same shortfall flow as the other dia purchases. If the price exceeds the dia balance, a
    /// yes/no popup is shown; its yes action opens the shop tab before switching that shop to its
    /// dia tab.
    /// </summary>
    private void OnClickSpeedBuffGoldDia()
    {
        if (buffShopData.price > GameObjectSingleton<DataManager>.Instance.UserData.dia)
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
            // When PurchaseUsingDia returns false, nothing is granted and no message is shown
            // here.
            if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(buffShopData.price))
            {
                GameObjectSingleton<DataManager>.Instance.SpeedBuffData.SetBuff((int)this.buffShopData.gameSpeed);
                GameObjectSingleton<DataManager>.Instance.SaveUserData();

                AnalyticsManager.UseDia(this.buffShopData.price, AnalyticsManager.DIA_CAT_USE.SPEED_BUFF);

                // 게임 배속(다이아) 미션 추가
                GameObjectSingleton<MissionManager>.Instance.SpeedUp();
            }
        }
    }

    /// <summary>
    /// On success, gold is granted at once and GoldByAdleftTime starts the cooldown from duration.
    /// OnClickBuy and UpdateData read that cooldown to block and label this button.
    /// </summary>
    private void OnClickGetGoldWatchAd()
    {
        if (GameObjectSingleton<AdmobManager>.Instance.CheckRewardBasedVideo())
        {
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.GC, true, 0, 0);

            GameObjectSingleton<AdmobManager>.Instance.PlayReward((bool success) =>
            {
                if (success == true)
                {
                    AnalyticsManager.ExitAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.GC, success);

                    //광고 보상
                    GameObjectSingleton<DataManager>.Instance.UserData.AddGold(GameObjectSingleton<DataManager>.Instance.GetQuestRewardPerSec() * (decimal)this.buffShopData.goldMultiplier);

                    // 광고 보기 지속시간
                    GameObjectSingleton<GameManager>.Instance.GoldByAdleftTime = this.BuffShopData.duration;

                    // 광고보기(전면+리워드) 미션 추가
                    GameObjectSingleton<MissionManager>.Instance.ShowAd();

                    // 광고 보상 시청 횟수 업데이트
                    GameObjectSingleton<DataManager>.Instance.UserData.rewardAd += 1;
                    // Saved after the rewardAd increment so the new count is kept.
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();
                }
                else
                {
                    // 비디오 광고 실패 
                    string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                    string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_REWARD_AD);
                    string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

                    MessagePop.ShowPopup(title, content, okText);
                }
            });
        }
        else
        {
            // No ad is ready, so there is no gold and no cooldown; the notice is the only result.
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.GC, false, 0, 0);

            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_NO_AD);
            string okText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

            MessagePop.ShowPopup(title, content, okText);
        }
    }

    /// <summary>
    /// Unlike the ad path, buying gold with dia starts no cooldown and records no mission, so it
    /// can be repeated as long as dia lasts.
    /// </summary>
    private void OnClickGetGoldDia()
    {
        if (buffShopData.price > GameObjectSingleton<DataManager>.Instance.UserData.dia)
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
            if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(buffShopData.price))
            {
                // The amount is computed at purchase time and matches what UpdateData last
                // displayed, unless progress changed in between.
                GameObjectSingleton<DataManager>.Instance.UserData.AddGold(GameObjectSingleton<DataManager>.Instance.GetQuestRewardPerSec() * (decimal)this.buffShopData.goldMultiplier);
                GameObjectSingleton<DataManager>.Instance.SaveUserData();

                AnalyticsManager.UseDia(this.buffShopData.price, AnalyticsManager.DIA_CAT_USE.GOLD_BUFF);
            }
        }
    }
}

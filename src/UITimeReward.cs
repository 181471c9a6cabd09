/*
 * Runs a timed diamond reward widget stored in UserData.timeReward. Update advances that record's
 * currentTime in unscaled time, showing an mm:ss countdown and a gauge until rewardTime, then
 * switches once to the claimable state. A click opens TimeRewardPop with the amount for the
 * current level, and the 5x choice needs a fully watched rewarded video. GetReward grants and
 * saves, then PostGetReward moves to the next level's record. After the last level it stores -1
 * and hides the widget.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITimeReward : MonoBehaviour
{
    [SerializeField] private RectTransform rectT;
    [SerializeField] private Transform gageTransform;
    [SerializeField] private Text timeText;
    [SerializeField] private GameObject fxObject;
    [SerializeField] private GameObject rewardObject;
    [SerializeField] private Text rewardText;
    [SerializeField] private GameObject nextRewardObject;
    [SerializeField] private Text nextRewardText;

    /// <summary>
    /// Latches the claimable state so Update sets up the reward display only once; it also gates
    /// clicks.
    /// </summary>
    private bool showReward = false;

    public void Init()
    {
        // Shown only for levels of 1 or more, so the -1 stored after the last level keeps the
        // widget hidden.
        gameObject.SetActive(GameObjectSingleton<DataManager>.Instance.UserData.timeReward.currentLv > 0);
        fxObject.SetActive(false);
        rewardObject.SetActive(false);
        showReward = false;
    }

    public void Show()
    {
        // Fetches the RectTransform itself in case Show runs before Awake.
        if (rectT == null)
            rectT = GetComponent<RectTransform>();

        // x -20 is on screen and x 200 is off screen; y is kept.
        rectT.anchoredPosition = new Vector2(-20, rectT.anchoredPosition.y);
    }

    public void Hide()
    {
        rectT.anchoredPosition = new Vector2(200, rectT.anchoredPosition.y);
    }

    public void OnClickReward()
    {
        if (showReward == false)
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
            return;
        }

        AudioManager.PlaySFX(SFX_UI.button_click);

        // Levels are 1-based, so level 1 reads REWARD[0].
        TimeRewardPop.ShowPopup(TimeRewardValue.REWARD[GameObjectSingleton<DataManager>.Instance.UserData.timeReward.currentLv - 1], is5Times =>
        {
            // Choosing 5x without a ready video only logs the failed request and shows a notice.
            // No reward is given, and the widget stays claimable.
            if (is5Times)
            {
                if (GameObjectSingleton<AdmobManager>.Instance.CheckRewardBasedVideo())
                {
                    AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.PT, true);
                    GameObjectSingleton<AdmobManager>.Instance.PlayReward(success =>
                    {
                        if (success)
                        {
                            AnalyticsManager.ExitAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.PT, success);
                            GetReward(true);
                            GameObjectSingleton<MissionManager>.Instance.ShowAd();
                            GameObjectSingleton<DataManager>.Instance.UserData.rewardAd++;
                            GameObjectSingleton<DataManager>.Instance.SaveUserData();
                        }
                        else
                        {
                            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                            string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_REWARD_AD);
                            string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                            MessagePop.ShowPopup(title, content, ok);
                        }
                    });
                }
                else
                {
                    AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.PT, false);
                    string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                    string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_NO_AD);
                    string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                    MessagePop.ShowPopup(title, content, ok);
                }
            }
            else
            {
                GetReward(false);
            }
        });
    }

    protected void Awake()
    {
        rectT = GetComponent<RectTransform>();
    }

    protected void Update()
    {
        // The record is advanced in memory every frame; this class saves it only after a claim.
        TimeReward rewardInfo = GameObjectSingleton<DataManager>.Instance.UserData.timeReward;

        // Advancing stops at rewardTime, and the check below catches the crossing in the same
        // frame.
        if (rewardInfo.currentTime < rewardInfo.rewardTime)
        {
            rewardInfo.currentTime += Time.unscaledDeltaTime;
        }

        if (rewardInfo.currentTime >= rewardInfo.rewardTime)
        {
            if (showReward == false)
            {
                timeText.text = string.Empty;
                gageTransform.localScale = Vector3.one;
                showReward = true;
                fxObject.SetActive(true);
                rewardObject.SetActive(true);
                nextRewardObject.SetActive(false);
                // Runs once per claim cycle, because showReward is cleared only by Init and
                // PostGetReward.
                rewardText.text = (TimeRewardValue.REWARD[rewardInfo.currentLv - 1]).ToString();
            }
        }
        else
        {
            TimeSpan ts = TimeSpan.FromSeconds(rewardInfo.rewardTime - rewardInfo.currentTime);
            // Only minutes and seconds are shown; for example, 75 seconds left reads 01:15.
            timeText.text = ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            // The gauge widens with the elapsed fraction; 30 of 120 s gives an x scale of 0.25.
            gageTransform.localScale = new Vector3(rewardInfo.currentTime / rewardInfo.rewardTime, 1, 1);

            if (nextRewardObject.activeSelf == false)
                nextRewardObject.SetActive(true);

            nextRewardText.text = (TimeRewardValue.REWARD[rewardInfo.currentLv - 1]).ToString();
        }
    }

    private void GetReward(bool is5Times)
    {
        int rewardDia = TimeRewardValue.REWARD[GameObjectSingleton<DataManager>.Instance.UserData.timeReward.currentLv - 1];
        // Example: a level reward of 10 adds 10 diamonds, or 50 after a 5x ad, and analytics gets
        // the same amount.
        GameObjectSingleton<DataManager>.Instance.UserData.AddDia(is5Times ? rewardDia * 5 : rewardDia);
        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        AnalyticsManager.GetDia(is5Times ? rewardDia * 5 : rewardDia, AnalyticsManager.DIA_CAT_FREE.TIME_REWARD);
        AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
        PostGetReward();
    }

    private void PostGetReward()
    {
        // A level equal to the length of TIME_SEC is treated as the last level.
        if (GameObjectSingleton<DataManager>.Instance.UserData.timeReward.currentLv == TimeRewardValue.TIME_SEC.Length)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.timeReward.currentLv = -1;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            gameObject.SetActive(false);
        }
        else
        {
            // Otherwise the record is replaced by a new TimeReward for the next level. The widget
            // returns to its waiting state, which Update then fills with the new countdown.
            GameObjectSingleton<DataManager>.Instance.UserData.timeReward = new TimeReward(GameObjectSingleton<DataManager>.Instance.UserData.timeReward.currentLv + 1);
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            showReward = false;
            fxObject.SetActive(false);
            rewardObject.SetActive(false);
        }
    }
}

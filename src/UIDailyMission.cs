/*
 * Drives a slide-out daily mission panel listing each mission's progress and reward, plus an
 * all-clear row. UpdateData redraws everything from DataManager's DailyMissionList. It runs at
 * Start, on every MissionManager update event, after a rewarded-ad reset and on a language change.
 * The panel toggles between x 209 (closed, arrow at 180 degrees) and x 5 (open, arrow at 0)
 * through the Show and Hide coroutines, which share isMoving and isShow with the toggle handler.
 * At startup the panel opens by itself unless every mission is already done.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class UIDailyMission : MonoBehaviour
{
    private readonly int openedAngleZ = 0;
    private readonly int openedPosX = 5;
    private readonly int closedPosX = 209;
    private readonly int closedAngleZ = 180;

    /// <summary>
    /// Cached in Start, before the startup Show can run; Show and Hide both move it.
    /// </summary>
    private RectTransform rectTransform;
    /// <summary>
    /// Set for the whole 0.25 s slide, so toggle clicks during it are ignored.
    /// </summary>
    private bool isMoving;
    private bool isShow;

    [SerializeField] private Text allTitleText;
    [SerializeField] private Text allCountText;
    [SerializeField] private Text allRewardText;
    [SerializeField] private Image allDoneImage;
    [SerializeField] private Transform arrowTransform;
    [SerializeField] private Text resetBtnText;
    [SerializeField] private GameObject resetButton;

    /// <summary>
    /// The four arrays are indexed in parallel by mission position, so each needs at least as many
    /// entries as there are live missions.
    /// </summary>
    [SerializeField] private Text[] missionTitleText;
    [SerializeField] private Text[] missionCountText;
    [SerializeField] private Text[] missionRewardText;
    [SerializeField] private Image[] missionDoneImage;

    public void OnClickToggle()
    {
        if (isMoving)
            return;

        StopAllCoroutines();

        if (isShow)
        {
            StartCoroutine(Hide());
        }
        else
        {
            StartCoroutine(Show());
        }
    }

    public void OnClickReset()
    {
        // A reset needs a rewarded video. With none ready, the request is logged as failed and a
        // notice popup is shown.
        if (GameObjectSingleton<AdmobManager>.Instance.CheckRewardBasedVideo())
        {
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.DM, true);
            GameObjectSingleton<AdmobManager>.Instance.PlayReward(success =>
            {
                if (success)
                {
                    AnalyticsManager.ExitAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.DM, success);
                    // Only a fully watched ad resets the list, counts the reward ad, saves and
                    // redraws; a failed playback shows a failure notice instead.
                    GameObjectSingleton<DataManager>.Instance.ResetDailyMissionList();
                    GameObjectSingleton<DataManager>.Instance.UserData.rewardAd++;
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();
                    UpdateData();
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
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.DM, false);
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_NO_AD);
            string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, content, ok);
        }
    }

    public void UpdateLocalizeText()
    {
        UpdateData();
    }

    protected void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        UpdateData(true);
        // Redraws on every mission update without reopening the panel, since isInit stays false.
        GameObjectSingleton<MissionManager>.Instance.OnUpdateMission += () => { UpdateData(); };
    }

    private void UpdateData(bool isInit = false)
    {
        DailyMissionList list = GameObjectSingleton<DataManager>.Instance.DailyMissionList;
        int allCount = 0;

        // Example: missions at 5/5, 2/10 and 10/10 show done marks on the first and third, "2/10"
        // on the second, and "2/3" on the all-clear row. A done mission's count text is left
        // blank.
        for (int i = 0; i < list.liveDatas.Count; i++)
        {
            DailyMissionLiveData data = list.liveDatas[i];

            bool isDone = (data.currentValue >= data.MetaData.value);
            if (isDone)
                allCount++;

            missionDoneImage[i].enabled = isDone;
            missionCountText[i].text = (isDone ? string.Empty : (data.currentValue + "/" + data.MetaData.value));
            missionTitleText[i].text = (GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? data.MetaData.descriptionK : data.MetaData.descriptionE);
            missionRewardText[i].text = data.MetaData.rewards.ToString();
        }

        // With an empty list, allCount and the count are both 0, so the list counts as all done.
        bool allDone = (allCount == list.liveDatas.Count);
        allDoneImage.enabled = allDone;
        allTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DAILY_MISSION_ALL_CLEAR);
        allCountText.text = (allDone ? string.Empty : (allCount + "/" + list.liveDatas.Count));
        allRewardText.text = ((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.daily_mission_all_clear).value).ToString();

        // Only the call from Start opens the panel, and only while some mission is unfinished.
        if (isInit && allDone == false)
        {
            StartCoroutine(Show());
        }

        int count = GameObjectSingleton<DataManager>.Instance.UserData.missionResetCount;
        int max = (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.daily_mission_reset).value;
        resetBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DAILY_MISSION_RESET) + " (" + count + "/" + max + ")";
        // The reset button appears only when all missions are done and fewer than the configured
        // maximum resets have been used. Its label shows them as used/max.
        resetButton.SetActive(allDone && count < max);
    }

    private IEnumerator Show()
    {
        isMoving = true;

        Vector2 anchoredPos = rectTransform.anchoredPosition;
        Vector3 angle = arrowTransform.localEulerAngles;

        float duration = 0.25f;
        float acc = 0;

        // Lerps from the fixed closed pose, not the current one, using unscaled time so it runs
        // while the time scale is 0. Example: after a 0.1 s frame t is 0.4, giving x 127.4 and an
        // arrow angle of 108.
        while (acc < duration)
        {
            acc += Time.unscaledDeltaTime;
            // The clamp makes the last frame land exactly on the open pose and ends the loop.
            if (acc > duration)
                acc = duration;

            anchoredPos.x = Mathf.Lerp(closedPosX, openedPosX, acc / duration);
            angle.z = Mathf.Lerp(closedAngleZ, openedAngleZ, acc / duration);

            rectTransform.anchoredPosition = anchoredPos;
            arrowTransform.localEulerAngles = angle;

            yield return new WaitForEndOfFrame();
        }

        // isShow flips only once the slide has completed.
        isMoving = false;
        isShow = true;
    }

    private IEnumerator Hide()
    {
        isMoving = true;

        Vector2 anchoredPos = rectTransform.anchoredPosition;
        Vector3 angle = arrowTransform.localEulerAngles;

        float duration = 0.25f;
        float acc = 0;

        while (acc < duration)
        {
            acc += Time.unscaledDeltaTime;
            if (acc > duration)
                acc = duration;

            // Mirror of Show: from the open pose to the closed one over the same 0.25 s.
            anchoredPos.x = Mathf.Lerp(openedPosX, closedPosX, acc / duration);
            angle.z = Mathf.Lerp(openedAngleZ, closedAngleZ, acc / duration);

            rectTransform.anchoredPosition = anchoredPos;
            arrowTransform.localEulerAngles = angle;

            yield return new WaitForEndOfFrame();
        }

        isMoving = false;
        isShow = false;
    }
}

/*
 * Drives the daily PvP challenge tab: it shows the player's own card, fetches opponents from the
 * network into a scrolling list, tracks a per-day battle allowance, and counts down to the next
 * midnight every frame. Refresh is the entry point, and it uses stored day stamps to decide
 * whether to regenerate opponents and whether to reset the allowance. Watching a reward ad forces
 * a new opponent list through the same UpdateChallengeList path, which chains a user request and a
 * matching-list request before rebuilding the rows.
 */
using Com.Talviza.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIBattleChallenge : MonoBehaviour
{
    [SerializeField] private Text guideText;

    [SerializeField] private Text timeTitleText;
    [SerializeField] private Text timeText;

    [SerializeField] private Text countTitleText;
    [SerializeField] private Text countText;

    [SerializeField] private Text refreshOpponentBtnText;
    [SerializeField] private Text updateBtnText;

    [SerializeField] private UIBattleUserItem myInfo;
    [SerializeField] private ScrollRect listScrollRect;
    [SerializeField] private GameObject listItemPrefab;

    private NTUser[] matchingList;

    private UEListContainer listContainer;

    public void Refresh()
    {
        if (NetworkManager.User != null && NetworkManager.User.uid != null)
        {
            myInfo.Data = NetworkManager.User;
        }

        // Asks for a fresh matching list only when the stored matching day differs from today, so
        // the first visit of a day regenerates opponents and later visits reuse them.
        UpdateChallengeList(GameObjectSingleton<DataManager>.Instance.UserData.lastPvPMathingDay != CommonUtils.TodayCount);

        // On the first refresh of a new day the allowance resets to the configured maximum and the
        // day is stamped, so later refreshes that day keep the spent count.
        if (GameObjectSingleton<DataManager>.Instance.UserData.lastBattleCountDay != CommonUtils.TodayCount)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.battleCount = (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.battle_max_count).value;
            GameObjectSingleton<DataManager>.Instance.UserData.lastBattleCountDay = CommonUtils.TodayCount;
        }

        int bcount = (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.battle_max_count).value;

        // Shows remaining against maximum, e.g. a stored count of 3 with a configured maximum of 5
        // reads "3 / 5".
        countText.text = GameObjectSingleton<DataManager>.Instance.UserData.battleCount + " / " + bcount;


        timeTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_CHALLENGE_REMAIN_TIME);
        countTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_CHALLENGE_BATTLE_COUNT);

        refreshOpponentBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_ENEMY_REFRESH);
        updateBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_UPDATE);

        guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_MSG_DECK_DESC);
    }

    /// <summary>
    /// 탭 오픈 시 데이터 갱신
    /// </summary>
    public void UpdateData()
    {
        Refresh();
    }

    public void OnClickRefreshMatching()
    {
        // A new opponent list costs one rewarded video; when none is ready, the request is logged
        // as unfilled and a notice popup is shown instead.
        if (GameObjectSingleton<AdmobManager>.Instance.CheckRewardBasedVideo())
        {
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.PVP, true);
            GameObjectSingleton<AdmobManager>.Instance.PlayReward((success) =>
            {
                if (success)
                {
                    AnalyticsManager.ExitAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.PVP, success);
                    // Only a completed ad forces a refreshed opponent list, credits the ad to
                    // missions and bumps the persisted ad counter.
                    UpdateChallengeList(true);
                    GameObjectSingleton<MissionManager>.Instance.ShowAd();

                    GameObjectSingleton<DataManager>.Instance.UserData.rewardAd++;
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();
                }
                else
                {
                    string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                    string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_REWARD_AD);
                    string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                    MessagePop.ShowPopup(title, message, ok);
                }
            });
        }
        else
        {
            AnalyticsManager.RequestShowAd(ADType.REWARD, ADRewardType.ETC, ADPlacement.PVP, false);
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_NO_AD);
            string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, message, ok);
        }
    }

    public void OnClickUpdateDeck()
    {
        GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(true, (updated) =>
        {
            LoadingPop.HidePopup();
            if (NetworkManager.User != null && NetworkManager.User.uid != null)
            {
                myInfo.Data = NetworkManager.User;
            }
        });
    }

    /// <summary>
    /// Clears the current rows and shows a loading popup. It then requests the user by network uid,
    /// falling back to the stored sid, and inside that callback requests the matching list with the
    /// given refresh flag. The day stamp is saved only for a non-empty list, so an empty or null
    /// answer makes the next Refresh ask again.
    /// </summary>
    private void UpdateChallengeList(bool refresh)
    {
        if (listContainer != null)
            listContainer.ClearList();

        LoadingPop.ShowPopup();
        GameObjectSingleton<NetworkManager>.Instance.RequestUser(NetworkManager.User != null ? NetworkManager.User.uid : GameObjectSingleton<DataManager>.Instance.UserData.sid, (user) =>
        {
            GameObjectSingleton<NetworkManager>.Instance.RequestMatchingList(refresh, (matchList) =>
            {
                LoadingPop.HidePopup();
                if (NetworkManager.User != null && NetworkManager.User.uid != null)
                {
                    myInfo.Data = NetworkManager.User;
                }

                if (matchList != null && matchList.Length > 0)
                {
                    GameObjectSingleton<DataManager>.Instance.UserData.lastPvPMathingDay = CommonUtils.TodayCount;
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();

                    InitBattleList(new List<NTUser>(matchList));
                }
            });
        });
    }

    /// <summary>
    /// 리스트 초기화
    /// </summary>
    private void InitBattleList(List<NTUser> matchingList)
    {
        // Orders opponents by ascending rank value, e.g. ranks 12, 3, 7 become 3, 7, 12.
        matchingList.Sort((d1, d2) => d1.rank.CompareTo(d2.rank));

        // Reuses the container already on the scroll content, adding one only the first time.
        listContainer = listScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (listContainer == null)
        {
            listContainer = listScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }

        listContainer.ClearList();

        // Row index maps to the sorted list, so each prefab instance must carry a
        // UIBattleUserItem.
        listContainer.InitListData(listItemPrefab, matchingList.Count, 1, 10f, listScrollRect, (int index, UEListComponent item) =>
        {
            (item as UIBattleUserItem).Data = matchingList[index];
        });
    }

    protected void Update()
    {
        // Counts down to the next midnight of GameManager.Now: at 21:15:30 the reset is 00:00 of
        // the next day, the span is 2:44:30, and the text reads "02:44:30".
        DateTime now = GameManager.Now;
        DateTime resetTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0).AddDays(1);
        var timeSpan = resetTime - now;
        timeText.text = timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
    }
}

/*
 * Drives the reward features through the main screen: the daily login reward, the timed reward and
 * its ad-doubled payout, daily missions with their all-clear bonus and ad re-roll, and coupon
 * codes answered by the coupon server. Each test starts from GameRun.ToMain, where mission rewards
 * are first marked done so they cannot move the dia being measured; Start can then swap in a
 * chosen mission set. Amounts are checked on data read back from PlayerPrefs and on popup text in
 * the screen dump.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The reward jobs (login reward, timed reward, daily missions, coupons), driven through the start's scenes.
public class RewardTests
{
    private static DataManager Data => GameObjectSingleton<DataManager>.Instance;

    /// <summary>
    /// Both readers parse the persisted JSON, so the checks prove that each payout was saved, not
    /// just applied in memory.
    /// </summary>
    private static UserData SavedUser() => JsonHelper.FromJson<UserData>(PlayerPrefs.GetString("UserData", ""));

    private static DailyMissionList SavedMissions() => JsonHelper.FromJson<DailyMissionList>(PlayerPrefs.GetString("DailyMissionList", ""));

    private static string Text(Localize id) => ": " + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(id);

    // The main screen; today's missions are set to the given ones, or counted done so that none pays into the dia.
    private static string Start(params int[] missions)
    {
        // ToMain returns the data directory so a later ToMain(dataDir) can restart on the same
        // saved state.
        string dataDir = GameRun.ToMain();
        GameRun.FinishTodaysMissions();
        // With no ids, the finished missions stay in place and none of them can pay.
        if (missions.Length > 0)
        {
            Missions(missions);
        }
        return dataDir;
    }

    private static void Missions(params int[] ids)
    {
        // Replaces today's list with fresh live data built from each id's metadata and clears
        // allClearRewarded so the all-clear bonus can be paid again.
        Data.DailyMissionList.liveDatas = new List<DailyMissionLiveData>();
        foreach (int id in ids)
        {
            Data.DailyMissionList.liveDatas.Add(new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(m => m.id == id)));
        }
        Data.DailyMissionList.allClearRewarded = false;
    }

    // Enters a code in the coupon popup of the settings; returns the screen with the answer.
    private static string Coupon(string code)
    {
        // "type" enters the code into the input field; the four-second wait gives the coupon
        // server's answer time to arrive and open a popup.
        GameRun.Do("tap SettingPop.OnClickCoupon", "wait 1", "type " + code, "tap CouponInputPop.OnClickCoupon", "wait 4");
        return GameRun.Show();
    }

    [Fact]
    public void LoginRewardPaysTheDayOnceADay()
    {
        Start();
        int dia = Data.UserData.dia;
        GameRun.Do("tap UITop.OnClickLoginReward", "wait 1");
        Assert.Contains("messageText" + Text(Localize.MSG_LOGIN_REWARD), GameRun.Show());
        // A second tap on the same day opens no MessagePop, so the day is paid only once.
        GameRun.Do("tap MessagePop.OnClickButton1", "tap LoginRewardPop.Hide", "wait 1", "tap UITop.OnClickLoginReward", "wait 1");

        Assert.DoesNotContain("MessagePop", GameRun.Show());
        Assert.Equal(dia + 50, SavedUser().dia);
        Assert.Equal(1, SavedUser().loginDay);

        // The next day pays day 2's hero points.
        GameRun.Do("tap LoginRewardPop.Hide", "wait 1");
        // Moving the last login one day back makes the next tap count as a new day.
        Data.UserData.lastLoginDay--;
        long heroP = Data.UserData.heroP;
        GameRun.Do("tap UITop.OnClickLoginReward", "wait 1");
        Assert.Equal(heroP + 100, SavedUser().heroP);
        Assert.Equal(2, SavedUser().loginDay);
    }

    [Fact]
    public void LoginRewardPaysAHeroOnTheLastDayAndNothingAfter()
    {
        Start();
        Data.UserData.loginDay = 6;
        // Yesterday's login with loginDay at 6 makes this tap pay the last day, a Ranger hero
        // (metaId 10431) added exactly once.
        Data.UserData.lastLoginDay = CommonUtils.TodayCount - 1;
        GameRun.Do("tap UITop.OnClickLoginReward", "wait 1");
        Assert.Contains("HeroPop(Clone)/nameText: Ranger", GameRun.Show());
        Assert.Single(Data.HeroLiveDatas.FindAll(h => h.metaId == 10431));

        // A further day back after the last day pays nothing: no popup appears and dia stays the
        // same.
        Data.UserData.lastLoginDay--;
        int dia = Data.UserData.dia;
        GameRun.Do("tap MessagePop.OnClickButton1", "tap LoginRewardPop.Hide", "wait 1", "tap UITop.OnClickLoginReward", "wait 1");
        Assert.DoesNotContain("MessagePop", GameRun.Show());
        Assert.Equal(dia, Data.UserData.dia);
    }

    [Fact]
    public void TimedRewardPaysWhenDueAndFiveTimesAfterAnAd()
    {
        Start();
        int dia = Data.UserData.dia;
        GameRun.Do("tap UITimeReward.OnClickReward", "wait 1");
        // Just after the start the reward is not due, so the tap opens nothing and only the next
        // amount of 5 is shown.
        Assert.DoesNotContain("TimeRewardPop", GameRun.Show());
        Assert.Contains("nextRewardObject/nextRewardText: 5", GameRun.Show());

        // The timer is set just short of due and then advanced by waiting, so the reward becomes
        // claimable.
        Data.UserData.timeReward.currentTime = 59;
        GameRun.Do("wait 2");
        Assert.Contains("timeReward/rewardObject/rewardText: 5", GameRun.Show());
        GameRun.Do("tap UITimeReward.OnClickReward", "wait 1");
        Assert.Contains("TimeRewardPop(Clone)/messageText: You earned 5 diamonds.", GameRun.Show());
        GameRun.Do("tap TimeRewardPop.OnClickButton", "wait 1");
        Assert.Equal(dia + 5, SavedUser().dia);
        // Claiming moves the reward level from 1 to 2.
        Assert.Equal(2, SavedUser().timeReward.currentLv);

        Data.UserData.timeReward.currentTime = 180;
        // The double button plays an ad and pays five times the level-2 reward: dia rises by 50
        // and the level goes to 3, whose next reward is 15.
        GameRun.Do("wait 1", "tap UITimeReward.OnClickReward", "wait 1", "tap TimeRewardPop.OnClickButtonDouble", "wait 3");
        Assert.Equal(dia + 5 + 50, SavedUser().dia);
        Assert.Equal(3, SavedUser().timeReward.currentLv);
        Assert.Contains("nextRewardObject/nextRewardText: 15", GameRun.Show());
        Assert.DoesNotContain("rewardObject/rewardText", GameRun.Show());
    }

    [Fact]
    public void DailyMissionsPayEachAndTheAllClearOnce()
    {
        Start(170001, 170002, 170009);
        Data.UserData.Gold = new BigNumber(1e8);
        Data.UserData.heroP = 100000;
        int dia = Data.UserData.dia;
        // Upgrading a hero by 10 and force-upgrading it by 10 completes two of the three missions,
        // paying 10 and 20 dia.
        GameRun.Do("tap UIHeroItem.OnClickUpgrade10", "tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickForce10", "tap UIHeroDetail.OnClickClose", "wait 1");
        Assert.Equal(dia + 10 + 20, Data.UserData.dia);
        Assert.Contains("allCountText: 2/3", GameRun.Show());

        GameRun.Do("tap UITabContents.OnClickTab 1", "tap UIQuestItem.OnClickUpgrade10", "tap UIQuestItem.OnClickUpgrade10", "wait 1");
        // Two quest upgrades of 10 complete the third mission, paying 10, and the all-clear then
        // pays 50 once, after which the count text is hidden.
        Assert.Equal(dia + 10 + 20 + 10 + 50, SavedUser().dia);
        Assert.True(SavedMissions().allClearRewarded);
        Assert.DoesNotContain("allCountText", GameRun.Show());
    }

    [Fact]
    public void DailyMissionsRerollByAdWhenAllAreDone()
    {
        Start(170001, 170002, 170009);
        // Calling MissionManager directly advances mission progress without going through the UI;
        // with only two of the three done, no reset button appears.
        GameRun.Do("tap MissionManager.HeroLevelUp 10", "tap MissionManager.HeroForceLevelUp 3");
        Assert.DoesNotContain("resetBtnText", GameRun.Show());
        GameRun.Do("tap MissionManager.QuestUp 10");
        Assert.Contains("resetButton/resetBtnText: Reset (0/3)", GameRun.Show());
        // Resetting spends one of three re-rolls and restarts every mission at 0.
        GameRun.Do("tap UIDailyMission.OnClickReset", "wait 3");
        Assert.Equal(1, SavedUser().missionResetCount);
        Assert.All(SavedMissions().liveDatas, m => Assert.Equal(0, m.currentValue));
        Assert.DoesNotContain("resetBtnText", GameRun.Show());

        // With no re-roll left the button stays hidden when all are done.
        Data.UserData.missionResetCount = 3;
        Missions(170001, 170002, 170009);
        GameRun.Do("tap MissionManager.HeroLevelUp 10", "tap MissionManager.HeroForceLevelUp 3", "tap MissionManager.QuestUp 10");
        Assert.DoesNotContain("resetBtnText", GameRun.Show());
    }

    [Fact]
    public void DailyMissionPanelTogglesAndANewDayRerollsIt()
    {
        string dataDir = Start();
        var panel = UIMain.Instance.GetComponentInChildren<UIDailyMission>().GetComponent<RectTransform>();
        GameRun.Do("tap UIDailyMission.OnClickToggle", "wait 1");
        // Each toggle slides the panel, first to x 209 and then back to 5.
        Assert.Equal(209f, panel.anchoredPosition.x);
        GameRun.Do("tap UIDailyMission.OnClickToggle", "wait 1");
        Assert.Equal(5f, panel.anchoredPosition.x);

        Data.DailyMissionList.todayCount--;
        // Both changes are saved because the restart below loads the game from the persisted data.
        Data.SaveDailyMissionList();
        Data.UserData.missionResetCount = 2;
        Data.SaveUserData();
        GameRun.ToMain(dataDir);
        // Seeing yesterday's count, the restart re-rolls the missions for today, leaves none
        // cleared, and sets missionResetCount back to 0.
        Assert.Equal(CommonUtils.TodayCount, SavedMissions().todayCount);
        Assert.All(SavedMissions().liveDatas, m => Assert.False(m.clear));
        Assert.Equal(0, SavedUser().missionResetCount);
    }

    [Fact]
    public void CouponPaysTheServersRewardsOnce()
    {
        Start();
        int dia = Data.UserData.dia;
        int key = Data.UserData.key;
        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        // WHSTART pays in two popups: an image message for 300 dia, then a message for 3 keys.
        Assert.Contains("ImageMessagePop(Clone)/messageText: Coupon reward: 300 diamonds.", Coupon("WHSTART"));
        GameRun.Do("tap ImageMessagePop.OnClickButton1", "wait 1");
        Assert.Contains("MessagePop(Clone)/messageText: Coupon reward: 3 keys.", GameRun.Show());
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 1");
        Assert.Equal(dia + 300, SavedUser().dia);
        Assert.Equal(key + 3, SavedUser().key);

        // Using the same code a second time gets the already-used message and pays nothing more.
        Assert.Contains("messageText" + Text(Localize.MSG_COUPON_ALREADY_USE), Coupon("WHSTART"));
        Assert.Equal(dia + 300, SavedUser().dia);
    }

    [Fact]
    public void CouponPaysHeroPointsAndEveryGem()
    {
        Start();
        long heroP = Data.UserData.heroP;
        int[] gems = Data.UserData.gemList.ConvertAll(g => g.amount).ToArray();
        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        Assert.Contains("messageText: Coupon reward: 50 hero points.", Coupon("WHHP50"));
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 1");
        Coupon("WHGEM10");

        Assert.Equal(heroP + 50, SavedUser().heroP);
        // Checking that gems is not empty keeps the element-wise comparison below from passing on
        // two empty lists.
        Assert.NotEmpty(gems);
        Assert.Equal(System.Array.ConvertAll(gems, a => a + 10), SavedUser().gemList.ConvertAll(g => g.amount).ToArray());
    }

    [Fact]
    public void CouponRefusalsShowTheirMessages()
    {
        Start();
        int dia = Data.UserData.dia;
        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        // An empty code and an unknown code both get the not-exist message, and an expired code
        // gets its own message.
        foreach (var (code, message) in new[] { ("", Localize.MSG_COUPON_NOT_EXIST), ("WHNOPE", Localize.MSG_COUPON_NOT_EXIST), ("WHOLD", Localize.MSG_COUPON_EXPIRED) })
        {
            Assert.Contains("MessagePop(Clone)/messageText" + Text(message), Coupon(code));
            GameRun.Do("tap MessagePop.OnClickButton1", "wait 1");
        }
        // The coupon server can't be reached.
        typeof(NetworkManager).GetField("couponURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameObjectSingleton<NetworkManager>.Instance, "http://127.0.0.1:1/coupons");
        // An unreachable server falls back to the not-exist message, and no dia is paid.
        Assert.Contains("MessagePop(Clone)/messageText" + Text(Localize.MSG_COUPON_NOT_EXIST), Coupon("WHSTART"));
        Assert.Equal(dia, SavedUser().dia);
    }
}

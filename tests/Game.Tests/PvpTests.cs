/*
 * Drives the battle tab against the in-process game server: opponents, deck upload, a fought and
 * posted battle, ranking, records, the season reward and the refusals. OpenBattleTab is the shared
 * start: a new main screen, maxStage raised to 10 and the game clock set to 12:30 UTC before the
 * tab opens. Environment switches are cleared in finally blocks, because the process and the
 * server it hosts stay up across tests.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The battle tab against the game server stand-in. Every run signs in as the same server user (the OS account), so
// the tests compare before and after rather than totals.
public class PvpTests
{
    /// <summary>
    /// The live UserData of the current run. Each ToMain gives a new one, so tests read it after
    /// booting.
    /// </summary>
    private static UserData User => GameObjectSingleton<DataManager>.Instance.UserData;

    // The main screen of a player past the battle tab's stage, the game's clock at a playable hour, on the battle tab.
    private static string OpenBattleTab()
    {
        GameRun.ToMain();
        User.maxStage = 10;
        ClockAt(12);
        return GameRun.Do("tap UITabContents.OnClickTab 3", "wait 2", "show");
    }

    /// <summary>
    /// Today's UTC date at the given hour plus 30 minutes, in Unix milliseconds. ClockAt(0) gives
    /// 00:30, inside the 00:00-01:00 update window, and ClockAt(12) gives 12:30.
    /// </summary>
    private static void ClockAt(int utcHour)
    {
        GameManager.SetServerTime(new DateTimeOffset(DateTime.UtcNow.Date.AddHours(utcHour).AddMinutes(30)).ToUnixTimeMilliseconds());
    }

    /// <summary>
    /// Opening the tab with no cached server user must fetch one. The tab then shows 5 of 5
    /// battles, the player's name and three rivals, records today as the matching day, and raises
    /// no popup.
    /// </summary>
    [Fact]
    public void BattleTabShowsTodaysOpponents()
    {
        GameRun.ToMain();
        User.maxStage = 10;
        ClockAt(12);
        typeof(NetworkManager).GetField("user", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null); // not yet had from the server
        string screen = GameRun.Do("tap UITabContents.OnClickTab 3", "wait 2", "show");

        Assert.Contains("challengeTab/countText: 5 / 5", screen);
        Assert.Contains("challengeTab/myInfo/nameText: " + User.userName, screen);
        for (int i = 1; i <= 3; i++)
        {
            Assert.Contains("UIBattleUserItem(Clone)/nameText: Rival " + i, screen);
        }
        Assert.Equal(CommonUtils.TodayCount, User.lastPvPMathingDay);
        Assert.False(UEPopup.HasPopup);
    }

    [Fact]
    public void RewardedAdRefreshesTheOpponents()
    {
        OpenBattleTab();
        // The ad count before the refresh. Watching the ad must raise it by exactly one.
        long ads = User.rewardAd;

        string screen = GameRun.Do("tap UIBattleChallenge.OnClickRefreshMatching", "wait 3", "show");

        Assert.Contains("[AdMob] showing an ad", screen);
        Assert.Contains("UIBattleUserItem(Clone)/nameText: Rival 1", screen);
        Assert.Equal(ads + 1, User.rewardAd);
    }

    [Fact]
    public void UpdateDeckUploadsTheLiveHeroes()
    {
        OpenBattleTab();
        HeroLiveData hero = GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Find(h => h.state == HeroState.LIVE);
        // Forced after the tab opened, so only the deck upload can put +4 on the server's copy of
        // the deck.
        hero.ForceUp(4);

        string screen = GameRun.Do("tap UIBattleChallenge.OnClickUpdateDeck", "wait 2", "show");

        Assert.Contains("challengeTab/myInfo/deckSlots0/forcedlevelText: +4", screen);
        Assert.Equal(4, NetworkManager.User.deck.Find(deck => deck.hid == hero.metaId).level);
    }

    [Fact]
    public void BattleIsFoughtPostedAndShown()
    {
        OpenBattleTab();
        // Raising every hero by ten levels makes the battle, run out over 30 more seconds, end in
        // the win the checks below expect.
        GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.ForEach(hero => hero.ForceUp(10));
        int points = User.battleP;

        string fight = GameRun.Do("tap UIBattleUserItem#1.OnClickChallenge", "wait 5", "show");

        Assert.Equal(PlayMode.PVP, GameObjectSingleton<GameManager>.Instance.CurrentPlayMode);
        Assert.Contains("top/stageText: 02:5", fight);
        Assert.Matches("battleInfo/opponentNameText: Rival \\d", fight);
        Assert.Matches("battleInfo/opponentTeamInfos0/forcedlevelText: \\+\\d", fight);
        Assert.Matches("battleInfo/myTeamInfos0/percentText: [1-9]", fight);
        // Starting the fight takes one of the five daily battles.
        Assert.Equal(4, User.battleCount);

        string result = GameRun.Do("wait 30", "show");

        Assert.Contains("PvpResultPop(Clone)/rewardText: +10", result);
        Assert.DoesNotContain("battleInfo/", result);
        // A win adds 10 battle points, matching the +10 on the result popup.
        Assert.Equal(points + 10, User.battleP);
        Assert.Equal(1, User.acculatePvPWin);
        Assert.DoesNotContain("PvpResultPop", GameRun.Do("tap PvpResultPop.OnClickExit", "wait 1", "show"));
        Assert.Equal(PlayMode.THEME, GameObjectSingleton<GameManager>.Instance.CurrentPlayMode);
    }

    /// <summary>
    /// Leaving after the prompt still uses a battle, but posts no result: points, wins and losses
    /// stay unchanged.
    /// </summary>
    [Fact]
    public void QuittingMidwayPostsNoResult()
    {
        OpenBattleTab();
        int points = User.battleP;

        string ask = GameRun.Do("tap UIBattleUserItem#1.OnClickChallenge", "wait 2", "tap UIBattleInfo.OnClickExit", "wait 0.5", "show");
        string after = GameRun.Do("tap MessagePop.OnClickButton1", "wait 5", "show");

        Assert.Contains("messageText: Leave the battle? It counts as used.", ask);
        Assert.Equal(PlayMode.THEME, GameObjectSingleton<GameManager>.Instance.CurrentPlayMode);
        Assert.DoesNotContain("battleInfo/", after);
        Assert.DoesNotContain("PvpResultPop", after);
        Assert.Equal(4, User.battleCount);
        Assert.Equal(points, User.battleP);
        Assert.Equal(0, User.acculatePvPWin + User.acculatePvPLost);
    }

    [Fact]
    public void RankingListsPlayersByPoints()
    {
        OpenBattleTab();
        // With 1000 points the player ranks first, so its row must come before any Rival row.
        User.battleP = 1000;

        string screen = GameRun.Do("tap UIBattleContent.OnClickTab 1", "wait 2", "show");

        Assert.Equal(1, NetworkManager.User.rank);
        Assert.Contains("rankingTab/myInfo/meText: Me", screen);
        // The newline makes the match the exact own name. The range requires the row to exist and
        // to sit before the first rival.
        Assert.InRange(screen.IndexOf("UIBattleRankingItem(Clone)/nameText: " + User.userName + "\n"), 0, screen.IndexOf("UIBattleRankingItem(Clone)/nameText: Rival"));
    }

    [Fact]
    public void RecordListsTheLastBattleFirst()
    {
        OpenBattleTab();
        NetworkManager network = GameObjectSingleton<NetworkManager>.Instance;
        // The battle is requested and reported straight through NetworkManager, passing the
        // offense uid to BattleResult, so the newest record is an attack won against Rival 1.
        network.RequestBattle(new NTUser { uid = "rival1" }, battle => network.BattleResult(battle, battle.offenseUid, null));

        string screen = GameRun.Do("wait 1", "tap UIBattleContent.OnClickTab 2", "wait 2", "show");

        Match first = Regex.Match(screen, "UIBattleRecordItem\\(Clone\\)/nameText: (.*)\n.*typeText: (.*)\n.*resultText: (.*)\n");
        Assert.Equal("Rival 1", first.Groups[1].Value);
        Assert.Equal("Attack", first.Groups[2].Value);
        Assert.Equal("Victory", first.Groups[3].Value);
    }

    /// <summary>
    /// With no ended season the reward tab shows dashes. After a 60-second season, rank 1 offers
    /// 500 dia. Claiming leaves 500 dia and 1500 battle points, and a second tap changes neither.
    /// </summary>
    [Fact]
    public void RankingRewardOfAnEndedSeasonIsClaimedOnce()
    {
        OpenBattleTab();
        string none = GameRun.Do("tap UIBattleContent.OnClickTab 3", "wait 2", "show");
        Assert.Contains("rewardTab/rewardDateText: -\n", none);
        Assert.Contains("rewardTab/rewardRankText: Rank -\n", none);

        User.battleP = 1000;
        // Only the requests made while this is set see the short season. Clearing it in finally
        // keeps it from reaching later tests.
        Environment.SetEnvironmentVariable("GAME_PVP_SEASON_SECONDS", "60");
        string ended;
        try
        {
            ended = GameRun.Do("tap UIBattleContent.OnClickTab 1", "wait 2", "tap UIBattleContent.OnClickTab 3", "wait 2", "show");
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_PVP_SEASON_SECONDS", null);
        }
        Assert.Contains("rewardTab/rewardRankText: Rank 1\n", ended);
        Assert.Contains("rewardTab/rewardDiaText: 500\n", ended);
        Assert.Contains("rewardTab/rewardBtnText: Claim", ended);

        string claimed = GameRun.Do("tap UIBattleRuleReward.OnClickGetBtn", "wait 2", "show", "tap UIBattleRuleReward.OnClickGetBtn", "wait 2");
        Assert.DoesNotContain("rewardTab/rewardBtnText", claimed);
        Assert.Equal(500, User.dia);
        Assert.Equal(1500, User.battleP);
        Assert.True(NetworkManager.User.rewards[0].rewarded);
    }

    /// <summary>
    /// Three refusals in turn: battles switched off at boot, stage below 10, and no network. The
    /// last one must not open the battle content.
    /// </summary>
    [Fact]
    public void BattleTabNeedsTheNetworkTheServerAndTheStage()
    {
        Environment.SetEnvironmentVariable("GAME_PVP_ENABLE", "false");
        try
        {
            GameRun.ToMain();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_PVP_ENABLE", null);
        }
        User.maxStage = 10;
        Assert.Contains("messageText: Battles are not open right now.", GameRun.Do("tap UITabContents.OnClickTab 3", "wait 1", "show"));

        GameRun.ToMain();
        Assert.Contains("messageText: Battles open once your best stage reaches 10.", GameRun.Do("tap UITabContents.OnClickTab 3", "wait 1", "show"));
        User.maxStage = 10;
        // Set after the stage is raised, so the next tap gets past the stage check to the network
        // check.
        Application.offline = true;
        string offline = GameRun.Do("tap MessagePop.OnClickButton1", "tap UITabContents.OnClickTab 3", "wait 1", "show");

        Assert.Contains("messageText: This needs a network connection.", offline);
        Assert.DoesNotContain("UIBattleContent", offline);
    }

    /// <summary>
    /// With no battles left the challenge is refused. At 00:30 UTC it is refused for the daily
    /// update, leaving the play mode and all five battles unchanged.
    /// </summary>
    [Fact]
    public void ChallengeIsRefusedWithNoBattlesLeftAndDuringTheDailyUpdate()
    {
        OpenBattleTab();
        User.battleCount = 0;
        Assert.Contains("messageText: No battles left today.", GameRun.Do("tap UIBattleUserItem#1.OnClickChallenge", "wait 2", "show"));

        User.battleCount = 5;
        ClockAt(0);
        string closed = GameRun.Do("tap MessagePop.OnClickButton1", "tap UIBattleUserItem#1.OnClickChallenge", "wait 2", "show");

        Assert.Contains("messageText: Battles are closed during the ranking update (00:00-01:00 UTC).", closed);
        Assert.Equal(PlayMode.THEME, GameObjectSingleton<GameManager>.Instance.CurrentPlayMode);
        Assert.Equal(5, User.battleCount);
    }
}

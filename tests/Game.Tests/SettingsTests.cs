/*
 * Covers settings switches, language, cloud save and load, the profile picture, the leaderboard,
 * guides, the tab bar, and the ad, notification and attribution services. These are checked
 * through screen dumps and the text GameRun.Do logs. Restarts use the data directory returned by
 * ToMain or Boot, so persisted settings can be seen coming back. Quit captures what the app prints
 * while quitting, which shows notifications reserved at exit. Static switches such as
 * PlayGamesPlatform.SignInRefused are restored in finally blocks so no later test inherits them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// Settings, profile, cloud save, leaderboard, guides, the tab bar and the background services through the start's scenes.
public class SettingsTests
{
    private static DataManager Data => GameObjectSingleton<DataManager>.Instance;

    /// <summary>
    /// Unlike the other test classes, no ": " prefix is added here; callers write the "messageText:
    /// " part themselves.
    /// </summary>
    private static string Text(Localize id) => GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(id);

    /// <summary>
    /// Reads a private GameObject field by reflection and returns its activeSelf; a misspelled
    /// field name makes GetField return null, so the call throws.
    /// </summary>
    private static bool Active(object owner, string field) =>
        ((GameObject)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner)).activeSelf;

    // The app quits as the start quits at the end of its input; returns what that printed.
    private static string Quit()
    {
        // Console output is redirected only around Quit, and the finally block restores the old
        // writer even if Quit throws.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            StandInDevice.Quit();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // Yes on the popup's question, then its answer.
    private static string Answer(string tap) => GameRun.Do(tap, "wait 1", "tap MessagePop.OnClickButton1", "wait 1");

    [Fact]
    public void SwitchesAreSavedAndAppliedAgainOnRestart()
    {
        string dir = GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        // Turning BGM off logs that the theme music stopped.
        Assert.Contains("music BGM_Theme_01 stopped", GameRun.Do("tap SettingPop.OnSwitchBGM false"));
        GameRun.Do("tap SettingPop.OnSwitchSFX false");
        // With SFX already off, this switch plays no button_click sound, and it also sets the
        // screen to never sleep.
        Assert.DoesNotContain("button_click", GameRun.Do("tap SettingPop.OnSwitchKeppScreen true"));
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        GameRun.Do("tap SettingPop.OnNotificaiton false");

        // Notifications switched off mean quitting reserves none.
        Assert.DoesNotContain("[Notifications]", Quit());
        // Booting on the same directory reloads the saved switches; the sleep timeout is applied
        // at boot and no music starts on the splash.
        GameRun.Boot(dir);
        SettingData saved = Data.SettingData;
        Assert.True(!saved.soundOnOff && !saved.sfxOnOff && saved.keepScreenOn && !saved.useNotificaiton);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.DoesNotContain("[Audio] music", GameRun.Do("tap UISplash.OnClickStart", "wait 3"));
        GameRun.Do("tap UITop.OnClickSetting", "wait 1", "tap SettingPop.OnSwitchKeppScreen false");
        // Switching keep-screen off returns the timeout to the system setting.
        Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
    }

    [Fact]
    public void LanguageChangesTheScreenAndIsKeptAcrossRestart()
    {
        string dir = GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickSetting", "wait 1", "tap SettingPop.OnClickLanguageKR true");
        string screen = GameRun.Show();
        Assert.Contains("SettingPop(Clone)/titleText: 설정\n", screen);
        Assert.Contains("UIMain/top/firstRebirthObj/firstRebirthText: 첫 환생 보너스\n", screen);

        // Quitting before the restart lets the language choice persist, so the main screen comes
        // back in KR.
        Quit();
        GameRun.ToMain(dir);
        Assert.Contains("UIMain/top/titleText: 초록 들판\n", GameRun.Show());
        GameRun.Do("tap UITop.OnClickSetting", "wait 1", "tap SettingPop.OnClickLanguageEN true");
        Assert.Contains("SettingPop(Clone)/titleText: Settings\n", GameRun.Show());
        Assert.Equal(Language.EN, Data.SettingData.language);
    }

    [Fact]
    public void CloudLoadRestoresWhatWasSaved()
    {
        string dir = GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        Answer("tap SettingPop.OnClickSave");
        Assert.Contains("messageText: " + Text(Localize.MSG_DATA_SAVE_SUCCESS), GameRun.Show());
        Assert.True(File.Exists(Path.Combine(dir, "savedgames", "WH_SAVE")));

        GameRun.Do("tap MessagePop.OnClickButton1", "tap UITabContents.OnClickTab 1", "wait 1", "tap UIQuestItem.OnClickUpgrade", "wait 1");
        // Key is changed without saving so the load below can be seen overwriting it; the quest
        // was upgraded from 1 to 2 after the save.
        Data.UserData.key = 3;
        Assert.Equal(2L, Data.QuestLiveDatas[0].level);

        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        Answer("tap SettingPop.OnClickLoad");
        Assert.Contains("messageText: " + Text(Localize.MSG_DATA_LOAD_SUCCESS), GameRun.Show());
        // Loading restores key 10 and quest level 1, updates NetworkManager.User, and rewrites the
        // quest data in PlayerPrefs.
        Assert.Equal(10, Data.UserData.key);
        Assert.Equal(1L, Data.QuestLiveDatas[0].level);
        Assert.Equal(10, NetworkManager.User.key);
        Assert.Contains("{\"id\":80001,\"level\":1,", PlayerPrefs.GetString("QuestLiveData", ""));
    }

    [Fact]
    public void CloudLoadWithNothingSavedShowsTheFailure()
    {
        GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        Answer("tap SettingPop.OnClickLoad");
        Assert.Contains("messageText: " + Text(Localize.MSG_DATA_LOAD_FAIL), GameRun.Show());
        // Loading with no cloud save fails and leaves key at 10.
        Assert.Equal(10, Data.UserData.key);
    }

    [Fact]
    public void ProfileShowsTheServerUserAndSendsTheNewPicture()
    {
        GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickProfile", "wait 1");
        string screen = GameRun.Show();
        Assert.Contains("ProfilePop(Clone)/nameText: " + NetworkManager.User.name + "\n", screen);
        // The stat name and its value are matched as two adjacent lines, so the value 5 is tied to
        // the hero-count stat.
        Assert.Contains("ProfileStatisticsItem(Clone)/nameText: " + Text(Localize.STAT_HERO_COUNT) + "\n"
            + "ProfilePop(Clone)/listScrollRect/m_Content/ProfileStatisticsItem(Clone)/valueText: 5\n", screen);
        Assert.Contains("ProfileHeroStatItem(Clone)/nameText: " + Text(Localize.STAT_ATK_UP) + "\n", screen);

        // Choosing thumb #1 sets hid 10121 on both the server user and the local user and closes
        // the picker.
        GameRun.Do("tap ProfilePop.OnClickChangeProfile", "wait 1", "tap ProfileThumbItem#1.OnClickThumb", "tap ProfilePicSelectPop.OnClickChange", "wait 1");
        Assert.Equal(10121, NetworkManager.User.hid);
        Assert.Equal(10121, Data.UserData.hid);
        Assert.DoesNotContain("ProfilePicSelectPop", GameRun.Show());
    }

    [Fact]
    public void RebirthReportsTheStageToTheLeaderboardShownOnTheHud()
    {
        GameRun.ToMain();
        Data.UserData.stage = 12;
        // A rebirth at stage 12 reports that stage, which puts this user at rank 1 on the HUD; the
        // ranking tap prints the list.
        GameRun.Do("tap UITop.OnClickRebirth", "wait 1", "tap RebirthPop.OnClickRebirthButton", "wait 5");
        Assert.Contains("UIMain/top/rankText: " + string.Format(Text(Localize.UI_TOP_RANKING), 1) + "\n", GameRun.Show());
        Assert.Contains("1. " + Social.localUser.id + " 12", GameRun.Do("tap UITop.OnClickRanking"));
    }

    [Fact]
    public void GuidesOpenAndCloseAndTheTickerScrollsTips()
    {
        GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickAttributeGuide", "wait 1");
        Assert.Contains("GuideAttributePop(Clone)/titleText: " + Text(Localize.UI_ATTR_GUIDE_TITLE), GameRun.Show());
        // At the starting stage the rebirth tap opens GuideRebirthPop with the low-level message
        // instead of RebirthPop.
        GameRun.Do("tap GuideAttributePop.OnClickOkay", "wait 1", "tap UITop.OnClickRebirth", "wait 1");
        string screen = GameRun.Show();
        Assert.DoesNotContain("GuideAttributePop", screen);
        Assert.Contains("GuideRebirthPop(Clone)/descText: " + Text(Localize.MSG_REBIRTH_LV_LOW), screen);
        // This Assert.Contains overload passes when at least one guide tip's English text is shown
        // on the ticker.
        Assert.Contains(GameObjectSingleton<MetaDataLoader>.Instance.GuideDatas, g => screen.Contains("UIMain/guide/prefab(Clone): " + g.en + "\n"));
    }

    [Fact]
    public void TabsOpenTheirContentsAndClearTheFirstVisitBadges()
    {
        GameRun.ToMain();
        var tabs = GameObjectSingleton<UITabContents>.Instance;
        // Both first-visit badges are active on a fresh start.
        Assert.True(Active(tabs, "goldGuideObj") && Active(tabs, "shopNewObj"));
        string log = GameRun.Do("tap UITabContents.OnClickTab 1", "wait 1");
        Assert.Contains("[Firebase] LogEvent open_tab tab=QUEST", log);
        Assert.Contains("UIQuestContent/", GameRun.Show());
        Assert.DoesNotContain("UIHeroContent/", GameRun.Show());
        Assert.False(Active(tabs, "goldGuideObj"));
        GameRun.Do("tap UITabContents.OnClickTab 6", "wait 1");
        Assert.False(Active(tabs, "shopNewObj"));
        // Opening the quest and shop tabs sets these flags, which hide the badges.
        Assert.True(Data.UserData.showQuestTap && Data.UserData.showNewPackage);
        GameRun.Do("tap UITabContents.OnClickTab 2", "wait 1");
        // The first visit to tab 2 opens the dungeon guide.
        Assert.Contains("GuideDungeonEnterPop(Clone)/contentText: " + Text(Localize.MSG_GUIDE_DUNGEON), GameRun.Show());
    }

    [Fact]
    public void BackgroundAdPausesTheGameReservingNotificationsThatResumeCancels()
    {
        GameRun.ToMain();
        Assert.Contains("Organic", GameObjectSingleton<AppsFlyerManager>.Instance.conversionData);
        // The reset handler is tapped directly, and it plays a rewarded ad while the game is in
        // the background.
        string log = GameRun.Do("tap UIDailyMission.OnClickReset", "wait 1");
        Assert.Contains("Analytics.CustomEvent ShowAD", log);
        Assert.Contains("[AppsFlyer] trackRichEvent ca_ad_rv_completed", log);
        // Notification 2 is reserved when the ad pauses the game and cancelled on resume; IndexOf
        // gives -1 if either line is missing, which fails this check.
        int reserved = log.IndexOf("[Notifications] SendCustom 2 in 03:00:00"), cancelled = log.IndexOf("[Notifications] CancelAll");
        Assert.True(reserved >= 0 && cancelled > reserved);
        string[] ids = Regex.Matches(log, @"SendCustom (\d+) ").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(ids.Length, ids.Distinct().Count()); // no notice replaces another
        // After the ad is shown, a new rewarded video is loaded; Substring throws if "showing an
        // ad" was never logged.
        Assert.Contains("[AdMob] rewarded video loaded", log.Substring(log.IndexOf("[AdMob] showing an ad")));
        Assert.Equal(1, Data.UserData.rewardAd);
        // Quitting then reserves notification 6 for two days later.
        Assert.Contains("[Notifications] SendCustom 6 in 2.00:00:00", Quit());
    }

    [Fact]
    public void ConversionDataOfANonOrganicInstallIsReportedOnTheVisit()
    {
        GameRun.Boot();
        // The conversion callback arrives before the splash tap, so the visit event reports a
        // non-organic install.
        GameObjectSingleton<AppsFlyerManager>.Instance.didReceiveConversionData("{\"af_status\":\"Non-organic\"}");
        Assert.Contains("user_visit isOrganic=False", GameRun.Do("tap UISplash.OnClickStart"));
    }

    [Fact]
    public void CloudSaveFailsSignedOutAndAsksForTheNetworkOffline()
    {
        string dir = GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickSetting", "wait 1");
        // Sign-in is refused only around the save, and the finally block clears the static switch
        // even if Answer throws.
        PlayGamesPlatform.SignInRefused = true;
        try
        {
            Answer("tap SettingPop.OnClickSave");
        }
        finally
        {
            PlayGamesPlatform.SignInRefused = false;
        }
        Assert.Contains("messageText: " + Text(Localize.MSG_DATA_SAVE_FAIL), GameRun.Show());
        // Offline, the save asks for the network and never writes WH_SAVE.
        Application.offline = true;
        GameRun.Do("tap MessagePop.OnClickButton1", "tap SettingPop.OnClickSave", "wait 1");
        Assert.Contains("messageText: " + Text(Localize.MSG_CHECK_NETWORK), GameRun.Show());
        Assert.False(File.Exists(Path.Combine(dir, "savedgames", "WH_SAVE")));
    }

    [Fact]
    public void RebirthGuideOpensByItselfAtTheRebirthStageOnlyBeforeTheFirstRebirth()
    {
        GameRun.ToMain();
        Data.UserData.stage = 9;
        // From stage 9, moving to the next theme opens the rebirth guide unasked while
        // rebirthCount is 0; once the count is 1, the same move opens nothing.
        GameObjectSingleton<GameManager>.Instance.MoveToNextTheme();
        GameRun.Do("wait 2");
        Assert.Contains("GuideRebirthPop(Clone)/titleText", GameRun.Show());
        GameRun.Do("tap GuideRebirthPop.OnClickOkay", "wait 1");
        Data.UserData.rebirthCount = 1;
        Data.UserData.stage = 9;
        GameObjectSingleton<GameManager>.Instance.MoveToNextTheme();
        GameRun.Do("wait 2");
        Assert.DoesNotContain("GuideRebirthPop", GameRun.Show());
    }

    [Fact]
    public void BattleTabStaysShutBelowItsStageAndTheOpenTabIsNotReopened()
    {
        GameRun.ToMain();
        GameRun.Do("tap UITabContents.OnClickTab 3", "wait 1");
        // Tab 3 is shut below stage 10: a message appears and the hero content stays open.
        Assert.Contains("messageText: " + string.Format(Text(Localize.MSG_BATTLE_BAN_STAGE), 10), GameRun.Show());
        Assert.Contains("UIHeroContent/", GameRun.Show());
        // Tapping tab 0, which is already open, only plays the disabled sound and logs no
        // open_tab.
        string log = GameRun.Do("tap MessagePop.OnClickButton1", "tap UITabContents.OnClickTab 0");
        Assert.Contains("button_disabled", log);
        Assert.DoesNotContain("open_tab", log);
    }
}

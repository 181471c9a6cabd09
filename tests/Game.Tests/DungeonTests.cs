/*
 * Drives the dungeon flow through the same GameRun commands as the core-loop tests. Open boots to
 * the main screen on a dungeon tab, Play enters a dungeon, and Result polls the screen until the
 * result popup appears. Each test then checks the keys spent, the gems paid, the daily mission,
 * the unlocking of the next dungeon and the DungeonLiveData JSON saved in PlayerPrefs. Private UI
 * parts are read by reflection on UIDungeonItem fields, found by searching the UI tree for the
 * item showing a given dungeon id.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The dungeon jobs, driven through the start's scenes as a player taps them.
public class DungeonTests
{
    private static DataManager Data => GameObjectSingleton<DataManager>.Instance;

    private static GameManager Game => GameObjectSingleton<GameManager>.Instance;

    /// <summary>
    /// Tabs here count from 0 while MetaData.tab counts from 1: tab 0 finds the dungeon with tab 1
    /// and index 1.
    /// </summary>
    private static DungeonLiveData First(int tab) => Data.DungeonLiveDatas.Find(d => d.MetaData.tab == tab + 1 && d.MetaData.index == 1);

    /// <summary>
    /// The total over every gem kind, so rewards of any kind count.
    /// </summary>
    private static int Gems() => Data.UserData.gemList.Sum(g => g.amount);

    /// <summary>
    /// Reads the save directly under its PlayerPrefs key rather than from the live list.
    /// </summary>
    private static DungeonLiveData[] Saved() => JsonHelper.ListFromJson<DungeonLiveData>(PlayerPrefs.GetString("DungeonLiveData", ""));

    private static string Text(Localize id) => GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(id);

    // Whether the given part (lockedObj, startBtnObj) of the list item showing that dungeon is shown.
    private static bool Shown(int id, string part)
    {
        UIDungeonItem item = Item(GameObjectSingleton<UIMain>.Instance.transform, id);
        // activeSelf reflects only the part's own flag, not whether its parents are shown.
        return ((GameObject)typeof(UIDungeonItem).GetField(part, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item)).activeSelf;
    }

    private static UIDungeonItem Item(Transform parent, int id)
    {
        // Depth-first search. A node matches only if it is a spawned UIDungeonItem clone showing
        // this id. The loop stops at the first match and returns null when no item shows the id.
        if (parent.name == "UIDungeonItem(Clone)" && parent.GetComponent<UIDungeonItem>().Data.id == id)
        {
            return parent.GetComponent<UIDungeonItem>();
        }
        UIDungeonItem found = null;
        for (int i = 0; i < parent.childCount && found == null; i++)
        {
            found = Item(parent.GetChild(i), id);
        }
        return found;
    }

    // The main screen on the given dungeon tab, the guide seen before, every hero enhanced `force` levels.
    private static void Open(int tab, int force = 0)
    {
        GameRun.ToMain();
        // Marked as already seen so the first-visit guide popup does not open over the list.
        // TabsAndTheFirstVisitGuide shows it does otherwise.
        Data.SettingData.showGuideDungeonEnter = false;
        Data.HeroLiveDatas.ForEach(h => h.ForceUp(force));
        GameRun.Do("tap UITabContents.OnClickTab 2", "tap UIDungeonContent.OnClickTab " + tab, "wait 1");
    }

    // Runs the game until a dungeon result pops up, for at most the given seconds; returns the screen then.
    private static string Result(int seconds)
    {
        // Polls once per game second for at most the given seconds. The screen is returned whether
        // or not the popup appeared, so the caller's assert decides.
        for (int i = 0; i < seconds && !GameRun.Show().Contains("DungeonResultPop"); i++)
        {
            GameRun.Do("wait 1");
        }
        return GameRun.Show();
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void ClearUnlocksTheNextPaysGemsAndCountsTheMission(int tab)
    {
        // Fifty force levels on every hero are what these tests use to make a clear likely within
        // the minute.
        Open(tab, 50);
        DungeonLiveData dungeon = First(tab);
        // Daily mission 170003 + tab, for example 170004 for tab 1, replaces the first daily
        // mission. It must be cleared by this tab's dungeon clear.
        Data.DailyMissionList.liveDatas[0] = new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(m => m.id == 170003 + tab));
        int keys = Data.UserData.key;
        HeroLiveData swordsman = Data.HeroLiveDatas.Find(h => h.metaId == 10001);
        swordsman.SkillLiveDatas[0].MetaData.def = 0.5f; // its level 25 skill raises its own defence
        swordsman.LevelUp(24);

        GameRun.Do("tap UIDungeonItem.OnClickPlay", "wait 3");
        Assert.Equal(PlayMode.DUNGEON, Game.CurrentPlayMode);
        // Inside a dungeon the hero's defence is expected to equal its force defence, with the
        // raised skill defence included.
        Assert.Equal((decimal)Data.GetHeroForceDef(swordsman), (decimal)Data.GetHeroDef(swordsman));
        Assert.NotEmpty(ThemeManager.Instance.Monsters);
        Assert.Contains("clearRewardTransform/rewardPrefab(Clone): X", Result(60));
        GameRun.Do("tap DungeonResultPop.OnClickExit", "wait 2");

        Assert.Equal(PlayMode.THEME, Game.CurrentPlayMode);
        // Entering costs the dungeon's key price exactly once.
        Assert.Equal(keys - dungeon.MetaData.key, Data.UserData.key);
        Assert.True(Data.UserData.gemList.Find(g => (int)g.gem == dungeon.MetaData.reward1).amount >= dungeon.MetaData.rewardMin);
        Assert.True(Data.DailyMissionList.liveDatas[0].clear);
        // The next dungeon id is unlocked both on screen (lock hidden, start button shown) and in
        // the save.
        Assert.False(Shown(dungeon.id + 1, "lockedObj"));
        Assert.True(Shown(dungeon.id + 1, "startBtnObj"));
        Assert.True(Saved().First(d => d.id == dungeon.id).clear);
        Assert.False(Saved().First(d => d.id == dungeon.id + 1).locked);
    }

    [Theory]
    [InlineData(0, 5)]  // the time runs out
    [InlineData(1, 60)] // sudden death: the swordsman alone falls long before the minute is up
    public void FailPaysOnlyTheSmallReward(int tab, int limit)
    {
        Open(tab);
        // Every hero except the swordsman is taken out, so the swordsman fights alone.
        Data.HeroLiveDatas.FindAll(h => h.metaId != 10001).ForEach(h => h.state = HeroState.NONE);
        DungeonLiveData dungeon = First(tab);
        // The time limit is changed on the dungeon's metadata. On tab 0, 5 seconds lets the time
        // run out. On tab 1 the swordsman falls well within 60 seconds.
        dungeon.MetaData.time = limit;

        GameRun.Do("tap UIDungeonItem.OnClickPlay");
        Assert.Contains("defeatRewardTransform/rewardPrefab(Clone): X1", Result(40));
        GameRun.Do("wait 2");

        Assert.Equal(PlayMode.THEME, Game.CurrentPlayMode);
        // A failed run leaves exactly two gems in total, the next dungeon stays locked in the
        // save, and this dungeon is not cleared.
        Assert.Equal(2, Gems());
        Assert.False(dungeon.clear);
        Assert.True(Saved().First(d => d.id == dungeon.id + 1).locked);
    }

    [Theory]
    [InlineData("tap DungeonResultPop.OnClickExit")]
    [InlineData("tap UITop.OnClickDungeonBack", "tap MessagePop.OnClickButton1")]
    [InlineData("key Escape", "tap MessagePop.OnClickButton1")]
    public void AutoRepeatSpendsAKeyAndEntersAgainUntilLeft(params string[] leave)
    {
        Open(0, 50);
        // Auto repeat is switched on after entering, and its start message must show.
        GameRun.Do("tap UIDungeonItem.OnClickPlay", "wait 3", "tap UITop.OnClickDungeonAutoOnOff true");
        Assert.Contains(Text(Localize.MSG_DUNGEON_AUTO_START), GameRun.Show());
        int keys = Data.UserData.key;

        // The first result counts down from 3. Four seconds later the game has re-entered: one
        // more key is spent and the result popup is gone.
        Assert.Contains("AutoText: " + string.Format(Text(Localize.UI_DUNGEON_AUTO_COUNTDOWN), 3), Result(60));
        GameRun.Do("wait 4");
        Assert.Equal(keys - 1, Data.UserData.key);
        Assert.Equal(PlayMode.DUNGEON, Game.CurrentPlayMode);
        Assert.DoesNotContain("DungeonResultPop", GameRun.Show());

        // The second result offers Exit. Leaving by any of the three routes switches auto off and
        // returns to the stage without spending another key.
        Assert.Contains("buttonText: " + Text(Localize.COMMON_BTN_EXIT), Result(60));
        GameRun.Do(leave);
        GameRun.Do("wait 5");
        Assert.False(Game.DungeonAutoPlay);
        Assert.Equal(PlayMode.THEME, Game.CurrentPlayMode);
        Assert.Equal(keys - 1, Data.UserData.key);
    }

    [Theory]
    [InlineData("tap UITop.OnClickDungeonBack")]
    [InlineData("key Escape")]
    public void LeavingEarlyPaysNothing(string back)
    {
        Open(0);
        // Backing out asks for confirmation before leaving.
        GameRun.Do("tap UIDungeonItem.OnClickPlay", "wait 3", back, "wait 1");
        Assert.Contains(Text(Localize.MSG_BACK_DUNGEON), GameRun.Show());

        // The 70-second wait outlasts a dungeon run, so a result popup or gems appearing
        // afterwards would mean the abandoned run still finished.
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 70");
        Assert.Equal(PlayMode.THEME, Game.CurrentPlayMode);
        Assert.DoesNotContain("DungeonResultPop", GameRun.Show());
        Assert.Equal(0, Gems());
        Assert.False(First(0).clear);
    }

    [Fact]
    public void TabsAndTheFirstVisitGuide()
    {
        string dir = GameRun.ToMain();
        GameRun.Do("tap UITabContents.OnClickTab 2", "wait 1");
        string screen = GameRun.Show();
        // The first visit to the dungeon tab shows the guide over the Extermination list.
        Assert.Contains("GuideDungeonEnterPop(Clone)/contentText: " + Text(Localize.MSG_GUIDE_DUNGEON), screen);
        Assert.Contains("nameText: Extermination I", screen);
        Assert.Contains("dungeon01TabEnableText: Extermination", screen);

        // No More dismisses the guide, and dungeon tab 2 lists only Boss Lair dungeons.
        GameRun.Do("tap GuideDungeonEnterPop.OnClickNoMore", "tap UIDungeonContent.OnClickTab 2", "wait 1");
        screen = GameRun.Show();
        Assert.Contains("nameText: Boss Lair I", screen);
        Assert.DoesNotContain("nameText: Extermination", screen);
        Assert.DoesNotContain("GuideDungeonEnterPop", screen);

        // Rebooting onto the same save must not show the guide again, so No More is kept in the
        // save.
        GameRun.ToMain(dir);
        GameRun.Do("tap UITabContents.OnClickTab 2", "wait 1");
        Assert.DoesNotContain("GuideDungeonEnterPop", GameRun.Show());
    }

    [Fact]
    public void NoEntryWithoutKeysOrWhileLocked()
    {
        Open(0);
        Data.UserData.key = 0;
        // With no keys, Play plays the disabled-button sound, nothing is entered and the key count
        // stays at zero.
        Assert.Contains("button_disabled", GameRun.Do("tap UIDungeonItem.OnClickPlay", "wait 3"));
        Assert.Equal(PlayMode.THEME, Game.CurrentPlayMode);
        Assert.Equal(0, Data.UserData.key);

        // Dungeon 50102, the second dungeon of the first tab, starts locked: its lock is shown and
        // its start button hidden.
        Assert.True(Shown(50102, "lockedObj"));
        Assert.False(Shown(50102, "startBtnObj"));
    }

    [Fact]
    public void AutoRepeatStopsWhenTheKeysRunOut()
    {
        Open(0, 50);
        // A single key pays for the first run only. After that run the result offers OK instead of
        // repeating, auto switches off and no keys are left.
        Data.UserData.key = 1;
        GameRun.Do("tap UIDungeonItem.OnClickPlay", "wait 3", "tap UITop.OnClickDungeonAutoOnOff true");

        Assert.Contains("buttonText: " + Text(Localize.COMMON_BTN_OK), Result(60));
        GameRun.Do("wait 5");
        Assert.False(Game.DungeonAutoPlay);
        Assert.Equal(PlayMode.THEME, Game.CurrentPlayMode);
        Assert.Equal(0, Data.UserData.key);
    }
}

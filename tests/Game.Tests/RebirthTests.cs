/*
 * Each test boots the game, sets stage, dia, levels or gems directly on DataManager's live data,
 * and then plays the taps a player would make. It checks three things: the values saved to
 * PlayerPrefs, the text of the screen dump from GameRun.Show, and files written under the data
 * directory. Rebirth is followed from its confirmation popup to the reset run it leaves behind.
 * Treasure buying and upgrading, and training bought with dia, are covered too, along with the
 * refusals when dia, gems or stage fall short.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Rebirth, treasures and training, driven through the start's scenes as a player taps them.
public class RebirthTests
{
    /// <summary>
    /// Every test reads and changes this one shared DataManager, so Start must run first in each
    /// test to give it a fresh game.
    /// </summary>
    private static DataManager Data => GameObjectSingleton<DataManager>.Instance;

    /// <summary>
    /// Reads back what was persisted under the "UserData" key rather than the live object, so the
    /// asserts prove that the save happened.
    /// </summary>
    private static UserData SavedUser() => JsonHelper.FromJson<UserData>(PlayerPrefs.GetString("UserData", ""));

    /// <summary>
    /// Uses the type's full name as the PlayerPrefs key and wraps the parsed items in a
    /// List&lt;T&gt; so the tests can call Find and TrueForAll on them.
    /// </summary>
    private static List<T> Saved<T>() => new List<T>(JsonHelper.ListFromJson<T>(PlayerPrefs.GetString(typeof(T).ToString(), "")));

    /// <summary>
    /// The screen dump prints each element as "path: text", so this ": " prefix makes a match land
    /// on a displayed value.
    /// </summary>
    private static string Text(Localize id) => ": " + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(id);

    /// <summary>
    /// Counts non-overlapping occurrences as the number of split pieces minus one; for example
    /// "a|b|a" split on "a" gives three pieces, so the count is 2.
    /// </summary>
    private static int Count(string text, string part) => text.Split(part).Length - 1;

    // The main screen opened at the given stage with the given dia; today's missions are done, so no mission reward
    // moves the dia.
    private static string Start(int stage, int dia)
    {
        // Boot returns the data directory, which tests use to find leaderboards.tsv and savedgames
        // files.
        string dataDir = GameRun.Boot();
        // Stage and dia are set before the splash is tapped, so the main screen opens with these
        // values.
        Data.UserData.stage = stage;
        Data.UserData.dia = dia;
        GameRun.FinishTodaysMissions();
        // The waits give scene loads and coroutines game time to finish before the next tap or
        // check.
        GameRun.Do("tap UISplash.OnClickStart", "wait 3", "tap UIIntro.OnClickSkip", "wait 5");
        return dataDir;
    }

    [Fact]
    public void RebirthPaysOutAndResetsTheRun()
    {
        string dataDir = Start(20, 0);
        // Gold, hero levels and quest levels are raised first so the saved data can show each one
        // being reset.
        Data.UserData.Gold = new BigNumber(1e8);
        Data.HeroLiveDatas.ForEach(h => h.level = 15);
        Data.QuestLiveDatas.ForEach(q => q.level = 5);
        int key = Data.UserData.key;
        GameRun.Do("tap UITop.OnClickRebirth", "wait 1");
        // Stage 20 offers 4 keys with no bonus, shown as "(+0)".
        Assert.Contains("keyRewardText: 4(+0)", GameRun.Show());
        GameRun.Do("tap RebirthPop.OnClickRebirthButton", "wait 4");

        UserData saved = SavedUser();
        Assert.Equal(key + 4, saved.key);
        Assert.Equal(200, saved.heroP);
        // The saved result shows gold dropping below 1000, stage returning to 1 while maxStage
        // keeps 20, rebirthCount becoming 1, and dia rising from 0 to 300 alongside the
        // first-rebirth message.
        Assert.True(saved.Gold < new BigNumber(1000));
        Assert.Equal(new[] { 1, 20, 2, 1, 300 }, new[] { saved.stage, saved.maxStage, saved.level, saved.rebirthCount, saved.dia });
        Assert.True(Saved<HeroLiveData>().TrueForAll(h => h.level == 1));
        // After the reset, quest 80001 is left at level 1 and every other quest at 0.
        Assert.True(Saved<QuestLiveData>().TrueForAll(q => q.level == (q.id == 80001 ? 1 : 0)));
        // The stage reached is written as a tab-separated field of the leaderboard file.
        Assert.Contains("\t20", File.ReadAllText(Path.Combine(dataDir, "leaderboards.tsv")));
        string screen = GameRun.Show();
        Assert.Contains("stageText: STAGE - 1", screen);
        Assert.Contains(Text(Localize.MSG_FIRST_REBIRTH_REWARD), screen);
        Assert.True(File.Exists(Path.Combine(dataDir, "savedgames", "WH_SAVE")));
    }

    [Fact]
    public void DoubleRebirthSpendsDiaForTwiceTheReward()
    {
        Start(20, 1000);
        // A count of 2 makes this a later rebirth, so the dia checked below moves only by the
        // double price.
        Data.UserData.rebirthCount = 2;
        int key = Data.UserData.key;
        GameRun.Do("tap UITop.OnClickRebirth", "wait 1", "tap RebirthPop.OnClickDoubleButton", "wait 4");

        UserData saved = SavedUser();
        Assert.Equal(1000 - Price.REBIRTH_DOUBLE, saved.dia);
        // Doubling gives key +8 and heroP 400, twice the 4 and 200 that a single rebirth at stage
        // 20 pays.
        Assert.Equal(key + 8, saved.key);
        Assert.Equal(400, saved.heroP);
        Assert.Equal(3, saved.rebirthCount);
        Assert.Equal(1, saved.stage);
    }

    [Fact]
    public void BuyATreasureWithDiaAndUpgradeItWithGems()
    {
        Start(1, 1000);
        Data.UserData.gemList.ForEach(g => g.amount = 50);
        GameRun.Do("tap UITabContents.OnClickTab 4", "tap UITreasureItem.OnClickBuy", "tap MessagePop.OnClickButton1", "wait 1");
        // The treasure just bought is the only one at level 1, since every treasure starts at 0.
        TreasureLiveData bought = Data.TreasureLiveDatas.Find(t => t.level == 1);
        Assert.Equal(1000 - bought.MetaData.priceJewel, SavedUser().dia);

        // Switching to tab 5 and back to tab 4 rebuilds the treasure list, so the dump reflects
        // the upgraded state.
        GameRun.Do("tap UITreasureItem.OnClickUpgrade", "tap UITabContents.OnClickTab 5", "tap UITabContents.OnClickTab 4", "wait 1");
        string screen = GameRun.Show();
        Assert.Contains("levelText: LV 2", screen);
        Assert.Equal(Data.TreasureLiveDatas.Count, Count(screen, "UITreasureItem(Clone)/nameText"));
        // The bought treasure no longer shows a buy button, so one fewer buyText appears than
        // there are treasures.
        Assert.Equal(Data.TreasureLiveDatas.Count - 1, Count(screen, "buyBtn/buyText"));
        // The upgrade took 5 from each of two gems, leaving 45 where the others stay at 50.
        Assert.Equal(2, Regex.Matches(screen, "gemStatus/gem0\\dText: 45\n").Count);
        Assert.Equal(2, Saved<TreasureLiveData>().Find(t => t.id == bought.id).level);
        Assert.Equal(new[] { 45, 45 }, SavedUser().gemList.FindAll(g => g.amount < 50).ConvertAll(g => g.amount));
    }

    [Fact]
    public void TrainWithDia()
    {
        Start(1, 1000);
        GameRun.Do("tap UITabContents.OnClickTab 5", "tap UITrainingItem.OnClickTraining", "wait 1");

        Assert.Equal(1, Saved<TrainingLiveData>().Find(t => t.metaId == 100001).level);
        // The first training item (metaId 100001) cost 50 dia.
        Assert.Equal(950, SavedUser().dia);
        Assert.Contains("levelText: LV 1", GameRun.Show());
    }

    [Fact]
    public void TrainingAndTreasuresCarryIntoTheRebirth()
    {
        Start(100, 0);
        Data.TrainingLiveDatas.Find(t => t.metaId == 100009).level = 1;
        Data.TrainingLiveDatas.Find(t => t.metaId == 100010).level = 1;
        Data.TreasureLiveDatas.Find(t => t.id == 90006).LevelUp();
        GameRun.Do("tap UITop.OnClickRebirth", "wait 1");
        string screen = GameRun.Show();
        // Stage 20 offered 4 keys and 200 hero points, while stage 100 offers 20 and 1000, and the
        // trainings and treasure set above add the shown bonuses.
        Assert.Contains("keyRewardText: 20(+2)", screen);
        Assert.Contains("heroPRewardText: 1000(+20)", screen);

        GameRun.Do("tap RebirthPop.OnClickRebirthButton", "wait 4");
        // With these trainings and the treasure, the new run starts at stage 5 instead of 1 and at
        // speed 3.
        Assert.Equal(5, SavedUser().stage);
        Assert.Equal(1020, SavedUser().heroP);
        Assert.Equal(3, Data.SpeedBuffData.speed);
        Assert.Equal(GameManager.GAME_SPEED_3X, Time.timeScale);
    }

    [Fact]
    public void ReviewIsAskedAfterTheSecondAndEveryFifthRebirth()
    {
        Start(20, 0);
        // After this rebirth the count becomes 2, which brings up the MSG_ASK_REVIEW popup.
        Data.UserData.rebirthCount = 1;
        GameRun.Do("tap UITop.OnClickRebirth", "wait 1", "tap RebirthPop.OnClickRebirthButton", "wait 4");
        string screen = GameRun.Show();
        Assert.Contains(Text(Localize.MSG_ASK_REVIEW), screen);
        Assert.Contains("MessagePop(Clone)/button2Text" + Text(Localize.COMMON_BTN_NO), screen);
        GameRun.Do("tap MessagePop.OnClickButton2", "wait 1");
        // Tapping button 2 (No) stores askRewview as true.
        Assert.True(SavedUser().askRewview);

        // Rebirth drops the stage to 1, so it is raised to 20 again before each further rebirth.
        Data.UserData.stage = 20;
        GameRun.Do("tap UITop.OnClickRebirth", "wait 1", "tap RebirthPop.OnClickRebirthButton", "wait 4");
        Assert.DoesNotContain(Text(Localize.MSG_ASK_REVIEW), GameRun.Show());

        Data.UserData.stage = 20;
        // Starting from 4, this rebirth is the fifth; its popup's button 1 logs an OpenURL and
        // clears askRewview.
        Data.UserData.rebirthCount = 4;
        string log = GameRun.Do("tap UITop.OnClickRebirth", "wait 1", "tap RebirthPop.OnClickRebirthButton", "wait 4", "tap MessagePop.OnClickButton1", "wait 1");
        Assert.Contains("OpenURL: market://", log);
        Assert.False(SavedUser().askRewview);
    }

    [Fact]
    public void ShortDiaGemsOrStageAreRefused()
    {
        Start(9, 100);
        GameRun.Do("tap UITop.OnClickRebirth", "wait 1");
        Assert.Contains(Text(Localize.MSG_REBIRTH_LV_LOW), GameRun.Show());
        // The leading newline keeps GuideRebirthPop(Clone), which also contains this text, from
        // matching; only a root RebirthPop would.
        Assert.DoesNotContain("\nRebirthPop(Clone)", GameRun.Show());

        Data.UserData.stage = 10;
        GameRun.Do("tap GuideRebirthPop.OnClickOkay", "tap UITop.OnClickRebirth", "wait 1", "tap RebirthPop.OnClickDoubleButton", "wait 1");
        Assert.Contains(Text(Localize.MSG_COMMON_RACK_DIA), GameRun.Show());
        // The refused double rebirth leaves stage, rebirthCount and dia untouched.
        Assert.Equal(new[] { 10, 0, 100 }, new[] { Data.UserData.stage, Data.UserData.rebirthCount, Data.UserData.dia });

        Data.UserData.dia = 10;
        // With only 10 dia, the training costing 50 and the treasure buy are both refused, each
        // refusal popup being closed with button 2 or confirmed with button 1.
        GameRun.Do("tap MessagePop.OnClickButton2", "tap RebirthPop.Hide", "tap UITabContents.OnClickTab 5", "tap UITrainingItem.OnClickTraining", "wait 1",
            "tap MessagePop.OnClickButton2", "tap UITabContents.OnClickTab 4", "tap UITreasureItem.OnClickBuy", "wait 1", "tap MessagePop.OnClickButton1", "wait 1");
        Assert.Contains(Text(Localize.MSG_COMMON_RACK_DIA), GameRun.Show());
        Assert.True(Data.TrainingLiveDatas.TrueForAll(t => t.level == 0));
        Assert.True(Data.TreasureLiveDatas.TrueForAll(t => t.level == 0));
        Assert.Equal(10, Data.UserData.dia);

        // A treasure is levelled directly so its upgrade button exists; upgrading it with gems at
        // zero leaves it at level 1.
        Data.TreasureLiveDatas[0].LevelUp();
        GameRun.Do("tap UITreasureItem.OnClickUpgrade", "wait 1");
        Assert.Equal(1, Data.TreasureLiveDatas[0].level);
        Assert.True(Data.UserData.gemList.TrueForAll(g => g.amount == 0));
    }
}

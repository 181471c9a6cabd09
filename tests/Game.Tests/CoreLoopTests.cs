/*
 * Boots the game through GameRun, drives it with device commands (tap, type, key, drag, wait) and
 * checks three things: the live singletons, the save read back from PlayerPrefs, and the screen
 * text from GameRun.Show. Every test starts with Boot or ToMain, but static flags such as
 * PlayGamesPlatform.SignInRefused and Input.keysHeld outlive a test, so each one is reset once
 * used. Boot returns the save directory, and passing it back to Boot reboots onto the same save.
 * WaitFor advances game time until a condition holds. Errors captures what the game writes to
 * Console.Error while commands run.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// Start-up and the core idle loop, driven through the start's scenes as a player would.
public class CoreLoopTests
{
    /// <summary>
    /// Read on each access, so after a reboot this gives the new DataManager, not the old one.
    /// </summary>
    private static DataManager Data => GameObjectSingleton<DataManager>.Instance;

    private static string Text(Localize id) => GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(id);

    /// <summary>
    /// Reads the persisted copy, stored in PlayerPrefs under the type's full name, so the checks
    /// cover what was saved, not the in-memory object.
    /// </summary>
    private static T Saved<T>() => PlayerPrefs.GetString(typeof(T).ToString(), "").FromJson<T>();

    // Runs the game a tenth of a second at a time until the condition holds, at most the given seconds.
    private static void WaitFor(Func<bool> done, int seconds)
    {
        // The condition is tested before each 0.1-second step, for at most seconds × 10 steps; for
        // example, 60 seconds allows 600 steps. The final assert fails the test if the condition
        // still does not hold.
        for (int i = 0; i < seconds * 10 && !done(); i++)
        {
            GameRun.Do("wait 0.1");
        }
        Assert.True(done());
    }

    // Runs device commands; returns what the game logged as errors meanwhile.
    private static string Errors(params string[] commands)
    {
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        // Console.Error is swapped for a StringWriter, so only what the game writes as errors
        // during these commands is captured.
        Console.SetError(log);
        try
        {
            GameRun.Do(commands);
        }
        finally
        {
            // Restored in finally, so that if a command throws, later tests do not keep writing
            // their errors into this log.
            Console.SetError(error);
        }
        return log.ToString();
    }

    [Fact]
    public void BootCreatesTheSaveAndSignsInToPlayGames()
    {
        GameRun.Boot();

        // A fresh save starts with exactly these five heroes, in this order, all alive.
        Assert.Equal(new[] { 10001, 10121, 10211, 10321, 10411 }, Data.HeroLiveDatas.ConvertAll(h => h.metaId));
        Assert.True(Data.HeroLiveDatas.TrueForAll(h => h.state == HeroState.LIVE));
        Assert.Equal(1, Data.QuestLiveDatas.Find(q => q.id == 80001).level);
        Assert.Equal(3, Data.DailyMissionList.liveDatas.Count);
        // When Play Games sign-in succeeds, both the saved sid and the user name come from the
        // operating-system user name.
        Assert.Equal(Environment.UserName, Saved<UserData>().sid);
        Assert.Equal(Environment.UserName, Saved<UserData>().userName);
        Assert.Contains("guide01: " + Text(Localize.MSG_WELCOME), GameRun.Show());
    }

    [Fact]
    public void GuestEntersANameWhenPlayGamesSignInIsRefused()
    {
        // Set before Boot and cleared in finally, so the tests that run afterwards sign in
        // normally.
        PlayGamesPlatform.SignInRefused = true;
        try
        {
            GameRun.Boot();
            Assert.Contains("titleText: " + Text(Localize.UI_TITLE_GUEST_LOGIN), GameRun.Show());

            // Entering an empty name leaves the name popup open and loads no data.
            GameRun.Do("tap NameInputPop.OnClickEnter", "wait 1");
            Assert.False(Data.DataLoaded);
            Assert.True(UEPopup.HasPopup);

            // The typed name goes into the name input before Enter is tapped. Loading then
            // finishes within 3 seconds and the name is saved.
            GameRun.Do("type Guesty", "tap NameInputPop.OnClickEnter", "wait 3");
            Assert.True(Data.DataLoaded);
            Assert.False(UEPopup.HasPopup);
            Assert.Equal("Guesty", Saved<UserData>().userName);
            Assert.Contains("guide01: " + Text(Localize.MSG_WELCOME), GameRun.Show());

            // The main screen loads the leaderboard rank signed out: no player score comes back.
            Assert.DoesNotContain("NullReferenceException", Errors("tap UISplash.OnClickStart", "wait 3", "tap UIIntro.OnClickSkip", "wait 5"));
            Assert.Contains("stageText: STAGE - 1", GameRun.Show());
        }
        finally
        {
            PlayGamesPlatform.SignInRefused = false;
        }
    }

    [Fact]
    public void StartShowsTheIntroOnceThenGoesStraightToMain()
    {
        string dir = GameRun.Boot();
        GameRun.Do("tap UISplash.OnClickStart");
        // The first story line appears with only its opening letter before a colour tag. The rest
        // of the line is still being revealed.
        WaitFor(() => GameRun.Show().Contains("storyText: L<color="), 5);

        GameRun.Do("tap UIIntro.OnClickForawrd");
        // One forward tap completes the line with the full localized text 301. The next tap starts
        // the following line in the same partial form.
        Assert.Contains("storyText: " + Text((Localize)301) + "\n", GameRun.Show());
        GameRun.Do("tap UIIntro.OnClickForawrd");
        Assert.Contains("storyText: M<color=", GameRun.Show());

        GameRun.Do("tap UIIntro.OnClickForawrd", "wait 0.1");
        // Skip followed by forward in the same frame must end the scenario only once: exactly one
        // scenario_end is logged.
        string log = GameRun.Do("tap UIIntro.OnClickSkip", "tap UIIntro.OnClickForawrd", "wait 5");
        Assert.Single(Regex.Matches(log, "scenario_end"));
        Assert.Contains("stageText: STAGE - 1", GameRun.Show());
        // The intro is marked as seen in the save. This is why the reboot onto the same directory
        // below goes straight to the main screen and never creates UIIntro.
        Assert.False(Saved<UserData>().showIntro);

        GameRun.Boot(dir);
        GameRun.Do("tap UISplash.OnClickStart", "wait 3");
        Assert.True(GameObjectSingleton<UIIntro>.Instance == null);
        Assert.Contains("stageText: STAGE - 1", GameRun.Show());
    }

    [Fact]
    public void DestroyedPortalPaysGoldAdvancesTheStageAndCountsTheMission()
    {
        GameRun.ToMain();
        BigNumber gold = Data.UserData.Gold;
        // The reward is read before the portal falls, because a later stage would give a different
        // reward.
        BigNumber reward = Data.GetPortalReward();

        WaitFor(() => Data.UserData.stage == 2, 60);
        // The check uses at least, not equal, because gold from other sources, such as quests, can
        // also arrive during the wait.
        Assert.True(Data.UserData.Gold >= gold + reward);
        Assert.Equal(1, Data.UserData.acculateStage);
        Assert.Equal(2, Saved<UserData>().stage);
        // The HUD stage text only changes after a short delay, so two seconds pass before the
        // screen is read.
        GameRun.Do("wait 2");
        Assert.Contains("stageText: STAGE - 2", GameRun.Show());
    }

    [Fact]
    public void MonstersDestroyTheCastleAndTheStageGoesBackOne()
    {
        GameRun.Boot();
        // Set after boot but before Start is tapped, so the main screen opens at stage 1000;
        // losing the castle there drops the stage to 999.
        Data.UserData.stage = 1000;
        GameRun.Do("tap UISplash.OnClickStart", "wait 3", "tap UIIntro.OnClickSkip");

        WaitFor(() => Data.UserData.stage == 999, 60);
        Assert.Equal(999, Saved<UserData>().stage);
        GameRun.Do("wait 2");
        Assert.Contains("stageText: STAGE - 999", GameRun.Show());
        // Stage 999 belongs to the GAME_THEME_04 theme, whose title the HUD shows.
        Assert.Contains("titleText: " + Text(Localize.GAME_THEME_04), GameRun.Show());
    }

    [Fact]
    public void TowerSkillsStrikeShieldAndStunThenCoolDown()
    {
        GameRun.ToMain();
        // The skills are only used once a monster can be targeted, so the stun has something to
        // hit.
        WaitFor(() => ThemeManager.Instance.Monsters.Exists(m => m.IsTargetable()), 10);

        // The three skill buttons, in order, give the rain of fire sound, the shield that makes
        // every hero invincible, and the stun on monsters.
        string log = GameRun.Do("tap UISkillButton#0.OnClickSkill", "tap UISkillButton#1.OnClickSkill", "tap UISkillButton#2.OnClickSkill");
        Assert.Contains("sfx_magic_rainfire", log);
        Assert.True(ThemeManager.Instance.Heros.TrueForAll(h => h.IsInvincible()));
        Assert.Contains(ThemeManager.Instance.Monsters, m => m.State == CharacterState.STUN);
        Assert.True(Data.TowerSkillLiveDatas.TrueForAll(s => s.currentCoolTime > 55));
        // Right after use each cooldown is above 55, and skill 110002 shows 60.
        Assert.Contains("Skill110002/coolTimeText: 60", GameRun.Show());

        // After 10 seconds the shield is still cooling down. After 51 more seconds (61 in all) it
        // casts again and plays its sound.
        Assert.DoesNotContain("sfx_shield", GameRun.Do("wait 10", "tap UISkillButton#1.OnClickSkill"));
        Assert.Contains("sfx_shield", GameRun.Do("wait 51", "tap UISkillButton#1.OnClickSkill"));
    }

    [Fact]
    public void AHealFillsTheHeroToItsOwnFullHp()
    {
        GameRun.ToMain();
        HeroLiveData swordsman = Data.HeroLiveDatas.Find(h => h.metaId == 10001);
        swordsman.SkillLiveDatas[0].MetaData.hp = 0.5f; // its level 25 skill raises its own hp
        // Levelling up 24 times reaches the level-25 skill named above. A heal of 1e9, far beyond
        // the hero's hp, must stop at exactly the hero's own raised full hp, giving a rate of 1.
        swordsman.LevelUp(24);
        Hero hero = ThemeManager.Instance.Heros.Find(h => h.LiveData == swordsman);

        hero.SetHeal(new BigNumber(1e9));
        Assert.Equal(1f, hero.GetHpRate());
    }

    [Theory]
    [InlineData(ShootType.ARC)]
    [InlineData(ShootType.LINE)]
    public void AShotWhoseTargetVanishesInFlightStillLandsAndIsCleared(ShootType type)
    {
        GameRun.ToMain();
        ShootAttack shooter = new GameObject("shooter").AddComponent<ShootAttack>();
        // The shot type is only reachable as a private field, so it is set by reflection for each
        // case.
        typeof(ShootAttack).GetField("shootType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(shooter, type);
        GameObject target = new GameObject("target");
        target.transform.position = new Vector3(20f, 0f, 0f);
        bool hit = false;

        shooter.ShootToTarget(target.transform, () => hit = true);
        Transform shots = ThemeManager.Instance.transform;
        // The newest child of the ThemeManager transform is the projectile just fired.
        GameObject projectile = shots.GetChild(shots.childCount - 1).gameObject;
        Assert.Equal("prefab(Clone)", projectile.name);
        GameRun.Do("wait 0.5");
        // The target is destroyed 0.5 seconds into the flight. Four seconds later the hit callback
        // must still have run and the projectile must be destroyed, which Unity's == null reports.
        UnityEngine.Object.Destroy(target);
        GameRun.Do("wait 4");

        Assert.True(hit);
        Assert.True(projectile == null);
    }

    [Fact]
    public void ChestPaysGoldButNoKeysOrDiaPastTheDailyCaps()
    {
        GameRun.ToMain();
        // These daily totals are set at the caps, so opening the chest may pay gold but adds no
        // keys and no dia.
        Data.UserData.accChestKey = 10;
        Data.UserData.accChestDia = 30;
        BigNumber gold = Data.UserData.Gold;
        BigNumber reward = Data.GetChestReward();
        GameObjectSingleton<UIMain>.Instance.ShowChest();

        // A double tap must count as a single chest opening.
        GameRun.Do("tap UIChest.OnClickChest", "tap UIChest.OnClickChest", "wait 0.2");
        Assert.Equal(1, Saved<UserData>().chestOpen);
        Assert.True(Data.UserData.Gold >= gold + reward);
        Assert.Equal(10, Data.UserData.key);
        Assert.Equal(0, Data.UserData.dia);
        Assert.Contains("goldText: " + reward.ToString(1), GameRun.Show());
    }

    [Fact]
    public void QuestLevelsUpByOneTenAndHundredChargingEachLevelOnce()
    {
        GameRun.ToMain();
        GameRun.Do("tap UITabContents.OnClickTab 1");
        QuestLiveData quest = Data.QuestLiveDatas.Find(q => q.id == 80001);

        // With no gold the upgrade does nothing. With exactly one level's price it rises by one
        // level.
        Data.UserData.Gold = 0;
        GameRun.Do("tap UIQuestItem.OnClickUpgrade");
        Assert.Equal(1, quest.level);

        Data.UserData.Gold = Data.GetQuestPrice(quest);
        GameRun.Do("tap UIQuestItem.OnClickUpgrade");
        Assert.Equal(2, quest.level);

        double price = (double)(decimal)Data.GetQuestPrice(quest), rate = quest.MetaData.priceRate;
        // This is the geometric sum of the next ten prices, price × (rate^10 − 1) / (rate − 1).
        // For example, a rate of 1.1 gives about 15.94 × price. The extra 0.1% covers rounding so
        // that exactly ten levels are affordable: 2 + 10 = 12.
        Data.UserData.Gold = price * (Math.Pow(rate, 10) - 1) / (rate - 1) * 1.001;
        GameRun.Do("tap UIQuestItem.OnClickUpgrade10");
        Assert.Equal(12, quest.level);

        // 1e12 gold buys all 100 levels: 12 + 100 = 112. The level must also reach the saved quest
        // list and the item's level text.
        Data.UserData.Gold = 1e12;
        GameRun.Do("tap UIQuestItem.OnClickUpgrade100");
        Assert.Equal(112, quest.level);
        Assert.Equal(112, Array.Find(PlayerPrefs.GetString(typeof(QuestLiveData).ToString(), "").ListFromJson<QuestLiveData>(), q => q.id == 80001).level);
        Assert.Contains("levelText: LV 112", GameRun.Show());
    }

    [Fact]
    public void QuestsPayGoldOverTime()
    {
        GameRun.ToMain();
        QuestLiveData quest = Data.QuestLiveDatas.Find(q => q.id == 80001);
        float duration = Data.GetQuestDuration(quest);
        BigNumber gold = Data.UserData.Gold;

        // The duration is a float formatted into the command text. After three durations at least
        // three rewards must have been paid, and the HUD must show the new total.
        GameRun.Do("wait " + duration * 3);
        Assert.True(Data.UserData.Gold >= gold + Data.GetQuestReward(quest) * 3);
        Assert.Contains("goldText: " + Data.UserData.Gold.ToString(1), GameRun.Show());
    }

    [Fact]
    public void DraggingTheBattlefieldMovesTheCamera()
    {
        GameRun.ToMain();
        Transform camera = CameraController.Instance.transform;
        float before = camera.position.x;

        // A drag from x = 900 to x = 100 at the same height must move the camera more than one
        // unit toward positive x.
        GameRun.Do("drag 900 1000 100 1000", "wait 0.5");
        Assert.True(camera.position.x > before + 1f);
    }

    [Fact]
    public void StatusButtonsExplainEachCurrencyAndDiaOpensTheShop()
    {
        GameRun.ToMain();
        foreach (var (button, message) in new[] { ("Key", Localize.MSG_GUIDE_KEY), ("HeroP", Localize.MSG_GUIDE_HEROPOINT), ("BattleP", Localize.MSG_GUIDE_BATTLEPOINT), ("Gold", Localize.MSG_GUIDE_GOLD) })
        {
            // Each status button opens a message explaining its currency, and button 1 closes that
            // message again.
            GameRun.Do("tap UIStatus.OnClick" + button, "wait 0.5");
            Assert.Contains("messageText: " + Text(message), GameRun.Show());
            GameRun.Do("tap MessagePop.OnClickButton1", "wait 0.5");
            Assert.False(UEPopup.HasPopup);
        }

        GameRun.Do("tap UIStatus.OnClickDia");
        Assert.True(UIShopContent.Instance.gameObject.activeInHierarchy);
    }

    [Fact]
    public void GoldBuffButtonToastsItsHours()
    {
        GameRun.ToMain();
        GameRun.Do("tap UITop.OnClickGoldBuff", "wait 0.5");
        Assert.Contains("messageText: " + Text(Localize.MSG_COIN_DOUBLE_BUFF), GameRun.Show());
    }

    [Fact]
    public void BackKeyAsksToQuitOnlyWithNoPopupOpenAndYesQuits()
    {
        GameRun.ToMain();
        // With no popup open, Escape asks to quit. Button 2 closes the question without quitting.
        GameRun.Do("key Escape", "wait 0.5");
        Assert.Contains("messageText: " + Text(Localize.MSG_END_GAME), GameRun.Show());
        GameRun.Do("tap MessagePop.OnClickButton2", "wait 0.5");
        Assert.False(UEPopup.HasPopup);

        // With the key message already open, Escape must not add the quit question. Button 1 then
        // closes the key message.
        GameRun.Do("tap UIStatus.OnClickKey", "key Escape", "wait 0.5");
        Assert.DoesNotContain(Text(Localize.MSG_END_GAME), GameRun.Show());
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 0.5");

        // Button 1 on the quit question is the yes answer and requests the application quit.
        GameRun.Do("key Escape", "wait 0.5", "tap MessagePop.OnClickButton1");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void BackKeyInADungeonAsksToLeaveAndYesReturnsToTheStage()
    {
        GameRun.ToMain();
        // Tab 2 is the dungeon tab. Play enters the first listed dungeon.
        GameRun.Do("tap UITabContents.OnClickTab 2", "tap UIDungeonItem.OnClickPlay", "wait 3");
        Assert.Equal(PlayMode.DUNGEON, GameManager.Instance.CurrentPlayMode);

        GameRun.Do("key Escape");
        Input.keysHeld.Add(KeyCode.Escape); // a long press: the key stays down for a few more frames
        GameRun.Do("wait 0.1");
        Input.keysHeld.Clear();
        // Holding Escape for extra frames must still leave exactly one leave-dungeon question on
        // screen.
        Assert.Single(Regex.Matches(GameRun.Show(), Regex.Escape("messageText: " + Text(Localize.MSG_BACK_DUNGEON))));
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 3");
        Assert.Equal(PlayMode.THEME, GameManager.Instance.CurrentPlayMode);
        // Returning must also replace the ThemeManager instance, so that it is no longer a
        // DungeonManager.
        Assert.False(ThemeManager.Instance is DungeonManager);
    }
}

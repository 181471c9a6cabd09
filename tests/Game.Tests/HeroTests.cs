/*
 * Drives the hero screen, the hero detail, promotion and the hero shop with GameRun's tap
 * commands, then checks three things: the live DataManager data, the screen text printed by
 * "show", and what was written to PlayerPrefs. Every test begins with Start, which boots a new
 * main screen with today's missions done, puts the given heroes to rest and redraws the lists.
 * Before tapping, the tests set gold, dia and hero points directly on the live UserData, so each
 * price check starts from a known balance. SavedHeroes and SavedUser read PlayerPrefs back through
 * JsonHelper, so an assertion on them shows the change was written and not only held in memory.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The hero jobs, driven through the start's scenes as a player taps them.
public class HeroTests
{
    /// <summary>
    /// The one DataManager of the running game. Tests edit its live lists directly, and the scenes
    /// see those edits on the next tap or Refresh.
    /// </summary>
    private static DataManager Data => GameObjectSingleton<DataManager>.Instance;

    /// <summary>
    /// Returns the first hero in list order with that meta id, or null. A twin added later with the
    /// same meta id is never returned here.
    /// </summary>
    private static HeroLiveData Hero(int metaId) => Data.HeroLiveDatas.Find(h => h.metaId == metaId);

    /// <summary>
    /// Rebuilds the hero list as last saved, so an assertion checks what a restart would load
    /// rather than the live objects.
    /// </summary>
    private static List<HeroLiveData> SavedHeroes() => new List<HeroLiveData>(JsonHelper.ListFromJson<HeroLiveData>(PlayerPrefs.GetString("HeroLiveData", "")));

    private static UserData SavedUser() => JsonHelper.FromJson<UserData>(PlayerPrefs.GetString("UserData", ""));

    /// <summary>
    /// Adds the ": " that "show" prints between a text's path and its value, so the match is tied
    /// to a whole displayed message.
    /// </summary>
    private static string Text(Localize id) => ": " + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(id);

    // The main screen with the given heroes resting (the rest stay in the line-up), lists redrawn; today's missions are
    // done, so no mission reward moves the dia.
    private static string Start(params int[] resting)
    {
        // A null data folder means a new empty one, so each test starts as a first run with the
        // intro skipped.
        string dataDir = GameRun.ToMain();
        GameRun.FinishTodaysMissions();
        foreach (int metaId in resting)
        {
            // Setting the state directly skips the rest button's checks and its level reset. Only
            // the Refresh below makes the lists show the change.
            Hero(metaId).state = HeroState.NONE;
        }
        UIHeroContent.Instance.Refresh();
        return dataDir;
    }

    /// <summary>
    /// Buys one level, then ten, then a hundred more. It checks the gold, the level on screen, the
    /// saved data, and that a restart on the same folder shows the same next price.
    /// </summary>
    [Fact]
    public void LevelUpWithGold()
    {
        string dataDir = Start();
        // Saving the levelled treasure makes the restart at the end load the same treasure level,
        // and so the same hero prices.
        Data.TreasureLiveDatas.Find(t => t.MetaData.heroUpD > 0f).LevelUp();
        Data.SaveTreasureData();
        Data.UserData.Gold = new BigNumber(1e8);
        // The price is read before the tap, so the check below proves that one tap takes exactly
        // this amount from the 1e8 gold.
        decimal price = (decimal)Data.GetHeroPrice(Hero(10001));
        Time.timeScale = 0f; // the fight stands still for the tap's frame, so that no kill pays into the gold checked
        GameRun.Do("tap UIHeroItem.OnClickUpgrade");
        Time.timeScale = 1f;
        Assert.Equal(100000000m - price, (decimal)Data.UserData.Gold);
        GameRun.Do("wait 1");
        // The hero now at level 2 is the one the first tap levelled. The next taps hit the same
        // first item, so its level becomes 2 + 10 + 100 = 112.
        HeroLiveData hero = Data.HeroLiveDatas.Find(h => h.level == 2);
        GameRun.Do("tap UIHeroItem.OnClickUpgrade10", "tap UIHeroItem.OnClickUpgrade100", "wait 1");

        Assert.Equal(112, hero.level);
        Assert.Contains("levelText: LV 112", GameRun.Show());
        Assert.Equal(112, SavedHeroes().Find(h => h.id == hero.id).level);
        Assert.True(SavedUser().Gold < new BigNumber(1e8));
        // ToMain on the same data folder reloads from disk. Matching prices show the level and the
        // treasure both survived the reload.
        string nextPrice = hero.CurrentPrice.ToString(1);
        GameRun.ToMain(dataDir);
        Assert.Equal(nextPrice, Hero(hero.metaId).CurrentPrice.ToString(1));
    }

    /// <summary>
    /// A line-up hero's detail offers rest and no move to battle. The resting Archer's detail,
    /// reached from tab 1, offers move to battle and no rest. Closing the detail removes the panel.
    /// </summary>
    [Fact]
    public void DetailsOpenAndClose()
    {
        Start(10121);
        GameRun.Do("tap UIHeroItem.OnClick", "wait 1");
        string screen = GameRun.Show();
        Assert.Contains("heroDetail/restButton/restText", screen);
        Assert.DoesNotContain("moveToBattleText", screen);
        Assert.Contains("heroDetail/skillItems0/levelText: 25", screen);
        GameRun.Do("tap UIHeroDetail.OnClickClose", "tap UIHeroContent.OnClickTab 1", "tap UIHeroAllItem.OnClick", "wait 1");
        screen = GameRun.Show();
        Assert.Contains("heroDetail/nameText: Archer", screen);
        Assert.Contains("heroDetail/moveToBattleButton/moveToBattleText", screen);
        Assert.Contains("UIHeroAllItem(Clone)/moveToBattleBtn/moveToBattleText", screen);
        Assert.DoesNotContain("restText", screen);
        GameRun.Do("tap UIHeroDetail.OnClickClose", "wait 1");
        Assert.DoesNotContain("heroDetail", GameRun.Show());
    }

    /// <summary>
    /// Force, Force10 and Force100 in that order give forcedLevel 1 + 10 + 100 = 111. The saved
    /// heroP must be 100000 less the total force price the hero reports.
    /// </summary>
    [Fact]
    public void EnhanceWithHeroPoints()
    {
        Start();
        Data.UserData.heroP = 100000;
        GameRun.Do("tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickForce", "tap UIHeroDetail.OnClickForce10", "tap UIHeroDetail.OnClickForce100", "wait 1");

        // Only the first hero's detail was opened, so this is the one hero with any forced level.
        HeroLiveData hero = Data.HeroLiveDatas.Find(h => h.forcedLevel > 0);
        Assert.Equal(111, hero.forcedLevel);
        Assert.Contains("heroDetail/forcedlevelText: +111", GameRun.Show());
        Assert.Equal(111, SavedHeroes().Find(h => h.id == hero.id).forcedLevel);
        Assert.Equal(100000 - hero.GetTotalForceLevelPrice(), SavedUser().heroP);
    }

    /// <summary>
    /// One resting hero comes back through the list's button and the other through the detail's
    /// button. Both paths must set LIVE and leave the rest list empty.
    /// </summary>
    [Fact]
    public void JoinTheLineUp()
    {
        Start(10121, 10211);
        GameRun.Do("tap UIHeroContent.OnClickTab 1", "tap UIHeroAllItem.OnClickMoveToBattle", "tap UIHeroAllItem.OnClick", "tap UIHeroDetail.OnClickMoveToBattle", "wait 1");

        Assert.Equal(HeroState.LIVE, Hero(10121).state);
        Assert.Equal(HeroState.LIVE, Hero(10211).state);
        // Five heroes are live again after both resting heroes rejoin.
        Assert.Equal(5, SavedHeroes().FindAll(h => h.state == HeroState.LIVE).Count);
        Assert.DoesNotContain("UIHeroAllItem", GameRun.Show());
    }

    /// <summary>
    /// The first rest goes through without asking. After one paid level-up, the second rest asks
    /// first because resting resets the level, and confirming it leaves three heroes live.
    /// </summary>
    [Fact]
    public void RestAHero()
    {
        Start();
        // Gold for the single level-up tapped below, which is what makes the second rest ask about
        // the level reset.
        Data.UserData.Gold = new BigNumber(1000);
        GameRun.Do("tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickRest", "wait 1");
        Assert.Equal(1, Data.HeroLiveDatas.FindAll(h => h.state == HeroState.NONE).Count);

        GameRun.Do("tap UIHeroItem.OnClickUpgrade", "tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickRest", "wait 1");
        Assert.Contains(Text(Localize.MSG_HERO_REST_LV_RESET), GameRun.Show());
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 1");
        Assert.Equal(3, SavedHeroes().FindAll(h => h.state == HeroState.LIVE).Count);
        // No live hero is above level 1 after the confirmed rest.
        Assert.DoesNotContain(Data.HeroLiveDatas, h => h.level > 1);
    }

    /// <summary>
    /// Buys the slot with all 100 dia: the log shows the amount and category, six slots are saved
    /// and the next price reads 200. The add button on the same item then opens the rest tab, where
    /// the Archer is listed.
    /// </summary>
    [Fact]
    public void BuyASlotAndFillIt()
    {
        Start(10121);
        Data.UserData.dia = 100;
        string log = GameRun.Do("tap UIHeroItem#5.OnClickBuy", "wait 1", "tap MessagePop.OnClickButton1", "wait 1");
        Assert.Contains("\"amount\":100,\"category\":\"BUY_HERO_SLOT\"", log);
        Assert.Equal(6, SavedUser().heroSlotCount);
        Assert.Equal(0, SavedUser().dia);
        Assert.Contains("buySlotPriceText: 200", GameRun.Show());

        GameRun.Do("tap UIHeroItem#5.onClickAdd", "wait 1");
        Assert.Contains("UIHeroAllItem(Clone)/nameText: Archer", GameRun.Show());
        Assert.DoesNotContain("battleListScrollRect", GameRun.Show());
    }

    /// <summary>
    /// Maxes the enhancement of hero 10001 and promotes it with the resting Archer (10121) as
    /// material. The popup names Swordsman II, both old heroes leave the save, the new 10002 hero
    /// rests, and the enhancement's hero points come back.
    /// </summary>
    [Fact]
    public void PromoteAHero()
    {
        Start(10121);
        HeroLiveData hero = Hero(10001);
        hero.ForceUp(hero.CostMetaData.maxLevel);
        // Read before the promotion, while the hero still exists. The saved heroP afterwards must
        // equal it.
        long refund = hero.GetTotalForceLevelPrice();
        Data.UserData.dia = 100;
        UIHeroContent.Instance.Refresh();
        GameRun.Do("tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickGradeUp", "tap UIHeroMaterialSlot.OnClickSlot", "wait 1",
            "tap AdvancemenetHeroSelectItem.OnClickThumb", "wait 1", "tap UIHeroAdvancement.OnClickAdvancement", "wait 1", "tap MessagePop.OnClickButton1", "wait 1");

        Assert.Contains("HeroPop(Clone)/nameText: Swordsman II", GameRun.Show());
        List<HeroLiveData> saved = SavedHeroes();
        Assert.DoesNotContain(saved, h => h.metaId == 10001 || h.metaId == 10121);
        Assert.Equal(HeroState.NONE, saved.Find(h => h.metaId == 10002).state);
        Assert.Equal(0, SavedUser().dia);
        Assert.Equal(refund, SavedUser().heroP);
    }

    [Fact]
    public void PromotingARestingHeroTakesNeitherItselfNorItsTwinInTheLineUp()
    {
        Start(10121);
        // The post-increment gives the twin an unused id and moves the counter on, so saved ids
        // stay distinct.
        HeroLiveData twin = new HeroLiveData(Data.UserData.lastHeroId++, 10001).SetState(HeroState.NONE);
        twin.SetMetaData(Hero(10001).MetaData);
        twin.SetCostMetaData(Hero(10001).CostMetaData);
        // The twin is maxed, so it passes the promotion's enhancement check on its own.
        twin.ForceUp(twin.CostMetaData.maxLevel);
        Data.HeroLiveDatas.Add(twin);
        Data.UserData.dia = 100;
        UIHeroContent.Instance.Refresh();

        // The resting twin is first in the rest list; the material list offers the archer alone, not the twin itself.
        GameRun.Do("tap UIHeroContent.OnClickTab 1", "tap UIHeroAllItem.OnClick", "tap UIHeroDetail.OnClickGradeUp", "tap UIHeroMaterialSlot.OnClickSlot", "wait 1");
        Assert.Contains("tap: no active AdvancemenetHeroSelectItem #1", GameRun.Do("tap AdvancemenetHeroSelectItem#1.OnClickThumb"));
        GameRun.Do("tap AdvancemenetHeroSelectItem.OnClickThumb", "wait 1", "tap UIHeroAdvancement.OnClickAdvancement", "wait 1", "tap MessagePop.OnClickButton1", "wait 1");

        List<HeroLiveData> saved = SavedHeroes();
        Assert.DoesNotContain(saved, h => h.id == twin.id || h.metaId == 10121);
        // The line-up's own 10001 must stay LIVE, and the next check confirms it is still among
        // the heroes fighting in ThemeManager.
        Assert.Equal(HeroState.LIVE, saved.Find(h => h.metaId == 10001).state);
        Assert.Contains(ThemeManager.Instance.Heros, h => h.LiveData.metaId == 10001);
    }

    /// <summary>
    /// The hero bought with points joins the line-up through the popup's button, while the one
    /// bought with dia stays resting. Both buys are posted to the server, both balances end at
    /// zero, and the shop list empties.
    /// </summary>
    [Fact]
    public void RecruitWithHeroPointsAndDia()
    {
        Start(10121);
        Data.UserData.heroP = 50;
        Data.UserData.dia = 1000;
        // Replaces the offers with two known ones, the first paid in hero points (buyDia false)
        // and the second in dia, so the taps below hit fixed heroes.
        Data.ShopHeroList.shopHeroes = new List<ShopHero> { ShopHero(10031, false), ShopHero(10431, true) };
        string log = GameRun.Do("tap UITabContents.OnClickTab 6", "wait 1", "tap UIShopContent.OnClickTab 2", "tap UIHeroShopItem.OnClickHerP", "wait 1");
        Assert.Contains("PurchaseHero {\"uid\"", log);
        Assert.Contains("\"heroId\":10031}", log);
        Assert.Contains("HeroPop(Clone)/nameText: Scout", GameRun.Show());
        log = GameRun.Do("tap HeroPop.OnClickMoveToBattle", "wait 1", "tap UIHeroShopItem.OnClickDia", "wait 1");
        Assert.Contains("\"heroId\":10431}", log);

        Assert.Contains("HeroPop(Clone)/nameText: Ranger", GameRun.Show());
        List<HeroLiveData> saved = SavedHeroes();
        Assert.Equal(HeroState.LIVE, saved.Find(h => h.metaId == 10031).state);
        Assert.Equal(HeroState.NONE, saved.Find(h => h.metaId == 10431).state);
        Assert.Equal(0, SavedUser().heroP);
        Assert.Equal(0, SavedUser().dia);
        Assert.Empty(Data.ShopHeroList.shopHeroes);
    }

    /// <summary>
    /// A paid refresh costs all 50 dia and fills five offers. Then, with the list cut to one offer
    /// and endTime set to now, RefreshHeroList rerolls on time: five offers again and an end time
    /// about an hour ahead.
    /// </summary>
    [Fact]
    public void RerollTheShopWithDiaAndOnTime()
    {
        Start();
        Data.UserData.dia = 50;
        Data.ShopHeroList.shopHeroes = new List<ShopHero> { ShopHero(10031, false) };
        GameRun.Do("tap UITabContents.OnClickTab 6", "wait 1", "tap UIShopContent.OnClickTab 2", "tap UIShopContent.OnClickRefresh", "wait 1");
        Assert.Equal(0, Data.UserData.dia);
        Assert.Equal(5, GameRun.Show().Split("UIHeroShopItem(Clone)/nameText").Length - 1);

        // Keeps only the first of the five offers, so a full list afterwards can only come from
        // the timed reroll.
        Data.ShopHeroList.shopHeroes.RemoveRange(1, 4);
        Data.ShopHeroList.endTime = GameManager.Now.Ticks;
        UIShopContent.Instance.RefreshHeroList();
        GameRun.Do("wait 1");
        Assert.Equal(5, GameRun.Show().Split("UIHeroShopItem(Clone)/nameText").Length - 1);
        Assert.Contains("reaminTimeText: Refresh in 59:5", GameRun.Show());
        Assert.True(JsonHelper.FromJson<ShopHeroList>(PlayerPrefs.GetString("ShopHeroList", "")).endTime > GameManager.Now.AddMinutes(59).Ticks);
    }

    [Fact]
    public void SwitchHeroTabs()
    {
        Start(10121);
        GameRun.Do("tap UIHeroContent.OnClickTab 1", "wait 1");
        Assert.Contains("allTab/allListScrollRect/m_Content/UIHeroAllItem(Clone)/nameText: Archer", GameRun.Show());
        Assert.DoesNotContain("battleListScrollRect", GameRun.Show());
        GameRun.Do("tap UIHeroContent.OnClickTab 0", "wait 1");
        Assert.Contains("battleTab/battleListScrollRect", GameRun.Show());
        Assert.DoesNotContain("allListScrollRect", GameRun.Show());
        GameRun.Do("tap UIHeroContent.MoveToHeroShop", "wait 1");
        Assert.Contains("UIHeroShopItem(Clone)/nameText", GameRun.Show());
        Assert.DoesNotContain("UIHeroContent", GameRun.Show());
    }

    /// <summary>
    /// LevelUp adds to level 1 and ForceUp adds to 0, giving level max-3 and forcedLevel max-4. Ten
    /// or a hundred more would pass the maximum, so every tap is refused and no hero points are
    /// spent.
    /// </summary>
    [Fact]
    public void MultiLevelUpsStopAtTheMaximum()
    {
        Start();
        Data.UserData.Gold = new BigNumber(1e12);
        Data.UserData.heroP = 1000000;
        HeroLiveData hero = Hero(10001);
        hero.LevelUp(hero.CostMetaData.maxLevel - 4);
        hero.ForceUp(hero.CostMetaData.maxLevel - 4);
        UIHeroContent.Instance.Refresh();
        GameRun.Do("tap UIHeroItem.OnClickUpgrade10", "tap UIHeroItem.OnClickUpgrade100", "tap UIHeroItem.OnClick",
            "tap UIHeroDetail.OnClickForce10", "tap UIHeroDetail.OnClickForce100", "wait 1");

        Assert.Equal(hero.CostMetaData.maxLevel - 3, hero.level);
        Assert.Equal(hero.CostMetaData.maxLevel - 4, hero.forcedLevel);
        Assert.Equal(1000000, Data.UserData.heroP);
    }

    /// <summary>
    /// Five gold is too little for even one level. Hero points stay at zero, so forcing is refused
    /// as well.
    /// </summary>
    [Fact]
    public void WithoutGoldOrHeroPointsNothingIsBought()
    {
        Start();
        Data.UserData.Gold = new BigNumber(5);
        GameRun.Do("tap UIHeroItem.OnClickUpgrade", "tap UIHeroItem.OnClickUpgrade10", "tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickForce", "wait 1");

        Assert.DoesNotContain(Data.HeroLiveDatas, h => h.level > 1 || h.forcedLevel > 0);
        Assert.Equal(0, Data.UserData.heroP);
    }

    /// <summary>
    /// Four heroes rest and one is left live, so resting it brings up the minimum-slot message.
    /// With the slot count then set to 1, the full line-up refuses the resting hero.
    /// </summary>
    [Fact]
    public void TheLastHeroStaysAndAFullLineUpTakesNoMore()
    {
        Start(10121, 10211, 10321, 10411);
        GameRun.Do("tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickRest", "wait 1");
        Assert.Contains(Text(Localize.MSG_COMMON_MINIMUM_SLOT), GameRun.Show());
        Assert.Equal(HeroState.LIVE, Hero(10001).state);

        Data.UserData.heroSlotCount = 1;
        GameRun.Do("tap MessagePop.OnClickButton1", "tap UIHeroContent.OnClickTab 1", "tap UIHeroAllItem.OnClickMoveToBattle", "wait 1");
        Assert.Contains(Text(Localize.MSG_COMMON_RACK_SLOT), GameRun.Show());
        Assert.Single(Data.HeroLiveDatas, h => h.state == HeroState.LIVE);
    }

    /// <summary>
    /// Three refusals in turn: enhancement not maxed, materials missing with dia in hand, and dia
    /// missing. No hero is removed at any step.
    /// </summary>
    [Fact]
    public void PromotionNeedsMaxEnhanceMaterialsAndDia()
    {
        Start();
        GameRun.Do("tap UIHeroItem.OnClick", "tap UIHeroDetail.OnClickGradeUp", "wait 1");
        Assert.Contains(Text(Localize.HERO_ADT_NEED_MAXLV), GameRun.Show());

        // Maxing every hero gets past the first check, so the next tap reaches the material check.
        Data.HeroLiveDatas.ForEach(h => h.ForceUp(h.CostMetaData.maxLevel));
        Data.UserData.dia = 100;
        GameRun.Do("tap MessagePop.OnClickButton1", "tap UIHeroDetail.OnClickGradeUp", "tap UIHeroAdvancement.OnClickAdvancement", "wait 1");
        Assert.Contains(Text(Localize.HERO_ADT_NOT_ENOUGH_MAT), GameRun.Show());

        // With no dia the dia message shows instead of the material one, so the dia check runs
        // before the material check.
        Data.UserData.dia = 0;
        GameRun.Do("tap MessagePop.OnClickButton1", "tap UIHeroAdvancement.OnClickAdvancement", "wait 1");
        Assert.Contains(Text(Localize.MSG_COMMON_RACK_DIA), GameRun.Show());
        Assert.Equal(5, Data.HeroLiveDatas.Count);
    }

    /// <summary>
    /// The Scout cost 50 hero points in the recruit test. Here 40 points buy it after the treasure
    /// with heroRecruitD 0.2 is levelled, so the affordability check must use the lowered price.
    /// </summary>
    [Fact]
    public void HeroPointRecruitChecksTheDiscountedPrice()
    {
        Start();
        TreasureLiveData treasure = Data.TreasureLiveDatas[0];
        treasure.MetaData.heroRecruitD = 0.2f;
        treasure.LevelUp();
        Data.UserData.heroP = 40;
        Data.ShopHeroList.shopHeroes = new List<ShopHero> { ShopHero(10031, false) };
        GameRun.Do("tap UITabContents.OnClickTab 6", "wait 1", "tap UIShopContent.OnClickTab 2", "tap UIHeroShopItem.OnClickHerP", "wait 1");

        Assert.Contains("HeroPop(Clone)/nameText: Scout", GameRun.Show());
        Assert.Equal(0, SavedUser().heroP);
    }

    /// <summary>
    /// A shop offer for the given meta id, with its hero meta data looked up from the loader's
    /// list.
    /// </summary>
    private static ShopHero ShopHero(int metaId, bool buyDia)
    {
        ShopHero hero = new ShopHero { buyDia = buyDia };
        hero.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(m => m.id == metaId));
        return hero;
    }
}

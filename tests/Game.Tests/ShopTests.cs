/*
 * Drives the shop as a player would, sending scripted taps and waits through GameRun.Do and
 * reading back the rendered text from GameRun.Show plus the log each Do returns. Each test first
 * goes to the main scene with ToMain, then opens a shop tab with ShopTab. Assertions check two
 * places: the live DataManager singleton, and the UserData JSON stored in PlayerPrefs, which Saved
 * reads to prove a change was persisted. Paid turns on UnityPurchasing.PurchasesPaid for one batch
 * of commands only, so every step outside that batch keeps the unpaid answer.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The shop jobs through the start's scenes: the store answers unpaid, so each purchase is tried unpaid and then paid.
public class ShopTests
{
    /// <summary>
    /// Tests read this shared singleton and also write its UserData directly to set up
    /// preconditions such as maxStage, dia or a purchased flag.
    /// </summary>
    private static DataManager Data => GameObjectSingleton<DataManager>.Instance;

    /// <summary>
    /// Deserializes the "UserData" PlayerPrefs entry, with an empty default. Comparing against this
    /// rather than Data.UserData shows the value reached storage and not just memory.
    /// </summary>
    private static UserData Saved() => JsonHelper.FromJson<UserData>(PlayerPrefs.GetString("UserData", ""));

    /// <summary>
    /// Converted to decimal so that the reward sums in the gold tests, such as reward per second
    /// times 600, are added and compared in one numeric type.
    /// </summary>
    private static decimal Gold => (decimal)Data.UserData.Gold;

    /// <summary>
    /// Taps tab 6 of the tab bar to open the shop, then the shop's own tab, and waits a second to
    /// render. As the tests use them, tab 0 holds buffs, 1 packages and 3 diamonds.
    /// </summary>
    private static void ShopTab(int tab) => GameRun.Do("tap UITabContents.OnClickTab 6", "tap UIShopContent.OnClickTab " + tab, "wait 1");

    private static void ToMain()
    {
        GameRun.ToMain();
        GameRun.FinishTodaysMissions();
    }

    /// <summary>
    /// Runs the commands with purchases answered as paid and returns their log.
    /// </summary>
    private static string Paid(params string[] commands)
    {
        UnityPurchasing.PurchasesPaid = true;
        try
        {
            return GameRun.Do(commands);
        }
        finally
        {
            // Reset in finally so that a throwing command can't leave purchases paid for the rest
            // of the test or for later tests.
            UnityPurchasing.PurchasesPaid = false;
        }
    }

    [Fact]
    public void TabsShowTheirItemsAndTheDiaTabRechecksTheSaleFlag()
    {
        ToMain();
        ShopTab(1);
        string screen = GameRun.Show();
        Assert.Contains("packageTab/packageShopItems0/nameText: Special Package", screen);
        Assert.Contains("packageShopItems0/priceButton/priceButtonText", screen);
        // No done text means the package is still unbought, so its price button shows instead.
        Assert.DoesNotContain("doneButtonText", screen);
        Assert.Contains("shop02TabEnableText: Packages", screen);
        Assert.DoesNotContain("buffTab/", screen);
        Assert.DoesNotContain("reaminTimeText", screen);

        // The sale flag is set only around the tab tap and cleared in finally, so other tests
        // never see it. Opening the diamond tab must read it again, which the user_visit log entry
        // and IsShopEvent being false confirm.
        Environment.SetEnvironmentVariable("GAME_SALE_ENABLE", "false");
        string log;
        try
        {
            log = GameRun.Do("tap UIShopContent.OnClickTab 3", "wait 1");
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SALE_ENABLE", null);
        }
        Assert.Contains("user_visit", log);
        Assert.False(Data.IsShopEvent);
        screen = GameRun.Show();
        // The trailing newline pins the amount, so a 1000 entry can't satisfy a search for 100.
        Assert.Contains("diaTab/diaShopItems0/contentText: 100\n", screen);
        Assert.DoesNotContain("packageTab/", screen);
    }

    [Fact]
    public void DiaPackFailsUnpaidAndPaidAddsTheSaleDiaAndAsksToSave()
    {
        ToMain();
        ShopTab(3);
        GameRun.Do("tap UIDiaShopItem#1.OnClickBuy", "wait 1");
        Assert.Contains("messageText: The purchase failed.", GameRun.Show());
        // A failed purchase leaves diamonds at 0.
        Assert.Equal(0, Data.UserData.dia);

        // The failure message is dismissed first, inside the paid batch, before the buy is
        // retried.
        string log = Paid("tap MessagePop.OnClickButton1", "tap UIDiaShopItem#1.OnClickBuy", "wait 1");
        Assert.Contains("af_purchase", log);
        Assert.Contains("messageText: You got 1000 diamonds.", GameRun.Show());
        Assert.Equal(1000, Saved().dia);
        // Closing the result message leads on to the cloud save prompt.
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 1");
        Assert.Contains("messageText: Save your data to the cloud now?", GameRun.Show());
    }

    [Fact]
    public void SpecialPackageFailsUnpaidAndPaidGivesDiaAndItsHero()
    {
        ToMain();
        ShopTab(1);
        GameRun.Do("tap UIPackageShopItem#0.OnClickBuy", "wait 1");
        Assert.Contains("messageText: The purchase failed.", GameRun.Show());

        // One paid batch dismisses the failure, buys, and closes the first message after the
        // purchase, so the screen checked next shows what follows it.
        Paid("tap MessagePop.OnClickButton1", "tap UIPackageShopItem#0.OnClickBuy", "wait 1", "tap MessagePop.OnClickButton1", "wait 1");
        Assert.Contains("You got 1000 diamonds.", GameRun.Show());
        // The diamond message comes first, then the hero popup, and only after that the cloud save
        // prompt.
        GameRun.Do("tap ImageMessagePop.OnClickButton1", "wait 1");
        Assert.Contains("Paladin", GameRun.Show());
        GameRun.Do("tap HeroPop.OnClickBackground", "wait 1");
        Assert.Contains("messageText: Save your data to the cloud now?", GameRun.Show());
        Assert.True(Saved().speicalOrder1.purchased);
        Assert.Equal(1000, Saved().dia);
        // The hero is checked in memory, while the purchase flag and diamonds are checked in
        // storage.
        Assert.Contains(Data.HeroLiveDatas, hero => hero.metaId == 12231);
    }

    [Fact]
    public void ChestPackageFailsUnpaidAndPaidGivesDiaAndTheUpgrade()
    {
        ToMain();
        ShopTab(1);
        GameRun.Do("tap UIPackageShopItem#1.OnClickBuy", "wait 1");
        Assert.Contains("messageText: The purchase failed.", GameRun.Show());
        // The unpaid attempt must not set the upgrade.
        Assert.False(Data.UserData.ChestUpgraded);

        Paid("tap MessagePop.OnClickButton1", "tap UIPackageShopItem#1.OnClickBuy", "wait 1", "tap MessagePop.OnClickButton1", "wait 1");
        Assert.Contains("You got 5000 diamonds.", GameRun.Show());
        Assert.True(Saved().chestUpgrade.purchased);
        Assert.Equal(5000, Saved().dia);
    }

    [Fact]
    public void GrowthPackage1FailsUnpaidAndPaidGivesEachReachedRewardOnce()
    {
        ToMain();
        ShopTab(1);
        // This package is bought from its own popup, not from the list item.
        GameRun.Do("tap UIPackageShopItem#2.OnClickBuy", "wait 1", "tap GrowthPackagePop.OnClickBuy", "wait 1");
        Assert.Contains("messageText: The purchase failed.", GameRun.Show());
        Assert.DoesNotContain("getBtnTexts", GameRun.Show());

        // The reached stage is set before paying, so that only one reward slot is claimable right
        // after the purchase: slot 1 shows Get and slot 2 doesn't appear.
        Data.UserData.maxStage = 25;
        // The key count is captured so the claim can be checked as exactly +100.
        int keys = Data.UserData.key;
        Paid("tap MessagePop.OnClickButton1", "tap GrowthPackagePop.OnClickBuy", "wait 1");
        string screen = GameRun.Show();
        Assert.Contains("messageText: Purchase complete.", screen);
        Assert.Contains("getBtnTexts1: Get", screen);
        Assert.DoesNotContain("getBtnTexts2", screen);
        Assert.True(Saved().growthPackage01.purchased);

        // Once claimed, slot 1 no longer shows Get, so the same reward can't be taken twice.
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 1", "tap MessagePop.OnClickButton2", "tap GrowthPackagePop.OnClickGet2", "wait 1");
        screen = GameRun.Show();
        Assert.Contains("messageText: Reward received.", screen);
        Assert.DoesNotContain("getBtnTexts1", screen);
        Assert.Contains("getBtnTexts0: Get", screen);
        Assert.Equal(keys + 100, Saved().key);
    }

    [Fact]
    public void GrowthPackage2NeedsPackage1AndGivesItsHeroAtOnceAndItsDia()
    {
        ToMain();
        ShopTab(1);
        GameRun.Do("tap UIPackageShopItem#3.OnClickBuy", "wait 1");
        // Without package 1 the shop refuses with a message and doesn't open the package 2 popup.
        Assert.Contains("messageText: Buy Growth Package 1 first.", GameRun.Show());
        Assert.DoesNotContain("GrowthPackageExPop", GameRun.Show());

        // Package 1 is marked bought directly in memory, so the precondition is met without buying
        // it.
        Data.UserData.growthPackage01.purchased = true;
        GameRun.Do("tap MessagePop.OnClickButton1", "tap UIPackageShopItem#3.OnClickBuy", "wait 1", "tap GrowthPackageExPop.OnClickBuy", "wait 1");
        Assert.Contains("messageText: The purchase failed.", GameRun.Show());

        // A high reached stage makes the Get buttons tapped later in the batch claimable.
        Data.UserData.maxStage = 200;
        string log = Paid("tap MessagePop.OnClickButton1", "tap GrowthPackageExPop.OnClickBuy", "wait 1", "tap MessagePop.OnClickButton1", "wait 1",
            "tap MessagePop.OnClickButton2", "tap GrowthPackageExPop.OnClickGet1", "tap GrowthPackageExPop.OnClickGet3", "wait 1");
        Assert.Contains("\"category\":\"GROWTH_PACKAGE_02\"", log);
        Assert.True(Saved().growthPackage02.purchased);
        // 8000 is the stored total after the purchase and both claims in the batch.
        Assert.Equal(8000, Saved().dia);
        Assert.Contains(Data.HeroLiveDatas, hero => hero.metaId == 12131);
    }

    [Fact]
    public void SpeedBuffsComeFromAnAdOrForDia()
    {
        ToMain();
        ShopTab(0);
        GameRun.Do("tap UIBuffShopItem#0.OnClickBuy", "wait 2");
        // The ad buff, item 0, takes effect after the waits and bumps the saved ad counter to 1.
        Assert.Equal(2, Data.SpeedBuffData.speed);
        Assert.Equal(1, Saved().rewardAd);
        // Only the prefix 19:5 is matched, because the seconds shown depend on how much time the
        // waits used up.
        Assert.Contains("buffShopItems0/contentText: 19:5", GameRun.Show());

        Data.UserData.dia = 70;
        GameRun.Do("tap UIBuffShopItem#1.OnClickBuy");
        // The diamond price is deducted and saved on the tap itself, before any wait: 70 becomes
        // 20.
        Assert.Equal(20, Saved().dia);
        GameRun.Do("wait 1");
        Assert.Equal(3, Data.SpeedBuffData.speed);
        // Speed level 3 shows up as this time scale.
        Assert.Equal(3.8f, Time.timeScale);
        Assert.Equal(20, Data.UserData.dia);
    }

    [Fact]
    public void GoldComesFromAnAdWithItsCooldownOrForDia()
    {
        ToMain();
        ShopTab(0);
        decimal gold = Gold;
        // The ad reward is 600 seconds of the current quest reward rate.
        decimal adReward = (decimal)Data.GetQuestRewardPerSec() * 600;
        GameRun.Do("tap UIBuffShopItem#2.OnClickBuy", "wait 2");
        // Compared with at least, since gold can also accrue during the two-second wait.
        Assert.True(Gold >= gold + adReward);
        // The ad then goes into a cooldown, shown counting down in the button subtext.
        Assert.Contains("buffShopItems2/buttonSubText: 09:5", GameRun.Show());

        Data.UserData.dia = 30;
        gold = Gold;
        GameRun.Do("tap UIBuffShopItem#3.OnClickBuy");
        Assert.True(Gold >= gold + (decimal)Data.GetQuestRewardPerSec() * 1800);
        // Item 3 costs the whole 30 diamonds and grants 1800 seconds of reward.
        Assert.Equal(0, Saved().dia);
    }

    [Fact]
    public void CrossPromotionRewardsOnceOnTheNextFocus()
    {
        ToMain();
        string log = GameRun.Do("tap UITop.OnClickCPC", "wait 1", "tap CPCPopup.OnClickOkay", "wait 1");
        // The click opens the promotion link through OpenURL, and the reward message appears after
        // the next wait.
        Assert.Contains("OpenURL: https://crosspromo.example/", log);
        Assert.Contains("messageText: You received 100 diamonds.", GameRun.Show());
        Assert.Equal(100, Saved().dia);
        // The clicked entry is stored in cpcClickList. The repeat click below checks that no
        // second reward follows.
        Assert.Contains(1, Saved().cpcClickList);

        GameRun.Do("tap MessagePop.OnClickButton1", "tap UITop.OnClickCPC", "wait 1", "tap CPCPopup.OnClickOkay", "wait 1");
        Assert.DoesNotContain("You received", GameRun.Show());
        Assert.Equal(100, Saved().dia);
    }

    [Fact]
    public void BuffShopRefusesWithoutDiaAndWhileABuffOrCooldownRuns()
    {
        ToMain();
        ShopTab(0);
        decimal gold = Gold;
        GameRun.Do("tap UIBuffShopItem#3.OnClickBuy", "wait 1");
        // The refusal leaves gold short of the 1800-second grant.
        Assert.Contains("messageText: Not enough diamonds. Go to the shop?", GameRun.Show());
        Assert.True(Gold < gold + (decimal)Data.GetQuestRewardPerSec() * 1800);
        GameRun.Do("tap MessagePop.OnClickButton2", "tap UIBuffShopItem#1.OnClickBuy", "wait 1");
        Assert.Contains("messageText: Not enough diamonds. Go to the shop?", GameRun.Show());
        // A finish time of 0 means the refused dia speed buff never started.
        Assert.Equal(0, Data.SpeedBuffData.finishTime);
        // Button 1 of the refusal takes the player to the diamond tab.
        GameRun.Do("tap MessagePop.OnClickButton1", "wait 1");
        Assert.Contains("diaTab/diaShopItems0/nameText", GameRun.Show());

        ShopTab(0);
        // Starts the ad speed buff and the ad gold reward, so both are running or cooling down for
        // the repeat taps.
        GameRun.Do("tap UIBuffShopItem#0.OnClickBuy", "wait 2", "tap UIBuffShopItem#2.OnClickBuy", "wait 2");
        long ads = Data.UserData.rewardAd;
        gold = Gold;
        GameRun.Do("tap UIBuffShopItem#0.OnClickBuy", "tap UIBuffShopItem#2.OnClickBuy", "wait 2");
        // The repeated ad taps neither count an ad nor grant another 600 seconds of gold.
        Assert.Equal(ads, Data.UserData.rewardAd);
        Assert.True(Gold < gold + (decimal)Data.GetQuestRewardPerSec() * 600);
    }
}

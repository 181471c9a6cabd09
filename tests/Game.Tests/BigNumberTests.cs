/*
 * Each test builds values in several ways, such as decimal, long, double and text constructors,
 * implicit conversions and arithmetic, then requires them to meet as equal values, equal hashes or
 * identical text. A change to how BigNumber stores, compares or formats numbers breaks one of
 * these checks.
 */
using Xunit;

// BigNumber as the game uses it: gold in UserData, prices, damage ratios, the HUD text and the save text.
public class BigNumberTests
{
    [Fact]
    public void GoldIsAddedSpentAndReadBackFromTheSave()
    {
        UserData user = new UserData();
        user.Gold = new BigNumber(1000m);
        user.AddGold(500);
        // 1000 + 500 = 1500, which the short text gives as 1.5K.
        Assert.Equal("1.5K", user.Gold.ToString(IntValue.ONE));

        HeroLiveData hero = new HeroLiveData(1, 10001);
        hero.SetCostMetaData(new HeroCostMetaData { sLvPrice = 100, incresePrice = 2f });
        BigNumber price = hero.GetNextLevelTotalPrice(2);
        // The price is pinned at 300 for a start price of 100 and a rate of 2, so any change to
        // the level-price formula shows up here.
        Assert.Equal(new BigNumber(300), price);
        Assert.True(user.Gold >= price);
        user.Gold -= price;

        UserData loaded = JsonHelper.ToJson(user).FromJson<UserData>();
        // 1500 − 300 = 1200, and this amount must survive the JSON save text unchanged.
        Assert.Equal(new BigNumber(1200), loaded.Gold);
        Assert.False(loaded.Gold >= 1500);

        loaded.AddGold(new BigNumber(2.5e16) * 2);
        UserData reloaded = JsonHelper.FromJson<UserData>(JsonHelper.ToJson(loaded));
        Assert.Equal(loaded.Gold, reloaded.Gold);
        // 2.5e16 × 2 = 5e16, and 5e16 + 1200 shows as 50aa because aa stands for 1e15 (see 2.5e16
        // → 25aa below); the 1200 falls below the shown digit.
        Assert.Equal("50aa", reloaded.Gold.ToString(1));
        Assert.Equal(new BigNumber(0), new UserData().Gold);
    }

    [Fact]
    public void ArithmeticKeepsFractionsAndComparesByValue()
    {
        BigNumber damage = 1000;
        // (1000 − 600) / 1000 must keep the fraction 0.4 rather than truncating it to 0.
        BigNumber def = (damage - 600) / damage;
        Assert.False(def < 0.1);
        Assert.Equal(0.4m, (decimal)def);
        Assert.Equal(new BigNumber(400), damage * (decimal)def);

        BigNumber hp = new BigNumber(4000L);
        BigNumber current = hp - damage * 3;
        // 4000 − 1000 × 3 = 1000, so the rate is 1000 / 4000 = 0.25, and 1000 × 5 / 2 = 2500.
        Assert.Equal(0.25f, (float)(current / hp));
        Assert.Equal(new BigNumber(2500), current * 5 / 2f);
        Assert.True(1 < current && current <= 1000 && current != 999);

        BigNumber big = new BigNumber(1e20);
        // At 1e20, subtracting 1 must not drop the value below 9.99e19.
        Assert.True(big > new BigNumber(9.99e19) && big - 1 >= new BigNumber(9.99e19) && new BigNumber(-1e20) < 0);
        Assert.Equal(new BigNumber("1E23"), big * 1000L);
        Assert.Equal(new BigNumber("1.5K"), (BigNumber)1000 + 500);
        // Equal values built from a number and from short text must hash alike and compare equal.
        Assert.Equal(new BigNumber(1500).GetHashCode(), new BigNumber("1.5K").GetHashCode());
        Assert.True(new BigNumber(1500).Equals(new BigNumber(1.5e3)));
    }

    /// <summary>
    /// The short text truncates rather than rounds: 1234 gives 1.2K and 999999 gives 999.9K, not
    /// 1M. Suffixes follow from the cases: 2.5e16 is 25aa and 1.25e21 is 1.2ac.
    /// </summary>
    [Theory]
    [InlineData(15, "15")]
    [InlineData(0.5, "0.5")]
    [InlineData(1234, "1.2K")]
    [InlineData(999999, "999.9K")]
    [InlineData(3e6, "3M")]
    [InlineData(4.56e9, "4.5B")]
    [InlineData(7e12, "7T")]
    [InlineData(2.5e16, "25aa")]
    [InlineData(1.25e21, "1.2ac")]
    public void ShortTextAndSaveTextReadBack(double value, string text)
    {
        BigNumber number = value;
        Assert.Equal(text, number.ToString(1));
        Assert.Equal(number, new BigNumber(number.ToStringForSave()));
        // The short text loses digits, so only the text is compared after parsing, not the value.
        Assert.Equal(text, new BigNumber(text).ToString(1));
    }
}

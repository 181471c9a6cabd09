public static class Price
{
    /// <summary>
    /// Dia for the doubled rebirth reward.
    /// </summary>
    public const int REBIRTH_DOUBLE = 200;

    /// <summary>
    /// Dia for the hero slot at each index; the first five slots are the starting ones.
    /// </summary>
    public static readonly int[] HERO_SLOT_PRICE = { 0, 0, 0, 0, 0, 100, 200, 300, 500, 800 };
}

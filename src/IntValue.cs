public static class IntValue
{
    public const int ONE = 1;
    public const int MAX_HERO_SLOT = 10;

    /// <summary>
    /// The hero level at which each skill column (skill25 ... skill1500) becomes active, in column order.
    /// </summary>
    public static readonly int[] HERO_SKILL_LEVEL = { 25, 50, 100, 200, 300, 500, 700, 900, 1100, 1200, 1300, 1400, 1500 };
}

public static class TimeRewardValue
{
    /// <summary>
    /// Seconds to wait for the timed reward of each level (level 1 first); the length is the last level.
    /// </summary>
    public static readonly int[] TIME_SEC = { 60, 180, 300, 600, 900, 1200, 1800 };

    /// <summary>
    /// Dia paid at each level.
    /// </summary>
    public static readonly int[] REWARD = { 5, 10, 15, 20, 30, 40, 50 };
}

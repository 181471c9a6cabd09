using System;
using UnityEngine;

public static class CommonUtils
{
    /// <summary>
    /// Days since 0001-01-01 of the game's clock (local time with the server offset), so it moves
    /// on at local midnight.
    /// </summary>
    public static long TodayCount => GameManager.Now.Ticks / TimeSpan.TicksPerDay;

    /// <summary>
    /// Seconds since 0001-01-01 of the game's clock.
    /// </summary>
    public static long NowTotalSeconds => GameManager.Now.Ticks / TimeSpan.TicksPerSecond;

    public static float RoundFloat(float value, int digits)
    {
        return (float)Math.Round(value, digits);
    }

    public static Color GetAttrTextColor(Attr attr)
    {
        switch (attr)
        {
            case Attr.GREEN:
                return new Color(0.4f, 0.9f, 0.3f, 1f);
            case Attr.RED:
                return new Color(1f, 0.35f, 0.3f, 1f);
            case Attr.BLUE:
                return new Color(0.3f, 0.6f, 1f, 1f);
            case Attr.GOLD:
                return new Color(1f, 0.85f, 0.2f, 1f);
            case Attr.DARK:
                return new Color(0.7f, 0.4f, 1f, 1f);
            default:
                return Color.white;
        }
    }
}

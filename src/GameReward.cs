using System;

[Serializable]
public class GameReward
{
    public RewardType type;
    /// <summary>
    /// The amount, or the hero id for RewardType.HERO.
    /// </summary>
    public int value;
}

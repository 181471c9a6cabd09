/// <summary>
/// Four reward kinds; for HERO, GameReward.value holds a hero id.
/// </summary>
public enum RewardType
{
    DIA,
    HEROPOINT,
    KEY,
    HERO,
}

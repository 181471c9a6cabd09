/// <summary>
/// Enumerations that classify ads by format, by where they are offered, and by reward kind.
/// </summary>
public enum ADType {
    REWARD,
    INTERSTITIAL,
}

public enum ADPlacement {
    DM,
    GSD,
    GC,
    PT,
    CHEST,
    PVP,
}

public enum ADRewardType {
    COIN,
    DIA,
    ETC,
}

/// <summary>
/// Three play modes, valued 0, 1 and 2 in declaration order.
/// </summary>
public enum PlayMode
{
    THEME,
    DUNGEON,
    PVP,
}

/// <summary>
/// The character sheets' sType column; NONE for characters without a special behaviour.
/// </summary>
public enum SpecialType
{
    NONE,
    GRIFFIN,
    HEALER,
    KNIGHT,
    MUSKETEER,
    PALADIN,
}

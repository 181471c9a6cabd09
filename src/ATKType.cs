/// <summary>
/// Attack styles carry explicit consecutive values 150010 to 150014, so other integers cast to this
/// type match no name.
/// </summary>
public enum ATKType {
    RANGE = 150010,
    MELEE = 150011,
    SPEAR = 150012,
    AXE = 150013,
    MAGIC = 150014,
}

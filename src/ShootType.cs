/// <summary>
/// Three shot kinds, valued 0, 1 and 2 in declaration order.
/// </summary>
public enum ShootType
{
    ARC,
    LINE,
    BULLET,
}

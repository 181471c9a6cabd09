/// <summary>
/// Values are the TowerSkill sheet ids.
/// </summary>
public enum TowerSkill
{
    RAIN_OF_FIRE = 110001,
    SHIELD = 110002,
    STUN = 110003,
}

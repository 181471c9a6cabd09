/// <summary>
/// In-game sound effects; each name is the audio id played.
/// </summary>
public enum SFX
{
    sfx_char_summon,
    sfx_check_click,
    sfx_magic_rainfire,
    sfx_shield,
    sfx_stun,
    sfx_tower_destroy,
}

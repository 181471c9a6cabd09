/// <summary>
/// Interface sound effects; each name is the audio id played.
/// </summary>
public enum SFX_UI
{
    button_click,
    button_disabled,
    button_tab,
    sfx_get_dia,
    sfx_hero_gradeup,
    sfx_popup_dungeon_fail,
    sfx_popup_dungeon_success,
    sfx_rebirth,
    sfx_skill_ready,
    sfx_use_gold,
    tws_sfx_new_hero,
    ui_defeat,
    ui_win,
}

/*
 * Static front for the ClockStone AudioController. It turns BGM and SFX enum values into audio ids
 * by member name and respects the on/off switches in DataManager's settings. The ambience calls
 * skip those checks.
 */
using ClockStone;
using UnityEngine;

public class AudioManager
{
    public static bool IsLoaded() {
        return SingletonMonoBehaviour<AudioController>.Instance != null;
    }
    
    public static void PlayBGM(BGM bgm, float delay = 0.5f) {
        // Does nothing if the requested track is already playing. Otherwise the current music
        // stops with a fade twice as long as delay, and the new track is started with delay passed
        // to PlayMusic.
        if (GameObjectSingleton<DataManager>.Instance != null && GameObjectSingleton<DataManager>.Instance.SettingData.soundOnOff && !AudioController.IsPlaying(bgm.ToString())) {
            AudioController.StopMusic(delay * 2);
            AudioController.PlayMusic(bgm.ToString(), 1f, delay, 0f);
        }
    }

    public static void PlayAmbience(BGM bgm) {
        AudioController.PlayAmbienceSound(bgm.ToString(), 1f, 0f, 0f);
    }

    public static void StopAmbience() {
        AudioController.StopAmbienceSound();
    }
	
    public static void PlaySFX(SFX sfx) {
        if (GameObjectSingleton<DataManager>.Instance != null && GameObjectSingleton<DataManager>.Instance.SettingData.sfxOnOff) {
            AudioController.Play(sfx.ToString());
        }
    }
    
    public static void PlaySFX(SFX_UI sfx_ui) {
        if (GameObjectSingleton<DataManager>.Instance != null && GameObjectSingleton<DataManager>.Instance.SettingData.sfxOnOff) {
            AudioController.Play(sfx_ui.ToString());
        }
    }
}

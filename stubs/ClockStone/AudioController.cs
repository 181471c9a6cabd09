// Stand-in for ClockStone Audio Toolkit (SingletonMonoBehaviour<T>, AudioController): plays nothing, prints what is played.
using UnityEngine;

namespace ClockStone
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}

// The component singleton: loaded once it is awake; remembers which music and ambience are on.
public class AudioController : ClockStone.SingletonMonoBehaviour<AudioController>
{
    string music;
    string ambience;

    public static bool IsPlaying(string audioID)
    {
        AudioController a = Instance;
        return a != null && (a.music == audioID || a.ambience == audioID);
    }

    public static void Play(string audioID)
    {
        if (Instance != null)
        {
            Debug.Log("[Audio] play " + audioID);
        }
    }

    public static void PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        if (Instance != null)
        {
            Instance.music = audioID;
            Debug.Log("[Audio] music " + audioID);
        }
    }

    public static void PlayAmbienceSound(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        if (Instance != null)
        {
            Instance.ambience = audioID;
            Debug.Log("[Audio] ambience " + audioID);
        }
    }

    public static bool StopMusic(float fadeOut = 0f)
    {
        if (Instance == null || Instance.music == null)
        {
            return false;
        }
        Debug.Log("[Audio] music " + Instance.music + " stopped");
        Instance.music = null;
        return true;
    }

    public static bool StopAmbienceSound()
    {
        if (Instance == null || Instance.ambience == null)
        {
            return false;
        }
        Debug.Log("[Audio] ambience " + Instance.ambience + " stopped");
        Instance.ambience = null;
        return true;
    }
}

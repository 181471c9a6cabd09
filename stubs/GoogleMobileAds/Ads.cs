// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: ads load at once and play to the end over a few frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            // Raises OnAdLoaded at once, inside this call, and never OnAdFailedToLoad; the real
            // plugin loads the banner over the network and reports either event later.
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            // Loading always succeeds at once here, so IsLoaded is true straight after LoadAd and
            // OnAdFailedToLoad never fires, unlike AdMob, where it stays false until the network
            // load completes.
            loaded = true;
            Console.WriteLine("[AdMob] interstitial loaded");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            AdPlayer.Play(() => OnAdOpening?.Invoke(this, EventArgs.Empty), () => OnAdClosed?.Invoke(this, EventArgs.Empty), AdPlayer.BackToGame);
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool loaded;

        RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            Console.WriteLine("[AdMob] rewarded video loaded");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            AdPlayer.Play(() => OnAdOpening?.Invoke(this, EventArgs.Empty), () => OnAdStarted?.Invoke(this, EventArgs.Empty),
                () => OnAdRewarded?.Invoke(this, new Reward()), () => OnAdClosed?.Invoke(this, EventArgs.Empty), AdPlayer.BackToGame);
        }
    }

    // Hidden runner kept across scenes: runs one step of the showing ad each frame; the full-screen ad ends with the
    // app's pause and resume, as on Android.
    internal class AdPlayer : MonoBehaviour
    {
        static AdPlayer runner;
        readonly Queue<Action> steps = new Queue<Action>();

        internal static void Play(params Action[] adSteps)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("AdPlayer");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AdPlayer>();
            }
            Console.WriteLine("[AdMob] showing an ad");
            foreach (Action step in adSteps)
            {
                runner.steps.Enqueue(step);
            }
        }

        internal static void BackToGame()
        {
            PlayerLoop.appSwitch = true;
        }

        void Update()
        {
            if (steps.Count > 0)
            {
                steps.Dequeue()();
            }
        }
    }
}

/*
 * Wraps Google Mobile Ads so the game can show rewarded videos, interstitials and a bottom banner,
 * choosing the app and unit IDs by runtime platform. Start initializes the SDK, hooks the shared
 * rewarded-video instance's events and preloads both a rewarded video and an interstitial.
 * PlayReward stores a callback and shows the video. The rewarded event marks the show as earned,
 * and the close event starts a short coroutine that passes that flag to the callback. Each closed
 * interstitial is replaced by a freshly loaded one. In the Unity editor nothing is loaded, both ad
 * types report as loaded, and a rewarded play reports success at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdmobManager : GameObjectSingleton<AdmobManager>
{
    private readonly string adAppId_Android = "YOUR_ADMOB_ANDROID_APP_ID";
    private readonly string adAppId_IOS = "YOUR_ADMOB_IOS_APP_ID";

    private readonly string adRewardVideoId_ANDROID = "YOUR_ADMOB_ANDROID_REWARDED_UNIT_ID";
    private readonly string adInterstitialId_ANDROID = "YOUR_ADMOB_ANDROID_INTERSTITIAL_UNIT_ID";
    private readonly string adBannerdId_ANDROID = "YOUR_ADMOB_ANDROID_BANNER_UNIT_ID";

    private readonly string adRewardVideoId_IOS = "YOUR_ADMOB_IOS_REWARDED_UNIT_ID";
    private readonly string adInterstitialId_IOS = "YOUR_ADMOB_IOS_INTERSTITIAL_UNIT_ID";
    private readonly string adBannerdId_IOS = "YOUR_ADMOB_IOS_BANNER_UNIT_ID";

    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;
    private BannerView bannerView;

    /// <summary>
    /// Set by PlayReward and invoked with the reward result from RewardDelay, or with true directly
    /// in the editor; it stays set until the next PlayReward call replaces it.
    /// </summary>
    private Action<bool> OnRewardShowComplete;

    /// <summary>
    /// Cleared just before each rewarded Show and set by the OnAdRewarded handler, so the value
    /// read after close reflects only the current show.
    /// </summary>
    private bool isRewarded;

    /// <summary>
    /// Only checks readiness and never shows anything; when no video is ready it also starts a
    /// load, so a later call can return true.
    /// </summary>
    public bool CheckRewardBasedVideo()
    {
        if (!IsRwdAdLoaded())
        {
            RequestRewardBasedVideo();
            return false;
        }
        return true;
    }

    /// <summary>
    /// The return value tells the caller whether a show was attempted; Chest forwards it to
    /// analytics. When nothing is loaded, a new interstitial is requested instead and false is
    /// returned.
    /// </summary>
    public bool CheckAndShowInterstitial()
    {
        if (!IsInterstitialAdLoaded())
        {
            RequestInterstitial();

            return false;
        }
        ShowInterstitialAd();
        return true;
    }

    /// <summary>
    /// A null callback is allowed and replaces any earlier one. If no video is loaded, ShowRewardAd
    /// only requests one, and the callback is not invoked for this call.
    /// </summary>
    public void PlayReward(Action<bool> onCallback = null)
    {
        OnRewardShowComplete = onCallback;
        ShowRewardAd();
    }

    public void PlayBanner()
    {
        ShowBanner();
    }

    /// <summary>
    /// Works when no banner exists. Nulling the field makes the next PlayBanner build a new
    /// BannerView rather than reuse the destroyed one.
    /// </summary>
    public void DestroyBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = null;
    }

    /// <summary>
    /// RewardBasedVideoAd.Instance is a shared singleton, so its handlers are attached only once,
    /// here, and the first load requests follow.
    /// </summary>
    protected void Start()
    {
        MobileAds.Initialize(AdAppId);

        rewardBasedVideo = RewardBasedVideoAd.Instance;

        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        RequestRewardBasedVideo();
        RequestInterstitial();
    }

    /// <summary>
    /// On resume (pauseStatus false) a rewarded video is requested again unless one is already
    /// loaded; the null check skips this when Start has not run yet.
    /// </summary>
    protected void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (rewardBasedVideo != null)
            {
                RequestRewardBasedVideo();
            }
        }
    }

    // private methods

    private string AdAppId
    {
        // Android and iOS map to their own app IDs; every other platform gets a fixed string,
        // which Start passes to MobileAds.Initialize.
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return adAppId_Android;  
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return adAppId_IOS;
            }
            else
            {
                return "pc";
            }
        }
    }

    private string AdRewardVideoId
    {
        // Same platform switch as AdAppId; non-mobile platforms get a fixed fallback string.
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return adRewardVideoId_ANDROID;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return adRewardVideoId_IOS;
            }
            else
            {
                return "unexpected_platform";
            }
        }
    }

    private string AdInterstitialId
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return adInterstitialId_ANDROID;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return adInterstitialId_IOS;
            }
            else
            {
                return "unexpected_platform";
            }
        }
    }

    private string AdBannerdId
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return adBannerdId_ANDROID;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return adBannerdId_IOS;
            }
            else
            {
                return "unexpected_platform";
            }
        }
    }

    /// <summary>
    /// Does nothing in the editor, and skips the request when a video is already loaded, so
    /// repeated calls from CheckRewardBasedVideo, ShowRewardAd and resume do not reload a ready ad.
    /// </summary>
    private void RequestRewardBasedVideo()
    {
        if (Application.isEditor)
        {
            return;
        }

        if (!IsRwdAdLoaded())
        {
            AdRequest request = new AdRequest.Builder().Build();
            rewardBasedVideo.LoadAd(request, AdRewardVideoId);
        }
    }

    /// <summary>
    /// The editor always reports loaded so that reward flows can run without the SDK; before Start
    /// assigns rewardBasedVideo, the result is false.
    /// </summary>
    private bool IsRwdAdLoaded()
    {
        if (Application.isEditor)
        {
            return true;
        }

        if (rewardBasedVideo == null)
            return false;
        
        return rewardBasedVideo.IsLoaded();
    }

    private void ShowRewardAd()
    {
        if (Application.isEditor)
        {
            // Editor shortcut: the reward is reported as earned at once, with no ad and no delay.
            if (OnRewardShowComplete != null)
            {
                OnRewardShowComplete(true);
            }
            return;
        }

        if (IsRwdAdLoaded())
        {
            isRewarded = false;
            rewardBasedVideo.Show();
        }
        else
        {
            // Nothing is shown and the callback is not called here; the player must try again
            // after the load finishes.
            RequestRewardBasedVideo();
        }
    }

    /// <summary>
    /// Waits 0.2 s of scaled time after the close event, then reports isRewarded. For example,
    /// closing a video before the reward event fires reports false.
    /// </summary>
    private IEnumerator RewardDelay()
    {
        yield return new WaitForSeconds(0.2f);

        if (OnRewardShowComplete != null)
        {
            OnRewardShowComplete(isRewarded);
        }
    }

    /// <summary>
    /// Every interstitial shown comes from a fresh InterstitialAd built here. The previous one is
    /// destroyed first, and the event handlers are attached again to each new instance.
    /// </summary>
    private void RequestInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            interstitial = new InterstitialAd(adInterstitialId_ANDROID);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            interstitial = new InterstitialAd(adInterstitialId_IOS);
        }
        else
        {
            interstitial = new InterstitialAd("unexpected_platform");
        }

        // Called when an ad request has successfully loaded.
        interstitial.OnAdLoaded += HandleOnAdLoaded_Interstitial;
        // Called when an ad request failed to load.
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad_Interstitial;
        // Called when an ad is shown.
        interstitial.OnAdOpening += HandleOnAdOpened_Interstitial;
        // Called when the ad is closed.
        interstitial.OnAdClosed += HandleOnAdClosed_Interstitial;
        // Called when the ad click caused the user to leave the application.
        interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication_Interstitial;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// In the editor this returns true without touching interstitial.
    /// </summary>
    private bool IsInterstitialAdLoaded()
    {
        if (Application.isEditor)
        {
            return true;
        }

        return interstitial.IsLoaded();
    }

    private void ShowInterstitialAd()
    {
        if (Application.isEditor)
        {
            // In the editor nothing is shown, so CheckAndShowInterstitial returns true without any
            // ad appearing.
            return;
        }

        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            RequestInterstitial();
        }
    }

    /// <summary>
    /// The banner view is created once and reused; each call sends a new load request to the same
    /// view.
    /// </summary>
    private void ShowBanner()
    {
        if (Application.isEditor)
        {
            return;
        }

        if (bannerView == null)
        {
            // Create a 320x50 banner at the bottom of the screen.
            bannerView = new BannerView(AdBannerdId, AdSize.Banner, AdPosition.Bottom);

            // Called when an ad request has successfully loaded.
            bannerView.OnAdLoaded += HandleOnAdLoaded_Banner;
            // Called when an ad request failed to load.
            bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad_Banner;
            // Called when an ad is clicked.
            bannerView.OnAdOpening += HandleOnAdOpened_Banner;
            // Called when the user returns from the app after an ad click.
            bannerView.OnAdClosed += HandleOnAdClosed_Banner;
            // Called when the ad click caused the user to leave the application.
            bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication_Banner;
        }
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the banner with the request.
        bannerView.LoadAd(request);
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // The callback is not called directly from this event; the coroutine delays the report by
        // 0.2 s.
        StartCoroutine(RewardDelay());

    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        isRewarded = true;
    }

    private void HandleOnAdClosed_Interstitial(object sender, EventArgs args)
    {
        // Loading the next interstitial as soon as one closes keeps one ready for the next
        // CheckAndShowInterstitial.
        RequestInterstitial();
    }

    #region RewardBasedVideo callback handlers

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }

    #endregion

    #region Interstitial Callback handlers

    public void HandleOnAdLoaded_Interstitial(object sender, EventArgs args)
    {
    }

    public void HandleOnAdFailedToLoad_Interstitial(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleOnAdOpened_Interstitial(object sender, EventArgs args)
    {
    }

    public void HandleOnAdLeavingApplication_Interstitial(object sender, EventArgs args)
    {
    }

    #endregion

    #region Banner callback handlers

    public void HandleOnAdOpened_Banner(object sender, EventArgs args)
    {
    }

    public void HandleOnAdClosed_Banner(object sender, EventArgs args)
    {
    }

    public void HandleOnAdLeavingApplication_Banner(object sender, EventArgs args)
    {
    }

    public void HandleOnAdFailedToLoad_Banner(object sender, AdFailedToLoadEventArgs args)
    {
    }

    private void HandleOnAdLoaded_Banner(object sender, EventArgs args)
    {
    }

    #endregion
}

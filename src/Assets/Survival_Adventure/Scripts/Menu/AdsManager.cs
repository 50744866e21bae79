/*
 * Shows Google Mobile Ads interstitial and rewarded video ads through one live instance, reached
 * via the static Instance property and using Vungle mediation extras. Start initializes the SDK,
 * registers the rewarded-video handlers once and begins loading a rewarded video. Callers show a
 * video with a reward type, which is kept in currentRewardType so that the load-failed, finished
 * and closed UnityEvents report it back. After a reward or a close the video is prepared again.
 * Interstitials are created on demand by PrepareInterstitial or RequestInterstitial and then shown
 * by ShowInterstitial.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Vungle;

/// <summary>
/// manager ads display
/// </summary>
public class AdsManager : MonoBehaviour
{
    [Serializable]
    public class OnRewardVideoFinishedEvent : UnityEvent<RewardAdsType> { }

    [Serializable]
    public class OnRewardVideoClosedEvent : UnityEvent<RewardAdsType> { }

    [Serializable]
    public class OnRewardVideoLoadFailedEvent : UnityEvent<RewardAdsType> { }

    /// <summary>
    /// Holds the first AdsManager to wake up; later copies are destroyed in Awake.
    /// </summary>
    static AdsManager instance = null;

    InterstitialAd interstitial;
    /// <summary>
    /// Becomes true only when ShowInterstitial actually shows an ad, and nothing here resets it to
    /// false.
    /// </summary>
    bool interstitialRequestFinished;

    public OnRewardVideoLoadFailedEvent OnRewardVideoLoadFailed;
    public OnRewardVideoFinishedEvent OnRewardVideoFinished;
    public OnRewardVideoClosedEvent OnRewardVideoClosed;

    RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Set only by ShowRewardBasedVideo. Until the first show it keeps the enum's default value,
    /// and that default is what a load failure at startup reports.
    /// </summary>
    private RewardAdsType currentRewardType;

    /// <summary>
    /// instance initialze
    /// </summary>
    void Awake()
    {
        // The first instance claims the static slot. Any duplicate removes its whole GameObject,
        // so only one copy registers handlers on the shared rewarded-video singleton.
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// initialize the instance
    /// </summary>
    public void Start()
    {
        string appId = "ca-app-pub-0000000000000000~0000000000";

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
        this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        // If these handlers were added again, each SDK event would fire the matching UnityEvent
        // more than once.
        this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
        this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
        this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

        // interstitial ads is not displayed currently.
        interstitialRequestFinished = false;

        // Starts loading straight away so that a video may already be ready when a caller first
        // asks for one.
        this.PrepareRewardBasedVideo();
    }

    /// <summary>
    /// the static instance
    /// </summary>
    public static AdsManager Instance { get { return instance; } }


    /// <summary>
    /// call to prepare the interstitial
    /// </summary>
    public void PrepareInterstitial()
    {
        // Keeps the current interstitial while it exists and has not been shown yet. For example,
        // the first call creates one, a second call before ShowInterstitial returns here, and once
        // an ad has been shown every later call builds a new one.
        if(interstitial != null && !interstitialRequestFinished)
        {
            return;
        }

        RequestInterstitial();
    }

    /// <summary>
    /// True if the interstitial is ready
    /// </summary>
    /// <returns></returns>
    public bool InterstitialIsReady() {
        if (interstitial != null && interstitial.IsLoaded()) { 
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns an `AdRequest` with common ad targeting options such as the Vungle
    /// network extras needed for interstitial ads.
    /// </summary>
    /// <returns></returns>
    private AdRequest CreateAdRequest()
    {
        // Builds the request for interstitials. The Vungle placement list is attached as mediation
        // extras.
        VungleInterstitialMediationExtras extras =
            new VungleInterstitialMediationExtras();

        extras.SetAllPlacements(new string[] { "VUNGLE_PLACEMENT_ID_1", "VUNGLE_PLACEMENT_ID_2" });

        AdRequest request = new AdRequest.Builder()
            .AddMediationExtras(extras)
            .Build();

        return request;
    }

    private AdRequest CreateVideoBaseAdRequest()
    {
        // Same as CreateAdRequest, but it uses the rewarded-video extras type that the
        // rewarded-video load needs.
        VungleRewardedVideoMediationExtras extras =
            new VungleRewardedVideoMediationExtras();

        extras.SetAllPlacements(new string[] { "VUNGLE_PLACEMENT_ID_1", "VUNGLE_PLACEMENT_ID_2" });

        AdRequest request = new AdRequest.Builder()
            .AddMediationExtras(extras)
            .Build();

        return request;
    }

    /// <summary>
    /// Initialize Admob interstitial. 
    /// </summary>
    public void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000001";

        // Initialize an InterstitialAd.
        if (interstitial!=null)
        {
            // Releases the previous ad before the field is overwritten. The handlers below are
            // attached to the new object only.
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(adUnitId);

        // Register for ad events.
        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += this.HandleInterstitialOpened;
        interstitial.OnAdClosed += this.HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

        // Load an interstitial ad
        interstitial.LoadAd(CreateAdRequest());
    }

    /// <summary>
    /// Initialize reward based video ad.
    /// </summary>
    public void RequestRewardBasedVideo()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000002";

        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(this.CreateVideoBaseAdRequest(), adUnitId);
    }

    public void PrepareRewardBasedVideo()
    {
        // Is null until Start has run, so a call made earlier does nothing.
        if(rewardBasedVideo == null)
        {
            return;
        }

        // Skips a new request while a loaded video is still waiting to be shown.
        if(rewardBasedVideo.IsLoaded())
        {
            return;
        }

        RequestRewardBasedVideo();
    }

    /// <summary>
    /// display interstitial if ready
    /// </summary>
    public void ShowInterstitial() {
        
        // Needs an interstitial to have been created first, by PrepareInterstitial or
        // RequestInterstitial. Marking it finished lets the next PrepareInterstitial replace it.
        if (interstitial.IsLoaded()) { 
            interstitialRequestFinished = true;
            interstitial.Show();
        } else {
            Debug.Log("AdsManager: Interstitial is not ready yet");
        }
    }

    /// <summary>
    /// display reward based vedio ad if ready
    /// </summary>
    public bool ShowRewardBasedVideo(RewardAdsType type) {
        if (rewardBasedVideo.IsLoaded())
        {
            // Stores the type before Show, so the finished and closed callbacks report the reward
            // that this call asked for.
            currentRewardType = type;
            rewardBasedVideo.Show();
            return true;
        }
        else
        {
            Debug.Log("AdsManager: Reward based video ad is not ready yet");
            // Returns false to let the caller react when no video has loaded, instead of waiting
            // for a callback.
            return false;
        }
    }

    /// <summary>
    /// True if reward based vedio is loaded
    /// </summary>
    /// <returns></returns>
    public bool IsRewardBasedVideoLoaded()
    {
        // Returns false before Start has assigned the rewarded-video reference, instead of
        // failing.
        if (rewardBasedVideo == null)
        {
            return false;
        }
        
        return rewardBasedVideo.IsLoaded();
    }

    /// <summary>
    /// destory interstitial 
    /// </summary>
    public void DestoryInterstitial() {
        
        //dismiss the ads
        interstitial.Destroy();
    }

    #region Interstitial callback handlers

    private void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleInterstitialLoaded event received");
    }

    private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(
            "AdsManager: HandleInterstitialFailedToLoad event received with message: "
                             + args.Message);
    }

    private void HandleInterstitialOpened(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleInterstitialOpened event received");
    }

    private void HandleInterstitialClosed(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleInterstitialClosed event received");
    }

    private void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleInterstitialLeftApplication event received");
    }
    #endregion

    #region RewardBasedVideo callback handlers

    private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleRewardBasedVideoLoaded event received");
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(
            "AdsManager: HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
        // Reports the last requested reward type, which may belong to an earlier show than the
        // request that failed.
        OnRewardVideoLoadFailed.Invoke(currentRewardType);
    }

    private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleRewardBasedVideoOpened event received");
    }

    private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleRewardBasedVideoStarted event received");
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleRewardBasedVideoClosed event received");
        // Fires on every close, whether or not a reward was granted before it.
        OnRewardVideoClosed.Invoke(currentRewardType);
        // Loads the next video. The rewarded path below also calls this, and if that earlier call
        // already finished loading, the IsLoaded check skips a second request.
        PrepareRewardBasedVideo();
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("AdsManager: HandleRewardBasedVideoRewarded event received for "+amount.ToString()+" "+type);
        // Passes on the caller's reward type, not the SDK reward type and amount, which are only
        // logged.
        OnRewardVideoFinished.Invoke(currentRewardType);
        PrepareRewardBasedVideo();
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdsManager: HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion
}

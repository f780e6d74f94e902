/*
 * Shows rewarded videos, interstitials and the more-apps wall. For rewarded videos and
 * interstitials it tries Chartboost first and falls back to Unity Ads. When neither network has an
 * ad ready, it asks Chartboost to cache one so that a later call can succeed. Init must run first:
 * it initializes Unity Ads, subscribes the Chartboost callbacks, and sets the three show flags and
 * the interstitial timer. The show flags gate the Show methods and are also the answers returned
 * from Chartboost's should-display callbacks. Rewarded-video results reach callers through
 * OnRewardedVideoClose, whose argument comes from isCompleteOrClick on the Chartboost path and
 * from the Unity Ads result on the other.
 */
using ChartboostSDK;
using GameKit.Base;
using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// 广告管理
/// </summary>
public class AdvertisementManager : Singleton<AdvertisementManager>
{
    /// <summary>
    /// Gates ShowRewardedVideo and is the answer shouldDisplayRewardedVideo gives Chartboost; Init
    /// sets it to true.
    /// </summary>
    public bool showRewardedVideo;
    /// <summary>
    /// Gates ShowInterstitial and is returned by shouldDisplayInterstitial; Init sets it to true.
    /// </summary>
    public bool showInterstitial;
    /// <summary>
    /// 展示播放完成之后触发的事件
    /// </summary>
    public Action<bool> OnRewardedVideoClose = (a) => { };
    /// <summary>
    /// Invoked only from didCloseInterstitial, so it fires for Chartboost interstitials and not for
    /// those shown through Unity Ads. It starts as an empty lambda, so invoking it needs no null
    /// check.
    /// </summary>
    public Action OnInterstitialClose = () => { };
    /// <summary>
    /// 是否展示炫耀墙
    /// </summary>
    public bool showMoreApps;
    /// <summary>
    /// True once the current Chartboost rewarded video has been completed or clicked. It is reset
    /// to false in shouldDisplayRewardedVideo before each display and passed to
    /// OnRewardedVideoClose when the video closes.
    /// </summary>
    private bool isCompleteOrClick;
    /// <summary>
    /// Time of Init or of the last interstitial actually shown; ShowInterstitial refuses to show
    /// anything until 60 seconds have passed since this time.
    /// </summary>
    private DateTime adsTime;

    public void Init(string unityAdsId)
    {
        Advertisement.Initialize(unityAdsId);
        // The Chartboost handlers are attached here, so Chartboost events that arrive before Init
        // are not handled by this class.
        SetupChartBoostDelegates();
        showInterstitial = true;
        showRewardedVideo = true;
        showMoreApps = true;
        // Starting the timer here means no interstitial can show during the first 60 seconds after
        // Init.
        adsTime = DateTime.Now;
    }

    void OnApplicationPause(bool tf)
    {
        // On pause, any ad type that Chartboost has not yet loaded is requested.
        if (tf)
        {
            Cache();
        }
    }

    /// <summary>
    /// 预加载
    /// </summary>
    public void Cache()
    {
        // Each ad type is cached only when Chartboost reports none ready at the default location,
        // so repeated calls do not re-request ads that are already loaded.
        if (!ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
        {
            ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
        }

        if (!ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
        {
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        }

        if (!ChartboostSDK.Chartboost.hasMoreApps(ChartboostSDK.CBLocation.Default))
        {
            ChartboostSDK.Chartboost.cacheMoreApps(ChartboostSDK.CBLocation.Default);
        }
    }

    /// <summary>
    /// 展示可选广告
    /// </summary>
    public void ShowRewardedVideo()
    {
        if (showRewardedVideo == false) return;
        // Chartboost is preferred; the Unity Ads "rewardedVideo" placement is used only when
        // Chartboost has nothing ready.
        if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
        {
            ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
        }
        else if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions();
            // The Unity Ads outcome is reported through HandleShowResult, while Chartboost reports
            // through its own delegates.
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            // Nothing is shown in this branch: the call only requests a Chartboost video, and
            // OnRewardedVideoClose is not invoked.
            ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
        }
    }

    public bool HasRewardedVideo()
    {
        // Checks the same two sources that ShowRewardedVideo tries, but does not consult
        // showRewardedVideo.
        return ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default) || Advertisement.IsReady("rewardedVideo");
    }

    /// <summary>
    /// 展示插播广告
    /// </summary>
    public void ShowInterstitial()
    {
        if (showInterstitial == false) return;
        // Example: 45 seconds after Init or after the last interstitial, TotalSeconds is 45, so
        // the call returns without showing or caching anything.
        if ((DateTime.Now - adsTime).TotalSeconds < 60) return; //冷却一分钟
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
        {
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
            // The timer resets only when an ad is actually shown; the caching branch below leaves
            // it unchanged, so the next call may try again right away.
            adsTime = DateTime.Now;
        }
        else if (Advertisement.IsReady())
        {
            // Shows the default Unity Ads placement without a result callback.
            Advertisement.Show();
            adsTime = DateTime.Now;
        }
        else
        {
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        }
    }

    public bool HasInterstitial()
    {
        // Uses the same sources as ShowInterstitial but ignores the flag and the 60-second
        // cooldown.
        return ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default) || Advertisement.IsReady();
    }

    /// <summary>
    /// 展示炫耀墙
    /// </summary>
    public void ShowMoreApps()
    {
        if (showMoreApps == false) return;
        // The more-apps wall comes only from Chartboost; there is no Unity Ads fallback.
        if (ChartboostSDK.Chartboost.hasMoreApps(ChartboostSDK.CBLocation.Default))
        {
            ChartboostSDK.Chartboost.showMoreApps(ChartboostSDK.CBLocation.Default);
        }
        else
        {
            ChartboostSDK.Chartboost.cacheMoreApps(ChartboostSDK.CBLocation.Default);
        }
    }

    public bool HasMoreApps()
    {
        return ChartboostSDK.Chartboost.hasMoreApps(ChartboostSDK.CBLocation.Default);
    }

    void HandleShowResult(ShowResult result)
    {
        // Only a finished Unity Ads video logs analytics and invokes OnRewardedVideoClose(true);
        // skipped or failed results are only logged, so listeners receive no call for them.
        switch (result)
        {
            case ShowResult.Finished:
                Debugger.Log("The ad was successfully shown.");
                AnalyticManager.Event("Ad_didCloseRewardedVideo", "UnityAds");
                OnRewardedVideoClose(true);
                break;
            case ShowResult.Skipped:
                Debugger.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debugger.LogError("The ad failed to be shown.");
                break;
        }
    }

    void SetupChartBoostDelegates()
    {
        ChartboostSDK.Chartboost.didInitialize += didInitialize;
		ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
		ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
		ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitial;
		ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
		ChartboostSDK.Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
		ChartboostSDK.Chartboost.didDisplayInterstitial += didDisplayInterstitial;
		
		ChartboostSDK.Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
        ChartboostSDK.Chartboost.didDismissMoreApps += didDismissMoreApps;
        ChartboostSDK.Chartboost.didCloseMoreApps += didCloseMoreApps;
        ChartboostSDK.Chartboost.didClickMoreApps += didClickMoreApps;
        ChartboostSDK.Chartboost.didCacheMoreApps += didCacheMoreApps;
		ChartboostSDK.Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
        ChartboostSDK.Chartboost.didDisplayMoreApps += didDisplayMoreApps;
		
		ChartboostSDK.Chartboost.didFailToRecordClick += didFailToRecordClick;
		
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		ChartboostSDK.Chartboost.didClickRewardedVideo += didClickRewardedVideo;
		ChartboostSDK.Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		ChartboostSDK.Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
    	ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
    	ChartboostSDK.Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
    }

    void didInitialize(bool status)
    {
        Debugger.Log(String.Format("didInitialize: {0}", status));

        // Only on successful initialization does it turn on Chartboost auto caching and request
        // one ad of each type at the default location.
        if (status)
        {
            Chartboost.setAutoCacheAds(true);
            Chartboost.cacheRewardedVideo(CBLocation.Default);
		    Chartboost.cacheInterstitial(CBLocation.Default);
            Chartboost.cacheMoreApps(CBLocation.Default);
        }
    }

    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        Debugger.Log(String.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
    }

    void didDismissInterstitial(CBLocation location)
    {
        Debugger.Log("didDismissInterstitial: " + location);
    }

    void didCloseInterstitial(CBLocation location)
    {
        Debugger.Log("didCloseInterstitial: " + location);
        AnalyticManager.Event("Ad_didCloseInterstitial", "Chartboost");
        OnInterstitialClose();
    }

    void didClickInterstitial(CBLocation location)
    {
        Debugger.Log("didClickInterstitial: " + location);
        AnalyticManager.Event("Ad_didClickInterstitial", "Chartboost");
    }

    void didCacheInterstitial(CBLocation location)
    {
        Debugger.Log("didCacheInterstitial: " + location);
    }

    bool shouldDisplayInterstitial(CBLocation location)
    {
        Debugger.Log("shouldDisplayInterstitial @" + location + " : " + showInterstitial);
        // Chartboost displays the interstitial only when this returns true, so clearing
        // showInterstitial blocks it at this point as well.
        return showInterstitial;
    }

    void didDisplayInterstitial(CBLocation location)
    {
        Debugger.Log("didDisplayInterstitial: " + location);
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        Debugger.Log(String.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
    }

    void didDismissRewardedVideo(CBLocation location)
    {
        Debugger.Log("didDismissRewardedVideo: " + location);
    }

    void didCloseRewardedVideo(CBLocation location)
    {
        Debugger.Log("didCloseRewardedVideo: " + location);
        AnalyticManager.Event("Ad_didCloseRewardedVideo", "Chartboost");
        // Passes true only if didCompleteRewardedVideo or didClickRewardedVideo fired since the
        // last shouldDisplayRewardedVideo, so closing early without a click passes false.
        OnRewardedVideoClose(isCompleteOrClick);
        // Resumes the audio that shouldDisplayRewardedVideo paused.
        AudioManager.Instance.Resume();
    }

    void didClickRewardedVideo(CBLocation location)
    {
        Debugger.Log("didClickRewardedVideo: " + location);
        // A click counts as success, just like a completed view.
        isCompleteOrClick = true;
        AnalyticManager.Event("Ad_didClickRewardedVideo", "Chartboost");
    }

    void didCacheRewardedVideo(CBLocation location)
    {
        Debugger.Log("didCacheRewardedVideo: " + location);
    }

    bool shouldDisplayRewardedVideo(CBLocation location)
    {
        Debugger.Log("shouldDisplayRewardedVideo @" + location + " : " + showRewardedVideo);
        if (showRewardedVideo)
        {
            // Audio is paused only when the video is allowed to display; didCloseRewardedVideo
            // resumes it.
            AudioManager.Instance.Pause();
        }
        // Reset before each display so that a completion or click from a previous video cannot
        // carry over into this one.
        isCompleteOrClick = false;
        return showRewardedVideo;
    }

    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        Debugger.Log(String.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
        // The reward amount from Chartboost is only logged; the close callback reports just a
        // bool.
        isCompleteOrClick = true;
        AnalyticManager.Event("Ad_didCompleteRewardedVideo", "Chartboost");
    }

    void didDisplayRewardedVideo(CBLocation location)
    {
        Debugger.Log("didDisplayRewardedVideo: " + location);
    }

    void didFailToLoadMoreApps(CBLocation location, CBImpressionError error)
    {
        Debugger.LogFormat("didFailToLoadMoreApps: {0} at location: {1}", error, location);
    }

    void didDismissMoreApps(CBLocation location)
    {
        Debugger.LogFormat("didDismissMoreApps at location: {0}", location);
    }

    void didCloseMoreApps(CBLocation location)
    {
        Debugger.LogFormat("didCloseMoreApps at location: {0}", location);

        AnalyticManager.Event("Ad_didCloseMoreApps", "Chartboost");
    }

    void didClickMoreApps(CBLocation location)
    {
        Debugger.LogFormat("didClickMoreApps at location: {0}", location);

        AnalyticManager.Event("Ad_didClickMoreApps", "Chartboost");
    }

    void didCacheMoreApps(CBLocation location)
    {
        Debugger.LogFormat("didCacheMoreApps at location: {0}", location);
    }

    bool shouldDisplayMoreApps(CBLocation location)
    {
        Debugger.LogFormat("shouldDisplayMoreApps at location: {0}: {1}", location, showMoreApps);
        // Chartboost shows the more-apps wall only when this returns true.
        return showMoreApps;
    }

    void didDisplayMoreApps(CBLocation location)
    {
        Debugger.Log("didDisplayMoreApps: " + location);
    }

    void didFailToRecordClick(CBLocation location, CBClickError error)
    {
        Debugger.LogFormat("didFailToRecordClick: {0} at location: {1}", error, location);
    }
}

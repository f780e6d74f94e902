// Stand-in for the Chartboost SDK's ChartboostSDK.Chartboost class: the static events, cache/has/show
// calls and setAutoCacheAds that AdvertisementManager uses. Nothing is fetched: caching makes an ad
// available at once, and showing prints "[Ad] chartboost ..." and fires the callbacks in the order a
// finished ad would. The SDK initializes itself (didInitialize(true)) on the first call into it.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        public static event Action<bool> didInitialize;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        /// <summary>
        /// The didClick* and didFailToRecordClick events are never raised in this stub, since no
        /// one taps an ad; in the SDK they come from the player's taps on a shown ad.
        /// </summary>
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
        public static event Action<CBLocation> didDismissMoreApps;
        public static event Action<CBLocation> didCloseMoreApps;
        public static event Action<CBLocation> didClickMoreApps;
        public static event Action<CBLocation> didCacheMoreApps;
        public static event Func<CBLocation, bool> shouldDisplayMoreApps;
        public static event Action<CBLocation> didDisplayMoreApps;

        public static event Action<CBLocation, CBClickError> didFailToRecordClick;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;

        const string Interstitial = "interstitial";
        const string MoreApps = "more apps";
        const string RewardedVideo = "rewarded video";
        const int VideoReward = 1;

        static readonly HashSet<string> cached = new HashSet<string>();
        static bool initialized;
        static bool autoCacheAds;

        public static void setAutoCacheAds(bool autoCacheAds)
        {
            Chartboost.autoCacheAds = autoCacheAds;
        }

        public static bool hasInterstitial(CBLocation location) { return Has(Interstitial, location); }
        public static bool hasMoreApps(CBLocation location) { return Has(MoreApps, location); }
        public static bool hasRewardedVideo(CBLocation location) { return Has(RewardedVideo, location); }

        public static void cacheInterstitial(CBLocation location) { Cache(Interstitial, location, didCacheInterstitial); }
        public static void cacheMoreApps(CBLocation location) { Cache(MoreApps, location, didCacheMoreApps); }
        public static void cacheRewardedVideo(CBLocation location) { Cache(RewardedVideo, location, didCacheRewardedVideo); }

        public static void showInterstitial(CBLocation location)
        {
            if (!Display(Interstitial, location, shouldDisplayInterstitial, didDisplayInterstitial)) return;
            didDismissInterstitial?.Invoke(location);
            didCloseInterstitial?.Invoke(location);
            AutoCache(Interstitial, location, didCacheInterstitial);
        }

        public static void showMoreApps(CBLocation location)
        {
            if (!Display(MoreApps, location, shouldDisplayMoreApps, didDisplayMoreApps)) return;
            didDismissMoreApps?.Invoke(location);
            didCloseMoreApps?.Invoke(location);
            AutoCache(MoreApps, location, didCacheMoreApps);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!Display(RewardedVideo, location, shouldDisplayRewardedVideo, didDisplayRewardedVideo)) return;
            // All the callbacks fire one after another inside this call, with a fixed reward of 1;
            // the SDK raises them later, as the player watches and then closes the ad.
            didCompleteRewardedVideo?.Invoke(location, VideoReward);
            didDismissRewardedVideo?.Invoke(location);
            didCloseRewardedVideo?.Invoke(location);
            AutoCache(RewardedVideo, location, didCacheRewardedVideo);
        }

        static void Initialize()
        {
            if (initialized) return;
            initialized = true;
            didInitialize?.Invoke(true);
        }

        static bool Has(string kind, CBLocation location)
        {
            Initialize();
            return cached.Contains(kind + "@" + location);
        }

        /// <summary>
        /// Caching marks the ad ready at once with no network request, so the didFailToLoad* events
        /// never fire here; the SDK loads ads over the network, where loading takes time and can
        /// fail.
        /// </summary>
        static void Cache(string kind, CBLocation location, Action<CBLocation> didCache)
        {
            Initialize();
            if (cached.Add(kind + "@" + location))
                didCache?.Invoke(location);
        }

        // An ad shown without a cached one is fetched and shown at once. The game may veto it in
        // shouldDisplay; then it stays cached and nothing is shown.
        static bool Display(string kind, CBLocation location, Func<CBLocation, bool> shouldDisplay, Action<CBLocation> didDisplay)
        {
            Initialize();
            if (shouldDisplay != null && !shouldDisplay(location)) return false;
            cached.Remove(kind + "@" + location);
            Console.WriteLine("[Ad] chartboost " + kind + " " + location);
            didDisplay?.Invoke(location);
            return true;
        }

        static void AutoCache(string kind, CBLocation location, Action<CBLocation> didCache)
        {
            if (autoCacheAds) Cache(kind, location, didCache);
        }

        // For tests (NativePopups.ResetForTests): forget handlers, cached ads and initialization.
        internal static void Reset()
        {
            didInitialize = null;
            didFailToLoadInterstitial = null; didDismissInterstitial = null; didCloseInterstitial = null;
            didClickInterstitial = null; didCacheInterstitial = null; shouldDisplayInterstitial = null; didDisplayInterstitial = null;
            didFailToLoadMoreApps = null; didDismissMoreApps = null; didCloseMoreApps = null;
            didClickMoreApps = null; didCacheMoreApps = null; shouldDisplayMoreApps = null; didDisplayMoreApps = null;
            didFailToRecordClick = null;
            didFailToLoadRewardedVideo = null; didDismissRewardedVideo = null; didCloseRewardedVideo = null; didClickRewardedVideo = null;
            didCacheRewardedVideo = null; shouldDisplayRewardedVideo = null; didCompleteRewardedVideo = null; didDisplayRewardedVideo = null;
            cached.Clear();
            initialized = false;
            autoCacheAds = false;
        }
    }
}

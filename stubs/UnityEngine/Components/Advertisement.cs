// Stand-in for Unity Ads (UnityEngine.Advertisements): once initialized every placement is ready, and Show
// prints "[Ad] unity ads <placement>" and reports the ad as finished at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // The placement Show() without one uses.
        const string DefaultPlacement = "video";

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(string placementId, ShowOptions options)
        {
            var callback = options == null ? null : options.resultCallback;
            if (!isInitialized)
            {
                if (callback != null) callback(ShowResult.Failed);
                return;
            }
            Console.WriteLine("[Ad] unity ads " + (placementId ?? DefaultPlacement));
            if (callback != null) callback(ShowResult.Finished);
        }
    }
}

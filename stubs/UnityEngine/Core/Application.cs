// Stand-in for Unity's UnityEngine.Application and UnityEngine.Screen: platform facts a test may
// set (Android, reachable by default; the language from the host's UI culture, which LANG or
// LC_ALL sets: Chinese for zh, else English), the data folders, Quit (through EngineLoop.Quit);
// a fixed 1920x1080 screen.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } =
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "GameSave");
        public static int targetFrameRate { get; set; } = -1;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Studio";

        // OnApplicationQuit goes to every object, then the player ends.
        public static void Quit() { EngineLoop.Quit(); }

        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; } = -2;     // SleepTimeout.SystemSetting
    }
}

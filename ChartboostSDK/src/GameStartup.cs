/*
 * Scene entry logic that sets up logging, the screen, player data, the ads, social and
 * notification managers, and the GUI. It then opens the startup panel, and Release closes that
 * panel again.
 */
using UnityEngine;
using GameKit.IO;
using GameKit.Base;
using UnityEngine.Advertisements;
using GameKit;

public class GameStartup : GameLogic {

    public bool debugger;
    public LogType logType;

    [SerializeField] private string gameUrlIos;
    [SerializeField] private string gameUrlAndroid;
    string gameUrl;

    [SerializeField] private string adsIosGameId;
    [SerializeField] private string adsAndroidGameId;
    public int sleepTimeout = SleepTimeout.NeverSleep;
    public int targetFrameRate = 60;
    public Vector2 resolution = new Vector2(1920, 1080);

    public string startupPanel = "StartupPanel";
    public SystemLanguage editorLanguage = SystemLanguage.Chinese;

    public string version = string.Empty;

    string unityAdsId = string.Empty;

    /// <summary>
    /// Debugger and LogManager are set up first, so the later log calls follow the chosen settings.
    /// UnityGuiManager is initialised before the startup panel opens. base.Start runs last, so
    /// Instance&lt;GameStartup&gt; returns null until all of this has finished.
    /// </summary>
    protected override void Start() {
        Debugger.enabled = debugger;
        Singleton<LogManager>.Instance.Init(logType);
        Debugger.LogWarning(Application.platform);

        Screen.sleepTimeout = sleepTimeout;
        Application.targetFrameRate = targetFrameRate;

        PlayerData.version = version;

        PlayerData.language = Application.systemLanguage;

        // The Android ads id and URL are used on every platform; the iOS fields are not read here.
        unityAdsId = adsAndroidGameId;
        gameUrl = gameUrlAndroid;

        Singleton<AdvertisementManager>.Instance.Init(unityAdsId);
        Singleton<SocialManager>.Instance.Init(gameUrl);
        Singleton<NotificationManager>.Instance.Init();

        Singleton<UnityGuiManager>.Instance.Init(resolution);
        Singleton<UnityGuiManager>.Instance.OpenPanel(startupPanel, true);
        
        base.Start();
    }

    public override void Release() {
        Singleton<UnityGuiManager>.Instance.ClosePanel(startupPanel, true);

        base.Release();
    }

    void Update() {
    }
}

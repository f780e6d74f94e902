using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class OptionItem : MonoBehaviour
{
    public Toggle[] toggles;
    public Text statisticContent;
    public Text helpContent;
    public Text label;
    public Text OptionsLabel;
    public Text StatisticLabel;
    public Text HelpLabel;
    public AudioClip sfx;
    public Text versionLabel;

    void Awake()
    {
        toggles[0].isOn = Singleton<PlayerData>.Instance.musicOn;
        toggles[1].isOn = Singleton<PlayerData>.Instance.sfxOn;
        toggles[2].isOn = Singleton<PlayerData>.Instance.useScientific;
        toggles[3].isOn = Singleton<PlayerData>.Instance.useHorde;
        toggles[4].isOn = !Singleton<PlayerData>.Instance.useHorde;
    }

    void Start()
    {
        toggles[0].transform.FindChild("Label").GetComponent<Text>().text = StringFormatEx.ToString(420009, PlayerData.language);
        toggles[1].transform.FindChild("Label").GetComponent<Text>().text = StringFormatEx.ToString(420010, PlayerData.language);
        toggles[2].transform.FindChild("Label").GetComponent<Text>().text = StringFormatEx.ToString(420011, PlayerData.language);
        toggles[3].transform.FindChild("Label").GetComponent<Text>().text = StringFormatEx.ToString(420031, PlayerData.language);
        toggles[4].transform.FindChild("Label").GetComponent<Text>().text = StringFormatEx.ToString(420030, PlayerData.language);
        //More Apps
#if UNITY_ANDROID || UNITY_IOS
        transform.FindChild("MoreAppsBtn").gameObject.SetActive(Singleton<AdvertisementManager>.Instance.HasMoreApps());
#else
        transform.FindChild("MoreAppsBtn").gameObject.SetActive(false);
#endif
        OptionsLabel.text = StringFormatEx.ToString(420008, PlayerData.language);
        StatisticLabel.text = StringFormatEx.ToString(420012, PlayerData.language);
        HelpLabel.text = StringFormatEx.ToString(420020, PlayerData.language);

        var building = string.Empty;
        if (Singleton<PlayerData>.Instance.buildBrains.Count > 0)
        {
            building += "\n";
            var it = Singleton<PlayerData>.Instance.buildBrains.GetEnumerator();
            while (it.MoveNext())
            {
                var proto = ExcelReader.Get<BuildingProto>("BuildingProto", it.Current.Key);
                building += "\t\t" + StringFormatEx.ToString(proto.name, PlayerData.language) + ":" + StringFormatEx.ToString(it.Current.Value, 2) + "\n";
            }
        }
        else
        {
            building = StringFormatEx.ToString(420041, PlayerData.language);
        }
        var reborn = string.Empty;
        if (Singleton<PlayerData>.Instance.rebornTimes > 0)
        {
            reborn = string.Format(StringFormatEx.ToString(420128, PlayerData.language),
                              StringFormatEx.ToString(Singleton<PlayerData>.Instance.handmadeBrainsThisAscension, 2), Singleton<PlayerData>.Instance.brainClicksThisAscension, StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsThisAscension, 2),
                              Singleton<PlayerData>.Instance.PlayedTime(Singleton<PlayerData>.Instance.rebornStarted), Singleton<PlayerData>.Instance.rebornTimes);
        }
        statisticContent.text = string.Format(StringFormatEx.ToString(420035, PlayerData.language),
                                       StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsPerSecond, 2), StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsPerClick, 2), building,
                                       StringFormatEx.ToString(Singleton<PlayerData>.Instance.handmadeBrains, 2), Singleton<PlayerData>.Instance.brainClicks, StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsAllTime, 2),
                                       Singleton<PlayerData>.Instance.PlayedTime(), reborn, Singleton<PlayerData>.Instance.buildingsOwned);

        helpContent.text = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n",
                                         StringFormatEx.ToString(420021, PlayerData.language),
                                         StringFormatEx.ToString(420022, PlayerData.language),
                                         StringFormatEx.ToString(420023, PlayerData.language),
                                         StringFormatEx.ToString(420024, PlayerData.language),
                                         StringFormatEx.ToString(420025, PlayerData.language),
                                         StringFormatEx.ToString(420026, PlayerData.language));
        versionLabel.text = string.Format("{0} v{2} ©2016 {1}", Application.productName, Application.companyName, PlayerData.version);
    }

    void Update()
    {
        var building = string.Empty;
        if (Singleton<PlayerData>.Instance.buildBrains.Count > 0)
        {
            building += "\n";
            var it = Singleton<PlayerData>.Instance.buildBrains.GetEnumerator();
            while (it.MoveNext())
            {
                var proto = ExcelReader.Get<BuildingProto>("BuildingProto", it.Current.Key);
                building += "\t\t" + StringFormatEx.ToString(proto.name, PlayerData.language) + ":" + StringFormatEx.ToString(it.Current.Value, 2) + "\n";
            }
        }
        else
        {
            building = StringFormatEx.ToString(420041, PlayerData.language);
        }
        var reborn = string.Empty;
        if (Singleton<PlayerData>.Instance.rebornTimes > 0)
        {
            reborn = string.Format(StringFormatEx.ToString(420128, PlayerData.language),
                              StringFormatEx.ToString(Singleton<PlayerData>.Instance.handmadeBrainsThisAscension, 2), Singleton<PlayerData>.Instance.brainClicksThisAscension, StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsThisAscension, 2),
                              Singleton<PlayerData>.Instance.PlayedTime(Singleton<PlayerData>.Instance.rebornStarted), Singleton<PlayerData>.Instance.rebornTimes);
        }
        statisticContent.text = string.Format(StringFormatEx.ToString(420035, PlayerData.language),
                                         StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsPerSecond, 2), StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsPerClick, 2), building,
                                         StringFormatEx.ToString(Singleton<PlayerData>.Instance.handmadeBrains, 2), Singleton<PlayerData>.Instance.brainClicks, StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsAllTime, 2),
                                         Singleton<PlayerData>.Instance.PlayedTime(), reborn, Singleton<PlayerData>.Instance.buildingsOwned);
    }


    public void OnMusic(bool tf)
    {
        Singleton<PlayerData>.Instance.musicOn = tf;
        if (tf)
        {
            Singleton<GameKit.Base.AudioManager>.Instance.PlayBackgroundMusic(GameLogic.Instance<Main>().background, true);
        }
        else
        {
            Singleton<GameKit.Base.AudioManager>.Instance.StopBackgroundMusic();
        }
    }
    public void OnSFX(bool tf)
    {
        Singleton<PlayerData>.Instance.sfxOn = tf;
        if (tf)
        {
            Singleton<GameKit.Base.AudioManager>.Instance.PlaySoundEffect(sfx);
        }
    }

    public void OnScientfic(bool tf)
    {
        Singleton<PlayerData>.Instance.useScientific = tf;
    }
    public void OnParticle(bool tf)
    {
        Singleton<PlayerData>.Instance.useParticle = tf;
    }
    public void OnChooseForce(bool tf)
    {
        Singleton<PlayerData>.Instance.useHorde = tf;
        GameLogic.Instance<Main>().ChangeForce();
    }
    public void OnAchievements()
    {
        Singleton<AccountManager>.Instance.ShowAchievements();
    }
    public void OnLeaderboard()
    {
        Singleton<AccountManager>.Instance.ShowLeaderboards();
    }

    public void OnShare(int id)
    {
        var msg = "#HeroClicker " + StringFormatEx.ToString(421001 + Random.Range(0, 15), PlayerData.language);
        #if UNITY_EDITOR
        return;
        #endif
        Singleton<SocialManager>.Instance.Share(msg);
    }

    public void OnRemoveAd()
    {
    }

    public void OnRestoreSale()
    {
    }

    public void OnMoreApps()
    {
#if UNITY_ANDROID || UNITY_IOS
        Singleton<AdvertisementManager>.Instance.ShowMoreApps();
#endif  
    }
}

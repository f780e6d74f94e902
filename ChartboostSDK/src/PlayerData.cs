/*
 * Holds a clicker game's whole player state as a singleton component and keeps it up to date frame
 * by frame. Init builds a fresh state. Load splits a '='-separated save string and dispatches on
 * its leading version number to a chain of LoadVn readers, each of which calls the previous one
 * first; it then credits income for the time spent away. Save writes the same fields back in
 * version 6 order into PlayerPrefs. RecountBpsOnce rebuilds the per-building multiplier tables
 * from active upgrades, and CountBps, GetBpsByEachBuilding and GetMultiplier turn those tables
 * into income. Update adds income each frame, which also damages the boss, while purchases,
 * relics, buffs and rebirth change the saved collections and then recount and save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameKit.Base;
using UnityEngine;
using GameKit;

//玩家数据
public class PlayerData : Singleton<PlayerData>
{
    /// <summary>
    /// Static, so every instance shares it; PlayedTime, SetupNotification and RebornRequest pass it
    /// when fetching localized text.
    /// </summary>
    public static SystemLanguage language;
    /// <summary>
    /// Set from the first field of the loaded string. LoadV2 checks it to decide whether the
    /// rebirth fields still need defaults. Save always writes 6, whatever this holds.
    /// </summary>
    public static int savedataVersion;
    public static string version;

	/// <summary>
	/// Spendable balance that the affordability hints compare prices against; Reborn sets it to 0.
	/// The fields from here down to sharedTick are written by Save, and the ones after sharedTick
	/// are rebuilt at run time.
	/// </summary>
	public double brainsInBank;
    public int rebornTimes;
    public DateTime runStarted;
    /// <summary>
    /// Lifetime total that Reborn leaves untouched; "MakeBrain" achievements whose building is 2
    /// compare against it.
    /// </summary>
    public double brainsAllTime;
    public int brainClicks;
    public double handmadeBrains;
    public DateTime rebornStarted;

    /// <summary>
    /// The ThisAscension fields are zeroed by Reborn, so the brain and handmade thresholds in
    /// CheckUpgradeUnlock start again after each rebirth.
    /// </summary>
    public double brainsThisAscension;
    public int brainClicksThisAscension;
    public double handmadeBrainsThisAscension;
    /// <summary>
    /// Maps a building key to its owned count. Reborn sets every table key to 0 rather than
    /// removing it, so a key can be present with a count of 0.
    /// </summary>
    public Dictionary<int, int> buildings;
    /// <summary>
    /// Maps a building key to the total brains that building has produced. CountBps adds to it, and
    /// it survives Reborn.
    /// </summary>
    public Dictionary<int, double> buildBrains;
    /// <summary>
    /// Maps an upgrade key to its level. A key's presence means the upgrade is bought;
    /// ActiveUpgrade starts a key at 1 and raises it.
    /// </summary>
    public Dictionary<int, int> upgradesActived;
    /// <summary>
    /// Maps an achievement key to a state value. ActiveAchievement stores 0, and loading a version
    /// 2 or later save puts every entry with value 0 back into achievementNew.
    /// </summary>
    public Dictionary<int, int> achievementsUnlocked;
    /// <summary>
    /// Maps a relic key to 0 when unlocked but inactive and 1 when active; only entries with value
    /// 1 count toward GetRelicMultiplier.
    /// </summary>
    public Dictionary<int, int> relics;
    public bool musicOn;
    public bool sfxOn;
    public bool useScientific;
    public bool useParticle;
	public bool useHorde;

	/// <summary>
	/// The boss's maximum HP is not saved. It is derived from the level as 100000 × 1.832^(level −
	/// 1): level 1 gives 100000 and level 3 gives about 335622.
	/// </summary>
	public int bossLv;
	public double bossCurHp;
    public int treasureId;
    public int unlockProgress;
    /// <summary>
    /// Raw DateTime ticks; SetupNotification schedules a message 8 hours after this moment.
    /// </summary>
    public long dailyChestTime;
    public int token;
    /// <summary>
    /// Maps a skill or buff key to its remaining cooldown in seconds. Loading subtracts the time
    /// spent away and drops entries that reach zero.
    /// </summary>
    public Dictionary<int,float> skillcd;
    /// <summary>
    /// Holds DateTime ticks; RateUs compares it with the current time when rated is 1.
    /// </summary>
    public long rateTime;
    public int rated;
    public long newbieGiftTime;
    public int newbieGiftShow;
    public int noviced;

    public long sharedTick;

	/// <summary>
	/// Sum of all counts in buildings. It is recomputed on load and kept in step by AddBuilding and
	/// Reborn.
	/// </summary>
	public int buildingsOwned;
	public double brainsPerSecond;
	/// <summary>
	/// Only RecountBpsOnce recomputes this, so between recounts it does not follow the per-frame
	/// changes to brainsPerSecond.
	/// </summary>
	public double brainsPerClick;
	/// <summary>
	/// Sum of valueMul from upgrades whose effect is 2; GetMultiplier uses it as (1 + multiplier).
	/// </summary>
	public double multiplier;
	public double bossHp;
	/// <summary>
	/// Keyed by building key, plus key 1 for the click channel. ResetBps seeds each owned building
	/// with its baseBps and 0, and CountUpgrade then scales and adds to these entries.
	/// </summary>
	public Dictionary<int,double> bpsMul;
	public Dictionary<int,double> bpsPlus;
	/// <summary>
	/// Maps an upgrade key to true once bought and false when unlocked but not yet bought.
	/// CheckUpgradeUnlock fills it, and Reborn and InitUpgradeInfo empty it.
	/// </summary>
	public Dictionary<int,bool> upgradesUnlocked;
	public Dictionary<string,List<ProtoFace>> achievements;
	/// <summary>
	/// Upgrades classed as equipment, grouped by the building key they belong to. Every other
	/// upgrade goes into skills.
	/// </summary>
	public Dictionary<int,List<ProtoFace>> equipments;
	public List<ProtoFace> skills;
	/// <summary>
	/// Upgrades whose effect adds a share of brainsPerSecond to each click; the list is rebuilt on
	/// every RecountBpsOnce.
	/// </summary>
	public List<ProtoFace> upgradeWithBps;
    public int buildingNew;
    /// <summary>
    /// Badge counts recomputed from scratch on each call of their check method: storeNew by
    /// CheckStoreHint, equipNew and skillNew by CheckUpgradeUnlock, and relicNew by CheckRelicHint.
    /// </summary>
    public int storeNew;
    public int equipNew;
    public int skillNew;
    public int relicNew;
	/// <summary>
	/// ActiveAchievement and the loaders add keys here; nothing in this class removes them.
	/// </summary>
	public List<int> achievementNew;
    /// <summary>
    /// Null when no buff is running. Every income path multiplies by its rate, or by 1 when this is
    /// null.
    /// </summary>
    public BuffProto buffProto;
    public float buffTime;
    public float sharedCD;
    public TreasureProto treasure;
    public DateTime treasureTime;
    /// <summary>
    /// Both are set during Load: timeOffline is the gap since the save's timestamp, and
    /// brainsOffline is the income credited for that gap.
    /// </summary>
    public double brainsOffline;
    public TimeSpan timeOffline;
    public DateTime newbieGift;
    /// <summary>
    /// Seconds gathered since Update last ran its 30-second achievement and leaderboard check.
    /// </summary>
    private float checkSocialInterval;

    //初始化新存档
    //The new data archive initialize
	public void Init()
	{
		// RecountBpsOnce runs below while buildings and upgradesActived are empty, so it only
		// seeds the click channel. That leaves brainsPerClick at 1 × GetMultiplier(), which is 1
		// with no reborns and no relics.
		runStarted = DateTime.Now;
		buildings = new Dictionary<int, int>();
        buildBrains = new Dictionary<int, double>();
		buildingsOwned = 0;
		upgradesActived = new Dictionary<int, int>();
		achievementsUnlocked = new Dictionary<int, int>();
		achievementNew = new List<int>();
		relics = new Dictionary<int, int>();
		musicOn = true;
		sfxOn = true;
		useScientific = true;
		useParticle = true;
		useHorde = true;
		RecountBpsOnce();

		bossLv = 1;
		bossHp = bossCurHp = 100000.0 * Math.Pow(1.832, bossLv - 1);
        treasureId = 6000;
        unlockProgress = 0;
        treasure = ExcelReader.Get<TreasureProto>("TreasureProto", treasureId);
        // Placing treasureTime cd seconds in the past makes treasureTime + cd equal to now, so the
        // treasure check in ClickAdd passes from the first click.
        treasureTime = DateTime.Now.AddSeconds(-treasure.cd);
        // Going back 478 minutes means the notification SetupNotification schedules at this time
        // plus 8 hours falls 2 minutes after the new run began.
        dailyChestTime = DateTime.Now.AddMinutes(-478).Ticks;

        upgradeWithBps = new List<ProtoFace>();
        InitAchievementInfo();
        InitUpgradeInfo();
        skillcd = new Dictionary<int, float>();
        rateTime = 0;
        rated = 0;
        newbieGiftTime = 0;
        newbieGiftShow = 0;
        noviced = 0;
        newbieGift = DateTime.Now;
        sharedTick = 0;
	}

    private void InitAchievementInfo()
    {
        // Groups rows by type so that CheckAchievementUnlock can fetch one list. Every type passed
        // to CheckAchievementUnlock needs at least one row here, because that lookup uses the
        // indexer.
        achievements = new Dictionary<string, List<ProtoFace>>();
        foreach (var item in ExcelReader.GetTable("AchievementProto"))
        {
            AchievementProto proto = item.Value as AchievementProto;
            string key = proto.type;
            List<ProtoFace> list;
            if (achievements.ContainsKey(key))
            {
                list = achievements[key];
            }
            else
            {
                list = new List<ProtoFace>();
                achievements.Add(key, list);
            }
            list.Add(item.Value);
        }
    }

    private void InitUpgradeInfo()
    {
        // Sorts every UpgradeProto row into either equipments or skills, and empties
        // upgradesUnlocked until CheckUpgradeUnlock refills it.
        upgradesUnlocked = new Dictionary<int, bool>();
        equipments = new Dictionary<int, List<ProtoFace>>();
        skills = new List<ProtoFace>();
        Dictionary<int, ProtoFace> buildingTable = ExcelReader.GetTable("BuildingProto");
        foreach (var item in ExcelReader.GetTable("UpgradeProto"))
        {
            UpgradeProto proto = item.Value as UpgradeProto;
            // The equipment test: the upgrade is unlocked by a real building key, its first effect
            // targets that same building, and there is no second building requirement.
            // CountUpgrade, GetBpsByEachBuilding and CheckUpgradeUnlock repeat this test, and all
            // copies must agree.
            if (buildingTable.ContainsKey(proto.unlockByBuild1) && proto.effect1 == proto.unlockByBuild1 && proto.unlockByBuild2 == 0)
            {
                if (equipments.ContainsKey(proto.unlockByBuild1))
                {
                    equipments[proto.unlockByBuild1].Add(proto);
                }
                else
                {
                    List<ProtoFace> list = new List<ProtoFace>();
                    list.Add(proto);
                    equipments.Add(proto.unlockByBuild1, list);
                }
            }
            else
            {
                skills.Add(proto);
            }
        }
    }

    //加载存档
    //Load data
    public void Load(string save)
    {
        // Field 0 is the version number. A version outside 1 to 6 is read with the version 1
        // layout.
        string[] data = save.Split('=');
        int index = 0;
        savedataVersion = int.Parse(data[index++]);            //Version Num
        Debugger.Log("version=" + savedataVersion);
        switch (savedataVersion)
        {
            case 1:
                LoadV1(data, index);
                break;
            case 2:
                LoadV2(data, index);
                break;
            case 3:
                LoadV3(data, index);
                break;
            case 4:
                LoadV4(data, index);
                break;
            case 5:
                LoadV5(data, index);
                break;
            case 6:
                LoadV6(data, index);
                break;
            default:
                LoadV1(data, index);
                break;
        }
        // After the fields are restored, the tables are recounted. CountBps with the offline
        // seconds returns the rate and also credits each building's buildBrains for the time away.
        // The rate times the seconds is then added to the bank through AddBrains, which damages
        // the boss too. Example: 5 bps and 3600 s away give 18000 brains.
        float offlineSecond = (float)timeOffline.TotalSeconds;
        RecountBpsOnce();
        brainsPerSecond = CountBps(offlineSecond);
        brainsOffline = brainsPerSecond * offlineSecond;
        AddBrains(brainsOffline);
    }

    private int LoadV6(string[] data, int index)
    {
        // Each LoadVn calls its predecessor first, then reads its own trailing fields and returns
        // the next index. The read order across the chain must mirror the order in Save.
        index = LoadV5(data, index);
        sharedTick = long.Parse(data[index++]);
        return index;
    }

    private int LoadV5(string[] data, int index)
    {
        // LoadV2 skips its rebirth defaults when savedataVersion is 5 or more, so these reads are
        // the only source of those fields.
        index = LoadV4(data, index);
        brainClicksThisAscension = int.Parse(data[index++]);        //The playerdata In Reborn Mod
        handmadeBrainsThisAscension = double.Parse(data[index++]);  //The playerdata In Reborn Mod
        rebornTimes = int.Parse(data[index++]);                     //Reborn Count
        rebornStarted = new DateTime(long.Parse(data[index++]));  //Current Reborn start time
        return index;
    }

    private int LoadV4(string[] data, int index)
    {
        index = LoadV3(data, index);
        noviced = int.Parse(data[index++]);
        return index;
    }

    private int LoadV3(string[] data, int index)
    {
        index = LoadV2(data, index);
        // LoadV2 sets the newbie-gift fields to defaults, so these reads must come after it to
        // take effect.
        newbieGiftTime = long.Parse(data[index++]);
        newbieGiftShow = int.Parse(data[index++]);
        newbieGift = new DateTime(newbieGiftTime);
        return index;
    }

    private int LoadV2(string[] data, int index)
    {
        // Reads the version 2 layout, which versions 3 to 6 share as their prefix. lastToday holds
        // the ticks Save wrote as DateTime.Now.
        runStarted = new DateTime(long.Parse(data[index++]));           //Run started time
        DateTime lastToday = new DateTime(long.Parse(data[index++]));   //The save game played last time
        brainsInBank = double.Parse(data[index++]);                     //Stored Brains
        brainsThisAscension = double.Parse(data[index++]);              //Current Reborn Stored Brains
        brainsAllTime = double.Parse(data[index++]);                    //All Brains in Game
        brainClicks = int.Parse(data[index++]);                         //Click Count
        handmadeBrains = double.Parse(data[index++]);                   //Manual Clicked Brains
        token = int.Parse(data[index++]);                               //Use on Rest Cost
        buildings = new Dictionary<int, int>();
        buildBrains = new Dictionary<int, double>();
        buildingsOwned = 0;                                             //All Building Counts
        // Each list is a count followed by that many records. Building records hold three fields
        // (key, count, brains) and the other lists hold two. A key repeated in the string makes
        // Add throw and abandons the load.
        int count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int buildingID = int.Parse(data[index++]);                  //This Building ID
            int tempBuildingNum = int.Parse(data[index++]);             //Current This Building Count
            double tempBuildingBrains = double.Parse(data[index++]);    //The output of current This Building
            buildings.Add(buildingID, tempBuildingNum);
            buildBrains.Add(buildingID, tempBuildingBrains);
            buildingsOwned += tempBuildingNum;
        }
        upgradesActived = new Dictionary<int, int>();
        count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int upgradeId = int.Parse(data[index++]);                   
            upgradesActived.Add(upgradeId, int.Parse(data[index++]));
        }
        achievementsUnlocked = new Dictionary<int, int>();
        achievementNew = new List<int>();
        count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int aId = int.Parse(data[index++]);
            achievementsUnlocked.Add(aId, int.Parse(data[index++]));
            // Entries stored with state 0 are flagged as new again after loading.
            if (achievementsUnlocked[aId] == 0)
            {
                achievementNew.Add(aId);
            }
        }
        relics = new Dictionary<int, int>();
        count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int rId = int.Parse(data[index++]);
            relics.Add(rId, int.Parse(data[index++]));
        }
        musicOn = int.Parse(data[index++]) == 1;                        //Music State
        sfxOn = int.Parse(data[index++]) == 1;                          //Sound Effect State
        useScientific = int.Parse(data[index++]) == 1;                  //Scientific Mode State
        useParticle = int.Parse(data[index++]) == 1;                    //Particle FX State
        useHorde = int.Parse(data[index++]) == 1;                       //Zombie State

        bossLv = int.Parse(data[index++]);                              //Current Boss Level
        bossCurHp = double.Parse(data[index++]);                        //Current Boss HP
        // bossHp is derived from the level, not read from the string.
        bossHp = 100000.0 * Math.Pow(1.832, bossLv - 1);
        treasureId = int.Parse(data[index++]);                          //TreasureBox ID
        unlockProgress = int.Parse(data[index++]);                      //Opened TreasureBox Times
        treasureTime = new DateTime(long.Parse(data[index++]));         //Next TreasureBox Reward Time
        treasure = ExcelReader.Get<TreasureProto>("TreasureProto", treasureId);
        dailyChestTime = long.Parse(data[index++]);                     //Next Free Stuff-Box Reward Time
        // The grouped tables are rebuilt only after the saved lists are in place.
        InitAchievementInfo();
        InitUpgradeInfo();
        // A device clock set backwards would make this negative; it counts as no time away.
        timeOffline = DateTime.Now - lastToday;
        if (timeOffline < TimeSpan.Zero)
            timeOffline = TimeSpan.Zero;
        float offlineSecond = (float)timeOffline.TotalSeconds;
        skillcd = new Dictionary<int, float>();
        count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int skillId = int.Parse(data[index++]);
            // Example: a saved cooldown of 120 s with 50 s away keeps 70 s; with 200 s away the
            // entry is dropped.
            float deltaSecond = float.Parse(data[index++]) - offlineSecond;
            if (deltaSecond > 0)
            {
                skillcd.Add(skillId, deltaSecond);
            }
        }
        rateTime = long.Parse(data[index++]);                           //Last rate time
        rated = int.Parse(data[index++]);                               //is Rated
        // Defaults for the fields added in versions 3 and 4; LoadV3 and LoadV4 overwrite them
        // afterwards.
        newbieGiftTime = 0;
        newbieGiftShow = 0;
        noviced = 0;
        newbieGift = DateTime.Now;
        // Saves older than version 5 carry no rebirth fields. The run-wide counters stand in for
        // this ascension, and the ascension is treated as starting with the run.
        if (savedataVersion < 5)
        {
            brainClicksThisAscension = brainClicks;
            handmadeBrainsThisAscension = handmadeBrains;
            rebornTimes = 0;                                             //Reborn Count
            rebornStarted = runStarted;                                  //The time played current Reborn Mod start
        }
        // sharedTick exists only from version 6 on; LoadV6 overwrites this default.
        sharedTick = 0;
        Debugger.Log("Load Success!");
        return index;
    }
    
    private int LoadV1(string[] data, int index)
    {
        // The version 1 layout has the same leading fields as version 2 but no token, stores
        // achievements as bare keys and has no relic list.
        runStarted = new DateTime(long.Parse(data[index++]));           //Run started time
        DateTime lastToday = new DateTime(long.Parse(data[index++]));   //The save game played last time
        brainsInBank = double.Parse(data[index++]);                     //Stored Brains
        brainsThisAscension = double.Parse(data[index++]);              //Current Reborn Stored Brains
        brainsAllTime = double.Parse(data[index++]);                    //All Brains in Game
        brainClicks = int.Parse(data[index++]);                         //Click Count
        handmadeBrains = double.Parse(data[index++]);                   //Manual Clicked Brains
        buildings = new Dictionary<int, int>();
        buildBrains = new Dictionary<int, double>();
        buildingsOwned = 0;                                             //All Building Counts
        int count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int buildingID = int.Parse(data[index++]);                  //This Building ID
            int tempBuildingNum = int.Parse(data[index++]);             //Current This Building Count
            double tempBuildingBrains = double.Parse(data[index++]);    //The output of current This Building
            buildings.Add(buildingID, tempBuildingNum);
            buildBrains.Add(buildingID, tempBuildingBrains);
            buildingsOwned += tempBuildingNum;
        }
        upgradesActived = new Dictionary<int, int>();
        count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int upgradeId = int.Parse(data[index++]);
            upgradesActived.Add(upgradeId, int.Parse(data[index++]));
        }
        achievementsUnlocked = new Dictionary<int, int>();
        achievementNew = new List<int>();
        count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            // Every stored achievement gets state 0 and is flagged as new.
            int aId = int.Parse(data[index++]);            
            achievementsUnlocked.Add(aId, 0);
            achievementNew.Add(aId);
        }
        musicOn = int.Parse(data[index++]) == 1;                        //Music State
        sfxOn = int.Parse(data[index++]) == 1;                          //Sound Effect State
        useScientific = int.Parse(data[index++]) == 1;                  //Scientific Mode State
        useParticle = int.Parse(data[index++]) == 1;                    //Particle FX State
        useHorde = int.Parse(data[index++]) == 1;                       //Zomebie State
        bossLv = int.Parse(data[index++]);                              //Current Boss Level
        bossCurHp = double.Parse(data[index++]);                        //Current Boss HP
        bossHp = 100000.0 * Math.Pow(1.832, bossLv - 1);
        treasureId = int.Parse(data[index++]);                          //TreasureBox ID
        unlockProgress = int.Parse(data[index++]);                      //Opened TreasureBox Times
        treasureTime = new DateTime(long.Parse(data[index++]));         //Next TreasureBox Reward Time
        treasure = ExcelReader.Get<TreasureProto>("TreasureProto", treasureId);
        dailyChestTime = long.Parse(data[index++]);                     //Next Free Stuff-Box Reward Time
        InitAchievementInfo();
        InitUpgradeInfo();
        timeOffline = DateTime.Now - lastToday;
        if (timeOffline < TimeSpan.Zero)
            timeOffline = TimeSpan.Zero;
        float offlineSecond = (float)timeOffline.TotalSeconds;
        skillcd = new Dictionary<int, float>();
        count = int.Parse(data[index++]);
        for (int i = 0; i < count; i++)
        {
            int skillId = int.Parse(data[index++]);
            float deltaSecond = float.Parse(data[index++]) - offlineSecond;
            if (deltaSecond > 0)
            {
                skillcd.Add(skillId, deltaSecond);
            }
        }
        // Relics are rebuilt from the loaded bossLv. Each relic whose unlock value is below that
        // level is added as unlocked but inactive.
        relics = new Dictionary<int, int>();
        CheckRelicUnlock();
        rateTime = long.Parse(data[index++]);                           //Last rate time
        rated = int.Parse(data[index++]);                               //is Rated
        newbieGiftTime = 0;
        newbieGiftShow = 0;
        noviced = 0;
        newbieGift = DateTime.Now;
        // Fields absent from version 1 get their starting values.
        token = 0;
        brainClicksThisAscension = brainClicks;
        handmadeBrainsThisAscension = handmadeBrains;
        rebornTimes = 0;                                             //Reborn Count
        rebornStarted = runStarted;                                  //The time played current Reborn Mod start
        Debugger.Log("Load Success!");
        return index;
    }

    //存储存档
    //Saving data
	public void Save()
	{
		// now.Ticks becomes lastToday on the next load and is the base for offline time. The final
		// '=' leaves an empty last element after Split, and the loaders never read it.
		DateTime now = DateTime.Now;
		string save = string.Empty;
        save += "6=";
		save += runStarted.Ticks + "=";
		save += now.Ticks + "=";
		save += brainsInBank + "=";
		save += brainsThisAscension + "=";
		save += brainsAllTime + "=";
		save += brainClicks + "=";
		save += handmadeBrains + "=";
        save += token + "=";
		save += buildings.Count + "=";
		foreach (var item in buildings)
		{
			save += item.Key + "=" + item.Value + "=";
			// buildBrains is read through the indexer, so every key in buildings needs an entry
			// there; CountBps creates any that are missing.
			save += buildBrains[item.Key] + "=";
		}
		save += upgradesActived.Count + "=";
		foreach (var item in upgradesActived)
		{
			save += item.Key + "=" + item.Value + "=";
		}
		save += achievementsUnlocked.Count + "=";
		foreach (var item in achievementsUnlocked)
		{
			save += item.Key + "=" + item.Value + "=";
		}
		save += relics.Count + "=";
		foreach (var item in relics)
		{
			save += item.Key + "=" + item.Value + "=";
		}
		save += (musicOn ? 1 : 0) + "=";
		save += (sfxOn ? 1 : 0) + "=";
		save += (useScientific ? 1 : 0) + "=";
		save += (useParticle ? 1 : 0) + "=";
		save += (useHorde ? 1 : 0) + "=";

		save += bossLv + "=";
		save += bossCurHp + "=";
        save += treasureId + "=";
        save += unlockProgress + "=";
        save += treasureTime.Ticks + "=";
        save += dailyChestTime + "=";
		save += skillcd.Count + "=";
		// Remaining cooldowns are written as they stand; the loader subtracts the time away from
		// them.
		foreach (var item in skillcd)
		{
			save += item.Key + "=" + item.Value + "=";
		}
		save += rateTime + "=";
		save += rated + "=";
		save += newbieGiftTime + "=";
		save += newbieGiftShow + "=";
		save += noviced + "=";
		save += brainClicksThisAscension + "=";
		save += handmadeBrainsThisAscension + "=";
		save += rebornTimes + "=";
		save += rebornStarted.Ticks + "=";
        save += sharedTick + "=";

        // The whole state lives under the single PlayerPrefs key "save", which OnApplicationPause
        // reads back.
        PlayerPrefs.SetString("save", save);
	}

	public string PlayedTime()
	{
		return PlayedTime(runStarted);
	}

    public string PlayedTime(DateTime from)
    {
        // Only the largest nonzero unit is shown, and the remainder is dropped. For example, 3 h
        // 59 m gives "3" followed by the hour text. A span under one second returns an empty
        // string.
        TimeSpan playtime = DateTime.Now - from;
        string str = string.Empty;
        if (playtime.Days > 0)
        {
            str += playtime.Days + StringFormatEx.ToString(420037, language);
        }
        else if (playtime.Hours > 0)
        {
            str += playtime.Hours + StringFormatEx.ToString(420038, language);
        }
        else if (playtime.Minutes > 0)
        {
            str += playtime.Minutes + StringFormatEx.ToString(420039, language);
        }
        else if (playtime.Seconds > 0)
        {
            str += playtime.Seconds + StringFormatEx.ToString(420040, language);
        }
        return str;
    }

	void OnApplicationPause(bool isPause)
	{
		// Saving on pause stamps the current time. Resuming reloads that string, so Load credits
		// offline income for the paused span. If nothing is saved, resuming starts a new run
		// through Init.
		if (isPause)
			Save();
		else
		{
            string save = PlayerPrefs.GetString("save", string.Empty);
            if (string.IsNullOrEmpty(save))
            {
                Init();
            }
            else
            {
                Load(save);
            }
		}
	}
    
    public override void Release()
    {
        // Saves before scheduling. The notification times come from the current brainsPerSecond,
        // brainsInBank and dailyChestTime.
        Save();
        SetupNotification();
        base.Release();
    }

	//Scheduling Local Notifications
    public void SetupNotification()
    {
        // While income is zero or negative, nothing is scheduled at all, not even the two fixed
        // messages below.
        if (brainsPerSecond <= 0)
        {
            return;
        }

        bool isMin = false;
        double brainToUnlock = 0;    //Minimal Price
        // Walks BuildingProto rows in the table's enumeration order. For each owned building it
        // keeps the highest next price, baseCost × 1.15^count × (rebornTimes + 1). At the first
        // row not owned (missing or count 0) it takes that row's base price and stops. Example:
        // baseCost 100 with 10 owned and no reborns gives about 404.6.
        foreach (var item in ExcelReader.GetTable("BuildingProto"))
        {
            if (isMin)
                break;
            BuildingProto proto = item.Value as BuildingProto;
            if (buildings.ContainsKey(proto.key) && buildings[proto.key] > 0)
            {
                int tempValue = buildings[proto.key];
                double remainValue = proto.baseCost * Math.Pow(1.15, tempValue) * (rebornTimes + 1);
                if (brainToUnlock < remainValue)
                {
                    brainToUnlock = remainValue;
                }
            }
            else
            {
                if (brainToUnlock < proto.baseCost * (rebornTimes + 1))
                {   
                    brainToUnlock = proto.baseCost * (rebornTimes + 1);
                }
                isMin = true;
            }
        }
        // Time to the target is the shortfall divided by bps; for example, 400 short at 8 bps is
        // 50 s from now. The message chosen depends on whether the walk stopped at an unowned
        // building.
        if (brainsInBank < brainToUnlock && brainsPerSecond > 0)
        {
            double deltaBrain = brainToUnlock - brainsInBank;
            double second = deltaBrain / brainsPerSecond;
            if (isMin)
            {
                NotificationManager.Instance.NotificationMessage(StringFormatEx.ToString(420048, language), DateTime.Now.AddSeconds(second));
            }
            else
            {
                NotificationManager.Instance.NotificationMessage(StringFormatEx.ToString(420100, language), DateTime.Now.AddSeconds(second));
            }
        }

        // These two messages are scheduled on every call, whatever the balance.
        NotificationManager.Instance.NotificationMessage(StringFormatEx.ToString(420071, language), new DateTime(dailyChestTime).AddHours(8));
        NotificationManager.Instance.NotificationMessage(StringFormatEx.ToString(420049, language), DateTime.Now.AddDays(1));
    }
    
    private void Update()
    {
        // CountBps returns the rate and also adds this frame's output to each building's
        // buildBrains. The bank gets rate × deltaTime × buff rate; for example, 20 bps with a 0.02
        // s frame and buff rate 2 gives 0.8 brains.
        int buffRate = buffProto == null ? 1 : buffProto.rate;
        brainsPerSecond = CountBps(Time.deltaTime);
        double brainsAdd = brainsPerSecond * Time.deltaTime * buffRate;
        AddBrains(brainsAdd);
        CheckStoreHint();
        CheckRelicHint();

        CheckUpgradeUnlock();

        // Counts the buff display timer down and clamps it at 0. The buff itself ends when
        // StartBuff finishes waiting.
        if (buffTime > 0)
        {
            buffTime -= Time.deltaTime;
            if (buffTime < 0)
            {
                buffTime = 0;
            }
        }
        // Once 30 s or more have gathered, the timer resets to 0 and the MakeBrain check and
        // leaderboard reports run. The first run therefore happens about 30 s after start.
        if (checkSocialInterval >= 30)
        {
            CheckAchievementUnlock("MakeBrain");
            checkSocialInterval = 0;
            AccountManager.Instance.ReportScore(buildingsOwned, AccountManager.leaderboard_level);
            AccountManager.Instance.ReportScore(brainsPerSecond, AccountManager.leaderboard_dps);
        }
        else
        {
            checkSocialInterval += Time.deltaTime;
        }
    }
	
	//重置Bps加成
    //Reset the Output Plus
	private void ResetBps()
	{
        // Key 1 is the click channel, whose sum feeds brainsPerClick in RecountBpsOnce. Resetting
        // it to 1.0 and 0.0 lets upgrades multiply and add afresh.
        if (bpsMul == null)
        {
            bpsMul = new Dictionary<int, double>();
            bpsMul.Add(1, 1.0);
        }
        else
        {
            bpsMul[1] = 1.0;
        }
        if (bpsPlus == null)
        {
            bpsPlus = new Dictionary<int, double>();
            bpsPlus.Add(1, 0.0);
        }
        else
        {
            bpsPlus[1] = 0.0;
        }
        multiplier = 0;
		// Each owned building's entry restarts from its table baseBps with no flat bonus.
		foreach (var item in buildings)
		{
			BuildingProto proto = ExcelReader.Get<BuildingProto>("BuildingProto", item.Key);
            bpsMul[proto.key] = proto.baseBps;
            bpsPlus[proto.key] = 0;
		}
	}

	//计算每个建筑的Bps
    //Count every Output of Brains for This building
    public double CountBps(float second)
    {
        // Sums GetBpsByBuildings over owned buildings. As a side effect it adds rate × second ×
        // buff rate to each building's buildBrains and creates missing entries. With second 0, as
        // RecountBpsOnce calls it, it only creates entries.
        double bps = 0;
        int buffRate = buffProto == null ? 1 : buffProto.rate;
		foreach (var item in buildings)
		{
            double tempBps = GetBpsByBuildings(item.Key);
            bps += tempBps;
            if (buildBrains.ContainsKey(item.Key))
            {
                buildBrains[item.Key] += tempBps * second * buffRate;
            }
            else
            {
                double tempBuildingBrains = tempBps * second * buffRate;
                buildBrains.Add(item.Key, tempBuildingBrains);
            }
		}
        return bps;
    }

    private void CountUpgrade(ProtoFace proto, int effect, int effectBy, double valuePlus, double valueMul)
    {
        // effect picks the target: 2 adds to the global multiplier, and any other value is a key
        // into bpsMul and bpsPlus (1 for clicks, otherwise a building key) that must already exist
        // there. effectBy picks the scale. With 0 the values apply once, so valueMul 0.25 makes
        // the target's bpsMul 1.25 times larger.
        if (effectBy == 0)
        {
            if (effect == 2)
                multiplier += valueMul;
            else
            {
                bpsMul[effect] *= (1 + valueMul);
                bpsPlus[effect] += valuePlus;
            }
        }
        else if (effectBy == 1)
        {
            if (effect == 1)
                upgradeWithBps.Add(proto);
            else
            {
                Debugger.LogErrorFormat("UpgradeProto {0}, EffectBy1等于1时，Effect1参数错误：{1}", proto.key, effect);
            }
        }
        else if (effectBy == 2)
        {
            // Scales by the sum of levels of active equipment-type upgrades. Example: equipment at
            // levels 3 and 4 gives a count of 7, so valueMul 0.02 multiplies bpsMul by 1.14.
            int count = 0;
            Dictionary<int, ProtoFace> buildingTable = ExcelReader.GetTable("BuildingProto");
            foreach (var item in upgradesActived)
            {
                UpgradeProto upgradeProto = ExcelReader.Get<UpgradeProto>("UpgradeProto", item.Key);
                if (buildingTable.ContainsKey(upgradeProto.unlockByBuild1) && upgradeProto.effect1 == upgradeProto.unlockByBuild1 && upgradeProto.unlockByBuild2 == 0)
                {
                    count += item.Value;
                }
            }
            if (effect == 2)
                multiplier += count * valueMul;
            else
            {
                bpsMul[effect] *= (1 + count * valueMul);
                bpsPlus[effect] += count * valuePlus;
            }
        }
        else
        {
            // A positive effectBy is a building key that must be in buildings, and the count is
            // how many of it are owned. A negative effectBy counts all buildings except key
            // −effectBy: 10 of building 5 and 30 others with effectBy −5 give 30.
            int count = 0;
            if (effectBy > 0)
            {
                count = buildings[effectBy];
            }
            else
            {
                count = 0;
                int exKey = -effectBy;
                foreach (var item in buildings)
                {
                    if (item.Key == exKey)
                    {
                        continue;
                    }
                    count += item.Value;
                }
            }

            if (effect == 2)
                multiplier += count * valueMul;
            else
            {
                // Multiplications compound: 0.1 and 0.2 on one target give 1.1 × 1.2 = 1.32.
                bpsMul[effect] *= (1 + count * valueMul);
                bpsPlus[effect] += count * valuePlus;
            }
        }
    }
    
    private void RecountBpsOnce()
	{
		// Order matters: reset, apply each active upgrade once, compute bps, then compute the
		// click value. The click bonuses from upgradeWithBps need the fresh bps, so they come
		// last.
		ResetBps();
        if (upgradeWithBps == null)
        {
            upgradeWithBps = new List<ProtoFace>();
        }
        upgradeWithBps.Clear();
        foreach (var item in upgradesActived)
        {
            UpgradeProto proto = ExcelReader.Get<UpgradeProto>("UpgradeProto", item.Key);
            // An upgrade missing from the table or with effect1 0 contributes nothing, and its
            // effect2 is skipped as well.
            if (proto != null && proto.effect1 != 0)
            {
                CountUpgrade(proto, proto.effect1, proto.effectBy1, proto.valuePlus1, proto.valueMul1);
                if (proto.effect2 != 0)
                {
                    CountUpgrade(proto, proto.effect2, proto.effectBy2, proto.valuePlus2, proto.valueMul2);
                }
            }
        }
        brainsPerSecond = CountBps(0);
		brainsPerClick = (bpsMul[1] + bpsPlus[1]) * GetMultiplier();
        for (int i = 0; i < upgradeWithBps.Count; i++)
        {
            UpgradeProto proto = upgradeWithBps[i] as UpgradeProto;
            if (proto.effect1 == 1 && proto.effectBy1 == 1)
            {
                // Example: with 500 bps and valueMul 0.05, each click gains 25.
                brainsPerClick += brainsPerSecond * proto.valueMul1;
            }
            if (proto.effect2 == 1 && proto.effectBy2 == 1)
            {
                brainsPerClick += brainsPerSecond * proto.valueMul2;
            }
        }
	}

    //计算一个功能下的所有bps
    //Count all bps of the same function
    public double GetBpsByBuildings(int key)
    {
        // Count times the per-building rate, or 0 for a key not in buildings.
        if (buildings.ContainsKey(key))
        {
            return buildings[key] * GetBpsByEachBuilding(key);
        }
        else
        {
            return 0;
        }
    }

    //一个功能下的一个建筑的bps
    //The bps of one building in same function
    public double GetBpsByEachBuilding(int key)
    {
        if (buildings.ContainsKey(key))
        {
            // Computes (bpsMul + bpsPlus) × GetMultiplier, then adds 1% of that for each level of
            // every active equipment upgrade tied to this building. Example: 8 + 2 at multiplier 1
            // with equipment at level 5 gives 10 + 10 × 5 × 0.01 = 10.5.
            double bps = (bpsMul[key] + bpsPlus[key]) * GetMultiplier();
            double plus = 0;
            foreach (var item in upgradesActived)
            {
                UpgradeProto up = ExcelReader.Get<UpgradeProto>("UpgradeProto", item.Key);
                if (up.unlockByBuild1 == key && buildings.ContainsKey(up.unlockByBuild1) && up.unlockByBuild1 == up.effect1 && up.unlockByBuild2 == 0)
                {
                    plus += bps * item.Value * 0.01d;
                }
            }
            return bps + plus;
        }
        else
        {
            return 0;
        }
	}

    public double GetMultiplier()
    {
        // Example: multiplier 0.5, 2 reborns and 3 active relics give 1.5 × 3 × 8 = 36.
        return (1.0 + multiplier)*(1 + rebornTimes) * GetRelicMultiplier();
    }

    public int GetRelicNum()
    {
        int num = 0;
        foreach (var item in relics)
        {
            if (item.Value == 1)
            {
                num++;
            }
        }
        return num;
    }

    public float GetRelicMultiplier()
    {
        // Doubles per active relic and is computed in float through Mathf.Pow.
        return Mathf.Pow(2, GetRelicNum());
    }

    public void BossHurt(double damage)
    {
        // Damage carries over. While current HP is 0 or less, the level rises (up to 1000) and
        // that level's maximum is added to the current HP. Example: level 1 at 100000 taking
        // 250000 drops to −150000, reaches level 2, adds 183200 and ends at 33200. At the cap the
        // HP is still added, so the loop ends.
        bossCurHp -= damage;
        bool up = false;
        while (bossCurHp <= 0)
        {
            if (bossLv < 1000)
            {
                bossLv++;
                CheckRelicUnlock();
            }
            bossHp = 100000.0 * Math.Pow(1.832, bossLv - 1);
            bossCurHp += bossHp;
            up = true;
        }
        // BossDeath runs once per call however many levels were passed, and only when a Main
        // instance exists.
        if (up && GameLogic.Instance<Main>() != null)
        {
            GameLogic.Instance<Main>().BossDeath();
        }
    }

    public void AddToken(int add)
    {
        // For a non-negative add, the total is clamped at int.MaxValue: token int.MaxValue − 5
        // plus 10 gives int.MaxValue.
        if (token < int.MaxValue - add)
        {
            token += add;
        }
        else
        {
            token = int.MaxValue;
        }
    }

    public void AddBrains(double add, bool bossHurt = true)
    {
        // Each total grows only while the sum stays below double.MaxValue; otherwise it is left as
        // it was. Frame, click and offline income all pass through here, so by default the same
        // amount also damages the boss.
        if (brainsInBank < double.MaxValue - add)
            brainsInBank += add;
        if (brainsThisAscension < double.MaxValue - add)
            brainsThisAscension += add;
        if (brainsAllTime < double.MaxValue - add)
            brainsAllTime += add;
        if (bossHurt)
            BossHurt(add);
    }

    //点击屏幕，增加大脑
    //Click on the screeen, add brains
	public void ClickAdd(Vector3 point)
	{
        // A click is worth brainsPerClick × buff rate. It counts toward the handmade totals and
        // the bank as well as the click counters.
        int buffRate = buffProto == null ? 1 : buffProto.rate;
        double click = brainsPerClick * buffRate;
        handmadeBrains += click;
        handmadeBrainsThisAscension += click;
        AddBrains(click);
		brainClicks++;
        brainClicksThisAscension++;

        // Spawns a floating label at the clicked screen point, converted to canvas space.
        GameObject go = UnityGuiManager.Instance.OpenPanel("ClickGold", 0.7f, false);
        UnityGuiManager.Instance.ConvertToCanvas(go.GetComponent<RectTransform>(), point, false);
        go.GetComponentInChildren<UnityEngine.UI.Text>().text = "+" + StringFormatEx.ToString(click, 2);
        go.AddComponent<FlyAndFade>();
        
        // Plays the treasure animation once the cooldown from treasureTime has elapsed and
        // unlockProgress is still below the treasure's unlock value.
        if (DateTime.Now > treasureTime.AddSeconds(treasure.cd) && unlockProgress < treasure.unlock)
        {
            GameLogic.Instance<Main>().mainPanel.TreasureLockAnime();
        }
	}

    //添加一个建筑
    //Add a building
	public void AddBuilding(BuildingProto proto)
	{	
		if (buildings.ContainsKey(proto.key))
		{
			buildings[proto.key] ++;
		}
		else
		{
			buildings.Add(proto.key, 1);
		}
        buildingsOwned ++;
		if (!bpsMul.ContainsKey(proto.key))
        {
            bpsMul.Add(proto.key, proto.baseBps);
        }
        if (!bpsPlus.ContainsKey(proto.key))
        {
            bpsPlus.Add(proto.key, 0);
        }
		// Recounts the tables before the unlock and achievement checks read the new count, then
		// persists immediately.
		RecountBpsOnce();
		CheckUpgradeUnlock();
		CheckAchievementUnlock("Building");
        Save();
	}
    
    private void CheckUpgradeUnlock()
    {
        // Runs in two phases. It first adds newly unlocked upgrades to upgradesUnlocked, and
        // entries are never removed here. It then recounts equipNew and skillNew from what is
        // affordable. Update calls it every frame.
        Dictionary<int, ProtoFace> table = ExcelReader.GetTable("UpgradeProto");
        foreach (var item in table)
        {
            if (upgradesUnlocked.ContainsKey(item.Key))
            {
                continue;
            }
            else if (upgradesActived.ContainsKey(item.Key))
            {
                upgradesUnlocked.Add(item.Key, true);
            }
            else
            {
                UpgradeProto proto = item.Value as UpgradeProto;
                if (proto.unlockByUpgrade != 0 && !upgradesActived.ContainsKey(proto.unlockByUpgrade))
                {
                    continue;
                }
                bool canUnlock = true;
                if (proto.unlockByBuild1 != 0)
                {
                    // An unlockByBuild1 of 2 means total buildings owned must reach quantityNeed1.
                    // A value of 1 means every building row must be owned at least quantityNeed1
                    // times. Any other nonzero value is a building key, optionally with a second
                    // building.
                    if (proto.unlockByBuild1 == 2)
                    {
                        if (buildingsOwned < proto.quantityNeed1)
                        {
                            canUnlock = false;
                            continue;
                        }
                    }
                    else if (proto.unlockByBuild1 == 1)
                    {
                        foreach (var temp in ExcelReader.GetTable("BuildingProto"))
                        {
                            int buildingKey = temp.Value.key;
                            if (!buildings.ContainsKey(buildingKey) || buildings[buildingKey] < proto.quantityNeed1)
                            {
                                canUnlock = false;
                                // break only leaves the inner loop; the remaining checks still
                                // run, but canUnlock being false stops the add at the end.
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (!buildings.ContainsKey(proto.unlockByBuild1) || buildings[proto.unlockByBuild1] < proto.quantityNeed1)
                        {
                            canUnlock = false;
                            continue;
                        }
                        if (proto.unlockByBuild2 != 0)
                        {
                            if (!buildings.ContainsKey(proto.unlockByBuild2) || buildings[proto.unlockByBuild2] < proto.quantityNeed2)
                            {
                                canUnlock = false;
                                continue;
                            }
                        }
                    }
                }
                if (proto.unlockByBrain != 0 && brainsThisAscension < proto.unlockByBrain)
                {
                    canUnlock = false;
                    continue;
                }
                if (proto.unlockByHandMade != 0 && handmadeBrainsThisAscension < proto.unlockByHandMade)
                {
                    canUnlock = false;
                    continue;
                }
                // Requires a count of all unlocked achievements, not any specific one.
                if (proto.unlockByAchievement != 0 && achievementsUnlocked.Count < proto.unlockByAchievement)
                {
                    canUnlock = false;
                    continue;
                }
                if (canUnlock)
                {
                    // A value of false means unlocked but not yet bought.
                    upgradesUnlocked.Add(item.Key, false);
                }
            }
        }
        int equip = 0;
        int skill = 0;
        foreach (var item in upgradesUnlocked)
        {
            if (item.Value)
            {
                continue;
            }
            UpgradeProto proto = table[item.Key] as UpgradeProto;
            // Unbought unlocked upgrades count toward a badge when the bank covers basePrice ×
            // (rebornTimes + 1). The equipment test sorts them into equip or skill.
            if (brainsInBank >= proto.basePrice * (rebornTimes + 1))
            {
                Dictionary<int, ProtoFace> buildingTable = ExcelReader.GetTable("BuildingProto");
                if (buildingTable.ContainsKey(proto.unlockByBuild1) && proto.effect1 == proto.unlockByBuild1 && proto.unlockByBuild2 == 0)
                {
                    equip++;
                }
                else
                {
                    skill++;
                }
            }
        }
        foreach (var item in upgradesActived)
        {
            UpgradeProto proto = table[item.Key] as UpgradeProto;
            Dictionary<int, ProtoFace> buildingTable = ExcelReader.GetTable("BuildingProto");
            // Bought equipment also counts when its next level is affordable at basePrice × 0.1 ×
            // 1.15^level × (rebornTimes + 1). Example: basePrice 1000 at level 3 with no reborns
            // costs about 152.1.
            if (buildingTable.ContainsKey(proto.unlockByBuild1) && proto.effect1 == proto.unlockByBuild1 && proto.unlockByBuild2 == 0 && brainsInBank >= proto.basePrice * 0.1f * Math.Pow(1.15, item.Value) * (rebornTimes + 1))
            {
                equip++;
            }
        }
        equipNew = equip;
        skillNew = skill;
    }

    public void ActiveUpgrade(UpgradeProto proto)
    {
        // Buying again raises the level by one. The first buy flips an existing unlocked entry to
        // true and starts the level at 1.
        if (upgradesActived.ContainsKey(proto.key))
        {
            upgradesActived[proto.key]++;
        }
        else
        {
            if (upgradesUnlocked.ContainsKey(proto.key))
            {
                upgradesUnlocked[proto.key] = true;
            }
            upgradesActived.Add(proto.key, 1);
        }
        RecountBpsOnce();
        CheckUpgradeUnlock();
        CheckAchievementUnlock("Skill");
        CheckAchievementUnlock("Equipment");
        Save();
    }

    public void ActiveUpgrade(UpgradeProto proto, int lv)
    {
        // Works like the single-argument overload, but sets the level directly to lv.
        if (upgradesActived.ContainsKey(proto.key))
        {
            upgradesActived[proto.key] = lv;
        }
        else
        {
            if (upgradesUnlocked.ContainsKey(proto.key))
            {
                upgradesUnlocked[proto.key] = true;
            }
            upgradesActived.Add(proto.key, lv);
        }
        RecountBpsOnce();
        CheckUpgradeUnlock();
        CheckAchievementUnlock("Skill");
        CheckAchievementUnlock("Equipment");
        Save();
    }

    private void CheckStoreHint()
    {
        // Counts affordable buildings in table order at baseCost × 1.15^count × (rebornTimes + 1).
        // The first row not in buildings counts at its base price if affordable and ends the walk.
        // Example: baseCost 15 with 2 owned and 1 reborn costs 15 × 1.3225 × 2 ≈ 39.7.
        Dictionary<int, ProtoFace> table = ExcelReader.GetTable("BuildingProto");
        bool stop = false;
        storeNew = 0;
        foreach (var item in table)
        {
            if (stop)
                break;
            BuildingProto proto = item.Value as BuildingProto;
            if (buildings.ContainsKey(item.Value.key))
            {
                int tempValue = buildings[proto.key];
                double itemValue = proto.baseCost * Math.Pow(1.15, tempValue) * (rebornTimes + 1);
                if (itemValue > 0 && brainsInBank >= itemValue)
                {
                    storeNew++;
                }
            }
            else
            {
                double lastValue = proto.baseCost * (rebornTimes + 1);
                if (lastValue > 0 && brainsInBank >= lastValue)
                {
                    storeNew++;
                }
                stop = true;
            }
        }
    }

    private void CheckRelicUnlock()
    {
        foreach (var item in ExcelReader.GetTable("RelicProto"))
        {
            // Keys already present are skipped, so an active relic (1) is not reset to 0.
            if (relics.ContainsKey(item.Key))
            {
                continue;
            }
            RelicProto proto = item.Value as RelicProto;
            // The comparison is strict: a relic with unlock 5 appears when bossLv reaches 6.
            if (proto.unlock < bossLv)
            {
                UnlockRelic(proto);
            }
        }
    }
    private void CheckRelicHint()
    {
        // Counts inactive relics whose price fits the current token count.
        relicNew = 0;
        foreach (var item in relics)
        {
            if (item.Value == 1)
            {
                continue;
            }
            RelicProto proto = ExcelReader.Get<RelicProto>("RelicProto", item.Key);
            if (proto.price <= token)
            {
                relicNew++;
            }
        }
    }

    private void CheckAchievementUnlock(string typekey)
    {
        // Every branch skips keys that are already unlocked, which also keeps ActiveAchievement's
        // Dictionary.Add from meeting a duplicate key.
        List<ProtoFace> list = achievements[typekey];
        switch (typekey)
        {
                //XXX大脑
                //Make XXX Brains
            case "MakeBrain":
                for (int i = 0; i < list.Count; i++)
                {
                    AchievementProto proto = list[i] as AchievementProto;
                    if (achievementsUnlocked.ContainsKey(proto.key))
                    {
                        continue;
                    }
                    // building 2 compares all-time brains and 1 compares handmade brains. Any
                    // other value is a building key, and rows for buildings with no buildBrains
                    // entry are skipped.
                    if (proto.building == 2)
	                {
			            ActiveAchievement(proto, brainsAllTime);
	                }
                    else if (proto.building == 1)
	                {
			            ActiveAchievement(proto, handmadeBrains);
	                }
                    else if (buildBrains.ContainsKey(proto.building))
	                {
                        ActiveAchievement(proto, buildBrains[proto.building]);
	                }
                }
                break;
                //XXX级设施
                //Level XXX Facilities
            case "Building":
                for (int i = 0; i < list.Count; i++)
                {
                    AchievementProto proto = list[i] as AchievementProto;
                    if (achievementsUnlocked.ContainsKey(proto.key))
                    {
                        continue;
                    }
                    // building 0 compares the total owned, 1 requires every building row at or
                    // above quantity, and other values compare that building's count.
                    if (proto.building == 0)
                    {
                        ActiveAchievement(proto, buildingsOwned);
                    }
                    else if (proto.building == 1)
                    {
                        bool canUnlock = true;
                        foreach (var tempProto in ExcelReader.GetTable("BuildingProto"))
                        {
                            int buildingKey = tempProto.Value.key;
                            if (!buildings.ContainsKey(buildingKey) || buildings[buildingKey] < proto.quantity)
                            {
                                canUnlock = false;
                                break;
                            }
                        }
                        if (canUnlock)
                        {
                            ActiveAchievement(proto);
                        }
                    }
                    else if (buildings.ContainsKey(proto.building))
                    {  
                        ActiveAchievement(proto, buildings[proto.building]);
                    }
                }
                break;
                //升级
                //Upgrade
            case "Upgrade":
                for (int i = 0; i < list.Count; i++)
                {
                    AchievementProto proto = list[i] as AchievementProto;
                    if (achievementsUnlocked.ContainsKey(proto.key))
                    {
                        continue;
                    }
                    ActiveAchievement(proto, upgradesActived.Count);
                }
                break;
            case "Skill":
                for (int i = 0; i < list.Count; i++)
                {
                    AchievementProto proto = list[i] as AchievementProto;
                    if (achievementsUnlocked.ContainsKey(proto.key))
                    {
                        continue;
                    }
                    // Counts bought upgrades that InitUpgradeInfo classed as skills.
                    int num = 0;
                    for (int j = 0; j < skills.Count; j++)
                    {
                        if (upgradesActived.ContainsKey(skills[j].key))
                        {
                            num++;
                        }
                    }
                    ActiveAchievement(proto, num);
                }
                break;
            case "Equipment":
                for (int i = 0; i < list.Count; i++)
                {
                    AchievementProto proto = list[i] as AchievementProto;
                    if (achievementsUnlocked.ContainsKey(proto.key))
                    {
                        continue;
                    }
                    // Counts bought equipment upgrades across all buildings.
                    int num = 0;
                    foreach (var itemList in equipments)
                    {
                        List<ProtoFace> tempList = itemList.Value;
                        for (int j = 0; j < tempList.Count; j++)
                        {
                            if (upgradesActived.ContainsKey(tempList[j].key))
                            {
                                num++;
                            }
                        }
                    }
                    ActiveAchievement(proto, num);
                }
                break;
            case "Rebirth":
                for (int i = 0; i < list.Count; i++)
                {
                    AchievementProto proto = list[i] as AchievementProto;
                    if (achievementsUnlocked.ContainsKey(proto.key))
                    {
                        continue;
                    }
                    ActiveAchievement(proto, rebornTimes);
                }
                break;
            case "Relic":
                for (int i = 0; i < list.Count; i++)
                {
                    AchievementProto proto = list[i] as AchievementProto;
                    if (achievementsUnlocked.ContainsKey(proto.key))
                    {
                        continue;
                    }
                    // Compares the relic's state value, 0 or 1, against quantity.
                    if (relics.ContainsKey(proto.building))
                    {
                        ActiveAchievement(proto, relics[proto.building]);
                    }
                }
                break;
        }
    }

    private void ActiveAchievement(AchievementProto proto, double currentValue)
    {
        // Unlocks when currentValue is at least quantity, stores state 0 and flags the key as new.
        // If googleId is non-empty it also reports full progress. Callers must pass only keys that
        // are not yet unlocked.
        if (currentValue >= proto.quantity)
        {
            achievementsUnlocked.Add(proto.key, 0);
            achievementNew.Add(proto.key);
        }
        if (!string.IsNullOrEmpty(proto.googleId) && currentValue >= proto.quantity)
        {
            AccountManager.Instance.ReportProgress(100, proto.googleId);
        }
    }

    private void ActiveAchievement(AchievementProto proto)
    {
        // Passing the quantity itself makes the comparison succeed, for callers that checked the
        // condition on their own.
        ActiveAchievement(proto, proto.quantity);
    }

    public void AddBuff(int id)
    {
        // An id missing from the table is ignored.
        Dictionary<int, ProtoFace> buffTable = ExcelReader.GetTable("BuffProto");
        if (buffTable.ContainsKey(id))
        {
            BuffProto proto = buffTable[id] as BuffProto;
            StartCoroutine(StartBuff(proto));
        }
    }

    private IEnumerator StartBuff(BuffProto proto)
    {
        // Starts the buff's rate, its countdown and its cooldown in skillcd, then resets the hero.
        // After the buff's seconds it resets the hero again and clears buffProto, which is what
        // ends the rate boost.
        buffProto = proto;
        buffTime = buffProto.second;
        sharedCD = buffProto.second;
        GameLogic.Instance<Main>().hero.SetActive(false);
        GameLogic.Instance<Main>().hero.SetActive(true);
        GameLogic.Instance<Main>().ResetHeroAttack(0.3f, 5.0f);
        if (skillcd.ContainsKey(buffProto.key))
        {
            skillcd[buffProto.key] = buffProto.cd;
        }
        else
        {
            skillcd.Add(buffProto.key, buffProto.cd);
        }
        yield return new WaitForSeconds(buffProto.second);
        GameLogic.Instance<Main>().hero.SetActive(false);
        GameLogic.Instance<Main>().hero.SetActive(true);
        GameLogic.Instance<Main>().ResetHeroAttack(0.7f, 10.0f);
        buffProto = null;
    }

    public void RateUs()
    {
        // After a rating, the prompt returns only after more than 7 whole days and above 10000
        // bps. Example: last prompt 8 days ago at 20000 bps prompts again, while 6 days ago does
        // not.
        bool showUI = false;
        if (rated == 1)
        {
            DateTime lastTime = new DateTime(rateTime);
            if ((DateTime.Now - lastTime).Days > 7 && brainsPerSecond > 10000)
            {
                showUI = true;
            }
        }
        else if (brainsPerSecond > 10000)
        {
            showUI = true;
        }
        
        if (showUI)
        {
            AccountManager.Instance.RateUs();
        }
    }

    public void ActiveRelic(RelicProto proto)
    {
        // Sets the state to 1 and recounts so the doubled relic multiplier applies, then checks
        // Relic achievements and saves.
        if (relics.ContainsKey(proto.key))
        {
            relics[proto.key] = 1;
        }
        else
        {
            relics.Add(proto.key, 1);
        }
        RecountBpsOnce();
        CheckAchievementUnlock("Relic");
        Save();
    }

    public void UnlockRelic(RelicProto proto)
    {
        // Sets the state to 0 even for an active relic; CheckRelicUnlock calls it only for absent
        // keys.
        if (relics.ContainsKey(proto.key))
        {
            relics[proto.key] = 0;
        }
        else
        {
            relics.Add(proto.key, 0);
        }
    }

    public void RebornRequest()
    {
        // Builds a confirmation from localized strings and passes this object along with the name
        // of the private Reborn method. The reset itself is not performed here.
        MessagePanel.CreateMsg(StringFormatEx.ToString(420129, language), 
            StringFormatEx.ToString(420131, language), 
            StringFormatEx.ToString(420127, language), 
            StringFormatEx.ToString(420066, language),
            -1, this, "Reborn");
        GameLogic.Instance<Main>().mainPanel.SendMessage("OnCloseFrame");
    }
    
    private void Reborn()
    {
        // Keeps all-time, handmade and click totals, buildBrains, relics, achievements, token and
        // boss state. The bank, ascension stats, building counts and upgrades are reset.
        GameLogic.Instance<Main>().Reborn();
        brainsInBank = 0;
        brainsThisAscension = 0;
        brainClicksThisAscension = 0;
        handmadeBrainsThisAscension = 0;
        foreach (var item in ExcelReader.GetTable("BuildingProto"))
        {
            // Counts are set to 0 for every table row, and the keys stay in buildings.
            buildings[item.Key] = 0;
        }
        buildingsOwned = 0;
        upgradesActived.Clear();
        upgradesUnlocked.Clear();
        // Each rebirth raises the (1 + rebornTimes) factor in both output and prices; after the
        // first rebirth both are doubled.
        rebornTimes++;
        rebornStarted = DateTime.Now;
        // Recounts only after counts and upgrades are cleared, so the tables start from base
        // values.
        RecountBpsOnce();
        CheckAchievementUnlock("Rebirth");
        AccountManager.Instance.ReportScore(rebornTimes, AccountManager.leaderboard_rebirth);
        AnalyticManager.Event("Reborn", rebornTimes);
        Save();
    }
}

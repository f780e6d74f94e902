// The core loop (taps, income, save and load, notifications, tips, FPS),
// and the rules under it: the six save layouts, the income formula and boss levels.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameTests
{
    /// <summary>
    /// Each test starts its own game through GameBoot. Most then set PlayerData fields directly and
    /// read the result from Data, the printed output or the `ui` screen text.
    /// </summary>
    public class CoreLoopTests
    {
        /// <summary>
        /// Looks up a hero row by key in the BuildingProto table. Used here, 1001 earns 1 a second
        /// and 1002 earns 5.
        /// </summary>
        static BuildingProto Hero(int key) { return ExcelReader.Get<BuildingProto>("BuildingProto", key); }
        static UpgradeProto Upgrade(int key) { return ExcelReader.Get<UpgradeProto>("UpgradeProto", key); }
        /// <summary>
        /// Boss hit points at a level: 100000 at level 1, times 1.832 per level, so level 2 is
        /// 183200 and level 3 is about 335622.4.
        /// </summary>
        static double BossHp(int lv) { return 100000.0 * Math.Pow(1.832, lv - 1); }

        [Fact]
        public void TapOnBossPaysClickAndHurtsBoss()
        {
            var game = GameBoot.NewGame();
            game.Data.AddBuilding(Hero(1001));
            // None of these steps, including the tap at 100,100 away from the 960,540 point that
            // Tap uses, adds to brainClicks.
            game.Run("wait 0.1", "click HeroBtn", "click CloseBtn", "tap 100 100");
            Assert.Equal(0, game.Data.brainClicks);

            // With 0.5 hit points left, one tap of 1 kills the level-1 boss. The extra 0.5 carries
            // into level 2, and the hero's income during the tap's frames takes off at most about
            // 0.11 more.
            game.Data.bossCurHp = 0.5;
            var bank = game.Data.brainsInBank;
            game.Tap(1);
            Assert.Equal(1, game.Data.brainClicks);
            // the hero's 1 per second runs on during the tap's three frames
            Assert.InRange(game.Data.brainsInBank - bank, 1, 1.11);
            Assert.Equal(2, game.Data.bossLv);
            Assert.InRange(game.Data.bossCurHp, BossHp(2) - 0.61, BossHp(2) - 0.5);
            // The relic key 5001 exists but is still at 0 after reaching level 2.
            Assert.Equal(0, game.Data.relics[5001]);
            Assert.Equal(1, game.Data.unlockProgress);
            var screen = game.Screen();
            Assert.Contains("ClickGold(Clone)/Text text=\"+1.00\"", screen);
            Assert.Contains("BossInfo/Level text=\"Boss Lv.2\"", screen);
            // An unlockProgress of 1 shows as fill 0.1, so the treasure needs ten taps to open.
            Assert.Contains("TreasureBtn/Lock/Progress fill=0.1", screen);

            // The first skill slot starts a buff that doubles tap income, so the next tap pays
            // 2.00.
            game.Run("click Skills/Slot0");
            game.Tap(1);
            Assert.Contains("ClickGold(Clone)/Text text=\"+2.00\"", game.Screen());
            Assert.Equal(2, game.Data.unlockProgress);
        }

        [Fact]
        public void IncomeFillsBankHurtsBossCountsBadgesAndReportsEvery30s()
        {
            var game = GameBoot.NewGame();
            // With no hero owned, the bank stays at zero.
            game.Run("wait 2");
            Assert.Equal(0, game.Data.brainsInBank);
            game.Data.AddBuilding(Hero(1001));
            game.Data.AddBuilding(Hero(1002));
            game.Data.brainsInBank = 120;
            game.Run("wait 2");
            // Income is 1 from hero 1001 plus 5 from hero 1002, so 2 seconds add 12 to the
            // starting 120, giving 132.
            Assert.Equal(6, game.Data.brainsPerSecond);
            Assert.Equal(132, game.Data.brainsInBank, 0.01);
            // Income also hurts the level-1 boss (100000 hp), so its hit points fall by exactly
            // what has been earned all time.
            Assert.Equal(100000 - game.Data.brainsAllTime, game.Data.bossCurHp, 1e-6);
            var screen = game.Screen();
            Assert.Contains("HeroBtn/Hint/Text text=\"2\"", screen);
            Assert.Contains("EquipBtn/Hint/Text text=\"1\"", screen);
            Assert.Contains("PerSecond/Text text=\"6.00\"", screen);

            game.Run("wait 18");
            // At 6 a second for 20 seconds, earnings pass 100, yet achievement 3001 stays locked
            // until the periodic report.
            Assert.True(game.Data.brainsAllTime > 100);
            Assert.False(game.Data.achievementsUnlocked.ContainsKey(3001));
            game.Run("wait 8");
            // The report falls within the next 8 seconds. It unlocks 3001 (value 0) and submits
            // the income leaderboard score.
            Assert.Equal(0, game.Data.achievementsUnlocked[3001]);
            var board = GooglePlayManager.Instance.GetLeaderBoard(AccountManager.leaderboard_dps);
            // The score of 600 is a hundred times the 6.00 shown per second.
            Assert.Equal(600, board.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);
        }

        [Fact]
        public void LeavingSavesV6AndComingBackCreditsOfflineIncome()
        {
            var game = GameBoot.NewGame(false);
            game.Data.AddBuilding(Hero(1001));
            game.Data.token = 4;
            game.Run("pause");
            // Pausing writes the save string, which begins with its layout version, 6.
            Assert.StartsWith("6=", PlayerPrefs.GetString("save"));
            game.Run("resume", "quit");

            // a day and an hour away: the saved "last played" tick moves back 25 hours
            var fields = PlayerPrefs.GetString("save").Split('=');
            var bank = double.Parse(fields[3]);
            fields[2] = (long.Parse(fields[2]) - 25 * TimeSpan.TicksPerHour).ToString();
            PlayerPrefs.SetString("save", string.Join("=", fields));

            var again = new GameBoot(game.SaveDir);
            var data = again.Data;
            // 25 hours is 90000 seconds, and the upper bound allows for the boot's own frames.
            Assert.InRange(data.timeOffline.TotalSeconds, 90000, 90010);
            // With one hero at 1 a second, offline earnings equal the seconds away.
            Assert.Equal(data.timeOffline.TotalSeconds, data.brainsOffline, 0.01);
            // The bank grows past the saved bank plus offline credit because income keeps running
            // during the boot.
            Assert.True(data.brainsInBank > bank + data.brainsOffline);
            Assert.Equal(4, data.token);
            Assert.False(data.useHorde);
            Assert.Equal(1, data.buildings[1001]);
            var screen = again.Screen();
            Assert.Contains("MessageReward(Clone)/Title text=\"Welcome back\"", screen);
            Assert.Contains("text=\"Away 25h 0m", screen);

            // A clock set two hours back counts as no time away: nothing is taken from the bank.
            again.Run("quit");
            fields = PlayerPrefs.GetString("save").Split('=');
            bank = double.Parse(fields[3]);
            // Adding two hours puts the last-played tick in the future.
            fields[2] = (long.Parse(fields[2]) + 2 * TimeSpan.TicksPerHour).ToString();
            PlayerPrefs.SetString("save", string.Join("=", fields));
            data = new GameBoot(game.SaveDir).Data;
            Assert.Equal(TimeSpan.Zero, data.timeOffline);
            Assert.True(data.brainsInBank >= bank);
        }

        [Fact]
        public void PauseWithIncomeSchedulesThreeNotificationsAndResumeCancels()
        {
            var game = GameBoot.NewGame();
            game.Run("pause", "resume");
            // With no income, pausing schedules no notifications.
            Assert.Equal(0, GameBoot.Count(game.Printed, "[Notification] #"));

            game.Data.AddBuilding(Hero(1001));
            // Claiming the daily chest now puts it 8 hours (28800 s) away, which matches the 2879x
            // seconds asserted below.
            game.Data.dailyChestTime = DateTime.Now.Ticks;
            game.Run("pause");
            Assert.Matches(@"\[Notification\] #\d+ in (99|100) s: You can recruit a new hero now!", game.Printed);
            Assert.Matches(@"\[Notification\] #\d+ in 2879\d s: Your daily chest is ready!", game.Printed);
            // The reminder comes 86400 seconds, one day, after pausing.
            Assert.Matches(@"\[Notification\] #\d+ in 8639\d s: Your heroes miss you", game.Printed);
            game.Run("resume");
            // Resuming cancels every scheduled notification at once and reports the count.
            Assert.Contains("[Notification] cancelled all (3 scheduled)", game.Printed);
        }

        [Fact]
        public void TipAfter10sThenEvery30sOnlyWithIncome()
        {
            var game = GameBoot.NewGame();
            // Without income, no tip shows even after 11 seconds.
            game.Run("wait 11");
            Assert.DoesNotContain("Hint(Clone)", game.Screen());

            game = GameBoot.NewGame();
            game.Data.AddBuilding(Hero(1001));
            game.Run("wait 8");
            Assert.DoesNotContain("Hint(Clone)", game.Screen());
            // The tip appears between 8 and 10 seconds after the hero is hired.
            game.Run("wait 2");
            var tip = Regex.Match(game.Screen(), "Hint\\(Clone\\)/Text text=\"([^\"]+)\"").Groups[1].Value;
            var tips = new List<string>();
            // The tip must be one of the English texts 421001 to 421015.
            for (var id = 421001; id <= 421015; id++) tips.Add(StringFormatEx.ToString(id, SystemLanguage.English));
            Assert.Contains(tip, tips);
            // The tip closes within 8 seconds and is back 22 seconds later, which fits a 30-second
            // cycle.
            game.Run("wait 8");
            Assert.DoesNotContain("Hint(Clone)", game.Screen());
            game.Run("wait 22");
            Assert.Contains("Hint(Clone)/Text", game.Screen());
        }

        [Fact]
        public void FpsReadoutUpdatesEachHalfSecond()
        {
            var game = GameBoot.NewGame();
            var fps = UnityEngine.Object.FindObjectOfType<FPSDetect>();
            var updates = new List<float>();
            for (var frame = 0; frame < 60; frame++)
            {
                // Clearing the text each frame marks a frame that rewrote it as an update.
                fps.ui.text = string.Empty;
                EngineLoop.Step();
                if (fps.ui.text.Length > 0) updates.Add(Time.realtimeSinceStartup);
            }
            // Sixty frames at the 30-a-second rate shown below last 2 seconds, which gives 3 or 4
            // half-second updates.
            Assert.InRange(updates.Count, 3, 4);
            // The gaps are 15 or 16 frames, that is 0.5 to about 0.533 seconds.
            for (var i = 1; i < updates.Count; i++) Assert.InRange(updates[i] - updates[i - 1], 0.5f, 0.54f);
            game.Run("wait 0.6");
            Assert.Equal("30.00", fps.ui.text);
            Assert.Contains("Forward Canvas/FPS(Clone) text=\"30.00\"", game.Screen());
        }

        // Save layouts 1 to 6 as PlayerData.LoadV1..LoadV6 read them; each newer one appends fields.
        static string OldSave(int version, DateTime lastPlayed)
        {
            // The third field is the last-played time, which sets timeOffline. The 500 after it
            // becomes the bank before offline credit is added.
            var f = new List<string> { version.ToString(), DateTime.Now.AddDays(-3).Ticks.ToString(), lastPlayed.Ticks.ToString(), "500", "600", "700", "40", "40" };
            if (version >= 2) f.Add("9");
            f.AddRange(new[] { "1", "1001", "2", "80", "1", "2001", "1" });
            // Layout 1 lists only achievement 3011 here. Later layouts add achievement 3001 and
            // relic 5001 at level 1.
            f.AddRange(version >= 2 ? new[] { "2", "3011", "1", "3001", "0", "1", "5001", "1" } : new[] { "1", "3011" });
            f.AddRange(new[] { "1", "0", "1", "1", "0", "3", "300000", "6001", "4", DateTime.Now.Ticks.ToString(), "0" });
            f.AddRange(new[] { "2", "4001", "5000", "4000", "100", "0", "1" });
            // Each newer layout appends its fields at the end, which is why one builder makes all
            // six.
            if (version >= 3) f.AddRange(new[] { "77", "1" });
            if (version >= 4) f.Add("1");
            if (version >= 5) f.AddRange(new[] { "7", "8", "1", DateTime.Now.AddDays(-1).Ticks.ToString() });
            if (version >= 6) f.Add("123");
            // The string ends with a trailing '='.
            return string.Join("=", f) + "=";
        }

        [Fact]
        public void SaveFormats1To6LoadWithOfflineCredit()
        {
            var game = GameBoot.NewGame();
            var data = game.Data;
            for (var v = 1; v <= 6; v++)
            {
                // The same PlayerData loads each layout in turn, so every field is overwritten by
                // each Load.
                data.Load(OldSave(v, DateTime.Now.AddHours(-1)));
                Assert.InRange(data.timeOffline.TotalSeconds, 3600, 3605);
                // two heroes 1001 with equipment 2001 level 1: 2 x 2 x 1.01, times relic 5001 and rebirths
                var bps = 4.04 * (v >= 2 ? 2 : 1) * (v >= 5 ? 2 : 1);
                // The expected income is 4.04 for layout 1, 8.08 for layouts 2 to 4 (relic) and
                // 16.16 for layouts 5 and 6 (relic and rebirth).
                Assert.Equal(bps, data.brainsPerSecond, 1e-9);
                Assert.Equal(bps * data.timeOffline.TotalSeconds, data.brainsOffline, 0.01);
                Assert.Equal(500 + data.brainsOffline, data.brainsInBank, 1e-6);
                // Offline income also hurts the boss, which the save puts at 300000 hp.
                Assert.Equal(300000 - data.brainsOffline, data.bossCurHp, 1e-6);
                Assert.Equal(3, data.bossLv);
                Assert.Equal(2, data.buildings[1001]);
                Assert.Equal(1, data.upgradesActived[2001]);
                Assert.Equal(6001, data.treasure.key);
                Assert.False(data.useHorde);
                Assert.False(data.sfxOn);
                Assert.InRange(data.skillcd[4001], 1395, 1400);
                // Skill 4000's saved cooldown is dropped on load.
                Assert.False(data.skillcd.ContainsKey(4000));
                Assert.Equal(v >= 2 ? 9 : 0, data.token);
                Assert.Equal(v >= 2 ? new[] { 3001 } : new[] { 3011 }, data.achievementNew);
                // Layout 1 gets relics 5001 and 5002 at 0, as a level-3 boss unlocks in
                // BossLevelsCarryOverkillAndUnlockRelics.
                Assert.Equal(v >= 2 ? new[] { 5001 } : new[] { 5001, 5002 }, data.relics.Keys);
                Assert.Equal(v >= 2 ? 1 : 0, data.relics[5001]);
                Assert.Equal(v >= 3 ? 77 : 0, data.newbieGiftTime);
                Assert.Equal(v >= 4 ? 1 : 0, data.noviced);
                Assert.Equal(v >= 5 ? 1 : 0, data.rebornTimes);
                Assert.Equal(v >= 5 ? 7 : 40, data.brainClicksThisAscension);
                Assert.Equal(v >= 6 ? 123 : 0, data.sharedTick);
            }
        }

        [Fact]
        public void IncomeFromHeroesEquipmentSkillRelicBuffAndRebirths()
        {
            var game = GameBoot.NewGame();
            var data = game.Data;
            data.rebornTimes = 1;
            data.relics[5001] = 1;
            for (var i = 0; i < 3; i++) data.AddBuilding(Hero(1001));
            // Three heroes at 1, times 2 for one rebirth and 2 for one relic, makes 12.
            Assert.Equal(3 * 1 * 2 * 2, data.brainsPerSecond, 1e-9);
            data.AddBuilding(Hero(1002));
            data.AddBuilding(Hero(1002));
            data.ActiveUpgrade(Upgrade(2001), 4);
            data.ActiveUpgrade(Upgrade(2103));
            // multiplier (1 + 0.5) x (1 + 1 rebirth) x 2 (one relic) = 6; hero 1001 doubled by 2001, +4% for its level
            Assert.Equal(6, data.brainsPerClick, 1e-9);
            // Hero 1001 gives 3 × 12.48 = 37.44 and hero 1002 gives 2 × 30 = 60, for 97.44 in all.
            Assert.Equal(3 * (2 * 6 * 1.04) + 2 * 5 * 6, data.brainsPerSecond, 1e-9);
            Assert.Equal(data.brainsPerSecond, data.GetBpsByBuildings(1001) + data.GetBpsByBuildings(1002), 1e-9);

            data.AddBuff(4001);
            var bank = data.brainsInBank;
            var frame = Time.frameCount;
            game.Run("wait 1");
            // The buff doubles what the bank gains each frame, while brainsPerSecond stays at
            // 97.44 without the buff.
            Assert.Equal(97.44 * 2 * Time.deltaTime * (Time.frameCount - frame), data.brainsInBank - bank, 1e-6);
            Assert.Equal(97.44, data.brainsPerSecond, 1e-9);
        }

        [Fact]
        public void BossLevelsCarryOverkillAndUnlockRelics()
        {
            var data = GameBoot.NewGame().Data;
            Assert.Equal(1, data.bossLv);
            // This damage kills levels 1 and 2 and leaves 100 over for level 3. Reaching level 3
            // adds relics 5001 and 5002 at 0.
            data.BossHurt(data.bossCurHp + BossHp(2) + 100);
            Assert.Equal(3, data.bossLv);
            Assert.Equal(BossHp(3), data.bossHp, 1e-6);
            Assert.Equal(BossHp(3) - 100, data.bossCurHp, 1e-6);
            Assert.Equal(new[] { 5001, 5002 }, data.relics.Keys);
            data.relics[5001] = 1;
            // Damage that exactly empties level 4 leaves level 5 at full hit points.
            data.BossHurt(data.bossCurHp + BossHp(4));
            Assert.Equal(5, data.bossLv);
            Assert.Equal(BossHp(5), data.bossCurHp, 1e-6);
            // Unlocking relic 5003 keeps 5001's level of 1 and adds 5003 at 0.
            Assert.Equal(1, data.relics[5001]);
            Assert.Equal(0, data.relics[5003]);
        }

        [Fact]
        public void ChineseSystemLanguageBootsInChinese()
        {
            // With no save folder given, this is a first boot whose system language is Simplified
            // Chinese.
            var game = new GameBoot(null, SystemLanguage.ChineseSimplified);
            Assert.Contains("StartupPanel(Clone)/Label text=\"选择你的阵营\"", game.Screen());
            game.Run("click Horde", "wait 0.5");
            Assert.Contains("BossInfo/Level text=\"首领 1级\"", game.Screen());
        }
    }
}

// Options and statistics, achievements, treasure and daily chests, skill buffs,
// analytics and sound; then the rules they rest on: the weighted treasure pick, the skill
// cooldowns (shared, own, saved across offline time) and the daily chest's 8-hour window.
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using GameKit.Base;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameTests
{
    /// <summary>
    /// Every test starts from Hired and checks the rewards and options through clicks, taps and the
    /// screen text.
    /// </summary>
    public class RewardTests
    {
        /// <summary>A new game that has bought its first hero (1 gold a second), every frame closed.</summary>
        static GameBoot Hired()
        {
            // Fifteen gold covers the first hero. The clicks buy it, close the new-hero card and
            // return to the main screen.
            var game = GameBoot.NewGame();
            game.Data.brainsInBank = 15;
            game.Run("wait 0.1", "click HeroBtn", "click HeroItem(Clone)/BuyBtn", "wait 1",
                "click Card(Clone)/ConfirmBtn", "click CloseBtn", "wait 0.5");
            Assert.Equal(1, game.Data.buildingsOwned);
            return game;
        }

        static AudioSource Source(string field)
        {
            // Reads a private AudioSource field of the AudioManager singleton by reflection.
            return (AudioSource)typeof(AudioManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Singleton<AudioManager>.Instance);
        }

        [Fact]
        public void StatisticsAndOptionToggles()
        {
            var game = Hired();
            game.Data.brainsInBank = 5e6;
            game.Run("click StatisticBtn", "wait 0.2");
            var screen = game.Screen();
            // With one hero and no bonuses, both gold per second and gold per tap are 1.00.
            Assert.Contains("Statistic/Content text=\"Gold per second: 1.00\\nGold per tap: 1.00", screen);
            Assert.Contains("Heroes owned: 1", screen);
            Assert.Contains("Bank/Text text=\"5.000x10^6\"", screen);

            // Each option click flips one setting. Alliance also switches the faction and the
            // background.
            game.Run("click Music", "click Sound", "click Scientific", "click Alliance", "wait 0.2");
            Assert.False(game.Data.musicOn);
            Assert.False(Source("music").isPlaying);
            Assert.False(game.Data.sfxOn);
            Assert.False(game.Data.useScientific);
            Assert.False(game.Data.useHorde);
            screen = game.Screen();
            Assert.DoesNotContain("x10^", screen);
            Assert.Contains("Main/Background sprite=bg_alliance", screen);

            game.Run("click AchievementsBtn", "click LeaderboardBtn", "click MoreAppsBtn");
            Assert.Contains("[PlayGames] achievements: achievement_3011 (unlocked)", game.Printed);
            Assert.Contains("[PlayGames] leaderboards", game.Printed);
            Assert.Contains("[Ad] chartboost more apps", game.Printed);
        }

        [Fact]
        public void AchievementsListUnlockedFirstAndPayOnce()
        {
            var game = Hired();
            // Buying the first hero marks achievement 3011 as new.
            Assert.Equal(new[] { 3011 }, game.Data.achievementNew);
            game.Run("click AchievementBtn", "wait 0.2");
            var screen = game.Screen();
            var names = Regex.Matches(screen, "AchievementItem\\(Clone\\)/Name text=\"([^\"]*)\"");
            // Unlocked achievements are listed first. Locked ones show "???" as their name.
            Assert.Equal("First Recruit", names[0].Groups[1].Value);
            Assert.Equal("???", names[1].Groups[1].Value);
            Assert.Contains("Own 10 heroes in total.", screen);
            // Only the 10-hero goal is described, not the 50-hero or gold goals.
            Assert.DoesNotContain("Own 50 heroes in total.", screen);
            Assert.DoesNotContain("Earn 100,000 gold in total.", screen);

            game.Run("click AchievementItem(Clone)/RewardBtn", "wait 0.2", "click AchievementItem(Clone)/RewardBtn");
            // The reward is claimed twice but pays 10 tokens once.
            Assert.Equal(10, game.Data.token);
            Assert.Equal(1, game.Data.achievementsUnlocked[3011]);
            // After claiming, the new-achievement list empties and the button's badge goes away.
            Assert.Empty(game.Data.achievementNew);
            Assert.DoesNotContain("AchievementBtn/Hint", game.Screen());
        }

        [Fact]
        public void TreasureFillsByTapsAndPaysIncome()
        {
            var game = Hired();
            game.Run("click TreasureBtn");
            // Before any taps the treasure is locked, so the click does nothing.
            Assert.Contains("TreasureBtn is not interactable", game.Printed);
            game.Tap(4);
            // Four taps show 0.4 and six more fill it to 1.0.
            Assert.Contains("TreasureBtn/Lock/Progress fill=0.4", game.Screen());
            game.Tap(6);
            var bank = game.Data.brainsInBank;
            game.Run("click TreasureBtn");
            // At 1 gold a second, the chest pays 600, ten minutes of income.
            Assert.InRange(game.Data.brainsInBank - bank, 600, 601);
            var screen = game.Screen();
            Assert.Contains("MessageReward(Clone)/Title text=\"Wooden chest\"", screen);
            Assert.Contains("+600.00 (10 min of income)", screen);
            Assert.Equal(0, game.Data.unlockProgress);
            // Once opened, the button turns disabled with a countdown.
            Assert.Matches("TreasureBtn sprite=treasure_600\\d \\[button, disabled\\]", screen);
            Assert.Contains("TreasureBtn/Time text=\"00:0", screen);
        }

        [Fact]
        public void DailyChestPaysAnHourAndThreeTokens()
        {
            var game = Hired();
            // A claim time of 0 makes the chest ready right away.
            game.Data.dailyChestTime = 0;
            game.Run("wait 0.1");
            var bank = game.Data.brainsInBank;
            // The second click hits a disabled button, so the reward is paid only once.
            game.Run("click DailyChestBtn", "click DailyChestBtn");
            Assert.Contains("DailyChestBtn is not interactable", game.Printed);
            Assert.Equal(3, game.Data.token);
            // One hour at 1 a second is 3600 gold, and the 8-hour countdown starts right away.
            Assert.InRange(game.Data.brainsInBank - bank, 3600, 3601);
            var screen = game.Screen();
            Assert.Contains("MessageReward(Clone)/Title text=\"Daily chest\"", screen);
            Assert.Contains("MessageReward(Clone)/Gold/Text text=\"+3,600.00\"", screen);
            Assert.Contains("DailyChestBtn/Time text=\"07:59:5", screen);

            // The closed reward's light goes back to the pool once: the next card's light stays
            // when a later message closes.
            game.Data.brainsInBank = 1000;
            // The 1000 gold buys the second hero in the list, which opens a new card.
            game.Run("click MessageReward(Clone)/CancelBtn", "click HeroBtn", "click HeroItem(Clone)/BuyBtn[1]", "wait 1");
            MessagePanel.CreateMsg("Note", "", "OK");
            game.Run("click MessagePanel(Clone)/CancelBtn");
            Assert.Contains("Card(Clone)/ConfirmBtn", game.Screen());
            var lit = false;
            // Searches every canvas's panels for an active card light.
            foreach (Transform canvas in Singleton<UnityGuiManager>.Instance.transform)
                foreach (Transform panel in canvas)
                    lit |= panel.name == "CardLight(Clone)" && panel.gameObject.activeSelf;
            Assert.True(lit);
        }

        [Fact]
        public void SkillSlotsStartBuffs()
        {
            var game = Hired();
            var bank = game.Data.brainsInBank;
            // Slot 0 starts Rage, which doubles income for 30 seconds, so one second adds about 2.
            game.Run("click Slot0", "wait 1");
            Assert.Equal(4001, game.Data.buffProto.key);
            Assert.InRange(game.Data.brainsInBank - bank, 1.9, 2.2);
            var screen = game.Screen();
            Assert.Contains("Rune/Text text=\"Rage: income x2, 29s left\"", screen);
            Assert.Contains("PerSecond/Text text=\"2.00\"", screen);

            game.Run("wait 30");
            // After 30 seconds the buff is gone.
            Assert.Null(game.Data.buffProto);
            bank = game.Data.brainsInBank;
            // Slot 1 first shows a rewarded video, then starts Bloodlust, which gives ×5 income
            // for 60 seconds.
            game.Run("click Slot1", "wait 1");
            Assert.Contains("[Ad] chartboost rewarded video", game.Printed);
            Assert.Equal(4000, game.Data.buffProto.key);
            Assert.InRange(game.Data.brainsInBank - bank, 4.9, 5.3);
            Assert.Contains("Rune/Text text=\"Bloodlust: income x5, 59s left\"", game.Screen());
        }

        [Fact]
        public void AnalyticsEventsFromBuysAndAds()
        {
            var game = Hired();
            // Hiring the first hero in Hired already logged an Unlock event.
            Assert.Contains("[Analytics] Unlock", game.Printed);
            game.Run("click Slot1");
            Assert.Contains("[Analytics] Ad_didCloseRewardedVideo", game.Printed);
            // Five tokens are enough for the first exchange item.
            game.Data.token = 5;
            game.Run("click StoreBtn", "wait 0.5", "click ExchangeItem(Clone)/BuyBtn");
            Assert.Contains("[Analytics] Buy", game.Printed);
        }

        [Fact]
        public void MusicLoopsAndEffectsFollowTheirToggle()
        {
            var game = GameBoot.NewGame();
            Assert.Contains("[Audio] bgm loop", game.Printed);
            Assert.True(Source("music").isPlaying);
            var mark = game.Printed.Length;
            // A tap, the Heroes tab and the buy each play their own effect, in that order.
            game.Tap(1);
            game.Data.brainsInBank = 15;
            game.Run("wait 0.1", "click HeroBtn", "click HeroItem(Clone)/BuyBtn");
            Assert.Equal(new[] { "[Audio] touch", "[Audio] tab", "[Audio] buy" }, AudioLines(game.Printed.Substring(mark)));

            // Sound is turned off through the statistics panel before the same actions are
            // repeated.
            game.Run("click StatisticBtn", "click Sound", "click CloseBtn");
            mark = game.Printed.Length;
            game.Run("click HeroBtn", "click HeroBtn");
            game.Tap(2);
            Assert.Empty(AudioLines(game.Printed.Substring(mark)));
        }

        static string[] AudioLines(string printed)
        {
            // The '\r' is dropped so lines split the same on either line ending.
            return Array.FindAll(printed.Replace("\r", "").Split('\n'), line => line.StartsWith("[Audio]"));
        }

        [Fact]
        public void TreasurePickFollowsWeights600_300_100()
        {
            var game = Hired();
            var seeds = new int[3];
            // Finds, for each band, the first seed whose first roll of 0 to 999 lands under 600,
            // from 600 to 899, or 900 and up.
            for (int seed = 1, found = 0; found < 3; seed++)
            {
                UnityEngine.Random.InitState(seed);
                var roll = UnityEngine.Random.Range(0, 1000);
                var band = roll < 600 ? 0 : roll < 900 ? 1 : 2;
                if (seeds[band] == 0) { seeds[band] = seed; found++; }
            }
            for (var band = 2; band >= 0; band--)
            {
                // Moving the last treasure an hour back and filling the progress opens the chest
                // again.
                game.Data.treasureTime = DateTime.Now.AddHours(-1);
                game.Data.unlockProgress = game.Data.treasure.unlock;
                game.Run("wait 0.1");
                // Reseeding just before the click lets the pick draw the roll found above.
                UnityEngine.Random.InitState(seeds[band]);
                game.Run("click TreasureBtn");
                // Band 0, 1 or 2 gives treasure 6000, 6001 or 6002.
                Assert.Equal(6000 + band, game.Data.treasureId);
                Assert.Equal(0, game.Data.unlockProgress);
                Assert.Contains("TreasureBtn sprite=treasure_" + (6000 + band), game.Screen());
            }
        }

        [Fact]
        public void SkillCooldownsSharedOwnAndSavedAcrossOfflineTime()
        {
            var game = Hired();
            game.Run("click Slot0", "wait 1");
            var screen = game.Screen();
            // Slot 0 is on its own 5-minute cooldown, and slot 1 on a 30-second cooldown that
            // using slot 0 also starts.
            Assert.Contains("Slot0 [button, disabled]", screen);
            Assert.Contains("Slot0/Name text=\"04:58\"", screen);
            Assert.Contains("Slot1 [button, disabled]", screen);
            Assert.Contains("Slot1/Name text=\"00:28\"", screen);

            game.Run("wait 30");
            screen = game.Screen();
            Assert.Contains("Slot0 [button, disabled]", screen);
            Assert.Contains("Slot0/Name text=\"04:28\"", screen);
            // After 30 seconds slot 1 is free again, while slot 0 still has 04:28.
            Assert.Contains("Slot1 [button]", screen);
            Assert.Contains("Slot1/Name text=\"Bloodlust\"", screen);

            // A cooldown of 50 on skill 4000 checks that this entry is dropped on reload.
            game.Data.skillcd[4000] = 50;
            var own = game.Data.skillcd[4001];
            game.Run("quit");
            // The save was left 100 seconds ago: the third field is the last-played time.
            var fields = PlayerPrefs.GetString("save").Split('=');
            fields[2] = (long.Parse(fields[2]) - TimeSpan.FromSeconds(100).Ticks).ToString();
            PlayerPrefs.SetString("save", string.Join("=", fields));

            var again = new GameBoot(game.SaveDir);
            // Time away counts toward cooldowns: 100 seconds offline is taken off skill 4001.
            Assert.InRange(again.Data.skillcd[4001], own - 102, own - 100);
            Assert.False(again.Data.skillcd.ContainsKey(4000));
            screen = again.Screen();
            // 04:28 (268 s) minus 100 s away is about 168 s, shown as 02:4x.
            Assert.Matches("Slot0/Name text=\"02:4\\d\"", screen);
            Assert.Contains("Slot1 [button]", screen);
        }

        [Fact]
        public void DailyChestOpensEightHoursAfterTheLastClaim()
        {
            var game = Hired();
            // The last claim was 90 seconds short of 8 hours ago, so about 90 seconds remain.
            game.Data.dailyChestTime = DateTime.Now.AddHours(-8).AddSeconds(90).Ticks;
            game.Run("wait 0.1");
            var screen = game.Screen();
            Assert.Contains("DailyChestBtn [button, disabled]", screen);
            Assert.Matches("DailyChestBtn/Time text=\"00:01:(2\\d|30)\"", screen);

            // A claim just over 8 hours ago leaves the chest open with no timer.
            game.Data.dailyChestTime = DateTime.Now.AddHours(-8).AddSeconds(-1).Ticks;
            game.Run("wait 0.1");
            screen = game.Screen();
            Assert.Contains("DailyChestBtn [button]", screen);
            Assert.DoesNotContain("DailyChestBtn/Time", screen);
        }
    }
}

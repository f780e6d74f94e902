// In-app store, newbie gift, leaderboard, sign-in and achievement sync, rate us,
// interstitial ad, share and the back button; then the rules they rest on: the exchange arithmetic,
// the share reward window, the rate-us conditions and the interstitial cooldown and gate.
using System;
using System.Reflection;
using GameKit.Base;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameTests
{
    public class ServiceTests
    {
        /// <summary>
        /// Builds a new game owning `count` copies of the hero with key `hero`. It then runs 0.1
        /// seconds so the per-second income is computed from them before the caller reads it.
        /// </summary>
        static GameBoot Earning(int hero, int count)
        {
            var game = GameBoot.NewGame();
            for (var i = 0; i < count; i++) game.Data.AddBuilding(ExcelReader.Get<BuildingProto>("BuildingProto", hero));
            game.Run("wait 0.1");
            return game;
        }

        /// <summary>Seeds Random so that the next close of a frame rolls an interstitial (below 30) or rate us.</summary>
        static void NextCloseRolls(bool interstitial)
        {
            // Tries seeds from 1 upward until the first `Range(0, 100)` draw lands on the wanted
            // side of 30. For example, when an interstitial is asked for, a seed whose first draw
            // is 12 passes and one whose first draw is 57 is skipped. The loop has no upper bound,
            // so it ends only when such a seed turns up.
            for (var seed = 1; ; seed++) {
                UnityEngine.Random.InitState(seed);
                // Seeding again with the same seed rewinds the sequence. The game's own next draw
                // then repeats the value just tested; without it that draw would already be used
                // up.
                if (UnityEngine.Random.Range(0, 100) < 30 == interstitial) { UnityEngine.Random.InitState(seed); return; }
            }
        }

        /// <summary>
        /// Writes the private `adsTime` field of the `AdvertisementManager` singleton through
        /// reflection so the ad cooldown can be placed in the past. The name must match exactly, or
        /// `GetField` returns null and the `SetValue` call throws.
        /// </summary>
        static void AdsTime(DateTime time)
        {
            typeof(AdvertisementManager).GetField("adsTime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(Singleton<AdvertisementManager>.Instance, time);
        }

        [Fact]
        public void StoreListsExchangeAndPurchasesAndRefusesUnpaid()
        {
            // One Squire earns 1 per second, so the 2-hour exchange is worth 1 × 3600 × 2 = 7,200.
            var game = Earning(1001, 1);
            game.Data.token = 5;
            game.Run("click StoreBtn", "wait 0.1");
            var screen = game.Screen();
            Assert.Contains("Frame/Name text=\"Store\"", screen);
            Assert.Contains("ExchangeItem(Clone)/Name text=\"2 hours of gold\"", screen);
            Assert.Contains("ExchangeItem(Clone)/Amount text=\"+7,200.00\"", screen);
            Assert.Equal(3, GameBoot.Count(screen, "ExchangeItem(Clone)/BuyBtn/Price"));
            Assert.Equal(6, GameBoot.Count(screen, "IapItem(Clone)/BuyBtn/Price text=\"$0.99\""));

            // The bank is read before buying so only the gain is compared. The one brain of slack
            // below allows for income that may accrue while the click runs.
            var bank = game.Data.brainsInBank;
            game.Run("click ExchangeItem(Clone)/BuyBtn");
            Assert.Equal(0, game.Data.token);
            Assert.InRange(game.Data.brainsInBank - bank, 7200, 7201);
            Assert.Contains("MessageReward(Clone)/Gold/Text text=\"+7,200.00\"", game.Screen());

            // With no payment switched on, billing refuses the purchase and the gem count stays at
            // the 0 left by the exchange.
            game.Run("click IapItem(Clone)/BuyBtn");
            Assert.Contains("[Billing] purchase " + PaymentManager.Product07 + " $0.99: refused, unpaid", game.Printed);
            Assert.Contains("[Dialog] Product Purchase Failed: 6 Unpaid", game.Printed);
            Assert.Equal(0, game.Data.token);
        }

        [Fact]
        public void PaidPurchaseUnlocksTokens()
        {
            var game = GameBoot.NewGame();
            // Switches billing to report purchases as paid. `BuyBtn[1]` presses the second IAP
            // item, which is `Product08` worth 60 gems.
            AndroidInAppPurchaseManager.SetPaidForTests(true);
            game.Run("click StoreBtn", "wait 0.1", "click IapItem(Clone)/BuyBtn[1]");
            Assert.Contains("[Billing] purchase " + PaymentManager.Product08 + " $0.99: paid", game.Printed);
            Assert.Equal(60, game.Data.token);
            Assert.Contains("[Dialog] Purchase complete: You got 60 gems.", game.Printed);
            Assert.Contains("[Analytics] Transaction {productId=" + PaymentManager.Product08, game.Printed);
        }

        [Fact]
        public void NewbieGiftTimerOfferAndUnpaidPurchase()
        {
            var game = GameBoot.NewGame();
            // Right after a new game the gift counts down from an hour, so a second or so has
            // already gone by.
            Assert.Matches("NewbieGiftBtn/Time text=\"59:5\\d\"", game.Screen());
            game.Run("click NewbieGiftBtn", "wait 0.1");
            var screen = game.Screen();
            Assert.Contains("MessageReward(Clone)/Token/Text text=\"+50\"", screen);
            Assert.Contains("MessageReward(Clone)/Gold/Text text=\"+100,000\"", screen);
            Assert.Contains("MessageReward(Clone)/ConfirmBtn/Text text=\"$0.99\"", screen);
            Assert.Contains("MessageReward(Clone)/CancelBtn/Text text=\"Later\"", screen);
            game.Run("click MessageReward(Clone)/ConfirmBtn", "wait 0.1");
            Assert.Contains("[Billing] purchase " + PaymentManager.ProductNovice + " $0.99: refused, unpaid", game.Printed);
            // The refused purchase leaves the gift unclaimed. `Answer("Ok")` must then find and
            // close the failure popup.
            Assert.Equal(0, game.Data.noviced);
            Assert.True(NativePopups.Answer("Ok"));

            // 20 hours after the last window a new 45-minute one opens; past its end the gift hides.
            game.Data.newbieGift = DateTime.Now.AddHours(-21);
            game.Run("wait 0.1");
            // Moving the stamp back 21 hours opens a new window, which the flag records as shown
            // once.
            Assert.Equal(1, game.Data.newbieGiftShow);
            Assert.Matches("NewbieGiftBtn/Time text=\"(45:00|44:5\\d)\"", game.Screen());
            game.Data.newbieGift = DateTime.Now.AddHours(-1);
            game.Run("wait 0.1");
            Assert.DoesNotContain("NewbieGiftBtn", game.Screen());
        }

        [Fact]
        public void LeaderboardAroundOwnScoreOrNoScoreToast()
        {
            // Sixty heroes give a level score of 60.
            var game = Earning(1002, 60);
            game.Run("click RankBtn");
            // Before the own score has been reported, the board does not open and only a toast
            // appears.
            Assert.Contains("[Toast] No Score", game.Printed);
            Assert.DoesNotContain("FriendItem", game.Screen());

            // After 31 seconds the score has been reported, so the board lists the local player
            // alone at rank 1.
            game.Run("wait 31", "click RankBtn");
            var screen = game.Screen();
            Assert.Contains("Frame/Name text=\"Leaderboard\"", screen);
            Assert.Equal(1, GameBoot.Count(screen, "FriendItem(Clone)/Rank text=\"#1\""));
            Assert.Contains("FriendItem(Clone)/Name text=\"Local Player\"", screen);
            // The level board: heroes owned.
            Assert.Contains("FriendItem(Clone)/Score text=\"60.00\"", screen);

            // Another board's scores open that board.
            game.Run("click CloseBtn");
            // Loading the dps board directly opens it without a button. Its score shows income
            // truncated, not rounded, to two decimals; for example, 12.349 becomes 1234 hundredths
            // and is shown as 12.34.
            Singleton<AccountManager>.Instance.LoadScore(AccountManager.leaderboard_dps, 10, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
            Assert.Contains("FriendItem(Clone)/Score text=\"" + ((long)(game.Data.brainsPerSecond * 100) / 100D).ToString(2) + "\"", game.Screen());
        }

        [Fact]
        public void SignInAtStartReportsUnlockedAchievements()
        {
            // Earning with one Squire unlocks achievement 3011, and quitting saves the game to its
            // save directory.
            var first = Earning(1001, 1);
            Assert.True(first.Data.achievementsUnlocked.ContainsKey(3011));
            first.Run("quit");

            // A second game on the same save directory signs in at start and reports the saved
            // achievement. `Assert.Single` checks that nothing else was synced.
            var game = new GameBoot(first.SaveDir);
            Assert.Contains("[PlayGames] signed in as Local Player", game.Printed);
            Assert.Contains("[PlayGames] achievement unlocked: achievement_3011", game.Printed);
            var synced = GooglePlayManager.Instance.Achievements.Find(a => a.Id == "achievement_3011");
            Assert.Equal(GPAchievementState.UNLOCKED, synced.State);
            Assert.Single(GooglePlayManager.Instance.Achievements);
        }

        [Fact]
        public void RateUsOnCloseWithHighIncome()
        {
            // Forty heroes of 1005 lift income past 10,000 per second, the least income at which
            // rate us is asked.
            var game = Earning(1005, 40);
            Assert.True(game.Data.brainsPerSecond > 10000);
            game.Run("click HeroBtn");
            // The forced roll is 30 or more, so closing the hero panel picks rate us instead of an
            // ad.
            NextCloseRolls(false);
            game.Run("click CloseBtn");
            Assert.Contains("[Dialog] Rate us: Enjoying the game? Please take a moment to rate it. [Rate | Later | No, thanks]", game.Printed);
            Assert.True(NativePopups.Answer("Rate"));
            // Answering Rate pays 5 gems, marks the game rated and stamps the time within the last
            // minute.
            Assert.Equal(5, game.Data.token);
            Assert.Equal(1, game.Data.rated);
            Assert.InRange(DateTime.Now.Ticks - game.Data.rateTime, 0, TimeSpan.TicksPerMinute);
        }

        [Fact]
        public void InterstitialOnCloseAfterCooldownNotInStoreOrBoard()
        {
            var game = Earning(1001, 1);
            game.Run("wait 31"); // the own score is reported, so the leaderboard opens
            // Two minutes back puts the last ad outside the one-minute cooldown.
            AdsTime(DateTime.Now.AddMinutes(-2));
            game.Run("click HeroBtn");
            // The forced roll is below 30, so the close shows an interstitial.
            NextCloseRolls(true);
            game.Run("click CloseBtn");
            Assert.Contains("[Ad] chartboost interstitial", game.Printed);

            game.Run("click StoreBtn", "wait 0.1");
            // Opening the store clears the interstitial gate; the leaderboard clears it as well.
            Assert.False(Singleton<AdvertisementManager>.Instance.showInterstitial);
            game.Run("click CloseBtn", "click RankBtn");
            Assert.Contains("Frame/Name text=\"Leaderboard\"", game.Screen());
            Assert.False(Singleton<AdvertisementManager>.Instance.showInterstitial);
        }

        [Fact]
        public void ShareFromCardAndOptions()
        {
            var game = GameBoot.NewGame();
            game.Data.brainsInBank = 15;
            // The 15 brains buy the first hero, whose card appears after 1.2 seconds; the card's
            // share button is then pressed.
            game.Run("wait 0.1", "click HeroBtn", "click HeroItem(Clone)/BuyBtn", "wait 1.2", "click Card(Clone)/ShareBtn", "wait 0.1");
            Assert.Contains("[Share] A brave squire who never misses a swing. Join me in #" + Application.productName + "! " + SocialManager.GAME_URL + " [screenshot]", game.Printed);
            // The first share pays one gem, and an immediate second share pays nothing because it
            // falls inside the 20-hour window.
            Assert.Equal(1, game.Data.token);
            game.Run("click Card(Clone)/ShareBtn", "wait 0.1");
            Assert.Equal(1, game.Data.token);

            game.Run("click Card(Clone)/ConfirmBtn", "click StatisticBtn", "wait 0.2", "click Options(Clone)/ShareBtn", "wait 0.1");
            // The share from the options panel is also printed, making three shares in total. Only
            // the first was rewarded.
            Assert.Equal(3, GameBoot.Count(game.Printed, "[Share] "));
        }

        [Fact]
        public void BackSavesThenExitDialogQuitsOnYes()
        {
            var game = GameBoot.NewGame();
            game.Data.brainsInBank = 1234;
            // Pressing back saves before the quit dialog opens, so the bank value 1234 is already
            // in the `save` preference.
            game.Run("back");
            Assert.Contains("=1234=", PlayerPrefs.GetString("save", string.Empty));
            Assert.Contains("[Dialog] Quit: Do you want to quit the game? [OK | Not now]", game.Printed);
            // Answering "Not now" keeps the game running; answering OK quits it.
            game.Run("answer Not now", "wait 0.1");
            Assert.False(EngineLoop.hasQuit);
            game.Run("back", "answer OK");
            Assert.True(EngineLoop.hasQuit);
        }

        [Fact]
        public void ExchangeGivesHoursOfIncomeForTokensItHas()
        {
            // Three heroes of 1002 earn 5 each, 15 per second in total.
            var game = Earning(1002, 3);
            Assert.Equal(15, game.Data.brainsPerSecond);
            game.Data.token = 20;
            game.Run("click StoreBtn", "wait 0.1");
            var items = game.Panel.scrollView.content.GetComponentsInChildren<ExchangeItem>();
            // The three exchanges give 2, 8 and 24 hours of income: 108,000, 432,000 and
            // 1,296,000. With 20 gems only the first two are affordable.
            Assert.Equal(new[] { 15.0 * 3600 * 2, 15.0 * 3600 * 8, 15.0 * 3600 * 24 }, Array.ConvertAll(items, i => i.amount));
            Assert.Equal(new[] { true, true, false }, Array.ConvertAll(items, i => i.buyBtn.interactable));

            var bank = game.Data.brainsInBank;
            // The 8-hour exchange costs 15 gems (20 − 15 = 5). The remaining 5 gems still cover
            // the 2-hour one but not the 8-hour one, and the buttons refresh after one frame.
            items[1].buyBtn.Press();
            game.Run("wait 0.1");
            Assert.Equal(5, game.Data.token);
            Assert.InRange(game.Data.brainsInBank - bank, 432000, 432010);
            Assert.Equal(new[] { true, false, false }, Array.ConvertAll(items, i => i.buyBtn.interactable));
        }

        [Fact]
        public void ShareRewardsOneTokenPer20Hours()
        {
            var game = GameBoot.NewGame();
            game.Data.brainsInBank = 15;
            game.Run("wait 0.1", "click HeroBtn", "click HeroItem(Clone)/BuyBtn", "wait 1.2");
            // Each case sets the last share to a given number of hours ago before sharing, so the
            // previous case's stamp does not carry over. Shares 21 and 20.1 hours ago pay a gem;
            // 19 hours ago pays nothing.
            foreach (var (hoursAgo, token) in new[] { (21.0, 1), (19.0, 1), (20.1, 2) }) {
                game.Data.sharedTick = DateTime.Now.AddHours(-hoursAgo).Ticks;
                game.Run("click Card(Clone)/ShareBtn", "wait 0.1");
                Assert.Equal(token, game.Data.token);
            }
            // Each share stamps the current time, whether it paid or not.
            Assert.InRange(DateTime.Now.Ticks - game.Data.sharedTick, 0, TimeSpan.TicksPerMinute);
        }

        [Fact]
        public void RateUsAsksUnratedOrAfterAWeekAboveTenThousandAndEveryAnswerStampsTime()
        {
            var game = GameBoot.NewGame();
            // Each case is (rated, days since the last ask, income, asked). An unrated player is
            // asked only above 10,000, since exactly 10,000 is not asked. A rated player is asked
            // again only after more than a week, and also only above 10,000.
            var cases = new[] { (0, 0, 10001.0, true), (0, 0, 10000.0, false), (1, 8, 20000.0, true), (1, 6, 20000.0, false), (1, 8, 9000.0, false) };
            foreach (var (rated, daysAgo, bps, asks) in cases) {
                game.Data.rated = rated;
                game.Data.rateTime = DateTime.Now.AddDays(-daysAgo).Ticks;
                game.Data.brainsPerSecond = bps;
                game.Data.RateUs();
                Assert.Equal(asks, NativePopups.Describe().Contains("Rate us"));
                // The popup is dismissed so the next case starts with none open.
                if (asks) Assert.True(NativePopups.Answer("No, thanks"));
            }
            // "Later" and "No, thanks" both mark the game rated and stamp the time just as Rate
            // does. They pay nothing, so the gem count stays 0.
            foreach (var answer in new[] { "Later", "No, thanks" }) {
                game.Data.rated = 0;
                game.Data.rateTime = 0;
                game.Data.brainsPerSecond = 20000;
                game.Data.RateUs();
                Assert.True(NativePopups.Answer(answer));
                Assert.Equal(1, game.Data.rated);
                Assert.InRange(DateTime.Now.Ticks - game.Data.rateTime, 0, TimeSpan.TicksPerMinute);
            }
            Assert.Equal(0, game.Data.token);
        }

        [Fact]
        public void InterstitialWaitsAMinuteAndNeedsItsGate()
        {
            var game = GameBoot.NewGame();
            var ads = Singleton<AdvertisementManager>.Instance;
            // Each case is (seconds since the last ad, gate open, ads shown). 30 seconds is inside
            // the one-minute cooldown; at 61 seconds an ad still needs the gate open.
            var cases = new[] { (30, true, 0), (61, false, 0), (61, true, 1) };
            foreach (var (secondsAgo, gate, shown) in cases) {
                AdsTime(DateTime.Now.AddSeconds(-secondsAgo));
                ads.showInterstitial = gate;
                var before = GameBoot.Count(game.Printed, "[Ad] ");
                ads.ShowInterstitial();
                Assert.Equal(shown, GameBoot.Count(game.Printed, "[Ad] ") - before);
            }
            // A second call right after an ad was shown prints no further ad.
            var shownOnce = GameBoot.Count(game.Printed, "[Ad] ");
            ads.ShowInterstitial();
            Assert.Equal(shownOnce, GameBoot.Count(game.Printed, "[Ad] "));
        }
    }
}

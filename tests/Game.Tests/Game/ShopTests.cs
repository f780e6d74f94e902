// Hero store, equipment, skills, relics, rebirth, and the rules they rest on:
// upgrade unlocks, buy max, best-value flags and price growth.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameTests
{
    public class ShopTests
    {
        /// <summary>
        /// Adds `count` heroes of the given key straight to the save data, without paying for them.
        /// </summary>
        static void Own(GameBoot game, int key, int count = 1)
        {
            for (var i = 0; i < count; i++) game.Data.AddBuilding(ExcelReader.Get<BuildingProto>("BuildingProto", key));
            game.Run("wait 0.1"); // a frame for the tabs to see the income
        }

        static UpgradeProto Upgrade(int key)
        {
            return ExcelReader.Get<UpgradeProto>("UpgradeProto", key);
        }

        /// <summary>
        /// Collects the components of type T on the direct children of the open panel's scroll
        /// content, in sibling order. This is the order the list shows, and children without a T
        /// are skipped.
        /// </summary>
        static List<T> Items<T>(GameBoot game) where T : Component
        {
            var items = new List<T>();
            foreach (Transform child in game.Panel.scrollView.content)
                if (child.GetComponent<T>() != null) items.Add(child.GetComponent<T>());
            return items;
        }

        [Fact]
        public void HeroStoreBuysFirstHeroAndShowsCard()
        {
            var game = GameBoot.NewGame();
            // Fifteen taps make 15 handmade brains, the first hero's price.
            game.Tap(15);
            game.Run("click HeroBtn");
            var screen = game.Screen();
            Assert.Contains("HeroItem(Clone)/Name text=\"???\"", screen);
            Assert.Contains("HeroItem(Clone)/BuyBtn/Price text=\"15\"", screen);

            game.Run("click HeroItem(Clone)/BuyBtn", "wait 1.2");
            Assert.Equal(1, game.Data.buildings[1001]);
            // The bank ends between 0 and 2 because the new hero earns 1 per second during the
            // 1.2-second wait.
            Assert.InRange(game.Data.brainsInBank, 0, 2);
            screen = game.Screen();
            Assert.Contains("HeroItem(Clone)/Level text=\"Lv.1\"", screen);
            Assert.Contains("HeroItem(Clone)/Dps text=\"1.00\"", screen);
            Assert.Contains("HeroItem(Clone)/EquipNum text=\"0/2\"", screen);
            Assert.Contains("HeroItem(Clone)/NextUnlock/Level text=\"Lv.10\"", screen);
            // The next level costs 15 × 1.15 = 17.25, shown as 17. The 100 is the second hero's
            // price, now listed.
            Assert.Contains("HeroItem(Clone)/BuyBtn/Price text=\"17\"", screen);
            Assert.Contains("HeroItem(Clone)/BuyBtn/Price text=\"100\"", screen);
            Assert.Contains("Card(Clone)/Face sprite=1001", screen);
            Assert.Contains("Card(Clone)/Name text=\"Squire\"", screen);

            // Too few brains for the next level: the button refuses.
            game.Run("click HeroItem(Clone)/BuyBtn");
            Assert.Contains("HeroItem(Clone)/BuyBtn is not interactable", game.Printed);
            Assert.Equal(1, game.Data.buildings[1001]);

            // Closing the card and the panel shows the bought hero's sprite in the scene.
            game.Run("click Card(Clone)/ConfirmBtn", "click CloseBtn");
            Assert.Contains("hero_1001 sprite=heros_1001", game.Screen());
        }

        [Fact]
        public void EquipmentUnlockLevelUpBuyMaxAndSortOrders()
        {
            var game = GameBoot.NewGame();
            Own(game, 1001, 10);
            Own(game, 1002);
            // Activating 2002 and 2003 leaves Wooden Sword (2001) as the only unbought equipment,
            // so it heads the list.
            game.Data.ActiveUpgrade(Upgrade(2002));
            game.Data.ActiveUpgrade(Upgrade(2003));
            game.Data.brainsInBank = 1000;
            game.Run("click EquipBtn");
            // Unlockable (not yet bought) entries come first: Wooden Sword 2001.
            var first = Items<UpgradeItem>(game)[0];
            Assert.Equal("Wooden Sword", first.itemName.text);
            // An unbought item shows its base price, 50. Bought levels then cost a tenth of that
            // times 1.15 per level: level 1 to 2 costs 5.75, and level 2 to 3 costs 6.61.
            Assert.Equal(50, first.price);

            game.Run("click EquipItem(Clone)/BuyBtn");
            Assert.Equal(1, game.Data.upgradesActived[2001]);
            game.Run("click EquipItem(Clone)/BuyBtn", "click EquipItem(Clone)/BuyBtn");
            Assert.Equal(3, game.Data.upgradesActived[2001]);
            Assert.Contains("EquipItem(Clone)/BuyMaxBtn/Cost text=\"Max\"", game.Screen());

            game.Data.brainsInBank = 30;
            game.Run("click BuyMaxBtn");
            // Levels 3, 4 and 5 cost 7.60 + 8.75 + 10.06 = 26.41; level 6 (11.57) no longer fits.
            Assert.Equal(6, game.Data.upgradesActived[2001]);
            Assert.DoesNotContain("BuyMaxBtn", game.Screen());

            // Sort orders: key, key inverse, price ascending, price descending, then key again.
            var orders = new List<string>();
            for (var i = 0; i < 5; i++)
            {
                if (i > 0) game.Run("click SortBtn");
                orders.Add(string.Join(",", Items<UpgradeItem>(game).ConvertAll(x => x.itemName.text.Split(' ')[0])));
            }
            // Five presses cycle through four orders and wrap back to key order. Wooden Sword, at
            // level 6, is the cheapest of the three.
            Assert.Equal(new[] { "Wooden,Iron,Long", "Long,Iron,Wooden", "Wooden,Long,Iron", "Iron,Long,Wooden", "Wooden,Iron,Long" }, orders);
        }

        [Fact]
        public void SkillBoughtOnceRaisesClickValue()
        {
            var game = GameBoot.NewGame();
            game.Tap(15);
            game.Run("click SkillBtn");
            // 15 handmade brains unlock "Strong Arm" (10), but it costs 20.
            game.Run("click SkillItem(Clone)/BuyBtn");
            Assert.Contains("SkillItem(Clone)/BuyBtn is not interactable", game.Printed);

            // The button closes the panel so five more taps can raise the bank to 20.
            game.Run("click SkillBtn");
            game.Tap(5);
            game.Run("click SkillBtn", "click SkillItem(Clone)/BuyBtn");
            Assert.Equal(1, game.Data.upgradesActived[2101]);
            Assert.Equal(2, game.Data.brainsPerClick);
            // A skill is bought once, so its buy button disappears after the purchase.
            Assert.DoesNotContain("SkillItem(Clone)/BuyBtn", game.Screen());

            game.Run("click CloseBtn");
            game.Tap(1);
            Assert.Contains("ClickGold(Clone)/Text text=\"+2.00\"", game.Screen());
        }

        [Fact]
        public void RelicUnlockedEarlyAndBoughtDoublesIncome()
        {
            var game = GameBoot.NewGame();
            // Three Squires earn 3 per second, the income the relic later doubles.
            Own(game, 1001, 3);
            game.Data.token = 9;
            game.Run("click RelicBtn");
            // Unlocking the relic early costs 10 gems.
            Assert.Contains("RelicItem(Clone)/EarlyUnlock/Cost text=\"x10\"", game.Screen());
            // One token short: the locked icon does nothing.
            game.Run("click RelicItem(Clone)/Icon");
            Assert.False(game.Data.relics.ContainsKey(5001));
            Assert.Equal(9, game.Data.token);

            game.Data.token = 20;
            game.Run("click RelicItem(Clone)/Icon");
            Assert.Equal(10, game.Data.token);
            // The early unlock takes 10 gems and records the relic at level 0, which is unlocked
            // but not yet bought.
            Assert.Equal(0, game.Data.relics[5001]);
            Assert.Contains("RelicItem(Clone)/BuyBtn/Price text=\"5\"", game.Screen());

            Assert.Equal(3, game.Data.brainsPerSecond);
            // Buying level 1 costs 5 gems and doubles income from 3 to 6.
            game.Run("click RelicItem(Clone)/BuyBtn");
            Assert.Equal(5, game.Data.token);
            Assert.Equal(1, game.Data.relics[5001]);
            Assert.Equal(6, game.Data.brainsPerSecond);
            Assert.Contains("CardRelic(Clone)/Face sprite=5001", game.Screen());
        }

        [Fact]
        public void RebirthResetsProgressAndMultipliesIncome()
        {
            var game = GameBoot.NewGame();
            foreach (var key in new[] { 1001, 1002, 1003, 1004 }) Own(game, key);
            game.Run("click HeroBtn");
            // With four heroes the fifth costs 8,000, and rebirth is not yet offered.
            Assert.Contains("HeroItem(Clone)/BuyBtn/Price text=\"8,000\"", game.Screen());
            Assert.DoesNotContain("RebornItem", game.Screen());
            game.Run("click HeroBtn");
            Own(game, 1005);
            // Rebirth appears once hero 1005 is owned and upgrade 2001 is active.
            game.Data.ActiveUpgrade(Upgrade(2001));
            game.Run("click HeroBtn", "click RebornItem(Clone)/BuyBtn");
            Assert.Contains("MessagePanel(Clone)/Title text=\"Rebirth\"", game.Screen());
            // Cancelling the confirmation leaves the rebirth count at 0.
            game.Run("click MessagePanel(Clone)/CancelBtn", "wait 0.2");
            Assert.Equal(0, game.Data.rebornTimes);

            // Confirming clears heroes, upgrades and bank and raises the income multiplier to 2.
            // It also unlocks achievement 3051 and reports 100 to the rebirth board.
            game.Run("click HeroBtn", "click RebornItem(Clone)/BuyBtn", "click MessagePanel(Clone)/ConfirmBtn", "wait 0.2");
            var data = game.Data;
            Assert.Equal(1, data.rebornTimes);
            Assert.Equal(0, data.buildingsOwned);
            Assert.All(data.buildings.Values, n => Assert.Equal(0, n));
            Assert.Empty(data.upgradesActived);
            Assert.Equal(0, data.brainsInBank);
            Assert.Equal(2, data.GetMultiplier());
            Assert.True(data.achievementsUnlocked.ContainsKey(3051));
            Assert.Contains("achievement unlocked: achievement_3051", game.Printed);
            Assert.Equal(100, GooglePlayManager.Instance.GetLeaderBoard(AccountManager.leaderboard_rebirth)
                .GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);

            // One Squire after a rebirth earns 1 × 2 = 2 per second.
            Own(game, 1001);
            Assert.Equal(2, data.brainsPerSecond);
        }

        [Fact]
        public void Rules_UpgradeUnlockConditions()
        {
            var game = GameBoot.NewGame();
            var data = game.Data;
            // `unlocked` reads the unlock table directly. `tick` runs one short frame in which
            // unlock conditions are checked again.
            Func<int, bool> unlocked = key => data.upgradesUnlocked.ContainsKey(key);
            Action tick = () => game.Run("wait 0.05");

            // By achievements (2106: 3 unlocked), brains this run (2108: 5000), handmade (2101: 10).
            data.achievementsUnlocked[3001] = 1;
            data.achievementsUnlocked[3002] = 1;
            data.brainsThisAscension = 4999;
            data.handmadeBrainsThisAscension = 9.9;
            tick();
            Assert.False(unlocked(2106) || unlocked(2108) || unlocked(2101));
            data.achievementsUnlocked[3003] = 1;
            data.brainsThisAscension = 5000;
            data.handmadeBrainsThisAscension = 100;
            tick();
            Assert.True(unlocked(2106) && unlocked(2108) && unlocked(2101));
            // By a previous upgrade (2102: 2101 bought, 100 handmade).
            Assert.False(unlocked(2102));
            // Activating 2101 unlocks 2102 at once, without waiting for a frame.
            data.ActiveUpgrade(Upgrade(2101));
            Assert.True(unlocked(2102));

            // By building count (2002: 10 of 1001), two buildings (2104: 10 of 1001, 5 of 1002),
            // total buildings (2105: 10 owned), every building (2107: one of each).
            Own(game, 1002);
            Own(game, 1001, 9);
            Assert.True(unlocked(2105) && unlocked(2103));
            Assert.False(unlocked(2002));
            Own(game, 1001);
            Assert.True(unlocked(2002));
            // 2104 also needs five heroes of 1002, but only one is owned so far.
            Assert.False(unlocked(2104));
            Own(game, 1002, 4);
            Assert.True(unlocked(2104));
            Own(game, 1003);
            Own(game, 1004);
            // 2107 needs one of every hero, so it waits for 1005.
            Assert.False(unlocked(2107));
            Own(game, 1005);
            Assert.True(unlocked(2107));
        }

        [Fact]
        public void Rules_BuyMaxBuysWhatTheBankPaysToTheExactBoundary()
        {
            var game = GameBoot.NewGame();
            var data = game.Data;
            Own(game, 1001);
            // One rebirth doubles every price through the factor (rebornTimes + 1).
            data.rebornTimes = 1;
            var proto = Upgrade(2001);
            // Mirrors the store price for going from level `lv` to the next. For this item that is
            // 5 × 1.15^lv × 2, so level 2 costs 13.225. Because the bank is set to an exact sum,
            // any difference between this formula and the store's price would change the count
            // bought.
            Func<int, double> levelPrice = lv => proto.basePrice * 0.1f * Math.Pow(1.15, lv) * (data.rebornTimes + 1);
            data.brainsInBank = 1000;
            // Two buys take the item from unbought to level 1 and then to level 2.
            game.Run("click EquipBtn", "click EquipItem(Clone)/BuyBtn", "click EquipItem(Clone)/BuyBtn");
            Assert.Equal(2, data.upgradesActived[2001]);

            // The bank holds exactly levels 2, 3 and 4.
            double sum = 0;
            for (var lv = 2; lv <= 4; lv++) sum += levelPrice(lv);
            // The bank is exactly the price of levels 2, 3 and 4, so buy max ends at level 5 and
            // leaves nothing.
            data.brainsInBank = sum;
            game.Run("click BuyMaxBtn");
            Assert.Equal(5, data.upgradesActived[2001]);

            data.brainsInBank = 1000;
            game.Run("wait 0.05", "click EquipItem(Clone)/BuyBtn");
            Assert.Equal(6, data.upgradesActived[2001]);
            // A hair short of levels 6 and 7: only level 6 is bought.
            data.brainsInBank = levelPrice(6) + levelPrice(7) - 1e-6;
            game.Run("click BuyMaxBtn");
            Assert.Equal(7, data.upgradesActived[2001]);
        }

        [Fact]
        public void Rules_BestValueFlagCountIsTruncated()
        {
            var game = GameBoot.NewGame();
            Own(game, 1001, 10);
            Own(game, 1002);
            Own(game, 1003);
            // Lists the names of store items whose best-value flag is showing.
            Func<List<string>> flagged = () => Items<StoreItem>(game)
                .FindAll(x => x.costEffectiveFlag.gameObject.activeSelf).ConvertAll(x => x.itemName.text);
            // Three owned heroes: 3 x 0.25 truncates to none.
            game.Run("click HeroBtn");
            Assert.Empty(flagged());
            // The button closes the panel before more heroes are added, so reopening it lists them
            // fresh.
            game.Run("click HeroBtn");
            // Four owned: one, the lowest price per brain (Archer 115/5 before Squire 60.7/1,
            // Mage 575/20, Paladin 2300/80).
            Own(game, 1004);
            game.Run("click HeroBtn");
            Assert.Equal(new[] { "Archer" }, flagged());
            Assert.Contains("HeroItem(Clone)/Best sprite=flag_best", game.Screen());
            // Five owned: 1.25 still truncates to one.
            game.Run("click HeroBtn");
            Own(game, 1005);
            game.Run("click HeroBtn");
            Assert.Equal(new[] { "Archer" }, flagged());
        }

        [Fact]
        public void Rules_PricesGrowByLevelAndRebirths()
        {
            var game = GameBoot.NewGame();
            var data = game.Data;
            // Two rebirths multiply every price by 3.
            data.rebornTimes = 2;
            Own(game, 1001);
            Own(game, 1002, 3);
            data.ActiveUpgrade(Upgrade(2001), 4);
            game.Run("click HeroBtn");
            var heroes = Items<StoreItem>(game);
            // The price grows 1.15 times per hero owned: one Squire gives 15 × 1.15 × 3, three
            // heroes of 1002 give 100 × 1.15³ × 3, and the unowned 1003 gives 500 × 3.
            Assert.Equal(15 * 1.15 * 3, heroes[0].price, 1e-6);
            Assert.Equal(100 * Math.Pow(1.15, 3) * 3, heroes[1].price, 1e-6);
            Assert.Equal(500 * 3, heroes[2].price, 1e-6);

            game.Run("click EquipBtn");
            var equips = Items<UpgradeItem>(game);
            // Unlockable 2003 at its base price, then 2001 at level 4.
            Assert.Equal(300 * 3, equips[0].price, 1e-6);
            // 2001 at level 4 costs 5 × 1.15⁴ × 3 ≈ 26.24; the looser tolerance allows for the
            // float tenth in the price.
            Assert.Equal(50 * 0.1 * Math.Pow(1.15, 4) * 3, equips[1].price, 1e-4);

            game.Run("click SkillBtn");
            // The first skill is unbought, so it shows its base price times 3.
            Assert.Equal(1000 * 3, Items<UpgradeItem>(game)[0].price, 1e-6);
        }
    }
}

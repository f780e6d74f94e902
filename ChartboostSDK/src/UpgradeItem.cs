/*
 * Drives one row of the upgrade shop. The row shows a localized name, description and price, plus
 * the bps gain a purchase would give, and it handles buying. Init sorts upgrades into two kinds.
 * An equip upgrade is tied to exactly one building and can be bought again and again at a price
 * that grows 15% per level. A skill is bought once and then shows one of two active badges.
 * OnBuySuccess and OnBuyMax apply purchases through PlayerData, then broadcast Refresh to every
 * row under the same parent so that prices and gains follow the new state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameKit.Base;
using System;

public class UpgradeItem : ContentItemGoods
{
	/// <summary>
	/// Shared by all rows: holds the key of the last upgrade bought. Buying the same key twice in a
	/// row reveals levelUpMore. It starts at 0, so a first purchase of any other key only records
	/// that key.
	/// </summary>
	private static int lastUpgradeKey = 0 ;
	public Image hero;
	/// <summary>
	/// Active badges for skills; InitSkill shows at most one of them, picked by
	/// PlayerData.useHorde.
	/// </summary>
	public Image actived_h ;
	public Image actived_a ;
	public Text buyText;
	public Text nextLevelText;
	public Button levelUpMore;
	public Text levelUpMoreText;
	public Text levelUpMoreCost;
	/// <summary>
	/// Set by Init from the proto passed in; every other method reads it, so Init must run first.
	/// </summary>
	UpgradeProto upgradeProto;
	/// <summary>
	/// Comparison for List.Sort: ascending base price, with ties broken by ascending id. Example:
	/// base prices 100 and 50 give 1, so the 50 upgrade sorts first.
	/// </summary>
	public static int SortWithPrice (UpgradeProto a, UpgradeProto b)
	{
		if (a.basePrice != b.basePrice) {
			if (a.basePrice < b.basePrice)
				return -1;
			else
				return 1;
		} else {
			return a.id - b.id;
		}
	}
	/// <summary>
	/// Orders by basePrice × 1.15^level, ascending, with ties broken by id. Example: base 100 at
	/// level 2 gives about 132.25, which sorts after base 120 at level 0. Each compared key must be
	/// present in upgradesActived.
	/// </summary>
	public static int SortWithFinalPrice (UpgradeProto a, UpgradeProto b)
	{
		int actived_a = PlayerData.Instance.upgradesActived [a.key];
		int actived_b = PlayerData.Instance.upgradesActived [b.key];
		double price_a = a.basePrice * System.Math.Pow (1.15f, actived_a);
		double price_b = b.basePrice * System.Math.Pow (1.15f, actived_b);
		if (price_a != price_b) {
			if (price_a < price_b)
				return -1;
			else
				return 1;
		} else {
			return a.id - b.id;
		}
	}
	/// <summary>
	/// Uses the same price as SortWithFinalPrice but sorts it descending; equal prices still fall
	/// back to ascending id.
	/// </summary>
	public static int SortWithFinalPriceHigher (UpgradeProto a, UpgradeProto b)
	{
		int actived_a = PlayerData.Instance.upgradesActived [a.key];
		int actived_b = PlayerData.Instance.upgradesActived [b.key];
		double price_a = a.basePrice * System.Math.Pow (1.15f, actived_a);
		double price_b = b.basePrice * System.Math.Pow (1.15f, actived_b);
		if (price_a != price_b) {
			if (price_a < price_b)
				return 1;
			else
				return -1;
		} else {
			return a.id - b.id;
		}
	}
	public override void Init (ProtoFace proto)
	{
		base.Init (proto);

		upgradeProto = proto as UpgradeProto;
		this.icon.sprite = ResourceManager.GetSprite (upgradeProto.icon);
		Dictionary<int,ProtoFace> protoTable = ExcelReader.GetTable ("BuildingProto");
		// Takes the equip path only when effect1 equals unlockByBuild1, unlockByBuild2 is 0 and
		// that building exists in BuildingProto. All other upgrades take the skill path.
		if (protoTable.ContainsKey (upgradeProto.unlockByBuild1) && upgradeProto.effect1 == upgradeProto.unlockByBuild1
			&& upgradeProto.unlockByBuild2 == 0) {
			BuildingProto bProto = protoTable [upgradeProto.unlockByBuild1] as BuildingProto;
			hero.sprite = ResourceManager.GetSprite (bProto.icon);
			hero.SetNativeSize ();
			InitEquip (bProto);
		} else {
			InitSkill ();
		}
	}
	/// <summary>
	/// Once unlocked, the next level costs basePrice × 0.1 × 1.15^level × (rebornTimes + 1).
	/// Example: base 1000 at level 2 with one rebirth gives 1000 × 0.1 × 1.3225 × 2 ≈ 264.5. Before
	/// unlocking, the price is basePrice × (rebornTimes + 1) and the shown gain is simulated.
	/// </summary>
	void InitEquip (BuildingProto bProto)
	{
		bool unlock = PlayerData.Instance.upgradesUnlocked [upgradeProto.key];
		if (unlock) {
			buyBtn.image.sprite = ResourceManager.GetSprite ("button_1");
			nextLevelText.text = StringFormatEx.ToString (420001, PlayerData.language);
			buyText.text = StringFormatEx.ToString (420002, PlayerData.language);
			int actived = PlayerData.Instance.upgradesActived [upgradeProto.key];
			itemName.text = StringFormatEx.ToString (upgradeProto.name, PlayerData.language) + " " + string.Format (StringFormatEx.ToString (420000, PlayerData.language), actived);
			string heroName=string.Format(StringFormatEx.ToString(412001,PlayerData.language),StringFormatEx.ToString(bProto.name,PlayerData.language),actived.ToString());
			this.description.text = string.Format (StringFormatEx.ToString (upgradeProto.description, PlayerData.language),heroName);
			price = upgradeProto.basePrice * 0.1f * System.Math.Pow (1.15f, actived) * (PlayerData.Instance.rebornTimes +1);
			int count = PlayerData.Instance.buildings [bProto.key];
			double bpsBefore = PlayerData.Instance.GetBpsByBuildings (bProto.key);
			// Each level adds a gain of 1% of the building's present bps.
			amount = bpsBefore * 0.01;
		} else {
			buyBtn.image.sprite = ResourceManager.GetSprite ("button_0");
			itemName.text = StringFormatEx.ToString (upgradeProto.name, PlayerData.language);
			string heroName=string.Format(StringFormatEx.ToString(412001,PlayerData.language),StringFormatEx.ToString(bProto.name,PlayerData.language),1.ToString());
			this.description.text = string.Format (StringFormatEx.ToString (upgradeProto.description, PlayerData.language),heroName);
			nextLevelText.text = StringFormatEx.ToString (420051, PlayerData.language);
			buyText.text = StringFormatEx.ToString (420051, PlayerData.language);
			price = upgradeProto.basePrice * (PlayerData.Instance.rebornTimes +1);
			double bpsBefore = PlayerData.Instance.GetBpsByBuildings (bProto.key);
			int count = PlayerData.Instance.buildings [bProto.key];
			double bpsMul=PlayerData.Instance.bpsMul[bProto.key];
			double bpsPlus =PlayerData.Instance.bpsPlus [bProto.key];
			// Simulates the unlock on this building's multiplier and flat bonus. effectBy1 of 0
			// applies valueMul1 and valuePlus1 once. Above 1, they scale by this building's count;
			// below 0, by the count of all other buildings, where -effectBy1 names the building
			// left out. Exactly 1 changes nothing. Example: valueMul1 0.5 with 10 buildings under
			// effectBy1 2 multiplies bpsMul by 6.
			if (upgradeProto.effectBy1 == 0) {
				bpsMul *= (1.0f + upgradeProto.valueMul1);
				bpsPlus += upgradeProto.valuePlus1;
			} else if (upgradeProto.effectBy1 > 1) {
				bpsMul *= (1.0f + count * upgradeProto.valueMul1);
				bpsPlus += count * upgradeProto.valuePlus1;
			} else if (upgradeProto.effectBy1 < 0) {
				int countAll = 0;
				int this_proto_key =-upgradeProto.effectBy1;
				foreach(var tmp in PlayerData.Instance.buildings)
				{//只要別的建築的熟練度升級
					if(tmp.Key ==this_proto_key)
						continue;
					countAll+=tmp.Value;
				}
				bpsMul *= (1.0f + countAll * upgradeProto.valueMul1);
				bpsPlus += countAll * upgradeProto.valuePlus1;
			}
			// Projected bps for the building: (multiplier + flat bonus) × global multiplier ×
			// count.
			double bps=(bpsMul + bpsPlus) * PlayerData.Instance.GetMultiplier () * count ;
			double realAdd=bps*0.01;
			// realAdd starts at 1% of the projected bps and gains another 1% per level of each
			// active equip upgrade tied to this building. Example: bps 200 and one such upgrade at
			// level 3 give 2 + 6 = 8. The shown amount is the projected total minus the current
			// bps.
			foreach(var tmp  in PlayerData.Instance.upgradesActived)
			{
				UpgradeProto up=ExcelReader.Get<UpgradeProto>("UpgradeProto",tmp.Key);
				if(up.unlockByBuild1 ==bProto.key && PlayerData.Instance.buildings.ContainsKey(up.unlockByBuild1) && up.unlockByBuild1==up.effect1 && up.unlockByBuild2==0)
				{
					realAdd+=bps*tmp.Value*0.01;
				}
			}
			amount =bps+ realAdd- bpsBefore;
		}
		// OnBuySuccess is what reveals the buy-max button.
		this.levelUpMore.gameObject.SetActive (false);

	}

	/// <summary>
	/// Once unlocked, a skill hides its buy button and shows a badge. Until then it costs basePrice
	/// × (rebornTimes + 1); for example, base 500 after two rebirths costs 1500.
	/// </summary>
	void InitSkill ()
	{
		itemName.text = StringFormatEx.ToString (upgradeProto.name, PlayerData.language);
		this.description.text = StringFormatEx.ToString (upgradeProto.description, PlayerData.language);
		bool unlock = PlayerData.Instance.upgradesUnlocked [upgradeProto.key];
		if (unlock) {
			buyBtn.gameObject.SetActive (false);
			if (PlayerData.Instance.useHorde) {
				actived_a.gameObject.SetActive(false);
				actived_h.gameObject.SetActive (true);
			} else {
				actived_a.gameObject.SetActive(true);
				actived_h.gameObject.SetActive (false);
			}
		} else {
			buyBtn.gameObject.SetActive (true);
			actived_a.gameObject.SetActive(false);
			actived_h.gameObject.SetActive (false);
			price = upgradeProto.basePrice  * (PlayerData.Instance.rebornTimes + 1);
		}
	}

	/// <summary>
	/// Invoked by name through BroadcastMessage from OnBuySuccess and OnBuyMax, so renaming it
	/// stops those updates without an error. It recomputes price and gain the way InitEquip does,
	/// without touching sprites or button texts, then has the main panel recompute its
	/// cost-effective items.
	/// </summary>
	void Refresh ()
	{
		// The flag is cleared here, before the panel recomputes cost-effective items at the end.
		ShowCostEffectiveFlag (false);
		Dictionary<int,ProtoFace> protoTable = ExcelReader.GetTable ("BuildingProto");
		// Skill items unlocked by no single building have nothing here to refresh.
		if (!protoTable.ContainsKey (upgradeProto.unlockByBuild1))
			return;
		BuildingProto bProto = protoTable [upgradeProto.unlockByBuild1] as BuildingProto;
		bool unlock = PlayerData.Instance.upgradesUnlocked [upgradeProto.key];
		if (unlock) {
			int actived = PlayerData.Instance.upgradesActived [upgradeProto.key];
			itemName.text = StringFormatEx.ToString (upgradeProto.name, PlayerData.language) + " " + string.Format (StringFormatEx.ToString (420000, PlayerData.language), actived);
			string heroName=string.Format(StringFormatEx.ToString(412001,PlayerData.language),StringFormatEx.ToString(bProto.name,PlayerData.language),actived.ToString());
			this.description.text = string.Format (StringFormatEx.ToString (upgradeProto.description, PlayerData.language),heroName);
			price = upgradeProto.basePrice * 0.1f * System.Math.Pow (1.15, actived) * (PlayerData.Instance.rebornTimes +1);
			amount = PlayerData.Instance.GetBpsByBuildings (bProto.key) * 0.01;
		} else {
			double bpsBefore = PlayerData.Instance.GetBpsByBuildings (bProto.key);
			int count = PlayerData.Instance.buildings [bProto.key];
			double bpsMul=PlayerData.Instance.bpsMul[bProto.key];
			double bpsPlus =PlayerData.Instance.bpsPlus [bProto.key];
			if (upgradeProto.effectBy1 == 0) {
				bpsMul *= (1.0f + upgradeProto.valueMul1);
				bpsPlus += upgradeProto.valuePlus1;
			} else if (upgradeProto.effectBy1 > 1) {
				bpsMul *= (1.0f + count * upgradeProto.valueMul1);
				bpsPlus += count * upgradeProto.valuePlus1;
			} else if (upgradeProto.effectBy1 < 0) {
				int countAll = 0;
				int this_proto_key =-upgradeProto.effectBy1;
				foreach(var tmp in PlayerData.Instance.buildings)
				{//只要別的建築的熟練度升級
					if(tmp.Key ==this_proto_key)
						continue;
					countAll+=tmp.Value;
				}
				bpsMul *= (1.0f + countAll * upgradeProto.valueMul1);
				bpsPlus += countAll * upgradeProto.valuePlus1;
			}
			double bps=(bpsMul + bpsPlus) * PlayerData.Instance.GetMultiplier () * count ;
			double realAdd=bps*0.01;
			foreach(var tmp  in PlayerData.Instance.upgradesActived)
			{
				UpgradeProto up=ExcelReader.Get<UpgradeProto>("UpgradeProto",tmp.Key);
				if(up.unlockByBuild1 ==bProto.key && PlayerData.Instance.buildings.ContainsKey(up.unlockByBuild1) && up.unlockByBuild1==up.effect1 && up.unlockByBuild2==0)
				{
					realAdd+=bps*tmp.Value*0.01;
				}
			}
			amount =bps+ realAdd- bpsBefore;

		}
		GameLogic.Instance<Main>().mainPanel.RefreshCostEffectiveItem (MainPanel.EquipCostEffectiveNum);
	}

	protected override void OnBuySuccess ()
	{
		base.OnBuySuccess ();
		// Read before ActiveUpgrade changes state: true means this purchase leveled an already
		// unlocked upgrade, false means it was the first unlock.
		bool unlockHolds=PlayerData.Instance.upgradesUnlocked[upgradeProto.key];
		PlayerData.Instance.ActiveUpgrade (upgradeProto);
		// A second consecutive purchase of the same key reveals levelUpMore, which AutoDisable
		// hides after a delay of 3. An existing AutoDisable is reset rather than a second one
		// being added.
		if (lastUpgradeKey != upgradeProto.key) {
			lastUpgradeKey=upgradeProto.key;
		} else {
			this.levelUpMore.gameObject.SetActive(true);
			AutoDisable autoDisable=this.levelUpMore.gameObject.GetComponent<AutoDisable>();
			if(autoDisable)
			{
				autoDisable.Reset();
			}else{
				autoDisable=this.levelUpMore.gameObject.AddComponent<AutoDisable>();
				autoDisable.delay=3;
			}
			// Listeners are cleared first so that repeated reveals never attach OnBuyMax more than
			// once.
			levelUpMore.onClick.RemoveAllListeners();
			levelUpMore.onClick.AddListener(OnBuyMax);
			levelUpMoreText.text=StringFormatEx.ToString(420002, PlayerData.language);
			levelUpMoreCost.text="Max";
		}
		// A level-up refreshes rows in place. A first unlock is logged to analytics instead, and
		// the main panel's UpdateUpgrade is called.
		if (unlockHolds) {
			transform.parent.BroadcastMessage ("Refresh");
		} else {
			AnalyticManager.Event("Unlock",upgradeProto.key);
			GameLogic.Instance<Main>().mainPanel.UpdateUpgrade ();
		}
	}

	/// <summary>
	/// Buys as many levels as brainsInBank covers, adding each next level's price until the next
	/// one would pass the balance. Example: with level prices 10, 11.5 and 13.225 and 25 in the
	/// bank, two levels are bought for 21.5. If no level is affordable, realPrice stays 0 and
	/// nothing is charged.
	/// </summary>
	void OnBuyMax ()
	{
		// The button is hidden and its handler removed before buying, so each reveal allows one
		// bulk purchase.
		levelUpMore.onClick.RemoveListener(OnBuyMax);
		levelUpMore.gameObject.SetActive (false);
		int activeTemp = PlayerData.Instance.upgradesActived [upgradeProto.key];
		double nextPrice = upgradeProto.basePrice * 0.1f * System.Math.Pow (1.15, activeTemp) * (PlayerData.Instance.rebornTimes + 1);
		double realPrice =0;
		while (realPrice+ nextPrice <= PlayerData.Instance.brainsInBank) {
			realPrice+=nextPrice;
			activeTemp +=1;
			nextPrice = upgradeProto.basePrice * 0.1f * System.Math.Pow (1.15, activeTemp) * (PlayerData.Instance.rebornTimes + 1);
		}
		if (realPrice <= PlayerData.Instance.brainsInBank && realPrice > 0) {
			PlayerData.Instance.brainsInBank-=realPrice;
			// activeTemp ends at the level reached, and that is the value ActiveUpgrade receives.
			PlayerData.Instance.ActiveUpgrade (upgradeProto, activeTemp);
			if(PlayerData.Instance.sfxOn &&soundEffect)
				AudioManager.Instance.PlaySoundEffect(soundEffect);
		}
		// Every row refreshes, even when nothing was bought.
		transform.parent.BroadcastMessage ("Refresh");
	}
}

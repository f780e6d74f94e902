/*
 * Fills a shop row for one hero building. Init branches on whether the player owns the hero at a
 * level above zero. An owned hero shows its level, price, output, equipment count and next upgrade
 * milestone. Otherwise the row shows a locked placeholder with base preview values. Init stores
 * the cast BuildingProto, which OnBuySuccess and ShowCard read later, so Init must run before
 * either of them. After a successful buy, the hero gains a level; on the first level it is
 * activated and its card is shown, and then the main panel's hero display is refreshed.
 */
using UnityEngine.UI;
using GameKit.Base;

public class StoreItem : ContentItemGoods
{
    public Text heroLv;
    public Text heroDps;
    public Text EquipNum;
    public Text NextLevelText;
    public Text LevelUpText;
    public Image NextUnlock;
    public Text NextUnlockLv;
    /// <summary>
    /// Set only in Init by casting the proto passed in; the purchase and card methods depend on it.
    /// </summary>
    BuildingProto buildingProto;
    public override void Init(ProtoFace proto)
    {
        base.Init(proto);
        buildingProto = proto as BuildingProto;
        var lv = 0;
        // The ContainsKey test comes first so the indexer is only reached for keys present in
        // buildings; a key stored with level 0 still counts as locked.
        if (Singleton<PlayerData>.Instance.buildings.ContainsKey(proto.key) && Singleton<PlayerData>.Instance.buildings[proto.key] > 0)
        {
            itemName.text = StringFormatEx.ToString(buildingProto.name, PlayerData.language);
            icon.sprite = ResourceManager.GetSprite(buildingProto.icon);
            icon.SetNativeSize();
            icon.GetComponent<Button>().interactable = true;
            buyBtn.image.sprite = ResourceManager.GetSprite("button_1");
            lv = Singleton<PlayerData>.Instance.buildings[proto.key];
            heroLv.text = string.Format(StringFormatEx.ToString(420000, PlayerData.language), lv);
            // Price grows 15% per level and scales with rebirths: baseCost 100 at level 2 with one
            // rebirth gives 100*1.3225*2 = 264.5.
            price = buildingProto.baseCost * System.Math.Pow(1.15, lv) * (Singleton<PlayerData>.Instance.rebornTimes + 1);

            var bps = Singleton<PlayerData>.Instance.GetBpsByEachBuilding(proto.key);

            // Shows total DPS as level times per-level output; amount keeps the per-level value.
            heroDps.text = StringFormatEx.ToString(lv * bps, 2);
            amount = bps;
            // Assumes every building key has an entry in equipments; a missing key throws.
            var equips = Singleton<PlayerData>.Instance.equipments[buildingProto.key];
            // Counts this hero's equipments whose key appears in upgradesActived, so 2 active out
            // of 5 shows "2/5".
            var cnt = 0;
            for (int i = 0; i < equips.Count; i++)
            {
                if (Singleton<PlayerData>.Instance.upgradesActived.ContainsKey(equips[i].key))
                    cnt++;
            }

            EquipNum.text = string.Format("{0}/{1}", cnt, equips.Count);
            NextLevelText.text = StringFormatEx.ToString(420001, PlayerData.language);
            LevelUpText.text = StringFormatEx.ToString(420002, PlayerData.language);

            // Picks the not-yet-unlocked upgrade that is unlocked by and affects only this hero
            // with the lowest required level, shown as the next milestone.
            UpgradeProto aimProto = null;
            var dt = ExcelReader.GetTable("UpgradeProto");
            var it = dt.GetEnumerator();
            while (it.MoveNext())
            {
                // Upgrades that are already unlocked are skipped, so the milestone only ever
                // points ahead.
                if (Singleton<PlayerData>.Instance.upgradesUnlocked.ContainsKey(it.Current.Key))
                {
                    continue;
                }

                var up = it.Current.Value as UpgradeProto;
                if (up.unlockByBuild1 == proto.key && up.effect1 == proto.key && up.unlockByBuild2 == 0)
                {
                    if (aimProto == null)
                    {
                        aimProto = up;
                    }
                    else
                    {
                        // The comparison is strict, so on a tie the earliest entry in table order
                        // is kept; needs of 25, 10, 10 keep the first 10.
                        if (up.quantityNeed1 < aimProto.quantityNeed1)
                        {
                            aimProto = up;
                        }
                    }
                }
            }
            // When every matching upgrade is already unlocked, or none exists, the milestone icon
            // is hidden.
            if (aimProto != null)
            {
                NextUnlock.gameObject.SetActive(true);
                NextUnlock.sprite = ResourceManager.GetSprite(aimProto.icon);
                NextUnlockLv.text = string.Format(StringFormatEx.ToString(420099, PlayerData.language), aimProto.quantityNeed1.ToString());
            }
            else
            {
                NextUnlock.gameObject.SetActive(false);
            }
        }
        else
        {
            // The locked row hides the name and disables the icon button, so the card cannot be
            // opened for a hero the player does not own.
            itemName.text = "???";
            icon.sprite = ResourceManager.GetSprite("heros_lock");
            icon.SetNativeSize();
            icon.GetComponent<Button>().interactable = false;
            buyBtn.image.sprite = ResourceManager.GetSprite("button_0");
            heroLv.text = StringFormatEx.ToString(420033, PlayerData.language);
            // lv is still 0 here, so the price is baseCost times (rebirths + 1).
            price = buildingProto.baseCost * System.Math.Pow(1.15, lv) * (Singleton<PlayerData>.Instance.rebornTimes + 1);

            // Unowned heroes preview base output times the global multiplier rather than the
            // per-building value.
            var bps = buildingProto.baseBps * Singleton<PlayerData>.Instance.GetMultiplier();

            heroDps.text = "0";
            amount = bps;

            // The table lookup still runs for locked heroes, so the "0/N" total is shown even
            // before any are owned.
            var equips = Singleton<PlayerData>.Instance.equipments[buildingProto.key];

            EquipNum.text = string.Format("{0}/{1}", 0, equips.Count);

            NextLevelText.text = StringFormatEx.ToString(420034, PlayerData.language);
            LevelUpText.text = StringFormatEx.ToString(420034, PlayerData.language);

            NextUnlock.gameObject.SetActive(false);

            // Only the locked branch calls this, so the flag is only raised for heroes not yet
            // owned.
            ShowNewFlag(true);
        }
    }

    protected override void OnBuySuccess()
    {
        base.OnBuySuccess();

        // The level is added before the check below, so the check reads the level after this
        // purchase.
        Singleton<PlayerData>.Instance.AddBuilding(buildingProto);
        // A level of 1 after the purchase means this was the first buy, which activates the hero
        // and shows its card once.
        if (Singleton<PlayerData>.Instance.buildings[buildingProto.key] == 1)
        {
            // The hero is activated before its card is shown and the unlock event is logged.
            GameLogic.Instance<Main>().ActiveHero(buildingProto);
            ShowCard();
            AnalyticManager.Event("Unlock", buildingProto.key);
        }

        ///更新英雄信息
        GameLogic.Instance<Main>().mainPanel.UpdateHero();
        
    }
    
    public void ShowCard()
    {
        // The atlas named after the building key is loaded first, so that the sprite with the same
        // key can be found in it.
        ResourceManager.LoadAtlas(buildingProto.key.ToString());
        var sp = ResourceManager.GetSprite(buildingProto.key.ToString());
        UnityEngine.Color col = UnityEngine.Color.white;
        // Reads the level through the indexer, so ShowCard expects the hero to already be in
        // buildings.
        var lv = Singleton<PlayerData>.Instance.buildings[buildingProto.key];
        // Card colour tiers by level: 100 green, 250 blue, 500 magenta, 1000 orange; below 100
        // stays white.
        if (lv >= 1000)
        {
            col = new UnityEngine.Color32(255, 128, 0, 255);
        }
        else if (lv >= 500)
        {
            col = new UnityEngine.Color32(255, 0, 255, 255);
        }
        else if (lv >= 250)
        {
            col = new UnityEngine.Color32(0, 0, 255, 255);
        }
        else if (lv >= 100)
        {
            col = new UnityEngine.Color32(0, 255, 0, 255);
        }
        // The card text is the hero's localized description with a second localized string
        // appended.
        var desc = StringFormatEx.ToString(buildingProto.description, PlayerData.language) + StringFormatEx.ToString(420133, PlayerData.language);

        CardShow.Create(sp, StringFormatEx.ToString(buildingProto.name, PlayerData.language), col, desc);
    }
}

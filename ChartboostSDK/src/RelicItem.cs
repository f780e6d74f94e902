/*
 * Shows one relic in a list in one of three states, driven by the player's relics dictionary. When
 * the key is absent, the relic is locked and shown as "???" with an early-unlock token cost. When
 * the value is not 1, it is unlocked but not active and can be bought for its price. When the
 * value is 1, it is active and the buy button is hidden. ShowCard either shows the relic card or,
 * while the relic is locked, spends tokens to unlock it early, and Unlock and Active move the view
 * between states without a fresh Init.
 */
using UnityEngine.UI;
using GameKit.Base;

public class RelicItem : ContentItemGoods
{
    public Text levelupText;
    public Image actived;
    public Image earlyUnlock;
    public Text earlyUnlockCost;

    RelicProto relicProto;
    public override void Init(ProtoFace proto)
    {
        base.Init(proto);
        relicProto = proto as RelicProto;
        if (Singleton<PlayerData>.Instance.relics.ContainsKey(proto.key))
        {
            earlyUnlock.gameObject.SetActive(false);
            itemName.text = StringFormatEx.ToString(relicProto.name, PlayerData.language);
            description.text = string.Format(StringFormatEx.ToString(420094, PlayerData.language), StringFormatEx.ToString(relicProto.desc, PlayerData.language));
            icon.sprite = ResourceManager.GetSprite(relicProto.icon);
            icon.SetNativeSize();
            // A stored value of 1 marks the relic as active, and any other stored value means it
            // is unlocked but not yet bought.
            if (Singleton<PlayerData>.Instance.relics[proto.key] == 1)
            {
                buyBtn.gameObject.SetActive(false);
                icon.GetComponent<Button>().interactable = true;
                actived.gameObject.SetActive(true);

            }
            else
            {
                buyBtn.gameObject.SetActive(true);
                levelupText.text = StringFormatEx.ToString(420051, PlayerData.language);
                icon.GetComponent<Button>().interactable = false;
                actived.gameObject.SetActive(false);
                // The buy price is set only in this unlocked state. The locked and active states
                // hide the buy button instead.
                buyBtn.image.sprite = ResourceManager.GetSprite("button_0");
                price = relicProto.price;
                ShowNewFlag(true);
            }
        }
        else
        {
            // Ten tokens per boss level still missing, counting the target level itself. For
            // example, unlock 20 at bossLv 15 gives (20 - 15 + 1) * 10 = 60.
            var need = (relicProto.unlock - Singleton<PlayerData>.Instance.bossLv + 1) * 10;
            buyBtn.gameObject.SetActive(false);
            itemName.text = "???";
            description.text = string.Format(StringFormatEx.ToString(420095, PlayerData.language),  relicProto.unlock, Singleton<PlayerData>.Instance.bossLv, need);
            icon.sprite = ResourceManager.GetSprite("lock");
            icon.SetNativeSize();
            icon.GetComponent<Button>().interactable = true;
            actived.gameObject.SetActive(false);
            earlyUnlock.gameObject.SetActive(true);
            earlyUnlockCost.text = string.Format("x{0}", need);
        }
    }

    /// <summary>
    /// After the base purchase succeeds, marks the relic active in player data, switches the view
    /// to the active state, shows its card and logs an analytics event keyed by the relic key.
    /// </summary>
    protected override void OnBuySuccess()
    {
        base.OnBuySuccess();
        Singleton<PlayerData>.Instance.ActiveRelic(relicProto);
        Active();
        ShowCard();
        AnalyticManager.Event("Unlock", relicProto.key);
    }

    void Active()
    {
        ShowNewFlag(false);
        buyBtn.gameObject.SetActive(false);
        icon.GetComponent<Button>().interactable = true;
        actived.gameObject.SetActive(true);
    }

    /// <summary>
    /// Repeats the unlocked-but-inactive branch of Init, so the item shows its real name, icon and
    /// price straight after an early unlock without being rebuilt.
    /// </summary>
    void Unlock()
    {
        earlyUnlock.gameObject.SetActive(false);
        itemName.text = StringFormatEx.ToString(relicProto.name, PlayerData.language);
        description.text = string.Format(StringFormatEx.ToString(420094, PlayerData.language), StringFormatEx.ToString(relicProto.desc, PlayerData.language));
        icon.sprite = ResourceManager.GetSprite(relicProto.icon);
        icon.SetNativeSize();
        icon.GetComponent<Button>().interactable = false;
        buyBtn.gameObject.SetActive(true);
        levelupText.text = StringFormatEx.ToString(420051, PlayerData.language);
        actived.gameObject.SetActive(false);
        buyBtn.image.sprite = ResourceManager.GetSprite("button_0");
        price = relicProto.price;
        ShowNewFlag(true);
    }

    public void ShowCard()
    {
        if (Singleton<PlayerData>.Instance.relics.ContainsKey(relicProto.key))
        {
            // The card sprite is named after the relic key, so its atlas is loaded before the
            // sprite lookup.
            ResourceManager.LoadAtlas(relicProto.key.ToString());
            var sp = ResourceManager.GetSprite(relicProto.key.ToString());
            var desc = StringFormatEx.ToString(relicProto.desc, PlayerData.language) + StringFormatEx.ToString(420133, PlayerData.language);
            CardShow.CreateRelic(sp, StringFormatEx.ToString(relicProto.name, PlayerData.language), desc);
        }
        else
        {
            // Uses the same cost formula as Init, so the shown "x{need}" matches what is charged.
            // With too few tokens, nothing happens.
            var need = (relicProto.unlock - Singleton<PlayerData>.Instance.bossLv + 1) * 10;
            if (Singleton<PlayerData>.Instance.token >= need)
            {
                // Tokens are taken before UnlockRelic records the relic, and then Unlock refreshes
                // this item's view.
                Singleton<PlayerData>.Instance.token -= need ;
                Singleton<PlayerData>.Instance.UnlockRelic(relicProto);
                Unlock();
            }
        }
    }
}

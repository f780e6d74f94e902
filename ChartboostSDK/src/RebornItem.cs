/*
 * Shows the reborn offer in the shop list, with its name and a description built from the current
 * reborn count. Buying stays disabled until every building in the building table is owned. A
 * purchase runs the base buy logic and then asks the player data to reborn.
 */
using UnityEngine.UI;
using GameKit.Base;

public class RebornItem : ContentItemGoods
{
    public override void Init(ProtoFace proto)
    {
        base.Init(proto);
        priceLabel.text = itemName.text = StringFormatEx.ToString(420129, PlayerData.language);
        description.text = string.Format(StringFormatEx.ToString(420130, PlayerData.language), Singleton<PlayerData>.Instance.rebornTimes, 100 * Singleton<PlayerData>.Instance.rebornTimes);

        var dic = ExcelReader.GetTable("BuildingProto");
        var it = Singleton<PlayerData>.Instance.buildings.GetEnumerator();
        var cnt = 0;
        // Counts owned buildings in enumeration order and stops at the first one with a zero
        // count. So with 10 table rows and buildings 1–9 owned but building 10 at 0, cnt is 9 and
        // the button is disabled.
        while (it.MoveNext())
        {
            if (it.Current.Value > 0)
            {
                cnt ++;
            }
            else
            {
                break;
            }
        }
        if (cnt < dic.Count)
        {
            buyBtn.interactable = false;
        }
    }

    protected override void OnBuy()
    {
        base.OnBuy();
        Singleton<PlayerData>.Instance.RebornRequest();
    }
}

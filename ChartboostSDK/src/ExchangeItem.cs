/*
 * Shop entry that sells gold worth some hours of current production. Init sets the amount from the
 * production rate and the price from the proto. A successful purchase credits the gold, shows a
 * reward message with the amount and logs a Buy analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class ExchangeItem : ContentItemGoods
{
	private ExchangeProto exchangeProto;
	
	public override void Init(ProtoFace proto)
	{
		base.Init(proto);
		this.exchangeProto = proto as ExchangeProto;

		this.itemName.text = string.Format(this.exchangeProto.name.ToString(PlayerData.language), this.exchangeProto.amount);
		this.description.text = string.Format(this.exchangeProto.desc.ToString(PlayerData.language), this.exchangeProto.amount);
		// The amount is brainsPerSecond × 3600 × the proto's hours; for example, 2 per second with
		// 3 hours gives 21,600.
		this.amount = PlayerData.Instance.brainsPerSecond * 3600 * this.exchangeProto.amount;
		this.price = this.exchangeProto.price;
	}

	protected override void OnBuySuccess()
	{
		base.OnBuySuccess();
		PlayerData.Instance.AddBrains(this.amount, false);
		
		MessagePanel.Reward(this.itemName.text,
		                    string.Empty,
		                    string.Format(420072.ToString(PlayerData.language), this.amount.ToString(2)),
		                    420066.ToString(PlayerData.language),
		                    string.Empty,
		                    6f,
		                    null,
		                    string.Empty);
		
		// 分析
		AnalyticManager.Event("Buy", this.exchangeProto.key);
	}
}

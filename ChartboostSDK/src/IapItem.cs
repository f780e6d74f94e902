/*
 * In-app purchase entry. Init reads the title, description and localized price from the store
 * inventory by productId. OnBuy runs the base sound and balance logic, then asks PaymentManager to
 * buy the product.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class IapItem : ContentItemGoods
{
	private IapProto iapProto;

	public override void Init(ProtoFace proto)
	{
		base.Init(proto);
		this.iapProto = proto as IapProto;

		this.icon.sprite = ResourceManager.GetSprite(this.iapProto.icon);
		GoogleProductTemplate goodsDetail = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(this.iapProto.productId);
		this.itemName.text = goodsDetail.Title;
		this.description.text = goodsDetail.Description;
		this.priceLabel.text = goodsDetail.LocalizedPrice;
	}

	protected override void OnBuy()
	{
		base.OnBuy();
		Singleton<PaymentManager>.Instance.buyItem(this.iapProto.productId);
	}
}

/*
 * Shop entry paid in gold (brainsInBank) or tokens. Init wires the buy button to OnBuy, the price
 * and amount setters keep the labels and unit price current, and Update enables the button only
 * while the balance covers the price. OnBuy deducts the cost, floats a "-N" label and calls
 * OnBuySuccess, which subclasses override to deliver the goods. OnDisable removes the button
 * listeners so a later Init does not stack a second one.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class ContentItemGoods : ContentItemBase
{
	public Button buyBtn;
	public Text priceLabel;
	public Text amountLabel;
	public Image costEffectiveFlag;
	public AudioClip soundEffect;
	public PriceType priceType;

	private double mPrice;
	private double mAmount;
	private double mUnitPrice;

	/// <summary>
	/// Items with equal prices compare equal.
	/// </summary>
	public static int SortWithPrice(ContentItemGoods a, ContentItemGoods b)
	{
		if (a.mPrice < b.mPrice)
		{
			return -1;
		}
		return a.mPrice > b.mPrice ? 1 : 0;
	}

	/// <summary>
	/// Unit price is price divided by amount, e.g. a price of 500 for an amount of 10 gives 50; it
	/// stays 0 until a non-zero amount is set.
	/// </summary>
	public static int SortWithUnitPrice(ContentItemGoods a, ContentItemGoods b)
	{
		if (a.mUnitPrice < b.mUnitPrice)
		{
			return -1;
		}
		return a.mUnitPrice > b.mUnitPrice ? 1 : 0;
	}

	protected virtual void OnDisable()
	{
		if (this.buyBtn)
		{
			this.buyBtn.onClick.RemoveAllListeners();
		}
	}

	protected virtual void Update()
	{
		switch (this.priceType)
		{
			case PriceType.Gold:
				this.buyBtn.interactable = this.price <= PlayerData.Instance.brainsInBank;
				if (this.price <= 0)
				{
					this.buyBtn.interactable = false;
				}
				break;

			case PriceType.Token:
				this.buyBtn.interactable = this.price <= PlayerData.Instance.token;
				break;

			default:
				break;
		}
	}

	protected virtual void OnBuy()
	{
		if (PlayerData.Instance.sfxOn && this.soundEffect)
		{
			Singleton<AudioManager>.Instance.PlaySoundEffect(this.soundEffect);
		}

		switch (this.priceType)
		{
			case PriceType.Gold:
				// The balance is checked again here; if it falls short, nothing is deducted and
				// OnBuySuccess is not called.
				if (PlayerData.Instance.brainsInBank >= this.price)
				{
					PlayerData.Instance.brainsInBank -= this.price;
					GameObject flyObj = Singleton<UnityGuiManager>.Instance.OpenPanel("FlyGold", 0.7f, false);
					flyObj.transform.position = this.buyBtn.transform.position;
					flyObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(-150, -50);
					flyObj.GetComponentInChildren<Text>().text = "-" + this.price.ToString(0);
					flyObj.AddComponent<FlyAndFade>();

					OnBuySuccess();
				}
				break;

			case PriceType.Token:
				if (PlayerData.Instance.token >= this.price)
				{
					// Tokens are whole numbers, so the price is truncated when deducted, e.g. 9.8
					// deducts 9 once the balance passes the check.
					PlayerData.Instance.token -= (int)this.price;
					GameObject flyObj = Singleton<UnityGuiManager>.Instance.OpenPanel("FlyToken", 0.7f, false);
					flyObj.transform.position = this.buyBtn.transform.position;
					flyObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(-150, -50);
					flyObj.GetComponentInChildren<Text>().text = "-" + this.price.ToString(0);
					flyObj.AddComponent<FlyAndFade>();

					OnBuySuccess();
				}
				break;

			default:
				break;
		}
	}

	protected virtual void OnBuySuccess()
	{
	}

	public override void Init(ProtoFace proto)
	{
		base.Init(proto);
		if (this.buyBtn)
		{
			this.buyBtn.gameObject.SetActive(true);
			this.buyBtn.interactable = true;
			this.buyBtn.onClick.AddListener(OnBuy);
		}

		// Reset so that a reused entry does not keep its old unit price until a new price and
		// amount are set.
		this.mUnitPrice = 0;
		ShowCostEffectiveFlag(false);
	}

	public void ShowCostEffectiveFlag(bool tf)
	{
		if (this.costEffectiveFlag)
		{
			this.costEffectiveFlag.gameObject.SetActive(tf);
		}
	}

	public double price
	{
		get
		{
			return this.mPrice;
		}
		set
		{
			this.mPrice = value;
			// Unit price is recomputed only when the amount is non-zero, so setting price and
			// amount in either order gives the same result.
			if (this.mAmount != 0)
			{
				this.mUnitPrice = this.mPrice / this.mAmount;
			}
			
			// An infinite price shows MAX and disables buying; Update keeps the button off, since
			// no balance reaches infinity.
			if (double.IsInfinity(this.mPrice))
			{
				if (this.priceLabel)
				{
					this.priceLabel.text = "MAX";
				}
					
				if (this.buyBtn)
				{
					this.buyBtn.interactable = false;
				}
			}
			else
			{
				if (this.priceLabel)
				{
					this.priceLabel.text = this.mPrice.ToString(0);
				}
			}
		}
	}

	public double amount
	{
		get
		{
			return this.mAmount;
		}
		set
		{
			this.mAmount = value;
			if (this.mAmount != 0)
			{
				this.mUnitPrice = this.mPrice / this.mAmount;
			}
			
			if (this.amountLabel)
			{
				// The amount is shown with a plus sign and two decimals, e.g. +1,234.50, unless
				// scientific notation applies.
				this.amountLabel.text = string.Format("+{0}", this.mAmount.ToString(2));
			}
		}
	}
}

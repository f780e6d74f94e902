/*
 * List entry with a claim button. Init shows the button and hooks OnReward to it; OnReward plays
 * the sound effect and leaves the payout to subclasses. Setting reward updates its label, and
 * setting hasReward shows or hides the button after Init.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class ContentItemReward : ContentItemBase
{
	public Button rewardBtn;
	public Text rewardLabel;
	public AudioClip soundEffect;

	private int mReward;
	private bool mHasReward;

	public override void Init(ProtoFace proto)
	{
		base.Init(proto);
		if (this.rewardBtn)
		{
			this.rewardBtn.gameObject.SetActive(true);
			this.rewardBtn.onClick.AddListener(OnReward);
		}
	}

	protected virtual void OnDisable()
	{
		if (this.rewardBtn)
		{
			// Clears the listeners so that a reused entry's next Init does not hook OnReward
			// twice.
			this.rewardBtn.onClick.RemoveAllListeners();
		}
	}

	protected virtual void OnReward()
	{
		if (PlayerData.Instance.sfxOn && this.soundEffect)
		{
			Singleton<AudioManager>.Instance.PlaySoundEffect(this.soundEffect);
		}
	}

	public int reward
	{
		get
		{
			return this.mReward;
		}
		set
		{
			this.mReward = value;
			if (this.rewardLabel)
			{
				this.rewardLabel.text = this.mReward.ToString();
			}
		}
	}

	public bool hasReward
	{
		get
		{
			return this.mHasReward;
		}
		set
		{
			this.mHasReward = value;
			if (this.rewardBtn)
			{
				this.rewardBtn.gameObject.SetActive(this.mHasReward);
			}
		}
	}
}

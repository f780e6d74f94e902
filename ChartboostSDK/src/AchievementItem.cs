/*
 * Shows one achievement in a list. Init shows the name, icon and new flag only once the
 * achievement is unlocked, and shows the claim button while its stored state is 0. OnReward is
 * hooked to that button by the base class. It grants the reward tokens, sets the state to 1,
 * clears the new flag, floats a "+N" label from the button and refreshes the main panel's
 * achievements.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class AchievementItem : ContentItemReward
{
	public Text rewardText;

	private AchievementProto achiProto;

	public override void Init(ProtoFace proto)
	{
		base.Init(proto);
		this.achiProto = proto as AchievementProto;

		// 判断解锁
		if (PlayerData.Instance.achievementsUnlocked.ContainsKey(proto.key))
		{
			this.itemName.text = this.achiProto.name.ToString(PlayerData.language);
			this.description.text = this.achiProto.description.ToString(PlayerData.language);
			this.icon.sprite = ResourceManager.GetSprite(this.achiProto.icon);
			this.icon.SetNativeSize();

			// 判断是否崭新
			if (PlayerData.Instance.achievementNew.Contains(proto.key))
			{
				this.newFlag.gameObject.SetActive(true);
			}
			else
			{
				this.newFlag.gameObject.SetActive(false);
			}
			// In achievementsUnlocked, state 0 means unlocked but not yet claimed; OnReward sets
			// it to 1, which hides the button on the next Init.
			this.hasReward = PlayerData.Instance.achievementsUnlocked[this.achiProto.key] == 0;
		}
		else
		{
			// While locked, the name shows as ??? and the lock sprite replaces the icon.
			this.itemName.text = "???";
			// 保持description不变
			this.description.text = this.achiProto.description.ToString(PlayerData.language);
			this.icon.sprite = ResourceManager.GetSprite("lock");
			this.newFlag.gameObject.SetActive(false);
			this.hasReward = false;
		}
		this.rewardText.text = 420122.ToString(PlayerData.language);
		this.reward = this.achiProto.reward;
	}

	protected override void OnReward()
	{
		base.OnReward();
		// Rechecks the state so each achievement pays at most once: after the first claim it is 1
		// and this branch is skipped.
		if (PlayerData.Instance.achievementsUnlocked.ContainsKey(this.achiProto.key) &&
			PlayerData.Instance.achievementsUnlocked[this.achiProto.key] == 0)
		{
			// 成就奖励加币
			PlayerData.Instance.AddToken(this.achiProto.reward);
			// 修改已领取成就
			PlayerData.Instance.achievementsUnlocked[this.achiProto.key] = 1;
			if (PlayerData.Instance.achievementNew.Contains(this.achiProto.key))
			{
				PlayerData.Instance.achievementNew.Remove(this.achiProto.key);
			}
			// 领取成功
			GameObject flyObj = Singleton<UnityGuiManager>.Instance.OpenPanel("FlyToken", 0.7f, false);
			flyObj.transform.position = this.rewardBtn.transform.position;
			flyObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(-100, -50);
			flyObj.GetComponentInChildren<Text>().text = "+" + this.achiProto.reward;
			flyObj.AddComponent<FlyAndFade>();
			GameLogic.Instance<Main>().mainPanel.UpdateAchievement();
		}
	}
}

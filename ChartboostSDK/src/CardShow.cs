/*
 * Full-screen card reveal. Create or CreateRelic opens the card panel and a light panel, then
 * fills in the sprite, name, background colour and share text. On enable, Start hides the buttons
 * and name, waits for the first animation clip, then shows them along with the light and a hint.
 * Sharing goes through SocialManager and pays one token at most once per 20 hours. Disabling
 * recycles the light panel and clears the play-once flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameKit.Base;
using System;

public class CardShow : MonoBehaviour {

	public Image card;
	public Image cardShadow;
	public Text nameLabel;
	public Image background;
	public Button confirmBtn;
	public Text confirmLabel;
	public Button shareBtn;
	public Text shareLabel;

	public Text hint;

	private bool started = false;
	private Color backgroundColor;
	private string shareText;
	/// <summary>
	/// Static, so it holds the light from the latest Create or CreateRelic call; OnDisable recycles
	/// whichever panel that is.
	/// </summary>
	private static GameObject lightPanel;

	public static CardShow Create(Sprite sprite, string cardName, Color bg, string shareText="")
	{
		lightPanel = Singleton<UnityGuiManager>.Instance.OpenPanel("CardLight", true);
		lightPanel.gameObject.SetActive(false);
		var panel = Singleton<UnityGuiManager>.Instance.OpenPanel("Card", true);
		var show = panel.GetComponent<CardShow>();
		show.nameLabel.text = cardName;
		show.card.sprite = sprite;
		show.backgroundColor = bg;
		show.shareText = shareText;
		return show;
	}

	public static CardShow CreateRelic(Sprite sprite, string cardName, string shareText=""){
		lightPanel = Singleton<UnityGuiManager>.Instance.OpenPanel("CardLight", true);
		var panel = Singleton<UnityGuiManager>.Instance.OpenPanel("CardRelic", true);
		var show = panel.GetComponent<CardShow>();
		show.nameLabel.text = cardName;
		show.card.sprite = sprite;
		show.cardShadow.sprite = sprite;
		show.shareText = shareText;
		return show;
	}

	void OnEnable()
	{
		// Unity also calls Start itself on first enable, and the started flag lets only one of the
		// two runs play. OnDisable clears the flag, so a reused panel plays the reveal again.
		StartCoroutine(Start());
	}

	IEnumerator Start ()
	{
		if (started)
		{
			yield break;
		}
		started = true;
		this.nameLabel.gameObject.SetActive(false);
		this.confirmBtn.gameObject.SetActive(false);
		this.confirmLabel.text = 420066.ToString(PlayerData.language);
		this.shareBtn.gameObject.SetActive(false);
		this.shareLabel.text = 420132.ToString(PlayerData.language);
		this.hint.text = "";
		if (this.background)
		{
			this.background.color = Color.white;
		}

		var anim = this.gameObject.GetComponent<Animator>();
		// The controls stay hidden until the first animator clip has had time to finish.
		yield return new WaitForSeconds(anim.runtimeAnimatorController.animationClips[0].length);

		confirmBtn.gameObject.SetActive(true);
		shareBtn.gameObject.SetActive(true);
		lightPanel.gameObject.SetActive(true);
		this.nameLabel.gameObject.SetActive(true);
		this.hint.text = 420134.ToString(PlayerData.language);
		if (this.background)
		{
			this.background.color = this.backgroundColor;
		}
	}

	public void OnClick()
	{
		this.gameObject.Recycle();
	}

	public void OnShare()
	{
		this.hint.gameObject.SetActive(false);
		Singleton<SocialManager>.Instance.OnShareCallback += OnShareResult;
		Singleton<SocialManager>.Instance.Share(shareText);
	}

	void OnShareResult(bool tf)
	{
		this.hint.gameObject.SetActive(true);
		Singleton<SocialManager>.Instance.OnShareCallback -= OnShareResult;

		// 冷却时间内，不增加金币
		if (tf)
		{
			var begin = new DateTime(PlayerData.Instance.sharedTick);
			var end = begin.AddHours(20);
			var now = DateTime.Now;

			// Example: if the last paid share was at 08:00, no token is paid until after 04:00 the
			// next day.
			if (now > end)
			{
				PlayerData.Instance.AddToken(1);
				PlayerData.Instance.sharedTick = now.Ticks;
				PlayerData.Instance.Save();
			}
		}
	}

	void OnDisable()
	{
		started = false;
		lightPanel.Recycle();
	}
}

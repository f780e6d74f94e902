/*
 * Drives the main game screen from the PlayerData singleton: each frame Update copies currencies
 * into text fields, locks or unlocks the tab buttons, refreshes their badge counts and ticks the
 * treasure, daily chest, skill cooldown, boss and newbie gift widgets. All lists share one scroll
 * view, scrollView.content. Each tab handler either closes its own open tab or calls OnOpenFrame,
 * which recycles the old rows, and then builds new rows from ExcelReader tables. currentFrame
 * records what is showing: -1 nothing, 0..4 the tabs, 5 the store from OpenIapStore, 6
 * achievements, 7 the OpenSocialRank list. The Update* methods rebuild the open list in place from
 * the lists that Start creates.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;
using System.Collections.Generic;
using System;

/// <summary>
/// The inspector arrays are used by position. buttonInfo 0..4 are the hero, equip, skill, relic and
/// statistic tabs, and button 0..7 map to the handlers wired in Awake, so reordering them in the
/// scene changes which handler runs.
/// </summary>
public class MainPanel : MonoBehaviour
{
	/// <summary>
	/// Must hold at least five entries. Awake and ChangeForce loop over the first five, and entries
	/// 0..3 also carry the new-item badges that Update maintains.
	/// </summary>
	public ButtonInfo[] buttonInfo;
	public Button[] button;
	/// <summary>
	/// Index 0 is the normal and highlighted tab color. Index 1 is the pressed color, the highlight
	/// color and the frame title color. allianceColor uses the same layout.
	/// </summary>
	public Color[] hordeColor;
	public Color[] allianceColor;
	public Text brainsInBank;
	public Text brainsPerSecond;
	public Text tokenInBank;
	public GameObject frame;
	/// <summary>
	/// Entry 0 follows the main view's visibility. The other entries are shown only while
	/// showSubMenu is also true, as ShowSubMenu applies it.
	/// </summary>
	public GameObject[] frameHide;
	public GameObject Rune;
	public Text runeText;
	public Image blood;
	public Text bossLv;
	public Animator bossBloodAnime;
	public Image treasure;
	public Image treasureUnlock;
	public Text treasureTime;
	public Animator unlockAnime;
	public Animator treasureAnime;
	public Text dailyTime;
	public Animator dailyChest;
	public SkillInfo[] skillInfo;
	public Text frameName;
	public ScrollRect scrollView;
	public GameObject achievementHint;
	public Text achievementHintText;
	public Text newbieGiftTime;
	public Animator newbieGiftAnime;
	/// <summary>
	/// OnNoviceGift sets this and OnIAPStore clears it before PaymentManager.Init, so OpenIapStore
	/// knows which of the two buttons was pressed last.
	/// </summary>
	private bool isNewbieGift;

	/// <summary>
	/// Holds the protos of the equip, skill or achievement rows being listed, in display order, and
	/// is rebuilt from scratch each time. Start is always reset to 0 and End is set to the list
	/// count, so the row loops render every entry.
	/// </summary>
	private List<ProtoFace> valueChangedList;
	private int valueChangedListStart;
	private int valueChangedListEnd;
	private int valueChangedListIndex;
	/// <summary>
	/// -1 means no frame is open. Update shows the random hint popup only in that state.
	/// </summary>
	private int currentFrame = -1;
	/// <summary>
	/// Set to true once brainsPerSecond is positive and never set back to false in this class.
	/// </summary>
	private bool showSubMenu = false;
	/// <summary>
	/// Seconds left before the next random hint popup. It starts at 10 and is reset to 30 after
	/// each popup.
	/// </summary>
	private float hintTime = 10.0f;
	/// <summary>
	/// Rows from the hero or equip list that RefreshCostEffectiveItem ranks by unit price to flag
	/// the cheapest share.
	/// </summary>
	private List<ContentItemGoods> costEffectiveList;
	/// <summary>
	/// Fraction of hero rows that get flagged. For example, 12 rows * 0.25 flags 3 rows.
	/// </summary>
	public const float StoreCostEffectiveNum = 0.25f; //Store显示比例因子
	/// <summary>
	/// The product is truncated, so fewer than 34 equip rows flag none (33 * 0.03 = 0.99 becomes
	/// 0), and 100 rows flag 3.
	/// </summary>
	public const float EquipCostEffectiveNum = 0.03f; //Equip显示比例因子
	/// <summary>
	/// Sort mode for unlocked equip rows, cycled 0..3 by OnSort: key ascending, key descending,
	/// SortWithFinalPrice, SortWithFinalPriceHigher. The value persists across tab openings.
	/// </summary>
	private int sortIndex = 0;

	/// <summary>
	/// Awake runs before Start, so the listeners and faction colors are in place before the first
	/// frame. It reads useHorde from the PlayerData singleton.
	/// </summary>
	void Awake()
	{
		buttonInfo[0].button.onClick.AddListener(OnHeroBtn);
		buttonInfo[1].button.onClick.AddListener(OnEquipBtn);
		buttonInfo[2].button.onClick.AddListener(OnSkillBtn);
		buttonInfo[3].button.onClick.AddListener(OnRelicBtn);
		buttonInfo[4].button.onClick.AddListener(OnStatisticBtn);
		button[0].onClick.AddListener(OnTreasureChestBtn);
		button[1].onClick.AddListener(OnDailyChestBtn);
		button[2].onClick.AddListener(OnCloseFrame);
		button[3].onClick.AddListener(OnIAPStore);
		button[4].onClick.AddListener(OnSocialRank);
		button[5].onClick.AddListener(OnAchievementBtn);
		button[6].onClick.AddListener(OnNoviceGift);
		button[7].onClick.AddListener(OnSort);
		skillInfo[0].skillBtn.onClick.AddListener(OnSkillNormal);
		skillInfo[1].skillBtn.onClick.AddListener(OnAdBtn);
		//Color
		for (int i = 0; i < 5; i++) {
			// Loops over the first five tabs only. Highlights and badges start hidden, and the tab
			// handlers and Update turn them on later.
			if (Singleton<PlayerData>.Instance.useHorde) {
				// Normal and highlighted share color 0, so hovering causes no change. Only
				// pressing switches the button to color 1.
				ColorBlock cb = ColorBlock.defaultColorBlock;
				cb.normalColor = hordeColor [0];
				cb.highlightedColor = hordeColor [0];
				cb.pressedColor = hordeColor [1];
				buttonInfo[i].button.colors = cb;
				buttonInfo [i].hightlight.color = hordeColor [1];
			} else {
				ColorBlock cb = ColorBlock.defaultColorBlock;
				cb.normalColor = allianceColor [0];
				cb.highlightedColor = allianceColor [0];
				cb.pressedColor = allianceColor [1];
				buttonInfo[i].button.colors = cb;
				buttonInfo [i].hightlight.color = allianceColor [1];
			}
			buttonInfo[i].hightlight.gameObject.SetActive(false);
			buttonInfo[i].hint.SetActive(false);
		}
	}

	void Start()
	{
		// Every list builder and RefreshCostEffectiveItem fill these two lists, so they must exist
		// before any tab opens.
		valueChangedList = new List<ProtoFace>();
		costEffectiveList = new List<ContentItemGoods>();
		bossLv.text = StringFormatEx.ToString(420050, PlayerData.language) + " " + string.Format(StringFormatEx.ToString(420000, PlayerData.language), Singleton<PlayerData>.Instance.bossLv);
		blood.fillAmount = (float)(Singleton<PlayerData>.Instance.bossCurHp / Singleton<PlayerData>.Instance.bossHp);

		treasure.sprite = ResourceManager.GetSprite(Singleton<PlayerData>.Instance.treasure.icon);
		// If the current treasure still needs unlock steps, the chest button stays disabled and
		// the ring shows progress, for example 3 of 10 gives fillAmount 0.3. Otherwise the chest
		// is ready and starts its Jump animation.
		if (Singleton<PlayerData>.Instance.unlockProgress < Singleton<PlayerData>.Instance.treasure.unlock) {
			button [0].interactable = false;
			treasureUnlock.fillAmount = Singleton<PlayerData>.Instance.unlockProgress * 1.0f / Singleton<PlayerData>.Instance.treasure.unlock;
		} else {
			button [0].interactable = true;
			unlockAnime.gameObject.SetActive (false);
			treasureAnime.SetBool ("Jump", true);
		}
		// showSubMenu has to be set before the ShowSubMenu(true) call below, so the extra panels
		// appear at launch for a player who already has income.
		if (Singleton<PlayerData>.Instance.brainsPerSecond > 0) {
			showSubMenu = true;
		}
		ShowSubMenu(true);
		// Offline earnings popup. TotalHours is truncated to int, so 27 hours offline shows 27
		// rather than wrapping to 3, while Minutes and Seconds are the components below one hour.
		if (Singleton<PlayerData>.Instance.brainsOffline > 0) {
			TimeSpan ts = Singleton<PlayerData>.Instance.timeOffline;
			var str = string.Format (StringFormatEx.ToString(420058, PlayerData.language), (int)ts.TotalHours, ts.Minutes, ts.Seconds,StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsOffline,2));
			MessagePanel.Reward (StringFormatEx.ToString(420057, PlayerData.language), string.Empty, str, StringFormatEx.ToString(420066, PlayerData.language), string.Empty, 6.0f);
		}
		//AD
		Singleton<AdvertisementManager>.Instance.OnRewardedVideoClose += OnRewardedVideoCallback;
		// Preloads ads after subscribing to the rewarded-video close event above. OnOpenFrame
		// calls Cache again whenever a frame opens.
		Singleton<AdvertisementManager>.Instance.Cache();
	}

	/// <summary>
	/// Polls the singleton every frame instead of reacting to events, so any change in PlayerData
	/// shows up within one frame.
	/// </summary>
	void Update()
	{
		// rate is the active buff's multiplier, or 1 when there is no buff. Only the displayed
		// income is scaled: 10 per second under a rate-3 buff shows 30.
		int rate = Singleton<PlayerData>.Instance.buffProto == null ? 1 : Singleton<PlayerData>.Instance.buffProto.rate;
		brainsInBank.text = StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsInBank, 0);
		brainsPerSecond.text = StringFormatEx.ToString(Singleton<PlayerData>.Instance.brainsPerSecond * rate, 2);
		tokenInBank.text = Singleton<PlayerData>.Instance.token.ToString();
		// The tabs lock only for a fresh player, meaning fewer than 15 brains and no income. The
		// else-if is the exact complement, so exactly one branch runs each frame.
		if (Singleton<PlayerData>.Instance.brainsInBank < 15 && Singleton<PlayerData>.Instance.brainsPerSecond==0) {
			for (int i = 0; i < buttonInfo.Length; i++) {
				buttonInfo[i].button.interactable = false;
			}
		} else if (Singleton<PlayerData>.Instance.brainsInBank >= 15 || Singleton<PlayerData>.Instance.brainsPerSecond > 0) {
			for (int i = 0; i < buttonInfo.Length; i++) {
				buttonInfo[i].button.interactable = true;
			}
		}
		// A positive count shows the badge with its number, and zero hides it. A negative value
		// matches neither branch and leaves the badge as it was. The achievement badge below
		// follows the same rule using the achievementNew count.
		if (Singleton<PlayerData>.Instance.storeNew > 0) {
			buttonInfo [0].hint.SetActive (true);
			buttonInfo [0].hintText.text = Singleton<PlayerData>.Instance.storeNew.ToString();
		} else if (Singleton<PlayerData>.Instance.storeNew == 0 && buttonInfo [0].hint.activeSelf) {
			buttonInfo [0].hint.SetActive (false);
		}
		if (Singleton<PlayerData>.Instance.equipNew > 0) {
			buttonInfo [1].hint.SetActive (true);
			buttonInfo [1].hintText.text = Singleton<PlayerData>.Instance.equipNew.ToString();
		} else if (Singleton<PlayerData>.Instance.equipNew == 0 && buttonInfo [1].hint.activeSelf) {
			buttonInfo [1].hint.SetActive (false);
		}
		if (Singleton<PlayerData>.Instance.skillNew > 0) {
			buttonInfo [2].hint.SetActive (true);
			buttonInfo [2].hintText.text = Singleton<PlayerData>.Instance.skillNew.ToString();
		} else if (Singleton<PlayerData>.Instance.skillNew == 0 && buttonInfo [2].hint.activeSelf) {
			buttonInfo [2].hint.SetActive (false);
		}
		if (Singleton<PlayerData>.Instance.relicNew > 0) {
			buttonInfo [3].hint.SetActive (true);
			buttonInfo [3].hintText.text = Singleton<PlayerData>.Instance.relicNew.ToString();
		} else if (Singleton<PlayerData>.Instance.relicNew == 0 && buttonInfo [3].hint.activeSelf) {
			buttonInfo [3].hint.SetActive (false);
		}
		if (Singleton<PlayerData>.Instance.achievementNew.Count > 0) {
			achievementHint.SetActive (true);
			achievementHintText.text = Singleton<PlayerData>.Instance.achievementNew.Count.ToString();
		} else if (Singleton<PlayerData>.Instance.achievementNew.Count == 0 && achievementHint.activeSelf) {
			achievementHint.SetActive (false);
		}
		UpdateTreasure ();
		UpdateDailyChest();
		UpdateSkillAndBuff();
		// Passes false so the per-frame refresh updates the text and the bar without retriggering
		// the boss Jump animation.
		UpdateBossInfo(false);
		UpdateNewbieGift ();
		// This is the same latch as in Start. The panels it governs change visibility only at the
		// next ShowSubMenu call.
		if (Singleton<PlayerData>.Instance.brainsPerSecond > 0) {
			showSubMenu = true;
		}
		// hintTime can drop slightly below zero. The popup fires only when no frame is open, no
		// buff is active and income is positive; until then it waits at or below zero.
		if (hintTime > 0) {
			hintTime -= Time.deltaTime;
		} 
		if (currentFrame==-1 && hintTime <= 0 && Singleton<PlayerData>.Instance.buffProto==null && Singleton<PlayerData>.Instance.brainsPerSecond>0) {
			var panel = Singleton<UnityGuiManager>.Instance.OpenPanel ("Hint", 7);
			var hint = panel.transform.FindChild ("Text").GetComponent<Text> ();
			// Picks one of 15 consecutive string ids. Random.Range with int arguments excludes the
			// upper bound, so the offset is 0..14.
			hint.text = StringFormatEx.ToString (421001 + UnityEngine.Random.Range (0, 15), PlayerData.language);
			hintTime = 30;
		}
	}

	/// <summary>
	/// Update calls this every frame with tf false. Other callers use the default true to also fire
	/// the Jump trigger. Text and bar are always refreshed, but the trigger is skipped while the
	/// animator's object is inactive.
	/// </summary>
	public void UpdateBossInfo(bool tf=true)
	{
		bossLv.text = StringFormatEx.ToString(420050, PlayerData.language) + " " + string.Format(StringFormatEx.ToString(420000, PlayerData.language), Singleton<PlayerData>.Instance.bossLv);
		blood.fillAmount = (float)(Singleton<PlayerData>.Instance.bossCurHp / Singleton<PlayerData>.Instance.bossHp);
		if (!bossBloodAnime.gameObject.activeSelf) {
			return;
		}
		if (tf) {
			bossBloodAnime.SetTrigger ("Jump");
		}
	}

	/// <summary>
	/// dailyChestTime holds the DateTime ticks of the last claim, and 0 means never claimed. The
	/// chest reopens 8 hours after a claim: a claim at 09:00 counts down to 17:00, shown as
	/// HH:MM:SS. The span is under 8 hours there, so Hours never exceeds 7.
	/// </summary>
	void UpdateDailyChest()
	{
		if (!dailyChest.gameObject.activeSelf) {
			return;
		}
		if (Singleton<PlayerData>.Instance.dailyChestTime == 0) {
			button [1].interactable = true;
			dailyTime.gameObject.SetActive (false);
			dailyChest.SetTrigger ("Jump");
		} else {
			var time = new DateTime (Singleton<PlayerData>.Instance.dailyChestTime);
			time=time.AddHours (8);
			if (DateTime.Now < time) {
				button [1].interactable = false;
				dailyTime.gameObject.SetActive (true);
				var span = time - DateTime.Now;
				dailyTime.text = string.Format("{0}:{1}:{2}",span.Hours.ToString("d2"),span.Minutes.ToString("d2"),span.Seconds.ToString("d2"));
			} else {
				button [1].interactable = true;
				dailyTime.gameObject.SetActive (false);
				dailyChest.SetBool ("Jump", true);
			}
		}
	}


	/// <summary>
	/// Drives the two skill buttons and the rune banner each frame. An active buff first disables
	/// both buttons, but the loop below assigns interactable to every button again, so the final
	/// state comes from the cooldown checks.
	/// </summary>
	void UpdateSkillAndBuff()
	{
		if (Singleton<PlayerData>.Instance.buffProto != null) {
			Rune.SetActive (true);
			// ToString("0") rounds buffTime to whole seconds for the description's second
			// placeholder.
			runeText.text = string.Format(StringFormatEx.ToString(Singleton<PlayerData>.Instance.buffProto.desc, PlayerData.language), Singleton<PlayerData>.Instance.buffProto.rate, Singleton<PlayerData>.Instance.buffTime.ToString("0"));
			for (int i = 0; i < skillInfo.Length; i++) {
				skillInfo [i].skillBtn.interactable = false;
			}
		} else {
			Rune.SetActive (false);
		}
		//Shared CD
		if (Singleton<PlayerData>.Instance.sharedCD > 0) {
			// sharedCD and each skillcd entry are counted down by frame time here, so these timers
			// advance only while this panel updates.
			Singleton<PlayerData>.Instance.sharedCD -= Time.deltaTime;
		}
		//Skill
		for (int i = 0; i < skillInfo.Length; i++) {
			// Button index maps to skill id by subtraction: index 0 is 4001 and index 1 is 4000.
			// This matches OnSkillNormal adding buff 4001 and the rewarded video adding buff 4000.
			int skillId = 4001 - i;
			// && binds tighter than ||, so this reads as either the skill's own cooldown is
			// running or the shared cooldown is running.
			if (Singleton<PlayerData>.Instance.skillcd.ContainsKey (skillId) && Singleton<PlayerData>.Instance.skillcd [skillId] > 0 || Singleton<PlayerData>.Instance.sharedCD>0) {
				skillInfo [i].skillBtn.interactable = false;
				if (Singleton<PlayerData>.Instance.skillcd.ContainsKey(skillId)) {
					//CD
					Singleton<PlayerData>.Instance.skillcd [skillId] -= Time.deltaTime;
					// Shows whichever timer governs. The skill's own cooldown is used when no buff
					// is active or when it outlasts the shared cooldown; otherwise the shared
					// cooldown is used. For example, skillcd 125.4 shows 02:05 and, with a
					// BuffProto cd of 300, a mask fill of about 0.42.
					if (Singleton<PlayerData>.Instance.buffProto == null || Singleton<PlayerData>.Instance.skillcd [skillId] > Singleton<PlayerData>.Instance.sharedCD) {
						float duration = ExcelReader.Get<BuffProto> ("BuffProto", skillId).cd;
						int minute = (int)(Singleton<PlayerData>.Instance.skillcd [skillId] / 60.0f);
						int second = (int)(Singleton<PlayerData>.Instance.skillcd [skillId] - minute * 60);
						skillInfo [i].skillname.text = string.Format ("{0}:{1}", minute.ToString ("d2"), second.ToString ("d2"));
						skillInfo [i].skillmask.fillAmount = Singleton<PlayerData>.Instance.skillcd [skillId] / duration;
					} else {
						// This branch is reached only when buffProto is non-null, so its second
						// field can be read.
						int minute = (int)(Singleton<PlayerData>.Instance.sharedCD / 60.0f);
						int second = (int)(Singleton<PlayerData>.Instance.sharedCD - minute * 60);
						skillInfo [i].skillname.text = string.Format ("{0}:{1}", minute.ToString ("d2"), second.ToString ("d2"));
						skillInfo [i].skillmask.fillAmount = Singleton<PlayerData>.Instance.sharedCD / Singleton<PlayerData>.Instance.buffProto.second;
					}
				} else {
					// Here only the shared cooldown runs and the skill has no entry of its own.
					// Reading buffProto.second requires a buff to be set whenever sharedCD is
					// positive.
					int minute = (int)(Singleton<PlayerData>.Instance.sharedCD / 60.0f);
					int second = (int)(Singleton<PlayerData>.Instance.sharedCD - minute * 60);
					skillInfo [i].skillname.text = string.Format ("{0}:{1}", minute.ToString ("d2"), second.ToString ("d2"));
					skillInfo [i].skillmask.fillAmount = Singleton<PlayerData>.Instance.sharedCD / Singleton<PlayerData>.Instance.buffProto.second;
				}
			} else {
				BuffProto proto = ExcelReader.Get<BuffProto>("BuffProto", skillId);
				skillInfo [i].skillname.text = StringFormatEx.ToString(proto.name, PlayerData.language);
				skillInfo [i].skillmask.fillAmount = 0;
				// Index 1 is the ad skill. It is clickable only while a rewarded video is loaded.
				if(i == 1)
				{
					skillInfo [i].skillBtn.interactable = Singleton<AdvertisementManager>.Instance.HasRewardedVideo();
				}
				else
				{
					skillInfo [i].skillBtn.interactable = true;
				}
			}
			// The button's Animator bounces while the button is clickable. This is skipped when
			// the button object is inactive.
			if (skillInfo [i].skillBtn.gameObject.activeSelf) {
				skillInfo[i].skillBtn.GetComponent<Animator>().SetBool("Jump", skillInfo [i].skillBtn.interactable);
			}
		}

	}

	/// <summary>
	/// Reapplies the faction colors after useHorde changes. It repeats Awake's color loop but
	/// leaves highlight and badge visibility alone, and it also recolors the frame title.
	/// </summary>
	public void ChangeForce()
	{
		//Color
		for (int i = 0; i < 5; i++) {
			if (Singleton<PlayerData>.Instance.useHorde) {
				ColorBlock cb = ColorBlock.defaultColorBlock;
				cb.normalColor = hordeColor [0];
				cb.highlightedColor = hordeColor [0];
				cb.pressedColor = hordeColor [1];
				buttonInfo[i].button.colors = cb;
				buttonInfo [i].hightlight.color = hordeColor [1];
			} else {
				ColorBlock cb = ColorBlock.defaultColorBlock;
				cb.normalColor = allianceColor [0];
				cb.highlightedColor = allianceColor [0];
				cb.pressedColor = allianceColor [1];
				buttonInfo[i].button.colors = cb;
				buttonInfo [i].hightlight.color = allianceColor [1];
			}
		}
		frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
	}

	/// <summary>
	/// Adds one unlock step only while the lock animation is active in the hierarchy; calls made
	/// while it is hidden, such as during the cooldown, are ignored. Going from 4 to 5 of 10 sets
	/// the ring to 0.5.
	/// </summary>
	public void TreasureLockAnime()
	{
		if (!unlockAnime.gameObject.activeInHierarchy) {
			return;
		}
		Singleton<PlayerData>.Instance.unlockProgress++;
		treasureUnlock.fillAmount = Singleton<PlayerData>.Instance.unlockProgress * 1.0f / Singleton<PlayerData>.Instance.treasure.unlock;
		unlockAnime.SetTrigger ("jump");
	}

	/// <summary>
	/// Three states. While treasureTime plus the treasure's cd seconds is still ahead, a countdown
	/// shows. Once the cooldown is over but unlock steps are missing, the lock shows. With enough
	/// steps, the chest becomes clickable and jumps.
	/// </summary>
	public void UpdateTreasure()
	{
		if (!treasureAnime.gameObject.activeInHierarchy) {
			return;
		}
		// For example, treasureTime 10:00:00 with cd 1800 gives a ready time of 10:30:00.
		DateTime time = Singleton<PlayerData>.Instance.treasureTime.AddSeconds(Singleton<PlayerData>.Instance.treasure.cd);
		if (DateTime.Now < time) {
			button [0].interactable = false;
			treasureTime.gameObject.SetActive (true);
			unlockAnime.gameObject.SetActive (false);
			var span = time - DateTime.Now;
			treasureTime.text = string.Format("{0}:{1}:{2}",span.Hours.ToString("d2"),span.Minutes.ToString("d2"),span.Seconds.ToString("d2"));
		} else if (Singleton<PlayerData>.Instance.unlockProgress < Singleton<PlayerData>.Instance.treasure.unlock) {
			treasureTime.gameObject.SetActive (false);
			unlockAnime.gameObject.SetActive (true);
		} else if (Singleton<PlayerData>.Instance.unlockProgress >= Singleton<PlayerData>.Instance.treasure.unlock) {
			button [0].interactable = true;
			treasureUnlock.fillAmount = 0;
			unlockAnime.gameObject.SetActive (false);
			treasureTime.gameObject.SetActive (false);
			treasureAnime.SetBool ("Jump", true);
		}
	}

	/// <summary>
	/// noviced equal to 1 hides the offer and stops here. Otherwise, when 20 hours have passed
	/// since newbieGift, the window restarts from now: newbieGiftShow is incremented and both the
	/// tick copy and the DateTime are stored. The badge counts down MM:SS until newbieGift plus 60
	/// minutes on the first showing, or plus 45 minutes after that. Once hidden, the
	/// activeInHierarchy check returns early, so this method alone does not bring it back.
	/// </summary>
	void UpdateNewbieGift()
	{
		if (Singleton<PlayerData>.Instance.noviced == 1) {
			newbieGiftAnime.gameObject.SetActive (false);
			return;
		}
		if (!newbieGiftAnime.gameObject.activeInHierarchy) {
			return;
		}
		var time = Singleton<PlayerData>.Instance.newbieGift;
		time=time.AddHours (20.0);
		var todayTime = DateTime.Now;
		var showTime = Singleton<PlayerData>.Instance.newbieGift;
		if (Singleton<PlayerData>.Instance.newbieGiftShow == 0) {
			showTime=showTime.AddMinutes (60.0);
		} else {
			showTime=showTime.AddMinutes (45.0);
		}
		if (todayTime > time) {
			newbieGiftAnime.gameObject.SetActive (true);
			Singleton<PlayerData>.Instance.newbieGiftShow += 1;
			Singleton<PlayerData>.Instance.newbieGiftTime = todayTime.Ticks;
			Singleton<PlayerData>.Instance.newbieGift=todayTime;
			showTime = todayTime.AddMinutes (45.0);
			time=todayTime.AddHours (20.0);
			var span= showTime - todayTime;
			newbieGiftTime.text = string.Format("{0}:{1}",span.Minutes.ToString("d2"),span.Seconds.ToString("d2"));
		}else if (todayTime > showTime) {
			newbieGiftAnime.gameObject.SetActive (false);
		} else {
			var span= showTime - todayTime;
			newbieGiftTime.text = string.Format("{0}:{1}",span.Minutes.ToString("d2"),span.Seconds.ToString("d2"));
		}
	}

	/// <summary>
	/// Clears the gift flag before starting payment init, so OpenIapStore opens the full store.
	/// </summary>
	private void OnIAPStore()
	{
		isNewbieGift = false;
		Singleton<PaymentManager>.Instance.Init ();
	}

	/// <summary>
	/// Called by name: OpenIapStore passes this object and the method name to MessagePanel.Reward
	/// as the confirm action.
	/// </summary>
	public void OnBuyNoviceGift()
	{
		Singleton<PaymentManager>.Instance.buyItem ("com.torrario.heroclicker.7013");
	}
	/// <summary>
	/// Gift branch: shows a reward dialog with the product's localized price, using the product
	/// title on the first showing and a localized string afterwards. Store branch: opens frame 5
	/// unless it is already open, then lists every ExchangeProto row followed by every IapProto
	/// row. Frame 5 owns no tab highlight.
	/// </summary>
	public void OpenIapStore()
	{
		if (isNewbieGift) {
			GoogleProductTemplate gpt= AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails("com.torrario.heroclicker.7013");
			string title;
			if (Singleton<PlayerData>.Instance.newbieGiftShow == 0) {
				title=gpt.Title;
			} else {
				title=StringFormatEx.ToString (420123, PlayerData.language);
			}
			MessagePanel.Reward (title, "+50", "+100,000", StringFormatEx.ToString(420056, PlayerData.language), gpt.LocalizedPrice, -1.0f,this,"OnBuyNoviceGift");
		} else {
			if (currentFrame == 5) {
				return;
			}
			// The interstitial flag is cleared before opening. OnCloseFrame may set it again.
			Singleton<AdvertisementManager>.Instance.showInterstitial = false;
			OnOpenFrame();
			currentFrame = 5;
			frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
			frameName.text = StringFormatEx.ToString(420065, PlayerData.language);
			foreach (var item in ExcelReader.GetTable("ExchangeProto")) {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("ExchangeItem", scrollView.content);
				go.GetComponent<ExchangeItem> ().Init (item.Value);
			}
			foreach (var item in ExcelReader.GetTable("IapProto")) {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("IapItem", scrollView.content);
				go.GetComponent<IapItem> ().Init (item.Value);
			}
			scrollView.verticalNormalizedPosition = 1.0f;
		}
	}
	//治学之杖
	void OnTreasureChestBtn()
	{
		// Acts only once the unlock steps are complete. The reward is income times the treasure's
		// rate: 50 per second with rate 600 gives 30000 brains, and the message shows rate/60,
		// here 10.
		if (Singleton<PlayerData>.Instance.unlockProgress >= Singleton<PlayerData>.Instance.treasure.unlock) {
			button [0].interactable = false;
			treasureAnime.SetBool ("Jump", false);
			double reward = Singleton<PlayerData>.Instance.brainsPerSecond * Singleton<PlayerData>.Instance.treasure.rate;
			Singleton<PlayerData>.Instance.AddBrains (reward);
			var str = string.Format (StringFormatEx.ToString(420062, PlayerData.language), StringFormatEx.ToString(reward,2), Singleton<PlayerData>.Instance.treasure.rate/60);
			MessagePanel.Reward (StringFormatEx.ToString(Singleton<PlayerData>.Instance.treasure.name, PlayerData.language), string.Empty, str, StringFormatEx.ToString(420066, PlayerData.language), string.Empty, 6.0f);

			// Weighted pick of the next treasure. A roll in 0..999 is compared against running
			// sums of prob in table order: probs 700, 250, 50 pick the first for rolls 0–699, the
			// second for 700–949 and the third for 950–999. If the sum stays at or below the roll,
			// nothing is picked and the old treasure, progress and timer remain.
			int prob = UnityEngine.Random.Range(0,1000);
			int total = 0;
			foreach (var item in ExcelReader.GetTable("TreasureProto"))
			{
				var proto = item.Value as TreasureProto;
				total += proto.prob;
				if (prob < total) {
					Singleton<PlayerData>.Instance.treasure = proto;
					Singleton<PlayerData>.Instance.treasureId = proto.key;
					// Resets the unlock progress and starts the cooldown from now, which
					// UpdateTreasure then counts down.
					Singleton<PlayerData>.Instance.unlockProgress = 0;
					Singleton<PlayerData>.Instance.treasureTime = DateTime.Now;
					treasure.sprite = ResourceManager.GetSprite(proto.icon);
					treasureTime.gameObject.SetActive(true);
					break;
				}
			}
		}
	}

	//金脑袋
	void OnDailyChestBtn()
	{
		// There is no readiness check here; the interactable flag set by UpdateDailyChest gates
		// the click. Storing the claim time starts the next 8-hour wait. The reward is one hour of
		// income, for example 2.5 per second gives 9000, plus 3 tokens.
		Singleton<PlayerData>.Instance.dailyChestTime = System.DateTime.Now.Ticks;
		double reward = Singleton<PlayerData>.Instance.brainsPerSecond * 3600;
		Singleton<PlayerData>.Instance.AddBrains (reward);
		int token = 3;
		Singleton<PlayerData>.Instance.AddToken (token);
		dailyChest.SetBool ("Jump", false);
		MessagePanel.Reward (StringFormatEx.ToString(420063, PlayerData.language), string.Format(StringFormatEx.ToString(420072, PlayerData.language), token.ToString()), string.Format(StringFormatEx.ToString(420072, PlayerData.language), StringFormatEx.ToString(reward,2)), StringFormatEx.ToString(420066, PlayerData.language), string.Empty, 6.0f);
	}

	/// <summary>
	/// Requests a video only while no buff is active. The reward is applied later, in
	/// OnRewardedVideoCallback.
	/// </summary>
	void OnAdBtn()
	{
		if (Singleton<PlayerData>.Instance.buffProto == null) {
			Singleton<AdvertisementManager>.Instance.ShowRewardedVideo();
		}
	}

	/// <summary>
	/// Adds buff 4000 only when the close event passes true.
	/// </summary>
	void OnRewardedVideoCallback(bool tf)
	{
		if (tf) {
			Singleton<PlayerData>.Instance.AddBuff(4000);
		}
	}

	void OnShareBtn()
	{
	}

	/// <summary>
	/// Sorts the list in place with SortWithUnitPrice and flags the first count * percent rows,
	/// truncated; 10 rows at 0.25 flag 2. It only turns flags on, and callers rebuild the rows
	/// before calling it.
	/// </summary>
	public void RefreshCostEffectiveItem(float percent)
	{
		if (costEffectiveList.Count > 0) {
			int flagCount = (int)(costEffectiveList.Count * percent);
			costEffectiveList.Sort (ContentItemGoods.SortWithUnitPrice);
			for (int i = 0; i < flagCount; i++) {
				costEffectiveList[i].ShowCostEffectiveFlag(true);
			}
		}
	}

	/// <summary>
	/// Pressing the open tab closes it. Otherwise BuildingProto is walked in table order: each
	/// building with a count above 0 gets a row that joins costEffectiveList. The first building
	/// not owned also gets a row, and the listing then stops, so only one locked building is
	/// previewed.
	/// </summary>
	void OnHeroBtn()
	{
		if (currentFrame == 0) {
			OnCloseFrame ();
		} 
		else {
			OnOpenFrame ();
			currentFrame = 0;
			if (Singleton<PlayerData>.Instance.sfxOn) {
				Singleton<AudioManager>.Instance.PlaySoundEffect (buttonInfo [currentFrame].clip);
			}
			buttonInfo [currentFrame].hightlight.gameObject.SetActive (true);
			frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
			frameName.text = StringFormatEx.ToString(420004, PlayerData.language);
			var table = ExcelReader.GetTable ("BuildingProto").GetEnumerator ();
			var dic = Singleton<PlayerData> .Instance.buildings;
			// Set when a building not yet owned is reached. The loop breaks at the next iteration.
			bool reborn = false;
			costEffectiveList.Clear();
			while (table.MoveNext ()) {
				if (reborn) {
					break;
				}
				if (dic.ContainsKey (table.Current.Key)) {
					if (dic [table.Current.Key] > 0) {
						GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("HeroItem", scrollView.content);
						StoreItem item = go.GetComponent<StoreItem> ();
						item.Init (table.Current.Value);
						costEffectiveList.Add(item);
					} else {
						GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("HeroItem", scrollView.content);
						go.GetComponent<StoreItem> ().Init (table.Current.Value);
						reborn = true;
					}
				} else {
					GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("HeroItem", scrollView.content);
					go.GetComponent<StoreItem> ().Init (table.Current.Value);
					reborn = true;
				}
			}
			RefreshCostEffectiveItem(StoreCostEffectiveNum);
			// The reborn row appears when every building is owned or when the player has been
			// reborn before.
			if (!reborn || Singleton<PlayerData>.Instance.rebornTimes>0) {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("RebornItem", scrollView.content);
				go.GetComponent<RebornItem> ().Init (null);
			}
			scrollView.verticalNormalizedPosition = 1.0f;
		}
	}

	/// <summary>
	/// Rebuilds the hero list in place with the same rules as OnHeroBtn. It leaves the frame, the
	/// highlight and the scroll position alone.
	/// </summary>
	public void UpdateHero()
	{
		ClearContent ();
		var table = ExcelReader.GetTable ("BuildingProto").GetEnumerator ();
		var dic = Singleton<PlayerData> .Instance.buildings;
		bool reborn = false;
		costEffectiveList.Clear();
		while (table.MoveNext ()) {
			if (reborn) {
				break;
			}
			if (dic.ContainsKey (table.Current.Key)) {
				if (dic [table.Current.Key] > 0) {
					GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("HeroItem", scrollView.content);
					StoreItem item = go.GetComponent<StoreItem> ();
					item.Init (table.Current.Value);
					costEffectiveList.Add(item);
				} else {
					GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("HeroItem", scrollView.content);
					go.GetComponent<StoreItem> ().Init (table.Current.Value);
					reborn = true;
				}
			} else {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("HeroItem", scrollView.content);
				go.GetComponent<StoreItem> ().Init (table.Current.Value);
				reborn = true;
			}
		}
		if (!reborn || Singleton<PlayerData>.Instance.rebornTimes>0) {
			GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("RebornItem", scrollView.content);
			go.GetComponent<RebornItem> ().Init (null);
		}
		RefreshCostEffectiveItem(StoreCostEffectiveNum);
	}

	//武器 发zhe
	void OnEquipBtn()
	{
		// Lists upgrades from upgradesUnlocked that pass the equip test: unlockByBuild1 is a
		// BuildingProto key, effect1 equals it and unlockByBuild2 is 0. Locked upgrades come first
		// sorted by price, then unlocked ones sorted by sortIndex. Every row joins
		// costEffectiveList. The sort button is shown only here, after OnOpenFrame has hidden it.
		if (currentFrame == 1) {
			OnCloseFrame ();
		} else {
			OnOpenFrame ();
			currentFrame = 1;
			if (Singleton<PlayerData>.Instance.sfxOn) {
				Singleton<AudioManager>.Instance.PlaySoundEffect (buttonInfo [currentFrame].clip);
			}
			buttonInfo [currentFrame].hightlight.gameObject.SetActive (true);
			button [7].gameObject.SetActive(true);
			frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
			frameName.text = StringFormatEx.ToString(420005, PlayerData.language);
			valueChangedList.Clear();
			valueChangedListStart = 0;
			List<UpgradeProto> unlockedList = new List<UpgradeProto>();
			List<UpgradeProto> lockedList = new List<UpgradeProto>();
			var upgrade = Singleton<PlayerData>.Instance.upgradesUnlocked.GetEnumerator ();
			var buildingTable = ExcelReader.GetTable ("BuildingProto");
			while (upgrade.MoveNext ()) {
				var upgradeProto = ExcelReader.Get<UpgradeProto>("UpgradeProto",upgrade.Current.Key);
				if (buildingTable.ContainsKey (upgradeProto.unlockByBuild1) && upgradeProto.effect1==upgradeProto.unlockByBuild1 && upgradeProto.unlockByBuild2==0) {
					if (upgrade.Current.Value) {
						unlockedList.Add (upgradeProto);
					} else {
						lockedList.Add (upgradeProto);
					}
				}
			}
			switch(sortIndex)
			{
			case 0:
				unlockedList.Sort(ContentItemBase.SortWithKey);
				break;
			case 1:
				unlockedList.Sort(ContentItemBase.SortWithKeyInverse);
				break;
			case 2:
				unlockedList.Sort(UpgradeItem.SortWithFinalPrice);
				break;
			case 3:
				unlockedList.Sort(UpgradeItem.SortWithFinalPriceHigher);
				break;
			}

			lockedList.Sort(UpgradeItem.SortWithPrice);
			// Locked before unlocked is the display order. The loop below renders valueChangedList
			// from index 0 to its count.
			valueChangedList.AddRange(lockedList.ToArray());
			valueChangedList.AddRange(unlockedList.ToArray());
			valueChangedListEnd = valueChangedList.Count;
			costEffectiveList.Clear();
			for (valueChangedListIndex = valueChangedListStart; valueChangedListIndex < valueChangedListEnd; valueChangedListIndex++) {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("EquipItem", scrollView.content);
				UpgradeItem item = go.GetComponent<UpgradeItem> ();
				item.Init (valueChangedList [valueChangedListIndex]);
				costEffectiveList.Add(item);
			}
			RefreshCostEffectiveItem(EquipCostEffectiveNum);
			scrollView.verticalNormalizedPosition = 1.0f;
		}
	}

	/// <summary>
	/// Uses the complement of the equip test: every upgrade that fails it is listed as a skill.
	/// Unlocked skills always sort by key. Skill rows never join costEffectiveList, so no cost
	/// flags appear.
	/// </summary>
	void OnSkillBtn()
	{
		if (currentFrame == 2) {
			OnCloseFrame ();
		} else {
			OnOpenFrame ();
			currentFrame = 2;
			if (Singleton<PlayerData>.Instance.sfxOn) {
				Singleton<AudioManager>.Instance.PlaySoundEffect (buttonInfo [currentFrame].clip);
			}
			buttonInfo [currentFrame].hightlight.gameObject.SetActive (true);
			frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
			frameName.text = StringFormatEx.ToString(420006, PlayerData.language);
			valueChangedList.Clear();
			valueChangedListStart = 0;
			List<UpgradeProto> unlockedList = new List<UpgradeProto>();
			List<UpgradeProto> lockedList = new List<UpgradeProto>();
			var upgrade = Singleton<PlayerData>.Instance.upgradesUnlocked.GetEnumerator ();
			var buildingTable = ExcelReader.GetTable ("BuildingProto");
			while (upgrade.MoveNext ()) {
				var upgradeProto = ExcelReader.Get<UpgradeProto>("UpgradeProto",upgrade.Current.Key);
				if (buildingTable.ContainsKey (upgradeProto.unlockByBuild1) && upgradeProto.effect1==upgradeProto.unlockByBuild1 && upgradeProto.unlockByBuild2==0) {
					continue;
				}
				if (upgrade.Current.Value) {
					unlockedList.Add (upgradeProto);
				} else {
					lockedList.Add (upgradeProto);
				}
			}
			unlockedList.Sort(ContentItemBase.SortWithKey);
			lockedList.Sort(UpgradeItem.SortWithPrice);
			valueChangedList.AddRange(lockedList);
			valueChangedList.AddRange(unlockedList);
			valueChangedListEnd = valueChangedList.Count;
			costEffectiveList.Clear();
			for (valueChangedListIndex = valueChangedListStart; valueChangedListIndex < valueChangedListEnd; valueChangedListIndex++) {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("SkillItem", scrollView.content);
				go.GetComponent<UpgradeItem> ().Init (valueChangedList[valueChangedListIndex]);
			}
			scrollView.verticalNormalizedPosition = 1.0f;
		}
	}

	/// <summary>
	/// Rebuilds the equip or skill list for whichever of those tabs is open, reapplying sortIndex
	/// for equip. For any other currentFrame nothing is filtered out, but no rows are created, so
	/// the call only clears the content.
	/// </summary>
	public void UpdateUpgrade()
	{
		ClearContent ();
		valueChangedList.Clear();
		valueChangedListStart = 0;
		List<UpgradeProto> unlockedList = new List<UpgradeProto>();
		List<UpgradeProto> lockedList = new List<UpgradeProto>();
		var upgrade = Singleton<PlayerData>.Instance.upgradesUnlocked.GetEnumerator ();
		var buildingTable = ExcelReader.GetTable ("BuildingProto");
		while (upgrade.MoveNext ()) {
			var upgradeProto = ExcelReader.Get<UpgradeProto>("UpgradeProto",upgrade.Current.Key);
			if (currentFrame == 1) {
				// The equip test negated by De Morgan's law. Upgrades that fail the equip test are
				// skipped.
				if (!buildingTable.ContainsKey(upgradeProto.unlockByBuild1) || upgradeProto.effect1!=upgradeProto.unlockByBuild1 || upgradeProto.unlockByBuild2!=0) {
					continue;
				}
			} else if (currentFrame == 2) {
				if (buildingTable.ContainsKey (upgradeProto.unlockByBuild1) && upgradeProto.effect1==upgradeProto.unlockByBuild1 && upgradeProto.unlockByBuild2==0) {
					continue;
				}
			}
			if (upgrade.Current.Value) {
				unlockedList.Add (upgradeProto);
			} else {
				lockedList.Add (upgradeProto);
			}
		}
		if (currentFrame == 1) {
			switch(sortIndex)
			{
			case 0:
				unlockedList.Sort(ContentItemBase.SortWithKey);
				break;
			case 1:
				unlockedList.Sort(ContentItemBase.SortWithKeyInverse);
				break;
			case 2:
				unlockedList.Sort(UpgradeItem.SortWithFinalPrice);
				break;
			case 3:
				unlockedList.Sort(UpgradeItem.SortWithFinalPriceHigher);
				break;
			}
		} else if (currentFrame == 2) {
			unlockedList.Sort(ContentItemBase.SortWithKey);
		}
		lockedList.Sort(UpgradeItem.SortWithPrice);
		valueChangedList.AddRange(lockedList);
		valueChangedList.AddRange(unlockedList);
		valueChangedListEnd = valueChangedList.Count;
		costEffectiveList.Clear();
		for (valueChangedListIndex = valueChangedListStart; valueChangedListIndex < valueChangedListEnd; valueChangedListIndex++) {
			if (currentFrame == 1) {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("EquipItem", scrollView.content);
				UpgradeItem item = go.GetComponent<UpgradeItem> ();
				item.Init (valueChangedList [valueChangedListIndex]);
				costEffectiveList.Add(item);
			} else if (currentFrame == 2) {
				GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("SkillItem", scrollView.content);
				go.GetComponent<UpgradeItem> ().Init (valueChangedList[valueChangedListIndex]);
			}
		}
		if (currentFrame == 1) {
			RefreshCostEffectiveItem (EquipCostEffectiveNum);
		}
	}

	//发zhe
	void OnRelicBtn()
	{
		// Walks RelicProto in table order. Each relic present in the player's relics gets a row,
		// and the first missing relic is also shown before the listing stops, as in the hero list.
		if (currentFrame == 3) {
			OnCloseFrame ();
		} else {
			OnOpenFrame ();
			currentFrame = 3;
			if (Singleton<PlayerData>.Instance.sfxOn) {
				Singleton<AudioManager>.Instance.PlaySoundEffect (buttonInfo [currentFrame].clip);
			}
			buttonInfo [currentFrame].hightlight.gameObject.SetActive (true);
			frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
			frameName.text = StringFormatEx.ToString(420096, PlayerData.language);
			var table = ExcelReader.GetTable ("RelicProto").GetEnumerator ();
			var dic = Singleton<PlayerData> .Instance.relics;
			bool reborn = false;
			while (table.MoveNext ()) {
				if (reborn) {
					break;
				}
				if (dic.ContainsKey (table.Current.Value.key)) {
					GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("RelicItem", scrollView.content);
					go.GetComponent<RelicItem> ().Init (table.Current.Value);
				} else {
					GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("RelicItem", scrollView.content);
					go.GetComponent<RelicItem> ().Init (table.Current.Value);
					reborn = true;
				}
			}
			scrollView.verticalNormalizedPosition = 1.0f;
		}
	}
	//统计
	void OnStatisticBtn()
	{
		// Shows a single Options element instead of a list.
		if (currentFrame == 4) {
			OnCloseFrame ();
		} else {
			OnOpenFrame ();
			currentFrame = 4;
			if (Singleton<PlayerData>.Instance.sfxOn) {
				Singleton<AudioManager>.Instance.PlaySoundEffect (buttonInfo [currentFrame].clip);
			}
			buttonInfo [currentFrame].hightlight.gameObject.SetActive (true);
			frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
			frameName.text = StringFormatEx.ToString(420008, PlayerData.language);
			Singleton<UnityGuiManager>.Instance.CreateUI ("Options", scrollView.content);
			scrollView.verticalNormalizedPosition = 1.0f;
		}
	}

	/// <summary>
	/// Entry 0 follows tf alone. The others need both tf and showSubMenu, so they stay hidden for a
	/// player with no income.
	/// </summary>
	private void ShowSubMenu(bool tf)
	{
		frameHide [0].SetActive (tf);
		for (int i = 1; i < frameHide.Length; i++) {
			frameHide [i].SetActive (tf && showSubMenu);
		}
	}

	//Close Frame
	void OnCloseFrame()
	{
		// The main sprite, panels and close animation are restored only when the frame is active.
		// The highlight reset, ad roll, content clearing and currentFrame reset happen on every
		// call.
		if (frame.activeSelf) {
			GameLogic.Instance<Main> ().ShowSprite (true);
			ShowSubMenu(true);
			frame.GetComponent<Animator> ().SetBool ("Open", false);
		}
		// Only tabs 0..4 own a highlight. Frames 5..7 have none.
		if (currentFrame >= 0 && currentFrame < 5) {
			buttonInfo [currentFrame].hightlight.gameObject.SetActive (false);
		}
		// Random.Range(0, 100) yields 0..99, so rolls 0..29 (30%) show an interstitial. The other
		// rolls call PlayerData.RateUs.
		int ad = UnityEngine.Random.Range (0, 100);
		if (ad < 30) {
			Singleton<AdvertisementManager>.Instance.showInterstitial = true;
			Singleton<AdvertisementManager>.Instance.ShowInterstitial();
		} else {
			Singleton<PlayerData>.Instance.RateUs ();
		}
		ClearContent ();
		currentFrame = -1;
	}

	/// <summary>
	/// Shared setup for every frame: hides the main sprite and extra panels, opens the frame
	/// animation, clears the previous tab's highlight, hides the sort button and recycles the old
	/// rows. Callers set currentFrame afterwards, so the highlight cleared here belongs to the
	/// frame being replaced.
	/// </summary>
	void OnOpenFrame()
	{
		GameLogic.Instance<Main> ().ShowSprite (false);
		ShowSubMenu(false);
		frame.GetComponent<Animator> ().SetBool ("Open", true);
		if (currentFrame >= 0 && currentFrame < 5) {
			buttonInfo [currentFrame].hightlight.gameObject.SetActive (false);
		}
		button [7].gameObject.SetActive (false);
		ClearContent ();
		//AD
		Singleton<AdvertisementManager>.Instance.Cache();
	}

	void ClearContent()
	{
		// Recycle must detach each child from content; otherwise childCount never drops and this
		// loop does not end.
		while (scrollView.content.childCount > 0) {
			scrollView.content.GetChild (0).gameObject.Recycle ();
		}
	}

	/// <summary>
	/// Skill button 0, matching skill id 4001 in UpdateSkillAndBuff.
	/// </summary>
	void OnSkillNormal()
	{
		Singleton<PlayerData>.Instance.AddBuff(4001);
	}

	void OnSkillAdvance()
	{
		Singleton<PlayerData>.Instance.AddBuff(4001);
	}

	/// <summary>
	/// Unlike the tabs, pressing this again while it is open does nothing. The title appends
	/// (unlocked/total), for example (12/40). An achievement is listed only if prev is 0 or prev is
	/// in achievementsUnlocked. Entries whose stored value is 0 come first by key, and the rest
	/// follow by key.
	/// </summary>
	void OnAchievementBtn()
	{
		if (currentFrame == 6) {
			return;
		}
		OnOpenFrame ();
		currentFrame = 6;
		var table = ExcelReader.GetTable ("AchievementProto");
		var count=string.Format("({0}/{1})",Singleton<PlayerData>.Instance.achievementsUnlocked.Count, table.Count);
		frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
		frameName.text = StringFormatEx.ToString(420007, PlayerData.language) + string.Empty + count;
		valueChangedList.Clear();
		valueChangedListStart = 0;
		List<AchievementProto> unlockedList = new List<AchievementProto>();
		List<AchievementProto> lockedList = new List<AchievementProto>();
		var tableCall = table.GetEnumerator ();
		while (tableCall.MoveNext ()) {
			var proto = tableCall.Current.Value as AchievementProto;
			if (proto.prev == 0 || Singleton<PlayerData>.Instance.achievementsUnlocked.ContainsKey (proto.prev)) {
				if (Singleton<PlayerData>.Instance.achievementsUnlocked.ContainsKey (proto.key)
				    && Singleton<PlayerData>.Instance.achievementsUnlocked [proto.key] == 0) {
					unlockedList.Add (proto);
				} else {
					lockedList.Add (proto);
				}
			}
		}
		unlockedList.Sort(ContentItemBase.SortWithKey);
		lockedList.Sort(ContentItemBase.SortWithKey);
		valueChangedList.AddRange(unlockedList);
		valueChangedList.AddRange(lockedList);
		valueChangedListEnd = valueChangedList.Count;
		for (valueChangedListIndex = valueChangedListStart; valueChangedListIndex < valueChangedListEnd; valueChangedListIndex++) {
			GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("AchievementItem", scrollView.content);
			go.GetComponent<AchievementItem> ().Init (valueChangedList [valueChangedListIndex]);
		}
		scrollView.verticalNormalizedPosition = 1.0f;
	}

	/// <summary>
	/// Rebuilds the achievement rows with the same rules. It leaves the title count and the scroll
	/// position unchanged.
	/// </summary>
	public void UpdateAchievement()
	{
		ClearContent ();
		var table = ExcelReader.GetTable ("AchievementProto");
		valueChangedList.Clear();
		valueChangedListStart = 0;
		List<AchievementProto> unlockedList = new List<AchievementProto>();
		List<AchievementProto> lockedList = new List<AchievementProto>();
		var tableCall = table.GetEnumerator ();
		while (tableCall.MoveNext ()) {
			var proto = tableCall.Current.Value as AchievementProto;
			if (proto.prev == 0 || Singleton<PlayerData>.Instance.achievementsUnlocked.ContainsKey (proto.prev)) {
				if (Singleton<PlayerData>.Instance.achievementsUnlocked.ContainsKey (proto.key)
				    && Singleton<PlayerData>.Instance.achievementsUnlocked [proto.key] == 0) {
					unlockedList.Add (proto);
				} else {
					lockedList.Add (proto);
				}
			}
		}
		unlockedList.Sort(ContentItemBase.SortWithKey);
		lockedList.Sort(ContentItemBase.SortWithKey);
		valueChangedList.AddRange(unlockedList);
		valueChangedList.AddRange(lockedList);
		valueChangedListEnd = valueChangedList.Count;
		for (valueChangedListIndex = valueChangedListStart; valueChangedListIndex < valueChangedListEnd; valueChangedListIndex++) {
			GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("AchievementItem", scrollView.content);
			go.GetComponent<AchievementItem> ().Init (valueChangedList [valueChangedListIndex]);
		}
	}

	/// <summary>
	/// Loads the top 10 all-time global scores of the level leaderboard when the account has a
	/// score. Otherwise it shows a toast.
	/// </summary>
	void OnSocialRank()
	{
		Debugger.Log ("OnSocialRank");
		if (Singleton<AccountManager>.Instance.myScore != null) {
			Singleton<AccountManager>.Instance.LoadScore(AccountManager.leaderboard_level_id,10,GPBoardTimeSpan.ALL_TIME,GPCollectionType.GLOBAL);
		} else {
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.ShowToastNotification("No Score", 3);
		}
	}

	/// <summary>
	/// Ignores a null board and does nothing if this frame is already open. The ten-rank window
	/// starts five ranks above the player, clamped to at least 1: rank 3 starts at 1 and rank 20
	/// starts at 15. Ranks with a score and a known player each get a row.
	/// </summary>
	public void OpenSocialRank(GPLeaderBoard lb)
	{
		if(lb!=null)  {
			if (currentFrame == 7) {
				return;
			}
			Singleton<AdvertisementManager>.Instance.showInterstitial = false;
			OnOpenFrame ();
			currentFrame = 7;
			frameName.color = Singleton<PlayerData>.Instance.useHorde ? hordeColor [1] : allianceColor [1]; 
			frameName.text = StringFormatEx.ToString(420097, PlayerData.language);
			int low = 1;
			GPScore currentScore = lb.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME,GPCollectionType.GLOBAL);
			if(currentScore==null) {
				low=1;
			}
			else {
				low = Mathf.Clamp(currentScore.Rank-5, 1, currentScore.Rank);
				// The loop has no upper bound. It ends at the first rank from low onward for which
				// GetScore returns a score.
				while (lb.GetScore(low, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL)==null) {
					low++;
				}
			}
			for(int i=low;i<(low+10);i++) {
				GPScore score = lb.GetScore(i, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
				if(score!=null) {
					var template = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.GetPlayerById(score.PlayerId);
					if (template!=null) {                        
						GameObject go = Singleton<UnityGuiManager>.Instance.CreateUI ("FriendItem", scrollView.content);
						go.GetComponent<FriendItem> ().Init (template, score);
					}
				}
			}
			scrollView.verticalNormalizedPosition = 1.0f;
		}
	}

	/// <summary>
	/// Marks the gift flow, so OpenIapStore shows the gift dialog instead of the store.
	/// </summary>
	void OnNoviceGift()
	{
		isNewbieGift = true;
		Singleton<PaymentManager>.Instance.Init ();
	}

	//发zhe排序
	void OnSort()
	{
		// Cycles 0, 1, 2, 3 and back to 0, then rebuilds. The button is visible only on the equip
		// tab, where UpdateUpgrade applies sortIndex.
		sortIndex++;
		if(sortIndex>=4)
			sortIndex=0;
		UpdateUpgrade();
	}
}

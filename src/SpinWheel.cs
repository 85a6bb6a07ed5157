/*
 * Runs a reward wheel that appears either after a battle or as the daily spin. SpinWheelForCode
 * sets the spin limit, the gem price and whether an ad can be offered, then turns the reward list
 * into eight sectors through RefineRewards and SetSectors, which also picks the landing angle
 * ahead of time. SpinButtonAction rotates the wheel to that angle, and EndSpin counts the spin and
 * turns on the sector colliders so that PointerCallBack learns which sector was hit.
 * PointerCallBack shows that reward and schedules ResetSpin, which grants it and picks the next
 * angle. SpinCount against MaxSpinCount decides whether the spin button or the buy button shows,
 * and gem purchases, ad videos and free-spin rewards all raise MaxSpinCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SpinWheel : MonoBehaviour
{
	/// <summary>
	/// Holds the instantiated sectors and carries the WheelBase that rotates them. AnimateReward
	/// and PointerCallBack walk its children to switch sector colliders on and off.
	/// </summary>
	public Transform sectorParent;

	public GameObject wheelRewardPanel;

	public GameObject timerPanel;

	public GameObject textPanel;

	public GameObject spinCountPanel;

	public GameObject buySpinButtonObject;

	public GameObject spinButtonObject;

	public Text rewardText;

	public Text timerText;

	public Text titleText;

	public Text spinCountText;

	public Text description;

	public Image rewardImage;

	public Button closeButton;

	public Button spinButton;

	public Animator spinAnimator;

	public Animator rewardAnimator;

	public GameObject spinAdRewards;

	/// <summary>
	/// Computed in SpinWheelForCode. ResetTextPanels reads it again when deciding whether to show
	/// the ad button after the last spin.
	/// </summary>
	private bool canAdsShow;

	[HideInInspector]
	public bool isSpinning;

	[HideInInspector]
	public int SpinCount;

	[HideInInspector]
	public int MaxSpinCount;

	[HideInInspector]
	public float itemAngle;

	/// <summary>
	/// One tint per sector, all with alpha 120. SetSectors falls back to entry 0 for any sector
	/// beyond the eighth.
	/// </summary>
	private Color32[] colors = new Color32[8];

	private List<GameObject> sectorsGameobjectList;

	/// <summary>
	/// Weighted lookup table built by SetSectors. Each row holds a sector index and its centre
	/// angle, with one row per whole percent of that sector's distributionPercentage. Picking a
	/// uniform random row therefore favours high-percentage sectors.
	/// </summary>
	private List<Dictionary<string, object>> angleProbList;

	/// <summary>
	/// Reward that PointerCallBack has shown but ResetSpin has not yet granted. QuittingApplication
	/// grants it if it is still set.
	/// </summary>
	private string rewardCategoryCode = string.Empty;

	private string rewardCode = string.Empty;

	private int randomValue;

	private GameObject sectorItem;

	private AlertView alert;

	private bool isFromDailySpin;

	/// <summary>
	/// Reward amount after any offer multiplier from PointerCallBack. CreateObjects also reads it
	/// to decide how many cards to animate.
	/// </summary>
	private int addRewardCount;

	/// <summary>
	/// Defaults only. SpinWheelForCode overwrites both values from a "spins,cost" string, and
	/// OnVideoWatched overwrites the spin count with the ad reward.
	/// </summary>
	public int purchasedSpins = 1;
	public int purchasedSpinsCost = 49;

	/// <summary>
	/// Counts gem purchases on a battle wheel. The second purchase disables the buy button and
	/// resets this count.
	/// </summary>
	private int spinPurchase;

	public AudioSource audioSource;

	public AudioClip ac_WheelOpen;

	public AudioClip ac_WheelRotate;

	public AudioClip ac_WheelStop;

	public AudioClip ac_WheelReward;

	public AudioClip bgMusic;

	/// <summary>
	/// Holds the o1068 entry of the battle's reward list, if there is one. GoOnAfterBattle uses it
	/// to decide between the rewards screen and the map.
	/// </summary>
	private List<CombatReward> replayXPReward;

	private void Awake()
	{
		// The close button stays hidden until LaunchCompleted, so the wheel cannot be closed
		// during its launch animation.
		closeButton.gameObject.SetActive(false);
		SpinCount = 0;
		// The sector prefab must be loaded before SetSectors instantiates it from
		// SpinWheelForCode.
		sectorItem = Resources.Load<GameObject>("Prefabs/UI/SpinWheel/Sector-Trigger");
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
		description.text = LocalizationManager.Instance.GetText("spin_reward_collect");
	}

	private void Start()
	{
		// The font and the per-language description sizes are applied only when a custom font is
		// available. Russian, Korean and Japanese use a smaller size and tighter line spacing.
		if (Utility.GetFont() != null)
		{
			rewardText.font = Utility.GetFont();
			titleText.font = Utility.GetFont();
			description.font = Utility.GetFont();
			if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
			{
				description.fontSize = 200;
				description.lineSpacing = 0.7f;
			}
			else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
			{
				description.fontSize = 200;
				description.lineSpacing = 0.8f;
			}
			else if (LocalizationManager.Instance.GetCurrentLanguage() == "ja")
			{
				description.fontSize = 200;
				description.lineSpacing = 0.8f;
			}
		}
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Plays the "Back" exit animation and removes the card HUD left by ShowCardAnimation. On a
	/// battle wheel it continues to GoOnAfterBattle, after the CCLevelUp screen first when the
	/// player levelled up. On the daily wheel it only shows CCLevelUp, with no follow-up action.
	/// </summary>
	public void CloseAction()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
		spinAnimator.SetTrigger("Back");
		if (GameObject.FindWithTag("RewardsBottom") != null)
		{
			UnityEngine.Object.Destroy(GameObject.FindWithTag("RewardsBottom").gameObject);
		}
		if (!isFromDailySpin)
		{
			if (SessionDb.DB.isCCleveledUp)
			{
				Transform parent = null;
				if (UIManager.Instance.HudControllerInstance == null)
				{
					parent = MainCanvas.MainCanvasInstance.transform;
				}
				else
				{
					parent = UIManager.Instance.HudControllerInstance.transform.parent;
				}
				GameObject levelUp = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/StoryModes/CCLevelUp")) as GameObject;
				levelUp.transform.SetParent(parent, false);
				// GoOnAfterBattle runs as the level-up screen's next action, so saving and
				// navigation wait until that screen finishes.
				levelUp.GetComponent<CCLevelUp>().next = GoOnAfterBattle;
			}
			else
			{
				GoOnAfterBattle();
			}
		}
		else if (SessionDb.DB.isCCleveledUp)
		{
			Transform parent = null;
			if (UIManager.Instance.HudControllerInstance == null)
			{
				parent = MainCanvas.MainCanvasInstance.transform;
			}
			else
			{
				parent = UIManager.Instance.HudControllerInstance.transform.parent;
			}
			GameObject levelUp = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/StoryModes/CCLevelUp")) as GameObject;
			levelUp.transform.SetParent(parent, false);
		}
	}

	/// <summary>
	/// After a battle's wheel (or its level-up screen): saves, then shows the replay XP rewards or returns to the map.
	/// </summary>
	void GoOnAfterBattle()
	{
		GameManager.Instance.SaveGame(GameSavingStates.BattleFinish);
		if (replayXPReward != null && replayXPReward.Count > 0)
		{
			RewardsHandler.Instance.BattleReward = replayXPReward;
			GameObject rewardsScreen = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/BattleOver/BattleVictoryRewards")) as GameObject;
			// When the canvas has children, the rewards screen goes under its "Level" child, which
			// is moved to last sibling so it draws on top.
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject levelLayer = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				rewardsScreen.transform.SetParent(levelLayer.transform, false);
				levelLayer.transform.SetAsLastSibling();
			}
			else
			{
				rewardsScreen.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
			rewardsScreen.transform.localScale = Vector3.one;
			rewardsScreen.transform.localPosition = Vector3.zero;
			rewardsScreen.transform.GetComponent<BattleRewards>().SetData(false);
		}
		else
		{
			UIManager.Instance.SwitchToMap();
			UILocalStatus.SetScreenPath("StoryModes/EpisodePanel");
		}
	}

	public void Remove()
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	/// <summary>
	/// Builds a singular or plural confirmation text, for example "1 spin for 49 gems".
	/// currency.Contains receives the price, the message and the spin count. When it returns true,
	/// SpinPurchased is attached to the alert's dismiss action. Otherwise a Less_Gems_Alert
	/// analytics event is sent with the current episode, node and gem balance.
	/// </summary>
	public void BuySpinButtonAction()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		string quantityString = ((purchasedSpins != 1) ? LocalizationManager.Instance.GetText("spins") : LocalizationManager.Instance.GetText("rewardsSpin"));
		string moneyString = ((purchasedSpinsCost != 1) ? LocalizationManager.Instance.GetText("storeGemsTab") : LocalizationManager.Instance.GetText("gem"));
		string text = LocalizationManager.Instance.GetText("youWillGet") + " " + purchasedSpins + " " + quantityString + " " + LocalizationManager.Instance.GetText("for") + " " + purchasedSpinsCost + " " + moneyString;
		if (SessionDb.DB.currency.Contains(CurrencyType.Gems, purchasedSpinsCost, true, text, LocalizationManager.Instance.GetText("buySpinButton"), true, purchasedSpins))
		{
			alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
			alert.isSpinwheel = true;
			alert.AlertDismissAction = (UnityAction<bool>)Delegate.Combine(alert.AlertDismissAction, new UnityAction<bool>(SpinPurchased));
		}
		else
		{
			int currentEpisodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
			// The node number is the count of finished levels at episode index minus one, plus
			// one, the same way SpinWheelForCode computes it.
			int num = SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
			dictionary.Add("currentNode", num);
			dictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
			dictionary.Add("expectedGems", purchasedSpinsCost);
			dictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
			dictionary.Add("drivenType", "Spin_Wheel");
			if (SessionDb.DB != null)
			{
				dictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				dictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			}
			AnalyticsManager.FireAnalyticsEvent("Less_Gems_Alert", dictionary);
		}
		// Cleared after every buy attempt, whatever its result, so an ad can be offered again on
		// the next daily wheel.
		SessionDb.DB.isAdsSpin = false;
	}

	/// <summary>
	/// The quest counter and the HUD blocker run before the guard, so a tap is counted and the HUD
	/// is blocked even when no spin starts.
	/// </summary>
	public void SpinButtonAction()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		QuestController.Instance.AddCountForType(QuestActivity.Spin, 1, "oc54", string.Empty);
		if (UIManager.Instance.HudControllerInstance != null)
		{
			UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
		}
		if (SpinCount < MaxSpinCount && !isSpinning)
		{
			// A tap that starts a spin during the tutorial removes the hand and completes the
			// tutorial step.
			if (GameObject.FindWithTag("TutorialHand") != null)
			{
				UnityEngine.Object.Destroy(GameObject.FindWithTag("TutorialHand"));
				TutorialController.Instance.SetTutorialStepCompleted();
			}
			// The wheel turns clockwise to the pre-picked itemAngle, with 3f as the second
			// argument.
			sectorParent.GetComponent<WheelBase>().DoSpinClockWise(itemAngle, 3f);
		}
	}

	/// <summary>
	/// Dismiss handler for the purchase alert. It unsubscribes itself first; this works because
	/// delegate removal matches on target and method, not on instance. Gems are deducted only when
	/// isPurchased is true.
	/// </summary>
	public void SpinPurchased(bool isPurchased)
	{
		if (alert != null)
		{
			AlertView alertView = alert;
			alertView.AlertDismissAction = (UnityAction<bool>)Delegate.Remove(alertView.AlertDismissAction, new UnityAction<bool>(SpinPurchased));
			alert = null;
		}
		if (isPurchased)
		{
			SessionDb.DB.currency.Deduct(CurrencyType.Gems, purchasedSpinsCost, "SpinWheel");
			UpdateSpinUIForSpins(purchasedSpins);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
			dictionary.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
			dictionary.Add("GemsUsed", purchasedSpinsCost);
			dictionary.Add("SpinRecieved", 1);
			dictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
			dictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
			dictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			AnalyticsManager.FireAnalyticsEvent("Buy_Spin", dictionary);
		}
	}

	/// <summary>
	/// Hides both buttons and then shows exactly one of them again. MaxSpinCount grows by the
	/// purchasedSpins field, while the argument only reaches DailySpinCalculation. For example,
	/// with Max 1, Spin 1 and purchasedSpins 1, Max becomes 2 and the counter shows "1".
	/// </summary>
	private void UpdateSpinUIForSpins(int purchaseSpins)
	{
		spinButtonObject.SetActive(false);
		buySpinButtonObject.SetActive(false);
		MaxSpinCount += purchasedSpins;
		if (isFromDailySpin)
		{
			DailySpinCalculation.AddRemainingSpinCount(purchaseSpins);
			// The timer only makes sense while the daily wheel is out of spins, so it is hidden as
			// soon as a spin is available.
			if (SpinCount < MaxSpinCount)
			{
				timerPanel.SetActive(false);
			}
		}
		else
		{
			spinPurchase++;
			if (spinPurchase == 2)
			{
				buySpinButtonObject.GetComponent<Button>().interactable = false;
				spinPurchase = 0;
			}
		}
		spinCountPanel.SetActive(true);
		spinCountText.text = string.Empty + (MaxSpinCount - SpinCount);
		wheelRewardPanel.SetActive(false);
		textPanel.SetActive(true);
		description.text = LocalizationManager.Instance.GetText("spin_reward_collect");
		if (SpinCount < MaxSpinCount)
		{
			spinButtonObject.SetActive(true);
			spinAdRewards.SetActive(false);
			spinButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}
		else
		{
			buySpinButtonObject.SetActive(true);
		}
	}

	public void SpinWheelForCode(List<CombatReward> spinArray, bool isDailySpin = false)
	{
		// The daily flag must be set first because every later branch depends on it.
		isFromDailySpin = isDailySpin;
		int adsResartAfterIap = GameDb.DB.masterValues.adsResartAfterIap;
		int adsStartEpisode = GameDb.DB.masterValues.adsStartEpisode;
		int adsStartLevel = GameDb.DB.masterValues.adsStartLevel;
		// Ads are switched off entirely unless both the start episode and the start level are
		// positive.
		canAdsShow = adsStartEpisode > 0 && adsStartLevel > 0;
		if (canAdsShow)
		{
			SessionDb dB = SessionDb.DB;
			int currentEpisodeIndex = dB.GetCurrentEpisodeIndex();
			int num = dB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
			// Ads are offered only on the daily wheel, only when ads are enabled and only when no
			// ad spin was already used. The player must also be past the start episode or have
			// reached the start level within the start episode.
			canAdsShow = (currentEpisodeIndex > adsStartEpisode || (currentEpisodeIndex == adsStartEpisode && num >= adsStartLevel)) && SessionDb.DB.isAdsEnabled && isFromDailySpin && !dB.isAdsSpin;
		}
		spinAdRewards.SetActive(canAdsShow);
		// When an ad spin was already used, the flag is forced true. ResetTextPanels still hides
		// the ad button in that case, because it also requires isAdsSpin to be false.
		if (SessionDb.DB.isAdsSpin && !canAdsShow)
		{
			canAdsShow = true;
		}
		timerPanel.SetActive(false);
		textPanel.SetActive(true);
		replayXPReward = new List<CombatReward>();
		// If no o1068 entry exists, Find returns null and nothing is stored. CloseAction then
		// sees an empty list and returns to the map.
		CombatReward combatReward = spinArray.Find((CombatReward obj) => obj.id == "o1068");
		if (combatReward != null)
		{
			replayXPReward.Add(combatReward);
		}
		if (isFromDailySpin)
		{
			spinCountPanel.SetActive(true);
			titleText.text = LocalizationManager.Instance.GetText("rewardsSpin");
			if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
			{
				titleText.resizeTextMaxSize = 150;
				titleText.resizeTextMinSize = 10;
				titleText.fontSize = 150;
				titleText.alignByGeometry = true;
			}
			else
			{
				titleText.resizeTextMaxSize = 180;
				titleText.resizeTextMinSize = 1;
				titleText.fontSize = 180;
				titleText.alignByGeometry = false;
			}
			// SpinCount was reset in Awake, so a free-spin count of 0 opens the daily wheel
			// straight into the timer state.
			MaxSpinCount = SessionDb.DB.GetDailySpinInfo().freeSpinCount;
			if (SpinCount >= MaxSpinCount)
			{
				timerPanel.SetActive(true);
				spinCountPanel.SetActive(false);
				textPanel.SetActive(true);
				description.text = LocalizationManager.Instance.GetText("buy_spin1");
			}
			else
			{
				spinCountText.text = string.Empty + MaxSpinCount;
			}
			// dailySpinPurchase has the form "spins,cost". For example, "1,49" gives one spin for
			// 49 gems.
			purchasedSpinsCost = int.Parse(GameDb.DB.masterValues.dailySpinPurchase.Split(',')[1]);
			purchasedSpins = int.Parse(GameDb.DB.masterValues.dailySpinPurchase.Split(',')[0]);
		}
		else
		{
			spinCountPanel.SetActive(true);
			titleText.text = LocalizationManager.Instance.GetText("rewards");
			if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
			{
				titleText.resizeTextMaxSize = 110;
				titleText.resizeTextMinSize = 10;
				titleText.fontSize = 110;
				titleText.alignByGeometry = true;
			}
			else
			{
				titleText.resizeTextMaxSize = 180;
				titleText.resizeTextMinSize = 1;
				titleText.fontSize = 180;
				titleText.alignByGeometry = false;
			}
			// A battle wheel always starts with exactly one spin. More spins come only from
			// purchases or free-spin rewards.
			MaxSpinCount = 1;
			spinCountText.text = string.Empty + MaxSpinCount;
			CombatInfo combatById = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);
			if (combatById != null)
			{
				purchasedSpinsCost = int.Parse(combatById.purchaseSpinWheel.Split(',')[1]);
				purchasedSpins = int.Parse(combatById.purchaseSpinWheel.Split(',')[0]);
			}
			else
			{
				// These are the fallback values when the battle code matches no combat: one spin
				// for 2 gems.
				purchasedSpinsCost = 2;
				purchasedSpins = 1;
			}
		}
		wheelRewardPanel.SetActive(false);
		colors[0] = new Color32((byte)251, (byte)120, (byte)205, (byte)120);
		colors[1] = new Color32((byte)172, (byte)163, (byte)145, (byte)120);
		colors[2] = new Color32((byte)197, (byte)236, (byte)252, (byte)120);
		colors[3] = new Color32((byte)255, (byte)229, (byte)162, (byte)120);
		colors[4] = new Color32((byte)248, (byte)163, (byte)167, (byte)120);
		colors[5] = new Color32((byte)148, (byte)165, (byte)125, (byte)120);
		colors[6] = new Color32((byte)247, (byte)196, (byte)229, (byte)120);
		colors[7] = new Color32((byte)184, (byte)195, (byte)190, (byte)120);
		// Sorting ascending puts the largest distributionPercentage last, and RefineRewards gives
		// the last entry whatever sectors remain.
		spinArray.Sort((CombatReward x, CombatReward y) => x.distributionPercentage.CompareTo(y.distributionPercentage));
		List<CombatReward> list = RefineRewards(spinArray);
		SetSectors(list);
		spinAnimator.SetTrigger("Launch");
		spinButtonObject.SetActive(false);
		buySpinButtonObject.SetActive(false);
		// Same button choice as UpdateSpinUIForSpins and ResetTextPanels: the spin button while
		// spins remain, otherwise the buy button.
		if (SpinCount < MaxSpinCount)
		{
			spinButtonObject.SetActive(true);
			spinAdRewards.SetActive(false);
			spinButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}
		else
		{
			buySpinButtonObject.SetActive(true);
		}
	}

	/// <summary>
	/// Expands the sorted rewards into eight sector entries and shuffles them. Every entry but the
	/// last gets one sector if below 25 percent, otherwise floor(percent / 12.5) sectors. The last
	/// entry fills up to eight. Example: 10, 15, 25 and 50 give 1, 1 and 2 sectors, and 50 gets 8 −
	/// 4 = 4. If earlier entries already exceed eight, the last gets none.
	/// </summary>
	private List<CombatReward> RefineRewards(List<CombatReward> spinRewards)
	{
		List<CombatReward> list = new List<CombatReward>();
		for (int i = 0; i < spinRewards.Count; i++)
		{
			// One duplicate is made per reward, and all sectors of that reward share this same
			// instance.
			CombatReward combatReward = spinRewards[i].Duplicate();
			if (i < spinRewards.Count - 1)
			{
				if (combatReward.distributionPercentage < 25f)
				{
					list.Add(combatReward);
					continue;
				}
				int sectorCount = (int)Mathf.Abs(combatReward.distributionPercentage / 12.5f);
				for (int j = 0; j < sectorCount; j++)
				{
					list.Add(combatReward);
				}
			}
			else
			{
				int remainingSectors = 8 - list.Count;
				for (int k = 0; k < remainingSectors; k++)
				{
					list.Add(combatReward);
				}
			}
		}
		// Fisher–Yates shuffle: each slot swaps with a random slot at or after it, so sectors of
		// the same reward are spread around the wheel.
		for (int l = 0; l < list.Count; l++)
		{
			CombatReward value = list[l];
			int index = UnityEngine.Random.Range(l, list.Count);
			list[l] = list[index];
			list[index] = value;
		}
		return list;
	}

	public void WheelOpen()
	{
		ATSoundManager.Instance.PlaySound(audioSource, ac_WheelOpen);
	}

	/// <summary>
	/// Re-enables closing and the HUD once the launch animation ends. On the first wheel it places
	/// the tutorial hand at the "x,y" position from the SpinWheel tutorial step (parsed with the
	/// invariant culture). It also hides the close button again so that spinning is the only way
	/// forward.
	/// </summary>
	public void LaunchCompleted()
	{
		closeButton.gameObject.SetActive(true);
		if (UIManager.Instance.HudControllerInstance != null)
		{
			UIManager.Instance.HudControllerInstance._hudBloker.SetActive(false);
		}
		if (!TutorialController.Instance.sessionInfo.isSpinWheelTutorialCompleted)
		{
			GameObject tutorialHand = Globals.Instance.tutorialHandObject;
			if (tutorialHand == null)
			{
				tutorialHand = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
			}
			tutorialHand.SetActive(true);
			tutorialHand.transform.SetParent(base.transform, false);
			tutorialHand.transform.SetAsLastSibling();
			TutorialStep dynamicStepForName = TutorialController.Instance.GetDynamicStepForName("SpinWheel");
			float handX = float.Parse(dynamicStepForName.position.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
			float handY = float.Parse(dynamicStepForName.position.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture);
			Vector2 anchoredPosition = new Vector2(handX, handY);
			tutorialHand.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
			tutorialHand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Slide");
			closeButton.gameObject.SetActive(false);
			TutorialController.Instance.DynamicTutorialName = "SpinWheel";
			TutorialController.Instance.IsDynamicTutorialRunning = true;
		}
		spinButton.interactable = true;
		spinButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
	}

	/// <summary>
	/// Rebuilds the sector objects and angleProbList from the list. Every sector fills 12.5 percent
	/// (fillAmount 0.125). Sector i is rotated by 78 + 45·i degrees, with its centre at 45·i +
	/// 22.5. Example: sector 2 is rotated to 168, its stored angle is 112.5, and itemAngle becomes
	/// 3352.5.
	/// </summary>
	private void SetSectors(List<CombatReward> sectorsList)
	{
		if (angleProbList != null)
		{
			angleProbList.Clear();
			angleProbList = null;
		}
		angleProbList = new List<Dictionary<string, object>>();
		if (sectorsGameobjectList != null)
		{
			sectorsGameobjectList.Clear();
			sectorsGameobjectList = null;
		}
		sectorsGameobjectList = new List<GameObject>();
		int count = sectorsList.Count;
		float previousAngle = 0f;
		float previousPercent = 0f;
		for (int i = 0; i < count; i++)
		{
			GameObject sector = UnityEngine.Object.Instantiate(sectorItem);
			sector.transform.SetParent(sectorParent);
			sector.transform.localScale = Vector3.one;
			sector.transform.localPosition = Vector3.zero;
			CombatReward combatReward = sectorsList[i];
			float sectorPercent = 12.5f;
			int colorIndex = i;
			if (i > 7)
			{
				colorIndex = 0;
			}
			sector.GetComponent<Image>().color = colors[colorIndex];
			sector.GetComponent<Image>().fillAmount = sectorPercent / 100f;
			// For i ≥ 1 this adds 12.5 / 10 × 36 = 45 degrees to the previous sector's start.
			// Sector 0 is forced to 0.
			float sectorAngle = previousAngle + previousPercent / 10f * 36f;
			if (i == 0)
			{
				sectorAngle = 0f;
			}
			sector.transform.localEulerAngles = new Vector3(0f, 0f, 78f + sectorAngle);
			previousAngle = sectorAngle;
			previousPercent = sectorPercent;
			sector.GetComponent<WheelSector>().SetContent(sectorPercent, combatReward);
			sectorsGameobjectList.Add(sector);
			// Adds half a sector (12.5 / 20 × 36 = 22.5 degrees), so the stored angle points at
			// the sector's centre.
			sectorAngle += sectorPercent / 20f * 36f;
			// The loop runs once per whole percent, rounded up. A 12.5 reward adds 13 rows and a
			// 25 reward adds 25 rows per sector. The weight of a reward is therefore its sector
			// count times its percentage.
			for (int j = 0; j < combatReward.distributionPercentage; j++)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("SectorIndex", i.ToString());
				dictionary.Add("SectorAngle", sectorAngle.ToString());
				angleProbList.Add(dictionary);
			}
		}
		int rowCount = angleProbList.Count;
		// Picks the first landing angle, which SpinButtonAction uses. ResetSpin picks again from
		// the same table after each spin.
		randomValue = UnityEngine.Random.Range(0, rowCount);
		itemAngle = 3240f + float.Parse(angleProbList[randomValue]["SectorAngle"].ToString());
	}

	/// <summary>
	/// Counts the finished spin, in the daily store as well when this is the daily wheel, then
	/// chooses the spin or buy button. It restores music volume, removes the looping spin sound and
	/// plays the stop sound. Finally it arms the sector colliders so that PointerCallBack can
	/// report the winning sector.
	/// </summary>
	public void EndSpin()
	{
		if (isFromDailySpin)
		{
			DailySpinCalculation.DeductRemainingSpinCount();
		}
		SpinCount++;
		buySpinButtonObject.SetActive(false);
		spinButtonObject.SetActive(false);
		if (SpinCount >= MaxSpinCount)
		{
			if (isFromDailySpin)
			{
				timerPanel.SetActive(true);
				spinCountPanel.SetActive(false);
				textPanel.SetActive(false);
			}
			buySpinButtonObject.SetActive(true);
		}
		else
		{
			spinButtonObject.SetActive(true);
			spinAdRewards.SetActive(false);
			spinButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}
		// The counter shows remaining spins. For example, Max 2 and Spin 1 show "1".
		spinCountText.text = string.Empty + (MaxSpinCount - SpinCount);
		ATSoundManager.Instance.MusicVol = 1f;
		if (GameObject.Find("Audio: spin dice_loop") != null)
		{
			UnityEngine.Object.Destroy(GameObject.Find("Audio: spin dice_loop"));
		}
		PlaySoundManager.Instance.bgAudioSource.Play();
		ATSoundManager.Instance.PlaySound(audioSource, ac_WheelStop);
		Invoke("AnimateReward", 0f);
		description.text = LocalizationManager.Instance.GetText("buy_spin1");
	}

	/// <summary>
	/// Turns on the collider of every child that has a WheelSector. Children without one are
	/// skipped.
	/// </summary>
	private void AnimateReward()
	{
		for (int i = 0; i < sectorParent.childCount; i++)
		{
			GameObject sector = sectorParent.GetChild(i).gameObject;
			WheelSector component = sector.GetComponent<WheelSector>();
			if (component != null)
			{
				component.EnableCollider();
			}
		}
	}

	/// <summary>
	/// Receives the hit sector and shows its reward. All colliders are disabled first so that only
	/// one sector can report per spin. The reward is stored for ResetSpin, which runs 2 s later;
	/// the reward sound plays at 1.3 s.
	/// </summary>
	public void PointerCallBack(GameObject item)
	{
		WheelSector component = item.GetComponent<WheelSector>();
		CombatReward data = component.GetData();
		for (int i = 0; i < sectorParent.childCount; i++)
		{
			GameObject sector = sectorParent.GetChild(i).gameObject;
			WheelSector component2 = sector.GetComponent<WheelSector>();
			if (component2 != null)
			{
				component2.DisableColliders();
			}
		}
		int rewardCount = data.rewardCount;
		string categoryCode = data.categoryCode;
		string id = data.id;
		switch (categoryCode)
		{
		case "oc58":
			switch (id)
			{
			case "o1068":
				// With the XP offer bought, the amount is multiplied by xpCount. For example, 50
				// with xpCount 2 shows "50x2" and grants 100. The coin branch below works the same
				// way with coinsCount.
				if (SessionDb.DB.isXpOfferPurchased)
				{
					rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + "x" + SessionDb.DB.xpCount.ToString() + " " + LocalizationManager.Instance.GetText("xp");
					int num6 = int.Parse(SessionDb.DB.xpCount.ToString());
					rewardCount *= num6;
				}
				else
				{
					rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("xp");
				}
				break;
			case "o1069":
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("storeGemsTab");
				break;
			case "o1070":
				if (SessionDb.DB.isCoinOfferPurchased)
				{
					rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + "x" + SessionDb.DB.coinsCount.ToString() + " " + LocalizationManager.Instance.GetText("storeCoinsTab");
					int num7 = int.Parse(SessionDb.DB.coinsCount.ToString());
					rewardCount *= num7;
				}
				else
				{
					rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("storeCoinsTab");
				}
				break;
			case "o1071":
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("storeEnergyTab");
				break;
			case "o1548":
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("free") + " " + LocalizationManager.Instance.GetText("spins");
				break;
			}
			SetImage(id);
			break;
		case "oc24":
			rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " cards";
			SetCharacterCard(id);
			break;
		case "oc88":
			switch (id)
			{
			case "o1442":
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("magic") + " " + LocalizationManager.Instance.GetText("tokens");
				break;
			case "o1444":
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("fire") + " " + LocalizationManager.Instance.GetText("tokens");
				break;
			case "o1443":
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("science") + " " + LocalizationManager.Instance.GetText("tokens");
				break;
			case "o1445":
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("dark") + " " + LocalizationManager.Instance.GetText("tokens");
				break;
			// Any other id in this category is labelled with the "might" token text.
			default:
				rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + LocalizationManager.Instance.GetText("might") + " " + LocalizationManager.Instance.GetText("tokens");
				break;
			}
			SetImage(id);
			break;
		case "oc52":
		case "oc50":
		{
			ATBaseModel @object = GameDb.DB.GetObject(categoryCode, id);
			rewardText.text = LocalizationManager.Instance.GetText("youWon") + " " + rewardCount + " " + @object.name;
			SetImage(id);
			break;
		}
		// An unknown category leaves the previous text and image in place, but the reward is still
		// stored and granted.
		default:
			break;
		}
		wheelRewardPanel.SetActive(true);
		textPanel.SetActive(false);
		rewardAnimator.SetTrigger("Reward");
		Invoke("ResetSpin", 2f);
		rewardCategoryCode = categoryCode;
		rewardCode = id;
		addRewardCount = rewardCount;
		Invoke("playSoundForReward", 1.3f);
	}

	private void playSoundForReward()
	{
		ATSoundManager.Instance.PlaySound(audioSource, ac_WheelReward);
	}

	/// <summary>
	/// Uses the reward's "_1" icon at native size, except o1071, which is forced to 190×250. The
	/// Icon child is hidden because only character cards use it.
	/// </summary>
	private void SetImage(string code)
	{
		string text = code + "_1";
		rewardImage.sprite = Utility.GetIconsImage(text);
		if (code == "o1071")
		{
			rewardImage.SetNativeSize();
			((Component)rewardImage).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(190f, 250f);
		}
		else
		{
			rewardImage.SetNativeSize();
		}
		((Component)rewardImage.transform.Find("Icon")).gameObject.SetActive(false);
	}

	/// <summary>
	/// Character cards show a card background chosen by characterType, with the character's "_10"
	/// image in the Icon child.
	/// </summary>
	private void SetCharacterCard(string code)
	{
		CharacterInfo characterById = SessionDb.DB.GetCharacterById(code);
		rewardImage.sprite = Resources.Load<Sprite>("Images/Characters Gallary/card_" + (int)characterById.characterType);
		((Component)rewardImage).GetComponent<RectTransform>().sizeDelta = new Vector2(112f, 158f);
		Sprite imageFromPath = Utility.GetImageFromPath("Images/UI/Icons/" + code + "_10");
		((Component)rewardImage.transform.Find("Icon")).GetComponent<Image>().sprite = imageFromPath;
		((Component)rewardImage.transform.Find("Icon")).gameObject.SetActive(true);
		((Component)rewardImage.transform.Find("Icon")).GetComponent<RectTransform>().sizeDelta = new Vector2(58f, 100f);
	}

	/// <summary>
	/// Runs 2 s after ResetSpin, about 4 s after the hit. It returns the wheel to its idle state,
	/// clears isSpinning and unblocks the HUD. The ad button reappears only on a daily wheel with
	/// ads allowed and no ad spin used yet.
	/// </summary>
	private void ResetTextPanels()
	{
		wheelRewardPanel.SetActive(false);
		textPanel.SetActive(true);
		closeButton.gameObject.SetActive(true);
		isSpinning = false;
		if (UIManager.Instance.HudControllerInstance != null)
		{
			UIManager.Instance.HudControllerInstance._hudBloker.SetActive(false);
		}
		if (SpinCount < MaxSpinCount)
		{
			spinButtonObject.SetActive(true);
			spinButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}
		else
		{
			buySpinButtonObject.SetActive(true);
			spinAdRewards.SetActive(canAdsShow && isFromDailySpin && !SessionDb.DB.isAdsSpin);
		}
	}

	/// <summary>
	/// Grants the stored reward and then clears the category, so QuittingApplication will not grant
	/// it a second time. The next landing angle is drawn from the unchanged table, so the next spin
	/// is decided already.
	/// </summary>
	private void ResetSpin()
	{
		AddRewardToSession(rewardCategoryCode, rewardCode, 1, addRewardCount);
		rewardCategoryCode = string.Empty;
		Invoke("ResetTextPanels", 2f);
		int count = angleProbList.Count;
		randomValue = UnityEngine.Random.Range(0, count);
		itemAngle = 3240f + float.Parse(angleProbList[randomValue]["SectorAngle"].ToString());
	}

	/// <summary>
	/// Builds the sector rewards without the one at index and adds its percentage to the first
	/// remaining reward, which is moved to the end. It destroys every sector child except the first
	/// and rebuilds through SetSectors.
	/// </summary>
	private void ResetWheelWithoutIndex(int index)
	{
		List<CombatReward> list = new List<CombatReward>();
		float distributionPercentage = 0f;
		for (int i = 0; i < sectorsGameobjectList.Count; i++)
		{
			GameObject sector = sectorsGameobjectList[i];
			CombatReward data = sector.GetComponent<WheelSector>().GetData();
			if (i != index)
			{
				list.Add(data);
			}
			else
			{
				distributionPercentage = data.distributionPercentage;
			}
		}
		CombatReward combatReward = list[0];
		combatReward.distributionPercentage += distributionPercentage;
		list.RemoveAt(0);
		list.Add(combatReward);
		for (int j = 1; j < sectorParent.childCount; j++)
		{
			UnityEngine.Object.Destroy(sectorParent.GetChild(j).gameObject);
		}
		SetSectors(list);
	}

	private void ResetSpinCount()
	{
		SpinCount = 0;
	}

	/// <summary>
	/// Applies a reward with animation. Cards go to the character and play the card animation.
	/// Currencies and XP fly to HUD targets on the daily wheel and to the Center targets on a
	/// battle wheel. Tokens are marked as given in the battle when this is a battle wheel. Free
	/// spins raise MaxSpinCount and update the counter, and anything else goes to
	/// CollectibleManager.
	/// </summary>
	private void AddRewardToSession(string categoryCode, string objectCode, int level, int count)
	{
		if (categoryCode == "oc24")
		{
			Analytics("Character_Card", count);
			CharacterInfo characterById = SessionDb.DB.GetCharacterById(objectCode);
			if (isFromDailySpin)
			{
				Utility.AddCardToCharacter(characterById, count, "DailySpin");
			}
			else
			{
				Utility.AddCardToCharacter(characterById, count, "ReplaySpin");
			}
			ShowCardAnimation(characterById);
			return;
		}
		switch (objectCode)
		{
		case "o1070":
			Analytics("Coins", count);
			SessionDb.DB.currency.Add(CurrencyType.Coins, count);
			if (isFromDailySpin)
			{
				ShowAnimation(Destination.Coins, count);
			}
			else
			{
				ShowAnimation(Destination.CoinsCenter, count);
			}
			break;
		case "o1069":
			Analytics("Gems", count);
			SessionDb.DB.currency.Add(CurrencyType.Gems, count);
			if (isFromDailySpin)
			{
				ShowAnimation(Destination.Gems, count);
			}
			else
			{
				ShowAnimation(Destination.GemsCenter, count);
			}
			break;
		case "o1068":
			Analytics("Xp", count);
			Utility.UpdateCharacterXp("o615", count);
			if (isFromDailySpin)
			{
				ShowAnimation(Destination.Xp, count);
			}
			else
			{
				ShowAnimation(Destination.XpCenter, count);
			}
			break;
		case "o1071":
			Analytics("Lives", count);
			SessionDb.DB.currency.Add(CurrencyType.Lives, count);
			if (isFromDailySpin)
			{
				ShowAnimation(Destination.Lives, count);
			}
			else
			{
				ShowAnimation(Destination.LivesCenter, count);
			}
			break;
		case "o1548":
			Analytics("Free_Spin", count);
			MaxSpinCount += count;
			spinCountText.text = string.Empty + (MaxSpinCount - SpinCount);
			description.text = LocalizationManager.Instance.GetText("spin_reward_collect");
			break;
		case "o1441":
		case "o1442":
		case "o1443":
		case "o1444":
		case "o1445":
			Analytics("Token" + objectCode, count);
			SessionDb.DB.AddToken(objectCode, count);
			UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
			ShowAnimation(Destination.Inventory, count);
			if (!isFromDailySpin)
			{
				SessionDb.DB.SetTokenGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, objectCode);
			}
			break;
		default:
			Analytics(categoryCode, count);
			CollectibleManager.Instance.UpdateReward(categoryCode, objectCode, level, count);
			UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
			ShowAnimation(Destination.Inventory, count);
			break;
		}
	}

	/// <summary>
	/// While the daily wheel is out of spins, the countdown is refreshed every frame. At zero,
	/// UpdateSpinUIForSpins raises MaxSpinCount by purchasedSpins, which ends this state.
	/// </summary>
	private void Update()
	{
		if (isFromDailySpin && SpinCount >= MaxSpinCount)
		{
			timerText.text = TimeCalculation.ConvertSecToString(SessionDb.DB.GetDailySpinInfo().spinRemainingTime);
			if (SessionDb.DB.GetDailySpinInfo().spinRemainingTime <= 0)
			{
				UpdateSpinUIForSpins(0);
			}
		}
	}

	/// <summary>
	/// Flies a copy of the reward image to the destination, then hides the top HUDs after 2 s.
	/// </summary>
	private void ShowAnimation(Destination destination, int count)
	{
		GameObject movableReward = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/DailyReward/MovableReward")) as GameObject;
		movableReward.transform.SetParent(base.transform, false);
		movableReward.transform.localScale = Vector3.one;
		movableReward.transform.localPosition = Vector3.zero;
		movableReward.GetComponent<MoveRewardsOnCurve>().Init(rewardImage.sprite, ((Component)rewardImage).gameObject, destination, count);
		Invoke("RemoveHUD", 2f);
	}

	/// <summary>
	/// Starts the card coroutine and places the RewardsBottom HUD 150 units up. CloseAction later
	/// destroys it by its tag.
	/// </summary>
	private void ShowCardAnimation(CharacterInfo info)
	{
		StartCoroutine(CreateObjects(info));
		GameObject rewardsBottom = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject;
		if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
		{
			GameObject levelLayer = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
			rewardsBottom.transform.SetParent(levelLayer.transform, false);
			levelLayer.transform.SetAsLastSibling();
		}
		else
		{
			rewardsBottom.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
		}
		rewardsBottom.transform.localScale = Vector3.one;
		rewardsBottom.transform.localPosition = Vector3.zero;
		rewardsBottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 150f);
		rewardsBottom.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(Destination.Characters);
		Invoke("RemoveHUD", 2f);
	}

	/// <summary>
	/// Spawns one card animation every 0.15 s, addRewardCount times. For example, 4 cards appear at
	/// 0, 0.15, 0.30 and 0.45 s.
	/// </summary>
	private IEnumerator CreateObjects(CharacterInfo info)
	{
		for (int i = 0; i < addRewardCount; i++)
		{
			GameObject newItem = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/SpinWheel/SpinCardAnimation")) as GameObject;
			newItem.transform.SetParent(base.transform, false);
			newItem.SetActive(true);
			newItem.transform.localScale = Vector3.one;
			newItem.GetComponent<SpinCardAnimation>().SetData(info);
			yield return new WaitForSeconds(0.15f);
		}
		yield return null;
	}

	private void RemoveHUD()
	{
		if (GameObject.FindWithTag("RewardTopXp") != null)
		{
			GameObject.FindWithTag("RewardTopXp").GetComponent<RewardTopXp>().HideRewardTopXpHUD();
		}
		if (GameObject.FindWithTag("RewardTop") != null)
		{
			GameObject.FindWithTag("RewardTop").GetComponent<RewardTop>().HideRewardTopHUD();
		}
	}

	/// <summary>
	/// Grants a reward that PointerCallBack has shown but ResetSpin has not yet applied. After
	/// ResetSpin the category is empty, so nothing is granted.
	/// </summary>
	public void QuittingApplication()
	{
		if (!string.IsNullOrEmpty(rewardCategoryCode) && !string.IsNullOrEmpty(rewardCode))
		{
			AddRewardToSessionWithoutAnimation(rewardCategoryCode, rewardCode, 1, addRewardCount);
		}
	}

	/// <summary>
	/// Applies the same rewards as AddRewardToSession, with no animations, HUD or counter updates.
	/// </summary>
	private void AddRewardToSessionWithoutAnimation(string categoryCode, string objectCode, int level, int count)
	{
		if (categoryCode == "oc24")
		{
			Analytics("Character_Card", count);
			CharacterInfo characterById = SessionDb.DB.GetCharacterById(objectCode);
			if (isFromDailySpin)
			{
				Utility.AddCardToCharacter(characterById, count, "DailySpin");
			}
			else
			{
				Utility.AddCardToCharacter(characterById, count, "ReplaySpin");
			}
			return;
		}
		switch (objectCode)
		{
		case "o1070":
			Analytics("Coins", count);
			SessionDb.DB.currency.Add(CurrencyType.Coins, count);
			break;
		case "o1069":
			Analytics("Gems", count);
			SessionDb.DB.currency.Add(CurrencyType.Gems, count);
			break;
		case "o1068":
			Analytics("Xp", count);
			Utility.UpdateCharacterXp("o615", count);
			break;
		case "o1548":
			Analytics("Free_Spin", count);
			MaxSpinCount += count;
			break;
		case "o1071":
			Analytics("Lives", count);
			SessionDb.DB.currency.Add(CurrencyType.Lives, count);
			break;
		case "o1445":
		case "o1444":
		case "o1442":
		case "o1441":
		case "o1443":
			Analytics("Token" + objectCode, count);
			SessionDb.DB.AddToken(objectCode, count);
			UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
			if (!isFromDailySpin)
			{
				SessionDb.DB.SetTokenGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, objectCode);
			}
			break;
		default:
			Analytics(categoryCode, count);
			CollectibleManager.Instance.UpdateReward(categoryCode, objectCode, level, count);
			UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
			break;
		}
	}

	/// <summary>
	/// Sends a Rewards_Spin event. spinNumber is read after EndSpin has incremented SpinCount, so
	/// the first spin reports 1.
	/// </summary>
	private void Analytics(string type, int count)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
		dictionary.Add("rewardType", type);
		dictionary.Add("rewardCount", count);
		dictionary.Add("spinNumber", SpinCount);
		if (isFromDailySpin)
		{
			dictionary.Add("drivenType", "DailySpin");
		}
		else
		{
			dictionary.Add("drivenType", "ReplaySpin");
		}
		if (SessionDb.DB != null)
		{
			dictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
			dictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
		}
		AnalyticsManager.FireAnalyticsEvent("Rewards_Spin", dictionary);
	}

	public void FreeWheelAdButton()
	{
		// Ads are blocked while the spin tutorial runs.
		if (TutorialController.Instance.IsDynamicTutorialRunning)
		{
			return;
		}
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		if (Utility.IsInternetAvailable())
		{
			// The ad button is hidden while the ad plays. OnVideoWatched shows it again only if
			// the video was not watched.
			spinAdRewards.SetActive(false);
			AdManager.Instance.ShowAd(OnVideoWatched, "Spin_Wheel");
		}
		else
		{
			GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
		}
	}

	/// <summary>
	/// On success, the ad's spin count replaces purchasedSpins and isAdsSpin blocks further ad
	/// offers. A zero-cost Contains call raises the purchase alert, which is confirmed at once, and
	/// its message is replaced with the free-spin text. On failure, an ads-not-available panel
	/// appears and the ad button returns.
	/// </summary>
	private void OnVideoWatched(bool isVideoWatched)
	{
		if (isVideoWatched)
		{
			purchasedSpins = GameDb.DB.masterValues.adSpinRewards;
			SessionDb.DB.isAdsSpin = true;
			string text = LocalizationManager.Instance.GetText("you_got") + " " + purchasedSpins + " " + LocalizationManager.Instance.GetText("free") + " " + LocalizationManager.Instance.GetText("rewardsSpin");
			string text2 = LocalizationManager.Instance.GetText("buySpinButton");
			if (SessionDb.DB.currency.Contains(CurrencyType.Gems, 0, true, "alertde", text2, true, purchasedSpins))
			{
				alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
				alert.isSpinwheel = true;
			}
			alert.OnRightButtonClick();
			// This adds the ad spins through the same path as a gem purchase, without deducting
			// any gems.
			UpdateSpinUIForSpins(purchasedSpins);
			alert.m_TextMessage.text = text;
			return;
		}
		GameObject gameObject = Resources.Load("Prefabs/UI/Alerts/AdRewardAlertPanel") as GameObject;
		gameObject = UnityEngine.Object.Instantiate(gameObject);
		if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
		{
			GameObject gameObject2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
			gameObject.transform.SetParent(gameObject2.transform, false);
			gameObject2.transform.SetAsLastSibling();
		}
		else
		{
			gameObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
		}
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.GetComponent<AdRewardsAlert>().AdsNOtAvailable();
		spinAdRewards.SetActive(true);
	}
}

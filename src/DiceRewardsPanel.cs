/*
 * Runs a dice-opening panel: the player drags the front dice of a queue, its rewards are resolved,
 * granted to the session and animated one at a time, then summed up in a grid, and the next dice
 * loads until none remain, when an offer to buy more is shown. SetData loads _dicesList[0] into
 * _rewardsList, OnDiceDetected starts it, and SetRewardIcons resolves the front reward.
 * OnTapAction, ShowRewardAnimation and ChangeReward advance it, and ChangeReward consumes the dice
 * and calls SetData again. _rewardsDupList tracks rewards not yet granted so QuittingApplication
 * can grant them. Timed steps use Invoke by method name, so renaming those methods breaks the
 * timing.
 */
using DG.Tweening;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One panel handles several dice in turn. Start runs once, SetData runs again for each dice, and
/// OnDestroy removes the event handlers that Start and SetMoreDiceUI attach.
/// </summary>
public class DiceRewardsPanel : MonoBehaviour
{

	/// <summary>
	/// Receives the "Rotate" trigger when a dice is dropped, and again when a dice found inside a
	/// dice is opened.
	/// </summary>
	public Animator diceAnimator;
	/// <summary>
	/// Pulsed with the "click" trigger each time the totalDiceCount text is rewritten.
	/// </summary>
	public Animator numberUpdateAnim;
	public Text dragInfoText;
	/// <summary>
	/// Raises OnDiceDetected when the player drops the dice. Its isDraggingEnabled flag is kept
	/// equal to isDraggingAllowed, and ShowTotarReward turns it on again after a reveal.
	/// </summary>
	public DiceDrag dragComponent;
	/// <summary>
	/// Lets the player advance to the next reward. SetData and every OnTapAction turn it off.
	/// ShowReward, ChangeReward, enableButtonAction and RemoveAnimationbject turn it back on, the
	/// first two only when neither reveal flag is set.
	/// </summary>
	public Button tapAnyWhereButton;
	/// <summary>
	/// Visible while no dice is being opened: SetData shows it and OnDiceDetected hides it, so
	/// QuittingApplication reads a hidden background as a dice in progress.
	/// </summary>
	public GameObject backButtonBG;
	public GameObject rewardCounterPanel;
	/// <summary>
	/// Shown two seconds after a drop when condition is true. Pressing it sets isRevealButtonClick,
	/// which turns the remaining reward animations into immediate calls.
	/// </summary>
	public GameObject revealButton;
	public Text rewardCounterText;
	public Animator rewardCounterAnimator;
	public Image diceImage;
	public Image animationDice;
	public Image animationDiceBlur;
	public Image characterIcon;
	public Image costTypeIcon;
	public Sprite coinsSprite;
	public Text diceName;
	public GameObject characterBG;
	public GameObject diceAnimationGlow;
	public GameObject moreDicePanel;
	public GameObject moreDiceGemsIcon;
	public GameObject moreDiceOfferGemsIcon;
	public Image moreDiceIcon;
	public Image moreDiceOfferIcon;
	public Text moreDiceTitle;
	public Text moreDiceButtonText;
	public Text moreDiceOfferTitle;
	public Text moreDiceOfferButtonText;
	public AudioClip ac_RewardReveal;
	public AudioClip ac_RewardCollect;
	public AudioClip ac_CharacterRevel;
	public AudioClip ac_XPReveal;
	public AudioClip ac_CoinsReveal;
	public AudioClip ac_GemsReveal;
	public AudioClip ac_ArtifactsTricks_Reveal;
	public AudioSource audioSource;
	public GameObject offerPanel;
	public GameObject buyMorePanel;
	public GameObject diceOfferPanel;
	public GameObject paperBG;
	public Text offerText;
	public Text timerText;
	public Text offerExpireText;
	public Text subTitleText;
	public Button buyButton;
	/// <summary>
	/// Raised directly from CloseAction in the early-progress case; otherwise its current handlers
	/// are attached to the DicePanel that CloseAction opens.
	/// </summary>
	public event Action CloseButtonActionEvent;

	/// <summary>
	/// Seconds left on the shown offer, set by setTimer and recomputed on each tick of
	/// updateTimerText.
	/// </summary>
	private int leftTime;
	/// <summary>
	/// When true, each show step calls the next one directly instead of scheduling it with Invoke,
	/// so the rest of the current dice resolves in one pass without reward prefabs. OnDiceDetected
	/// clears it for each new dice.
	/// </summary>
	private bool isRevealButtonClick;
	/// <summary>
	/// Queue of dice, with the front one at index 0. Each entry is a Dictionary holding "Rewards"
	/// as a List&lt;CombatReward&gt; and either "TreasureDiceInfo" or "CharacterCode". Code that
	/// reads a treasure dice assumes the first key is present whenever the second is absent.
	/// </summary>
	private List<System.Object> _dicesList;
	/// <summary>
	/// Rewards of the current dice still to be shown, with the front reward at index 0. OnTapAction
	/// removes the front one, and dice rewards append their contents.
	/// </summary>
	private List<CombatReward> _rewardsList = new List<CombatReward>();
	/// <summary>
	/// Rewards not yet granted to the session; each grant removes index 0, and QuittingApplication
	/// grants whatever remains when the panel is quit mid-dice. It holds the same CombatReward
	/// objects as _rewardsList, so a rolled rewardCount is shared between the two lists.
	/// </summary>
	private List<CombatReward> _rewardsDupList = new List<CombatReward>();
	private bool isDraggingAllowed = true;
	/// <summary>
	/// Category and id of the front reward. SetRewardIcons writes them, and OnTapAction,
	/// IsFirstReward and the reveal sound choice read them.
	/// </summary>
	private string rewardCatCode = string.Empty;
	private string rewardObjectCode = string.Empty;
	/// <summary>
	/// Points at the front CombatReward when SetRewardIcons runs. Its id is overwritten with the
	/// resolved code so AddReward can build the summary cell from it.
	/// </summary>
	private CombatReward consolidatedReward;
	/// <summary>
	/// Given the same sprite as diceImage in SetData and OnHideAnimationComplete.
	/// </summary>
	public Image addDiceImage;
	private GameObject rewardAnimationObject;
	/// <summary>
	/// Amount of the front reward after rolling; forced to 1 when the reward is itself a dice.
	/// </summary>
	private int _rewardCount;
	/// <summary>
	/// HUD target chosen from the reward id: coins, gems, XP and lives map to their own
	/// destinations, and every other id maps to Inventory.
	/// </summary>
	private Destination _dest;
	/// <summary>
	/// Holds the object the drag component reported for the dice just dropped.
	/// </summary>
	[HideInInspector]
	public GameObject draggedObject;
	private GameObject cardUnlockAnimationItem;
	private GameObject cardUnlockAnimationObject;
	/// <summary>
	/// Set when the front card reward unlocks a character. It suppresses the generic start
	/// animation and routes OnTapAction to the unlock, zoom and end steps;
	/// ShowCharacterUnlockEndAnimation clears it.
	/// </summary>
	private bool isCardUnlockAnimation;
	/// <summary>
	/// True between the unlock animation and its card zoom. While it is set, OnTapAction neither
	/// adds a summary cell, removes the front reward nor schedules the summary panel.
	/// </summary>
	private bool showCardZoom;
	private GameObject diceRewardAnimationItem;
	private GameObject diceRewardObject;
	private GameObject cardRankAnimationItem;
	private GameObject cardRankAnimationObject;
	/// <summary>
	/// Set when the front card reward only adds cards to a character; ShowCharacterRankEndAnimation
	/// clears it.
	/// </summary>
	private bool isCardRankAnimation;
	private CharacterInfo _rewardCharacterInfo;
	/// <summary>
	/// Where the panel was opened from. "PVPDefenceLog" skips removing stored dice and lowering the
	/// dice count, and "inventory" forces the coin-dice panel in SetMoreDiceUI.
	/// </summary>
	private string screenDrivenType;
	/// <summary>
	/// Set when a card reward crossed the unlock threshold. It picks the save state in ChangeReward
	/// and the parent of the rewards bar.
	/// </summary>
	private bool isCharacterUnlocked;
	/// <summary>
	/// Template that AddReward clones into its own parent. The loops that clear the grid start at
	/// child 1, leaving the first child in place.
	/// </summary>
	public GameObject rewardCellCache;
    public Text totalDiceCount;

    /// <summary>
    /// When set, CloseButtonAction plays closeOut instead of end, and CloseConsolidateRewardPanel
    /// triggers close and then clears it.
    /// </summary>
    private bool isReveal = false;
	/// <summary>
	/// Animation requests for diceRewardAnimator. SetAnimation acts on launch, open, close, end and
	/// closeOut, and ignores None and the Count sentinel.
	/// </summary>
	public enum DiceAnimationType
	{
		None,
		launch,
		open,
		close,
		end,
		closeOut,
		Count
	}

	/// <summary>
	/// Parent of the summary cells; child 0 is kept whenever the grid is cleared.
	/// </summary>
	public Transform content;
	/// <summary>
	/// Panel animator driven by SetAnimation and End through the SlideIn, open, close and SlideBack
	/// triggers.
	/// </summary>
	public Animator diceRewardAnimator;
	public GameObject rewardButton;
	public GameObject consolidateRewardPanel;
	public GameObject nextDiceObject;
    /// <summary>
    /// Dice count shown as "+N". It is seeded from the HUD's alldiceCount when zero or below, and
    /// SetOpenAnimation lowers it by one per finished dice. AddDiceToUI resets it to 0 so that
    /// SetData reloads it after a purchase.
    /// </summary>
    private int i_totalDiceCount = 0;
	private string _inventoryItem;
	/// <summary>
	/// While true, OnTapAction returns at once. It is set while a first-time reward hint is up and
	/// cleared 1.5 s later by EnabledTouchesFromTutorial.
	/// </summary>
	private bool isTutorialRunning;
	/// <summary>
	/// battleType of the character behind a character dice; a value of 1 also counts coin rewards
	/// toward the arena coin achievement.
	/// </summary>
	private int arenaBattleType;


	public GridLayoutGroup gridLayOut;
	/// <summary>
	/// tresureCode of the current treasure dice. AddReward compares it with the loot dice codes to
	/// drive the loot dice tutorial counters.
	/// </summary>
	private string diceCode;
	/// <summary>
	/// Offer product picked in SetMoreDiceUI and bought through AddProduct and onInappResult.
	/// </summary>
	private StoreInfo storeInfo;
	private InappController inappController;
	private AlertView alertView;
	/// <summary>
	/// Price of treasureStoreInfo, checked and deducted in the coin and gem purchase paths.
	/// </summary>
	private int productCostAmount;
	/// <summary>
	/// Coin- or gem-priced dice product shown when no offer is available.
	/// </summary>
	private StoreInfo treasureStoreInfo;
	/// <summary>
	/// Session timer record of the shown offer. When it is null, updateTimerText reads the
	/// remaining time from storeInfo.timeForOffer instead.
	/// </summary>
	private OfferInfo offerInfo;
	/// <summary>
	/// Currency of treasureStoreInfo, parsed from its productCostType; GotoStore switches on it.
	/// </summary>
	private Constants.Store_Type costType;
	private GameObject diceTutorialhand;
	private bool isDiceTutorialRunning;
	private bool isGoldDice;
	/// <summary>
	/// True once the player is past the episode or level set by skipAnimEpisode and skipAnimLevel;
	/// only then does a drop schedule the reveal button.
	/// </summary>
	private bool condition;

    void Start()
    {
        // HudControllerInstance is read below and throughout the panel, so the HUD is created here
        // when missing.
        if (UIManager.Instance.HudControllerInstance == null)
        {
            LoadHud();
        }
        // Slides the panel in and fills the buy-more area before the player can drag anything.
        SetAnimation(DiceAnimationType.launch);
        SetMoreDiceUI();

        // Prefabs are loaded once here and instantiated per reward by the unlock, reward and rank
        // animation methods.
        cardUnlockAnimationItem = Resources.Load("Prefabs/UI/CharacterGallery/CharacterUnlockV2") as GameObject;
        diceRewardAnimationItem = Resources.Load("Prefabs/UI/RewardHUD/DiceRewards") as GameObject;
        cardRankAnimationItem = Resources.Load("Prefabs/UI/CharacterGallery/CharacterRankUpCards") as GameObject;

        // OnDestroy removes this subscription.
        dragComponent.OnDiceDetected += OnDiceDetected;

        if (Utility.GetFont() != null)
        {
            dragInfoText.font = Utility.GetFont();
            diceName.font = Utility.GetFont();
        }

        // Line spacing per language: 0.7 for ru and tr, 1 for ko and ja, and 0.6 otherwise.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            dragInfoText.lineSpacing = 0.7f;
            diceName.lineSpacing = 0.7f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            dragInfoText.lineSpacing = 1f;
            diceName.lineSpacing = 1f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            dragInfoText.lineSpacing = 0.7f;
            diceName.lineSpacing = 0.7f;
        }
        else
        {
            dragInfoText.lineSpacing = 0.6f;
            diceName.lineSpacing = 0.6f;
        }
        // Shows the HUD's total dice count. i_totalDiceCount takes the same value, so SetData does
        // not reload it.
        this.totalDiceCount.text = "+" + (UIManager.Instance.HudControllerInstance.alldiceCount).ToString();
        numberUpdateAnim.SetTrigger("click");
        i_totalDiceCount = UIManager.Instance.HudControllerInstance.alldiceCount;
        consolidateRewardPanel.SetActive(false);

        // During the dynamic tutorial, the guiding hand is placed for the current step.
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            ShowHandTutorial();
        }

        int EpisodeNum = GameDb.DB.masterValues.skipAnimEpisode;
        int LevelNum = GameDb.DB.masterValues.skipAnimLevel;

        SessionDb s = SessionDb.DB;
        int currentepisode = s.GetCurrentEpisodeIndex();
        // finishedLevels counts the levels finished in the current episode plus one.
        int finishedLevels = s.GetFinishedLevelsInEpisode(currentepisode - 1) + 1;

        // Example: with skipAnimEpisode 2 and skipAnimLevel 5, episode 3 passes on the first test.
        // Episode 1 with 4 finished levels gives finishedLevels 5 and passes on the second test,
        // which does not look at the episode.
        condition = (currentepisode > EpisodeNum || (finishedLevels >= LevelNum)) ? true : false;
    }

    /// <summary>
    /// Reloads the counter from the HUD and pulses it; SetData calls this only when the counter is
    /// zero or below.
    /// </summary>
    private void SetDiceCount()
    {
        i_totalDiceCount = UIManager.Instance.HudControllerInstance.alldiceCount;
        this.totalDiceCount.text = "+" + (i_totalDiceCount).ToString();
        numberUpdateAnim.SetTrigger("click");
    }

    /// <summary>
    /// Named so that GameObject.Find("HudCanvas") in ShowDicePurchaseTutorialHand finds this
    /// instance.
    /// </summary>
    public void LoadHud()
    {
        GameObject hudsContainer = Instantiate(Resources.Load("Prefabs/HudCanvas")) as GameObject;
        hudsContainer.name = "HudCanvas";
    }

    private List<CombatReward> CreateLootDiceReward()
    {
        // Builds the loot dice reward: three tokens of one character type. The type is chosen by
        // comparing diceClaimCount with the running totals of the might, science, dark, fire and
        // mystic groups.
        List<CombatReward> combatRewards = new List<CombatReward>();

        CombatReward cr = new CombatReward();
        cr.categoryCode = Constants.TOKEN_CATEGORY;

        CharacterInfo[] info = SessionDb.DB.GetAllCharacters();
        List<CharacterInfo> allCharacters = info.ToList();
        List<CharacterInfo> might = allCharacters.FindAll(obj => obj.characterType == WizardController.CharacterType.Might);
        List<CharacterInfo> science = allCharacters.FindAll(obj => obj.characterType == WizardController.CharacterType.Science);
        List<CharacterInfo> dark = allCharacters.FindAll(obj => obj.characterType == WizardController.CharacterType.Dark);
        List<CharacterInfo> fire = allCharacters.FindAll(obj => obj.characterType == WizardController.CharacterType.Fire);
        List<CharacterInfo> mystic = allCharacters.FindAll(obj => obj.characterType == WizardController.CharacterType.Magic);

        // Example: with 2 might and 3 science characters, claim counts 0 and 1 give might tokens
        // and 2 to 4 give science tokens, with later ranges running through dark, fire and mystic.
        // Past the total, a random token is given.
        if (might != null && SessionDb.DB.diceClaimCount < might.Count)
        {
            cr.id = Constants.MightTokenCode;
        }

        else if (science != null && SessionDb.DB.diceClaimCount < science.Count + might.Count)
        {
            cr.id = Constants.ScienceTokenCode;
        }

        else if (dark != null && SessionDb.DB.diceClaimCount < science.Count + dark.Count + might.Count)
        {
            cr.id = Constants.DarkTokenCode;
        }

        else if (fire != null && SessionDb.DB.diceClaimCount < science.Count + dark.Count + might.Count + fire.Count)
        {
            cr.id = Constants.FireTokenCode;
        }


        else if (mystic != null && SessionDb.DB.diceClaimCount < science.Count + dark.Count + might.Count + fire.Count + mystic.Count)
        {
            cr.id = Constants.MysticTokenCode;
        }
        else
            {
            cr.id = Utility.GetRandomTokenCode();
        }


        // Min and max are equal, so the integer roll in SetRewardIcons yields exactly 3.
        cr.minAmount = 3;
        cr.maxAmount = 3;
        combatRewards.Add(cr);
        return combatRewards;
    }

    private List<CombatReward> CreateSimpleLootDiceReward()
    {
        // Builds the simple loot dice reward: five cards of the first character with id o1276 or
        // o1277, plus three might tokens. One of those characters must be in the session, because
        // the Find result's id is read at once.
        CharacterInfo[] info = SessionDb.DB.GetAllCharacters();
        List<CharacterInfo> allCharacters = info.ToList();
        string characterCode = allCharacters.Find(obj => (string.Equals(obj.id, "o1276")) || (string.Equals(obj.id, "o1277"))).id;

        List<CombatReward> combatRewards = new List<CombatReward>();

        CombatReward crCards = new CombatReward();
        crCards.categoryCode = Constants.CHARACTER_CARD_CATEGORY;
        crCards.id = characterCode;
        crCards.minAmount = 5;
        crCards.maxAmount = 5;
        combatRewards.Add(crCards);

        CombatReward crToken = new CombatReward();
        crToken.categoryCode = Constants.TOKEN_CATEGORY;
        crToken.id = Constants.MightTokenCode;
        crToken.minAmount = 3;
        crToken.maxAmount = 3;
        combatRewards.Add(crToken);
        return combatRewards;
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="dicesList">Dices list.</param>
    public void SetData(List<System.Object> dicesList, string drivenType, string inventoryItem = "")
	{
		// Loads the front dice of dicesList into the panel: it prepares and sorts the reward list,
		// picks sprites and a name from either the character or the treasure info, and enables
		// dragging. With a null or empty list it shows the buy-more state instead. ChangeReward
		// calls it after each finished dice, and AddDiceToUI calls it after each purchase.
		_inventoryItem = inventoryItem;
        screenDrivenType = drivenType;
		backButtonBG.SetActive(true);
		// Cleared here and set again by OnDiceDetected; it marks whether a dice is mid-reveal.
		UIManager.Instance.isDiceRewardInProcess = false;
		moreDicePanel.SetActive(false);
		rewardButton.SetActive(false);
		nextDiceObject.SetActive(true);
		paperBG.SetActive(true);
		revealButton.SetActive(false);
		diceImage.gameObject.SetActive(true);
		diceAnimationGlow.SetActive(true);
		characterBG.SetActive(true);
        // Loads the counter only when it is not yet set, so the decrement from SetOpenAnimation
        // survives between dice.
        if (i_totalDiceCount <= 0)
        {
            SetDiceCount();
        }
        if (dicesList != null)
		{
			// Copied so that removing finished dice does not change the caller's list.
			_dicesList = new List<System.Object>(dicesList);
			if (_dicesList.Count != 0)
			{
				Dictionary<string, System.Object> diceInfo = _dicesList[0] as Dictionary<string, System.Object>;
				// This is the list object stored in the dictionary, so the random removal below
				// changes the stored rewards too. OnHideAnimationComplete later reads them without
				// the removed card.
				_rewardsList = diceInfo["Rewards"] as List<CombatReward>;
				List<CombatReward> characterCards = _rewardsList.FindAll(reward => reward.categoryCode == Constants.CHARACTER_CARD_CATEGORY);
				if (characterCards != null && characterCards.Count > 1)
				{
					// When a dice holds several character-card rewards, one picked at random is
					// dropped; three card rewards become two.
					_rewardsList.Remove(characterCards[UnityEngine.Random.Range(0, characterCards.Count)]);
				}

				DiceCalculation diceCalculation = new DiceCalculation();
				// The calculated list replaces the raw one, and later steps work only on it.
				_rewardsList = diceCalculation.GetFinalRewardList(_rewardsList);

				if (diceInfo.ContainsKey("TreasureDiceInfo"))
				{
					TreasureDiceInfo treasureDice = diceInfo["TreasureDiceInfo"] as TreasureDiceInfo;
					diceCode = treasureDice.tresureCode;
					// Tutorial overrides: until the might token is collected, the loot dice gives
					// CreateLootDiceReward. Until the simple loot tutorial flag is set, the simple
					// loot dice gives CreateSimpleLootDiceReward.
					if (!SessionDb.DB.isMightTokenCollected && diceCode == Constants.LootDice)
					{
						_rewardsList = CreateLootDiceReward();
					}
					else if (!SessionDb.DB.isSimpleLootDiceTutorial && diceCode == Constants.SimpleLootDice)
					{
						_rewardsList = CreateSimpleLootDiceReward();
					}
				}

				// A dice tied to a character takes its sprite from that character's battleType.
				// Values 1, 2 and 3 pick dedicated sprites, anything else picks the chest sprite,
				// and a fallback sprite covers a failed lookup.
				if (diceInfo.ContainsKey("CharacterCode"))
				{
					string code = diceInfo["CharacterCode"] as string;
					CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(code);
					characterIcon.sprite = Utility.GetIconsImage(code + "_1");
					characterIcon.SetNativeSize();
					// Character portraits are shown at 60% scale and centred; the treasure branch
					// resets them to full scale.
					characterIcon.transform.localScale = new Vector3(0.6f, 0.6f, 1);
					characterIcon.transform.localPosition = new Vector3(0, 0, 0);
					diceName.text = characterInfo.name;
					Sprite treasureImage = Utility.GetIconsImage("chest_1");
					if (characterInfo.battleType == 1)
					{
						treasureImage = Utility.GetIconsImage("Dice/arena_1");
					}
					else if (characterInfo.battleType == 2)
					{
						treasureImage = Utility.GetIconsImage("Dice/live_event");
					}
					else if (characterInfo.battleType == 3)
					{
						treasureImage = Utility.GetIconsImage("Dice/PvP_live");
					}
					// Kept for ShowRewardStartAnimation, where battleType 1 counts coin rewards
					// toward the arena achievement.
					arenaBattleType = characterInfo.battleType;
					if (treasureImage == null)
					{
						treasureImage = Utility.GetIconsImage("oc78_1");
					}
					diceImage.sprite = treasureImage;
                    this.totalDiceCount.text = "+" + (i_totalDiceCount).ToString();
                    numberUpdateAnim.SetTrigger("click");
                    addDiceImage.sprite = treasureImage;
					addDiceImage.SetNativeSize();
					diceImage.color = Color.white;
					animationDice.sprite = treasureImage;
					diceImage.SetNativeSize();
					// Blurred sprite for the spinning dice, chosen by the same battleType rules as
					// the main sprite.
					Sprite treasureBlurImage = Utility.GetIconsImage("chest_blur");
					if (characterInfo.battleType == 1)
					{
						treasureBlurImage = Utility.GetIconsImage("Dice/arena_blur");
					}
					else if (characterInfo.battleType == 2)
					{
						treasureBlurImage = Utility.GetIconsImage("Dice/live_event_blur");
					}
					else if (characterInfo.battleType == 3)
					{
						treasureBlurImage = Utility.GetIconsImage("Dice/PvP_live _blur");
					}
					if (treasureBlurImage == null)
					{
						treasureBlurImage = Utility.GetIconsImage("oc78_blur");
					}
					animationDiceBlur.sprite = treasureBlurImage;
				}
				else
				{
					characterIcon.sprite = Utility.GetIconsImage("question");
					characterIcon.SetNativeSize();
					characterIcon.transform.localScale = Vector3.one;
					characterIcon.transform.localPosition = Vector3.zero;

					// Treasure dice path. It reads the "TreasureDiceInfo" key without checking, so
					// every entry without "CharacterCode" must carry it.
					TreasureDiceInfo tresureInfo = diceInfo["TreasureDiceInfo"] as TreasureDiceInfo;
					// Sprites are looked up as tresureCode plus "_1" or "_blur", with the oc78
					// sprites as fallback.
					Sprite treasureImage = Utility.GetIconsImage(tresureInfo.tresureCode + "_1");
					if (treasureImage == null)
					{
						treasureImage = Utility.GetIconsImage("oc78_1");
					}
					addDiceImage.sprite = treasureImage;
					addDiceImage.SetNativeSize();
					addDiceImage.sprite = treasureImage;
                    this.totalDiceCount.text = "+" + (i_totalDiceCount).ToString();
                    numberUpdateAnim.SetTrigger("click");
                    diceImage.sprite = treasureImage;
					diceImage.color = Color.white;
					animationDice.sprite = treasureImage;
					diceName.text = tresureInfo.name;
					addDiceImage.SetNativeSize();
					diceImage.SetNativeSize();
					Sprite treasureBlurImage = Utility.GetIconsImage(tresureInfo.tresureCode + "_blur");
					if (treasureBlurImage == null)
					{
						treasureBlurImage = Utility.GetIconsImage("oc78_blur");
					}
					animationDiceBlur.sprite = treasureBlurImage;
				}
				// Moves dice rewards and rewards with an order index to the end of the list.
				if (_rewardsList != null)
				{
					SortRewardList();
				}
				isDraggingAllowed = true;
				// Copy of the list holding the same CombatReward objects; every grant removes its
				// front entry.
				_rewardsDupList = new List<CombatReward>(_rewardsList);
			}
			else
			{
				// No dice left: hides the dice art, disables dragging and shows the buy-more
				// panel. The paper background is hidden when an offer is showing.
				diceImage.gameObject.SetActive(false);
				diceAnimationGlow.SetActive(false);
				diceName.text = string.Empty;
				characterBG.SetActive(false);
				isDraggingAllowed = false;
				ShowDicePurchaseTutorial();
				moreDicePanel.SetActive(true);
				nextDiceObject.SetActive(false);
				if (CanEnableRewardButton())
				{
				}
				if (_isOfferShowing)
				{
					paperBG.SetActive(false);
				}
			}
		}
		else
		{
			diceImage.gameObject.SetActive(false);
			diceAnimationGlow.SetActive(false);
			diceName.text = string.Empty;
			characterBG.SetActive(false);
			isDraggingAllowed = false;
			ShowDicePurchaseTutorial();
			moreDicePanel.SetActive(true);
			nextDiceObject.SetActive(false);
			if (CanEnableRewardButton())
			{
			}
			if (_isOfferShowing)
			{
				paperBG.SetActive(false);
			}
		}

		// Dragging follows the loaded state, and the hint text switches between the drag prompt
		// and the no-more-dice message.
		dragComponent.isDraggingEnabled = isDraggingAllowed;
		if (isDraggingAllowed)
		{
			dragInfoText.text = LocalizationManager.Instance.GetText("diceDragDrop");
		}
		else
		{
			dragInfoText.text = LocalizationManager.Instance.GetText("noMoreDice");
			if (TutorialController.Instance.IsDynamicTutorialRunning)
			{
				// Running out of dice during the dynamic tutorial closes its tutorial group.
				TutorialController.Instance.SetTutorialGroupCompleted();				
			}

		}
		rewardCounterPanel.SetActive(false);
		dragInfoText.gameObject.SetActive(true);
		dragInfoText.color = new Color(1, 1, 1, 1);

		// Tapping stays off until the first reward is shown.
		tapAnyWhereButton.interactable = false;
		// Grid alignment: two or more rewards fill from the top left, exactly one is centred, and
		// an empty or null list leaves the alignment unchanged.
		if (_rewardsList != null && _rewardsList.Count > 1)
		{
			gridLayOut.childAlignment = TextAnchor.UpperLeft;
		}
		else if (_rewardsList != null && _rewardsList.Count > 0)
		{
			gridLayOut.childAlignment = TextAnchor.MiddleCenter;
		}
	}


	private void SortRewardList()
	{
		// Moves rewards with id oc78 to the end, then rewards with a nonzero chestindex, keeping
		// their order within each group. Example: [A, D(oc78), B, C(chestindex 2)] becomes [A, B,
		// C, D] after the first pass and [A, B, D, C] after the second. A reward that is already
		// last is skipped by the index test.
		List<CombatReward> chests = _rewardsList.FindAll(obj => obj.id == "oc78");
		if (chests != null)
		{
			for (int i = 0; i < chests.Count; i++)
			{
				int index = _rewardsList.IndexOf(chests[i]);
				if (index < _rewardsList.Count - 1)
				{
					_rewardsList.RemoveAt(index);
					_rewardsList.Add(chests[i]);
				}
			}
		}

		List<CombatReward> rewardOrders = _rewardsList.FindAll(obj => obj.chestindex != 0);
		if (rewardOrders != null)
		{
			for(int i =0; i< rewardOrders.Count; i++)
			{
				int index = _rewardsList.IndexOf(rewardOrders[i]);
				if (index < _rewardsList.Count - 1)
				{
					_rewardsList.RemoveAt(index);
					_rewardsList.Add(rewardOrders[i]);
				}
			}
		}
	}
	private bool CanEnableRewardButton()
	{
		// Returns true only when a daily reward, quest, free spin or achievement count is
		// positive, the dynamic tutorial is not running, and the main tutorial is complete.
		int rewardCount = RewardsSession.Instance.GetDailyRewardsCount();
		int questCount = RewardsSession.Instance.GetDailyQuestCount();
		int freeSpinCount = RewardsSession.Instance.GetFreeSpinCount();
		int achievementsCount = RewardsSession.Instance.GetAchievementCount();

		if (rewardCount > 0 || questCount > 0 || freeSpinCount > 0 || achievementsCount > 0)
		{
			if(TutorialController.Instance.IsDynamicTutorialRunning || !TutorialController.Instance.sessionInfo.IsTutorialCompleted)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			return false;
		}
	}

	private void CloseAction()
	{
		// Runs 0.5 s after CloseButtonAction. In episode index 1 with finishedLevels under 4, it
		// only raises CloseButtonActionEvent. Otherwise it opens the dice list panel when none
		// tagged DicePanel exists, or runs the drag tutorial check when one does.
		TutorialController.Instance.RemoveUIHand();

		bool isFromTutorial = false;
		if (SessionDb.DB != null)
		{
			int currentepisode = SessionDb.DB.GetCurrentEpisodeIndex();
			int finishedLevels = SessionDb.DB.GetFinishedLevelsInEpisode(currentepisode - 1) + 1;
			if (currentepisode == 1 && finishedLevels < 4)
			{
				isFromTutorial = true;
			}
		}
		if (!isFromTutorial)
		{
            if (GameObject.FindWithTag("DicePanel") == null)
            {
                // Reuses the panel cached in Globals, loading the prefab only when none is cached.
                GameObject dicePanel = Globals.Instance.dicePanelObject;
                if (dicePanel == null)
                {
                    dicePanel = (Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject);
                }
                dicePanel.SetActive(true);
                dicePanel.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
                dicePanel.transform.localScale = Vector3.one;
                dicePanel.GetComponent<DicePanel>().SetData(screenDrivenType);
                // Hands the current handlers of CloseButtonActionEvent to the new panel; when the
                // event has no handlers, this adds nothing.
                dicePanel.GetComponent<DicePanel>().CloseButtonActionEvent += CloseButtonActionEvent;
            }
            else
            {
                if (SessionDb.DB.CheckDragTutorial != null)
                {
                    SessionDb.DB.CheckDragTutorial();
                }
            }
        }
		else if (CloseButtonActionEvent != null)
		{
			CloseButtonActionEvent();
		}
	}

	public void CloseButtonAction()
	{
		// Ignored while a tutorial that needs the panel open is running.
		if(TutorialController.Instance.IsDynamicTutorialRunning || isDiceTutorialRunning)
		{
			return;
		}
		// Plays closeOut after a reveal and the slide-back otherwise. It then refreshes the
		// inventory and leaves 0.5 s for the triggered animation before CloseAction runs.
		if (isReveal)
		{
			SetAnimation(DiceAnimationType.closeOut);			
		}
		else
		{
			SetAnimation(DiceAnimationType.end);			
		}
		if (SessionDb.DB.updateInventory != null)
        {
            SessionDb.DB.updateInventory();
        }		
		Invoke("CloseAction", 0.5f);
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
	}

	void OnDestroy()
	{
		// Unhooks the handlers attached in Start and SetMoreDiceUI.
		if (dragComponent != null)
		{
			dragComponent.OnDiceDetected -= OnDiceDetected;
		}
		if (inappController != null)
		{
			inappController.InAppPurchaseAction -= onInappResult;
		}
        // Removes reward bars tagged RewardsBottom that may outlive the panel, and hides the HUD
        // blocker that ShowDicePurchaseTutorialHand can enable.
        GameObject[] objectsInstance = GameObject.FindGameObjectsWithTag("RewardsBottom");
        if (objectsInstance != null && objectsInstance.Length>0)
        {
            for (int i = 0; i < objectsInstance.Length; i++)
            {
                Destroy(objectsInstance[i]);
            }           
        }
        if (UIManager.Instance != null && UIManager.Instance.HudControllerInstance != null)
        {
            UIManager.Instance.HudControllerInstance._hudBloker.SetActive(false);
        }
    }

	private void OnDiceDetected(GameObject detectedObject)
	{
		// Starts opening the front dice once the drag component reports a drop. The dynamic
		// tutorial advances one step, and its hand reappears after 2 s.
		if (TutorialController.Instance.IsDynamicTutorialRunning)
		{
			TutorialController.Instance.SetTutorialStepCompleted(null);
			TutorialController.Instance.RemoveUIHand();
			Invoke("ShowHandTutorial", 2.0f);
		}
        totalDiceCount.text = "+" + (i_totalDiceCount).ToString();
        numberUpdateAnim.SetTrigger("click");
        dragInfoText.gameObject.SetActive(false);
		backButtonBG.SetActive(false);
		if (condition)
		{
			Invoke("SetRevealButton", 2.0f);
		}
		// A new dice starts in animated mode; RevealButtonClick can switch it later.
		isRevealButtonClick = false;
		// Marks a dice as in progress. GotoStore reads this flag to simplify the shortage alert,
		// and QuittingApplication reads it to notify MainScreenScroll.
		UIManager.Instance.isDiceRewardInProcess = true;
		diceAnimator.SetTrigger("Rotate");
		draggedObject = detectedObject;
        if (isDiceTutorialRunning)
		{
			isDiceTutorialRunning = false;
		}
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Item_Drop_Effect);
		// Resolves the first reward before the counter is written, since a tier conversion can
		// change the list length.
		SetRewardIcons();
		rewardCounterPanel.SetActive(true);
		rewardCounterAnimator.SetTrigger("Launch");
		// The counter shows how many rewards remain, including the one being shown.
		rewardCounterText.text = _rewardsList.Count.ToString();
		nextDiceObject.SetActive(true);
		// An empty reward list shows the summary panel at once, unless a card zoom is pending.
		if (_rewardsList.Count <= 0)
		{
			if (!showCardZoom)
			{
				consolidateRewardPanel.SetActive(true);
			}
		}
		else
		{
			consolidateRewardPanel.SetActive(false);
		}
		int childCount;
		// Removes summary cells left by the previous dice, keeping child 0.
		for (childCount = 1; childCount < content.childCount; childCount++)
		{
			Destroy(content.GetChild(childCount).gameObject);

		}

		Dictionary<string, object> diceInfo = new Dictionary<string, object>();
		diceInfo.Add("diceName", diceName.text);
		Dictionary<string, object> diceInfo1 = _dicesList[0] as Dictionary<string, object>;
		if (diceInfo1.ContainsKey("CharacterCode"))
		{
			string _code = diceInfo1["CharacterCode"] as string;
			CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(_code);
			diceInfo.Add("heroLevel", characterInfo.Level);
		}
		else
		{
			// Treasure dice report heroLevel -1 in the claim analytics.
			diceInfo.Add("heroLevel", -1);
		}
		diceInfo.Add("drivenType", screenDrivenType);
		diceInfo.Add("bucketName", SessionDb.DB.userInfo.bucketName);
		diceInfo.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
		AnalyticsManager.FireAnalyticsEvent("Rewards_Dice_Claim", diceInfo);
	}

	private void SetRewardIcons()
	{
		// Resolves the front reward: it rolls the amount and fills in a missing id. Character-card
		// categories are granted at once and choose the unlock or rank animation. Other rewards
		// get a destination and a start animation, and ShowRewardAnimation grants them later. With
		// an empty list, this only disables dragging.
		if (_rewardsList.Count > 0)
		{
			CombatReward reward = _rewardsList[0];
			consolidatedReward = _rewardsList[0];
			rewardCatCode = reward.categoryCode;
			rewardObjectCode = reward.id;
			// The roll is stored on the reward itself, so a later call or QuittingApplication
			// reuses the same amount. Unity's integer Random.Range excludes the maximum: min 10
			// and max 20 give 10 to 19, and equal bounds give that value.
			if (reward.rewardCount == 0) { 
				int maxRand = (int)reward.maxAmount;
				int minRand = (int)reward.minAmount;
				reward.rewardCount = UnityEngine.Random.Range(minRand, maxRand);
			}
			_rewardCount = reward.rewardCount;

			// A reward without an id gets one by category: a random artifact or trick from all of
			// them, a character through GetRewardForCharacter, or a random token. Other categories
			// keep the empty string.
			if (string.IsNullOrEmpty(rewardObjectCode))
			{
				string rewardCode = string.Empty;
				switch (rewardCatCode)
				{
					case Constants.Artifact_category:	// "oc52":
						ArtifactInfo[] artifacts = GameDb.DB.GetAllArtifacts();
						rewardCode = artifacts[UnityEngine.Random.Range(0, artifacts.Length)].id;
						break;
					case Constants.Trick_category:  // "oc50":
						TrickInfo[] trickInfo = GameDb.DB.GetAllTricks();
						rewardCode = trickInfo[UnityEngine.Random.Range(0, trickInfo.Length)].id;
						break;
					case Constants.CHARACTER_CARD_CATEGORY:
						rewardCode = GetRewardForCharacter(reward);
						break;
					case Constants.TOKEN_CATEGORY:  // "oc88":
						rewardCode = Utility.GetRandomTokenCode();
						break;
				}
				rewardObjectCode = rewardCode;
				consolidatedReward.id = rewardCode;
			}
			if (!string.IsNullOrEmpty(rewardObjectCode))
			{
				// Category oc71: a character in the tier is picked and given cards now. When the
				// pick is not in the session, it is looked up among the session's and the game's
				// locked characters, cards count toward the unlock threshold, and crossing the
				// threshold unlocks the character.
				if (rewardCatCode.Contains("oc71"))
				{
					CombatReward tempReward = reward;
					string code = GetRewardForTier(reward);
					if (!string.IsNullOrEmpty(code))
					{

						CharacterInfo charInfo = SessionDb.DB.GetCharacterById(code);
						if (charInfo == null)
						{
							charInfo = SessionDb.DB.GetLockedCharacterById(code);
							if (charInfo == null)
							{
								charInfo = GameDb.DB.GetAllLockedCharacters().Find(obj => (obj != null) && (obj.id == code));
							}
							if (charInfo != null)
							{
								// The tier id is the part of charInfo.tier after the first dash;
								// for example, "oc71-X" gives "X".
								TierInfo tier = GameDb.DB.GetTierById(charInfo.tier.Split(new char[] { '-' })[1]);
								if (tier != null)
								{
									List<CharacterInfo> lockedChars = SessionDb.DB.GetAllLockedCharacters().ToList();
									if (lockedChars != null && lockedChars.Count > 0)
									{
										// Carries over cards already collected while locked, and
										// drops the old entry so the updated one is added back
										// below.
										CharacterInfo lockedChar = lockedChars.Find(obj => obj.id == charInfo.id);
										if (lockedChar != null)
										{
											charInfo.collectedCardCount = lockedChar.collectedCardCount;
											lockedChars.Remove(lockedChar);
										}
									}

									isCharacterUnlocked = false;
									// The unlock threshold is the card count of the first tier
									// requirement, or -1 when there are none; -1 skips granting
									// cards entirely.
									int unlockCards = (tier.tiersRequirements == null) ? -1 : (tier.tiersRequirements.Count > 0) ?  tier.tiersRequirements[0].cardCount : -1;
									if (unlockCards > 0)
									{
										Utility.AddCardToCharacter(charInfo, tempReward.rewardCount, "Dice");
										// Example: threshold 10, with 8 cards held and 5 added,
										// reaches 13, so the character unlocks. The re-fetched
										// session character then has 10 subtracted, leaving 3.
										if (charInfo.collectedCardCount >= unlockCards)
										{
											Utility.UnlockCharacter(charInfo);
											isCharacterUnlocked = true;
											isCardUnlockAnimation = true;
											charInfo = SessionDb.DB.GetCharacterById(code);
											charInfo.collectedCardCount = charInfo.collectedCardCount - unlockCards;
											_rewardCharacterInfo = charInfo;
											// Cards are granted here, so the reward leaves the
											// not-yet-granted list now rather than in
											// ShowRewardAnimation.
											if (_rewardsDupList.Count != 0)
											{
												_rewardsDupList.RemoveAt(0);
											}
										}
										else
										{
											code = charInfo.id;
											isCardRankAnimation = true;
											_rewardCharacterInfo = charInfo;
											if (_rewardsDupList.Count != 0)
											{
												_rewardsDupList.RemoveAt(0);
											}
										}
									}
									// A character that stayed locked is written back to the local
									// and session locked lists with its new card count.
									if (!isCharacterUnlocked)
									{
										lockedChars.Add(charInfo);
										SessionDb.DB.AddLockedCharacter(charInfo);
									}
								}
							}
						}
						else
						{
							// Already owned: cards are added and the rank-up animation is chosen.
							code = charInfo.id;
							Utility.AddCardToCharacter(charInfo, tempReward.rewardCount, "Dice");

							isCardRankAnimation = true;
							_rewardCharacterInfo = charInfo;
							if (_rewardsDupList.Count != 0)
							{
								_rewardsDupList.RemoveAt(0);
							}

						}

						consolidatedReward.id = charInfo.id;
					}
					else
					{
						// No character could be picked, so the tier's conversion rewards replace
						// this one: ConversionRewards when UnlockStyle is 0, and
						// ConversionLevelUpRewards otherwise.
						TierInfo conversionTier = GameDb.DB.GetTierById(rewardObjectCode);
						List<CombatReward> rewards;
						if (tempReward.UnlockStyle == 0)
						{
							rewards = conversionTier.ConversionRewards(reward.rewardCount);
						}
						else
						{
							rewards = conversionTier.ConversionLevelUpRewards(reward.rewardCount);
						}
	
						_rewardsList.RemoveAt(0);
						for (int i = 0; i < rewards.Count; i++)
						{
							// Each conversion reward is inserted at index 0, which reverses their
							// order: [r1, r2, r3] ends up as [r3, r2, r1] at the front.
							_rewardsList.Insert(0, rewards[i]);
						}
						// The not-yet-granted copy is rebuilt, and the method calls itself to
						// resolve the new front reward.
						_rewardsDupList = new List<CombatReward>(_rewardsList);

						SetRewardIcons();
						rewardCounterText.text = _rewardsList.Count.ToString();
					}
				}
				else if (rewardCatCode.Contains("oc78"))
				{
					// A dice reward counts as one; OnTapAction opens its contents.
					_rewardCount = 1;

				}
				else if (rewardCatCode.Contains("oc24"))
				{
					// Category oc24 cards: an owned character gets cards and the rank animation.
					// Otherwise, the game-data character goes through the same locked-list,
					// threshold and unlock steps as oc71.
					CharacterInfo charInfo = SessionDb.DB.GetCharacterById(rewardObjectCode);
					if (charInfo != null)
					{
						Utility.AddCardToCharacter(charInfo, reward.rewardCount, "Dice");
						isCardRankAnimation = true;
						_rewardCharacterInfo = charInfo;
						_rewardsDupList.RemoveAt(0);


						consolidatedReward.id = charInfo.id;
					}
					else
					{
						charInfo = GameDb.DB.GetCharacterById(reward.id);
					

						if (charInfo != null)
						{
							List<CharacterInfo> lockedChars = SessionDb.DB.GetAllLockedCharacters().ToList();
							if (lockedChars != null && lockedChars.Count > 0)
							{
								CharacterInfo lockedChar = lockedChars.Find(obj => obj.id == charInfo.id);
								if (lockedChar != null)
								{
									charInfo.collectedCardCount = lockedChar.collectedCardCount;
									lockedChars.Remove(lockedChar);
								}
							}

							isCharacterUnlocked = false;
							TierInfo tier = GameDb.DB.GetTierById(charInfo.tier.Split(new char[] { '-' })[1]);
							if (tier != null)
							{
								int unlockCards = (tier.tiersRequirements == null) ? -1 : (tier.tiersRequirements.Count > 0) ? tier.tiersRequirements[0].cardCount : -1;
								if (unlockCards > 0)
								{
									Utility.AddCardToCharacter(charInfo, reward.rewardCount, "Dice");
									if (charInfo.collectedCardCount >= unlockCards)
									{
										Utility.UnlockCharacter(charInfo);
										charInfo = SessionDb.DB.GetCharacterById(rewardObjectCode);
										charInfo.collectedCardCount = charInfo.collectedCardCount - unlockCards;
										isCharacterUnlocked = true;
										isCardUnlockAnimation = true;
										_rewardCharacterInfo = charInfo;
										if (_rewardsDupList.Count != 0)
										{
											_rewardsDupList.RemoveAt(0);
										}
									}
									else
									{
										rewardObjectCode = charInfo.id;
										isCardRankAnimation = true;
										_rewardCharacterInfo = charInfo;
										if (_rewardsDupList.Count != 0)
										{
											_rewardsDupList.RemoveAt(0);
										}
									}
								}
							}
							if (!isCharacterUnlocked)
							{
								lockedChars.Add(charInfo);
								SessionDb.DB.AddLockedCharacter(charInfo);
							}
							consolidatedReward.id = charInfo.id;
						}
					}
				}
				else
				{

					// Maps the id to a HUD destination; the five token codes and the default case
					// both lead to Inventory.
					switch (rewardObjectCode)
					{
						case Constants.CoinsCode:
							_dest = Destination.Coins;
							break;
						case Constants.GemsCode:
							_dest = Destination.Gems;
							break;
						case Constants.XpCode:
							_dest = Destination.Xp;
							break;
						case Constants.LivesCode:
							_dest = Destination.Lives;
							break;
						case Constants.MightTokenCode:
						case Constants.FireTokenCode:
						case Constants.MysticTokenCode:
						case Constants.DarkTokenCode:
						case Constants.ScienceTokenCode:
							_dest = Destination.Inventory;
							break;
						default:
							_dest = Destination.Inventory;
							break;
					}

				}
			}
			else if (rewardCatCode == "oc78")
			{
				_rewardCount = 1;

			}
			else
			{

				switch (reward.id)
				{
					case Constants.CoinsCode:
						_dest = Destination.Coins;
						break;
					case Constants.GemsCode:
						_dest = Destination.Gems;
						break;
					case Constants.XpCode:
						_dest = Destination.Xp;
						break;
					case Constants.LivesCode:
						_dest = Destination.Lives;
						break;
					case Constants.MightTokenCode:
					case Constants.FireTokenCode:
					case Constants.MysticTokenCode:
					case Constants.DarkTokenCode:
					case Constants.ScienceTokenCode:
						_dest = Destination.Inventory;
						break;
					default:
						_dest = Destination.Inventory;
						break;
				}

			}
			// Character-card rewards play their own animations, so the generic start animation
			// runs only for the other rewards.
			if (!isCardUnlockAnimation && !isCardRankAnimation)
			{
				ShowRewardStartAnimation(rewardObjectCode);
			}
		}
		// Once a dice is opened, no further drag is accepted until a new dice loads or a reveal
		// finishes.
		isDraggingAllowed = false;
		dragComponent.isDraggingEnabled = isDraggingAllowed;
	}

	private string getCharacterTypeCode(WizardController.CharacterType characterType)
	{
		// Maps a character type to its token code; any type outside the five listed gets the fire
		// token.
		switch (characterType)
		{
			case WizardController.CharacterType.Dark:
				return Constants.DarkTokenCode;
			case WizardController.CharacterType.Fire:
				return Constants.FireTokenCode;
			case WizardController.CharacterType.Magic:
				return Constants.MysticTokenCode;
			case WizardController.CharacterType.Might:
				return Constants.MightTokenCode;
			case WizardController.CharacterType.Science:
				return Constants.ScienceTokenCode;
		}
		return Constants.FireTokenCode;
	}

	/// <summary>
	/// Gets the character info.
	/// </summary>
	/// <returns>The character info.</returns>
	/// <param name="ULCharacters">Characters to filter.</param>
	/// <param name="value">Value.</param>
	/// <param name="rankStartValue">Rank start value.</param>
	/// <param name="rankEndValue">Rank end value.</param>
	private CharacterInfo GetCharacterInfo(List<CharacterInfo> ULCharacters, int value, int rankStartValue, int rankEndValue)
	{
		// Returns the character with the fewest collected cards among those holding at most value
		// cards, with rank above rankStartValue and at most rankEndValue; returns null if none
		// qualifies. Example: value 50, ranks 1 to 7, A (rank 3, 40 cards) and B (rank 5, 20
		// cards) give B. Rank 1 itself is excluded.
		List<CharacterInfo> charactersFilterList = ULCharacters.FindAll(obj => (obj.collectedCardCount <= value) && (obj.rank > rankStartValue && obj.rank <= rankEndValue));
		if (charactersFilterList != null && charactersFilterList.Count > 0)
		{
			// List.Sort is not stable, so any one of several characters with equal card counts may
			// be returned.
			charactersFilterList.Sort((x, y) => x.collectedCardCount.CompareTo(y.collectedCardCount));
			CharacterInfo charInfo = charactersFilterList.FirstOrDefault();
			if (charInfo != null)
			{
				return charInfo;
			}
		}
		return null;
	}

	public void OnTapAction()
	{
		// Advances past the current reward, whether from a tap or an Invoke. It adds the summary
		// cell, schedules the summary panel at the last reward, removes the front reward and
		// dispatches by category. Character cards go to their zoom or end animations, a dice
		// reward opens its contents, and ShowRewardAnimation grants everything else. With no
		// reward left, it reloads the dice through OnHideAnimationComplete.
		if (isTutorialRunning)
		{
			return;
		}
		if (_rewardsList == null)
		{
			return;
		}
		// A tap cancels any pending automatic tap, so the step does not run twice.
		CancelInvoke("OnTapAction");
        // While a card zoom is pending, the tap only opens the zoom, so no summary cell is added
        // for it yet.
        if (!showCardZoom)
        {
            AddReward();
        }
        // At the last reward, the summary panel opens after 3 s for an unlock and after 1.5 s
        // otherwise, or at once in reveal mode.
        if (_rewardsList.Count <= 1)
		{
			if (isCardUnlockAnimation && !showCardZoom)
			{
				if (!isRevealButtonClick)
				{
					Invoke("SetOpenAnimation", 3.0f);
				}
				else
				{
					SetOpenAnimation();
				}
			}
			else if(!showCardZoom)
			{
				if (!isRevealButtonClick)
				{
					Invoke("SetOpenAnimation", 1.5f);
				}
				else
				{
					SetOpenAnimation();
				}
			}
		}
		ATSoundManager.Instance.PlaySound(audioSource, ac_RewardCollect, false);


		Utility.RemoveTutorialDialogue();
		TutorialController.Instance.RemoveUIHand();
		if (_rewardsList.Count > 0)
		{
            if(!showCardZoom)
            {
                // The front reward is dropped only when no zoom is pending. The zoom tap keeps it,
                // so the unlock end animation runs on the following tap.
                _rewardsList.RemoveAt(0);
                rewardCounterAnimator.SetTrigger("Number");
            }
			bool hasObjectCode = !string.IsNullOrEmpty(rewardObjectCode);
			if (hasObjectCode && rewardCatCode.Contains("oc71"))
			{
				if (isCardUnlockAnimation && showCardZoom)
				{
					ShowCharacterUnlockCardZoom();
				}
				else if (isCardUnlockAnimation && !showCardZoom)
				{
					ShowCharacterUnlockEndAnimation();
				}
				else if (isCardRankAnimation)
				{
					ShowCharacterRankEndAnimation();
				}
			}
			else if ((hasObjectCode && rewardCatCode.Contains("oc78")) || (!hasObjectCode && rewardCatCode == "oc78"))
			{
				// Dice reward: its reward table is rolled by GetTreasureDiceRewards and appended
				// to the current list, then the new front reward is resolved.
				DiceInfo dice = GameDb.DB.GetDiceById(rewardObjectCode);
				List<CombatReward> diceRewards = dice.diceRewards.ToList<CombatReward>();
				DiceCalculation diceCalculation = new DiceCalculation();
				List<CombatReward> diceRewardsnew = diceCalculation.GetTreasureDiceRewards(diceRewards);

				for (int i = 0; i < diceRewardsnew.Count; i++)
				{
					CombatReward reward = diceRewardsnew[i];
					_rewardsList.Add(reward);
				}
				diceAnimator.SetTrigger("Rotate");
				if (rewardAnimationObject != null)
				{
					rewardAnimationObject.GetComponent<DiceRewardAnimation>().ResetValue();
					Destroy(rewardAnimationObject);
					rewardAnimationObject = null;
				}
				SetRewardIcons();
				_rewardsDupList = new List<CombatReward>(_rewardsList);
				rewardCounterText.text = (_rewardsList.Count + 1).ToString();
			}
			else if (hasObjectCode && rewardCatCode.Contains("oc24"))
			{
				if (isCardUnlockAnimation && showCardZoom)
				{
					ShowCharacterUnlockCardZoom();
				}
				else if (isCardUnlockAnimation && !showCardZoom)
				{
					ShowCharacterUnlockEndAnimation();
				}
				else if (isCardRankAnimation)
				{
					ShowCharacterRankEndAnimation();
				}
			}
			else
			{
				ShowRewardAnimation(rewardCatCode, rewardObjectCode, 1, _rewardCount);
			}
		}
		else
		{
            // A tap with an empty list reloads the front dice.
            OnHideAnimationComplete();
		}
		tapAnyWhereButton.interactable = false;
	}

	private void CloseConsolidateRewardPanel()
	{
		// Leaves the summary: ChangeReward finishes or advances the dice, a reveal closes with its
		// animation, and the grid is cleared except for child 0.
		ChangeReward();
		if (isReveal)
		{
			SetAnimation(DiceAnimationType.close);
			isReveal = false;
		}
		for (int childCount = 1; childCount < content.childCount; childCount++)
		{
			Destroy(content.GetChild(childCount).gameObject);

		}
	}

	private void SetOpenAnimation()
	{
		// Shows the summary panel with its button disabled until every cell has appeared.
		consolidateRewardPanel.SetActive(true);
		consolidateRewardPanel.transform.GetComponent<Button>().enabled = false;
		// Started by name, so the coroutine must keep the name ShowTotarReward.
		StartCoroutine("ShowTotarReward");
        // Prefix decrement lowers the counter before it is shown: 5 becomes "+4".
        this.totalDiceCount.text = totalDiceCount.text = "+" + (--i_totalDiceCount).ToString();
        numberUpdateAnim.SetTrigger("click");
    }

    private IEnumerator ShowTotarReward()
	{
		// Reveals summary cells one every 0.2 s, starting at child 1; four cells take 0.8 s.
		for (int childCount = 1; childCount < content.childCount; childCount++)
		{
			content.GetChild(childCount).gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
		yield return null;
		consolidateRewardPanel.transform.GetComponent<Button>().enabled = true;
		// After a reveal, dragging is re-enabled here and leftover reward bars are removed.
		if (isRevealButtonClick)
		{
			dragComponent.isDraggingEnabled = true;
			GameObject[] objectsInstance = GameObject.FindGameObjectsWithTag("RewardsBottom");
			if (objectsInstance != null && objectsInstance.Length > 0)
			{
				for (int i = 0; i < objectsInstance.Length; i++)
				{
					Destroy(objectsInstance[i]);
				}
			}
		}
	}

	public void OnHideAnimationComplete()
	{
		// Reloads the front dice much as SetData does, but keeps the dice counter, does not drop
		// extra character-card rewards, and leaves tapping and grid alignment unchanged. In the
		// character branch, it also resets the dice sprite's anchored position.
		moreDicePanel.SetActive(false);
		rewardButton.SetActive(false);
		nextDiceObject.SetActive(true);
		paperBG.SetActive(true);
		diceImage.gameObject.SetActive(true);
		diceAnimationGlow.SetActive(true);
		characterBG.SetActive(true);
		if (_dicesList != null)
		{
			if (_dicesList.Count != 0)
			{
				Dictionary<string, System.Object> diceInfo = _dicesList[0] as Dictionary<string, System.Object>;
				// Rereads the stored reward list, which still lacks any card that SetData removed.
				_rewardsList = diceInfo["Rewards"] as List<CombatReward>;
				DiceCalculation diceCalculation = new DiceCalculation();
				_rewardsList = diceCalculation.GetFinalRewardList(_rewardsList);
				if (diceInfo.ContainsKey("TreasureDiceInfo"))
				{
					diceCode = (diceInfo["TreasureDiceInfo"] as TreasureDiceInfo).tresureCode;
					if (!SessionDb.DB.isMightTokenCollected && diceCode == Constants.LootDice)
					{
						_rewardsList = CreateLootDiceReward();
					}
					else if (!SessionDb.DB.isSimpleLootDiceTutorial && diceCode == Constants.SimpleLootDice)
					{
						_rewardsList = CreateSimpleLootDiceReward();
					}
				}
				if (_rewardsList != null)
				{
					SortRewardList();
				}
				isDraggingAllowed = true;
				if (diceInfo.ContainsKey("CharacterCode"))
				{
					string code = diceInfo["CharacterCode"] as string;
					CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(code);
					characterIcon.sprite = Utility.GetIconsImage(code + "_1");
					characterIcon.SetNativeSize();
					characterIcon.transform.localScale = new Vector3(0.6f, 0.6f, 1);
					characterIcon.transform.localPosition = new Vector3(0, 0, 0);
					diceName.text = characterInfo.name;
					Sprite treasureImage = Utility.GetIconsImage("chest_1");
					if (characterInfo.battleType == 1)
					{
						treasureImage = Utility.GetIconsImage("Dice/arena_1");
					}
					else if (characterInfo.battleType == 2)
					{
						treasureImage = Utility.GetIconsImage("Dice/live_event");
					}
					else if (characterInfo.battleType == 3)
					{
						treasureImage = Utility.GetIconsImage("Dice/PvP_live");
					}
					arenaBattleType = characterInfo.battleType;
					if (treasureImage == null)
					{
						treasureImage = Utility.GetIconsImage("oc78_1");
					}
					addDiceImage.sprite = treasureImage;
					addDiceImage.SetNativeSize();
					diceImage.sprite = treasureImage;
					diceImage.color = Color.white;
					diceImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -165f);
					diceImage.SetNativeSize();
					animationDice.sprite = treasureImage;
					Sprite treasureBlurImage = Utility.GetIconsImage("chest_blur");
					if (characterInfo.battleType == 1)
					{
						treasureBlurImage = Utility.GetIconsImage("Dice/arena_blur");
					}
					else if (characterInfo.battleType == 2)
					{
						treasureBlurImage = Utility.GetIconsImage("Dice/live_event_blur");
					}
					else if (characterInfo.battleType == 3)
					{
						treasureBlurImage = Utility.GetIconsImage("Dice/PvP_live _blur");
					}
					if (treasureBlurImage == null)
					{
						treasureBlurImage = Utility.GetIconsImage("oc78_blur");
					}
					animationDiceBlur.sprite = treasureBlurImage;
				}
				else
				{
					diceName.text = string.Empty;
					characterIcon.sprite = Utility.GetIconsImage("question");
					characterIcon.SetNativeSize();
					characterIcon.transform.localScale = Vector3.one;
					characterIcon.transform.localPosition = Vector3.zero;
					TreasureDiceInfo tresureInfo = diceInfo["TreasureDiceInfo"] as TreasureDiceInfo;
					Sprite treasureImage = Utility.GetIconsImage(tresureInfo.tresureCode + "_1");
					if (treasureImage == null)
					{
						treasureImage = Utility.GetIconsImage("oc78_1");
					}
					diceImage.sprite = treasureImage;
					addDiceImage.sprite = treasureImage;
					diceImage.color = Color.white;
					diceImage.SetNativeSize();
					addDiceImage.SetNativeSize();
					animationDice.sprite = treasureImage;
					Sprite treasureBlurImage = Utility.GetIconsImage(tresureInfo.tresureCode + "_blur");
					if (treasureBlurImage == null)
					{
						treasureBlurImage = Utility.GetIconsImage("oc78_blur");
					}
					animationDiceBlur.sprite = treasureBlurImage;
				}
			}
			else
			{
				diceImage.gameObject.SetActive(false);
				diceAnimationGlow.SetActive(false);
				diceName.text = string.Empty;
				characterBG.SetActive(false);
				isDraggingAllowed = false;
				ShowDicePurchaseTutorial();
				moreDicePanel.SetActive(true);
				nextDiceObject.SetActive(false);
				if (CanEnableRewardButton())
				{
				}
				if (_isOfferShowing)
				{
					paperBG.SetActive(false);
				}
			}
		}
		else
		{
			diceImage.gameObject.SetActive(false);
			diceAnimationGlow.SetActive(false);
			diceName.text = string.Empty;
			characterBG.SetActive(false);
			isDraggingAllowed = false;
			ShowDicePurchaseTutorial();
			moreDicePanel.SetActive(true);
			nextDiceObject.SetActive(false);
			if (CanEnableRewardButton())
			{
			}
			if (_isOfferShowing)
			{
				paperBG.SetActive(false);
			}
		}

		if (isDraggingAllowed)
		{
			dragInfoText.text = LocalizationManager.Instance.GetText("diceDragDrop");
		}
		else
		{
			dragInfoText.text = LocalizationManager.Instance.GetText("noMoreDice");
		}
		rewardCounterPanel.SetActive(false);
		dragInfoText.gameObject.SetActive(true);
		dragComponent.isDraggingEnabled = isDraggingAllowed;
		// The not-yet-granted list follows the reloaded rewards.
		_rewardsDupList = new List<CombatReward>(_rewardsList);
	}

	private void ShowRewardAnimation(string categoryCode, string objectCode, int level, int count)
	{
		// Grants a non-character reward to the session and plays its move animation. The front of
		// _rewardsDupList is removed first, so this must run exactly once per granted reward.
		_rewardsDupList.RemoveAt(0);

		switch (objectCode)
		{
			case Constants.CoinsCode:
				// With the coin offer bought, coins are multiplied by coinsCount: 50 coins with
				// coinsCount 3 give 150.
				if (SessionDb.DB != null && SessionDb.DB.isCoinOfferPurchased)
				{
					int coinsCount = int.Parse(SessionDb.DB.coinsCount.ToString());
					int Amt = (count * coinsCount);
					SessionDb.DB.currency.Add(CurrencyType.Coins, Amt);
				}
				else
				{
					SessionDb.DB.currency.Add(CurrencyType.Coins, count);
				}
				ShowAnimation(Destination.Coins);
				break;
			case Constants.GemsCode:
				SessionDb.DB.currency.Add(CurrencyType.Gems, count);
				ShowAnimation(Destination.Gems);
				break;
			case Constants.XpCode:
				if (SessionDb.DB != null && SessionDb.DB.isXpOfferPurchased)
				{
					int xpcount = int.Parse(SessionDb.DB.xpCount.ToString());
					int Amt = (count * xpcount);
					// XP goes to character o615, and the XP offer multiplies it the same way as
					// coins.
					Utility.UpdateCharacterXp("o615", Amt, true);
				}
				else
				{
					Utility.UpdateCharacterXp("o615", count, true);
				}
				ShowAnimation(Destination.Xp);
				break;
			case Constants.LivesCode:
				SessionDb.DB.currency.Add(CurrencyType.Lives, count);
				ShowAnimation(Destination.Lives);
				break;
			case Constants.MightTokenCode:
			case Constants.FireTokenCode:
			case Constants.MysticTokenCode:
			case Constants.DarkTokenCode:
			case Constants.ScienceTokenCode:
				ShowAnimation(Destination.Inventory);
				// Tokens are added and marked unseen; for a character dice, they are also recorded
				// against that character's episode and battle.
				SessionDb.DB.AddToken(objectCode, count);
				consolidatedReward.id = objectCode;
				UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode, string.Empty);
				if (_dicesList.Count != 0)
				{
					Dictionary<string, System.Object> diceInfo = _dicesList[0] as Dictionary<string, System.Object>;
					if (diceInfo.ContainsKey("CharacterCode"))
					{
						string code = diceInfo["CharacterCode"] as string;
						CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(code);
						SessionDb.DB.SetTokenGivenInBattle(characterInfo.episodeId, characterInfo.battleId, objectCode);
					}
				}
				break;
			default:
				// Any other reward goes to CollectibleManager, with level 1 as passed from
				// OnTapAction.
				CollectibleManager.Instance.UpdateReward(categoryCode, objectCode, level, count);
				UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode, string.Empty);
				ShowAnimation(Destination.Inventory);
				break;
		}
	}

	private void ChangeReward()
	{
		// Runs after a reward's animation and first destroys the reward prefabs. When _rewardsList
		// is empty, it finishes the dice: credits or removes it, dequeues it, loads the next one,
		// updates counters and saves. Otherwise, it shows the next reward.
		if (rewardAnimationObject != null)
		{
			rewardAnimationObject.GetComponent<DiceRewardAnimation>().ResetValue();
			Destroy(rewardAnimationObject);
			rewardAnimationObject = null;
		}
		if (cardUnlockAnimationObject != null)
		{
			Destroy(cardUnlockAnimationObject);
			cardUnlockAnimationObject = null;
		}

		if (cardRankAnimationObject != null)
		{
			Destroy(cardRankAnimationObject);
			cardRankAnimationObject = null;
		}
		if (diceRewardObject != null)
		{
			Destroy(diceRewardObject);
			diceRewardObject = null;
		}
        if (_rewardsList.Count == 0)
        {
            if (_dicesList.Count != 0)
            {
                Dictionary<string, System.Object> diceInfo = _dicesList[0] as Dictionary<string, System.Object>;
                if (diceInfo.ContainsKey("CharacterCode"))
                {
                    string code = diceInfo["CharacterCode"] as string;
                    CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(code);
                    // A character dice is credited to that character with the now-empty reward
                    // list, its PvP status is updated, and OnDiceClaimed listeners are told.
                    Utility.AddTreasureToCharacter(code, _rewardsList, 0, 1.0f, string.Empty, characterInfo.battleType);
                    SessionDb.DB.UpdatePvPAttackStatusInfo(characterInfo.pvpRewardId, 1);
                    if (SessionDb.DB.OnDiceClaimed != null)
                    {
                        SessionDb.DB.OnDiceClaimed(code);
                    }
                }
                else
                {
                    if (screenDrivenType != "PVPDefenceLog")
                    {
                        TreasureDiceInfo tresureInfo = diceInfo["TreasureDiceInfo"] as TreasureDiceInfo;
                        // Stored dice are removed from the session; daily dice lower the daily
                        // remaining count instead.
                        if (!tresureInfo.isDailyDice)
                        {
                            SessionDb.DB.RemoveTreasureDice(tresureInfo);
                        }
                        else {
                            DailySpinCalculation.DeductRemainingDiceCount();
                        }
                    }

                }
                // The queue head is removed before SetData, so the next dice becomes index 0.
                _dicesList.RemoveAt(0);
                if (TutorialController.Instance.IsDynamicTutorialRunning)
                {
                    TutorialController.Instance.SetTutorialStepCompleted(null);
                    TutorialController.Instance.RemoveUIHand();
                }
                SetData(_dicesList, screenDrivenType);
                if (TutorialController.Instance.IsDynamicTutorialRunning)
                {
                    ShowHandTutorial();

                }
            }
            else
            {
                SetData(null, screenDrivenType);
            }
			// Count, quest and achievement updates happen once per finished dice; PVPDefenceLog
			// dice skip the count.
			if (screenDrivenType != "PVPDefenceLog")
			{
				RewardsSession.Instance.AddTreasureDiceCount(-1);
			}

            if (QuestController.Instance.CheckQuestActivity(QuestActivity.Unlock, "oc78", "dice"))
            {
                QuestController.Instance.AddCountForType(QuestActivity.Unlock, 1, "oc78", "dice");
            }
            AchievementsController.Instance.AddCountForType(Achievements_Type.TreasureDice, Achievements_SubType.Unlock, 1);
            // The save state depends on whether the last card reward processed unlocked a
            // character.
            if (isCharacterUnlocked)
            {
                GameManager.Instance.SaveGame(GameSavingStates.CharacterUnlock);
            }
            else
            {
                GameManager.Instance.SaveGame(GameSavingStates.DiceClaim);
            }
        }
        else
        {
            // More rewards remain: tapping is allowed again unless a reveal is in effect, and the
            // next front reward is resolved and animated.
            if (!isReveal && !isRevealButtonClick)
            {
                tapAnyWhereButton.interactable = true;
            }
            SetRewardIcons();
            if (rewardAnimationObject != null)
            {
                rewardAnimationObject.SetActive(true);
            }
            if (diceRewardObject != null)
            {
                diceRewardObject.SetActive(true);
            }
            if (isCardUnlockAnimation)
            {
                ShowCharacterUnlockAnimation();
            }
            if (isCardRankAnimation)
            {
                ShowCharacterRankAnimation();
            }
            Animate();
        }
	}

	private string GetRewardForTier(CombatReward reward)
	{
		// Picks a character id from tier "oc71-" plus reward.id, according to UnlockStyle. Style 0
		// prefers characters the session lacks and falls back to owned ones. Style 1 prefers owned
		// characters by rank band, then any owned one, then any missing one. Style 2 takes any
		// character in the tier. An empty result makes SetRewardIcons use conversion rewards.
		string rewardCode = string.Empty;
		int mode = reward.UnlockStyle;
		List<CharacterInfo> tierWiseCharacterList = GameDb.DB.GetCharactersByTier("oc71-" + reward.id);
		List<CharacterInfo> allSessionCharactersByTier = SessionDb.DB.GetCharactersByTier("oc71-" + reward.id);
		List<CharacterInfo> NonULCharactersByTier = new List<CharacterInfo>();

        CharacterInfo[] collection = SessionDb.DB.GetAllCharacters();
        List<CharacterInfo> allSessionCharacters = collection.ToList();
        List<CharacterInfo> allLockedCharacters = GameDb.DB.GetAllLockedCharacters();

		/// Filter UL Characters.
		foreach (CharacterInfo charInfo in tierWiseCharacterList)
		{
			CharacterInfo character = allSessionCharactersByTier.Find(obj => obj.id == charInfo.id);
			if (character == null)
			{
				NonULCharactersByTier.Add(charInfo);
			}
		}
		switch (mode)
		{
			case 0:
				foreach (CharacterInfo charInfo in tierWiseCharacterList)
				{
					CharacterInfo character = allSessionCharactersByTier.Find(obj => obj.id == charInfo.id);
					if (character == null)
					{
						NonULCharactersByTier.Add(charInfo);
					}
				}
				if (NonULCharactersByTier != null && NonULCharactersByTier.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, NonULCharactersByTier.Count);
					rewardCode = NonULCharactersByTier[randam].id;
				}
				else if (allSessionCharactersByTier != null && allSessionCharactersByTier.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, allSessionCharactersByTier.Count);
					rewardCode = allSessionCharactersByTier[randam].id;
				}
				break;
			case 1:
				if (allSessionCharactersByTier != null && allSessionCharactersByTier.Count > 0)
				{
					// Bands are tried in order: rank 2 to 7 with at most 50 cards, 9 to 15 with at
					// most 100, and 16 to 30 with at most 250; the first match wins.
					CharacterInfo charInfo = GetCharacterInfo(allSessionCharactersByTier, 50, 1, 7);
					if (charInfo == null)
					{
						charInfo = GetCharacterInfo(allSessionCharactersByTier, 100, 8, 15);
					}

					if (charInfo == null)
					{
						charInfo = GetCharacterInfo(allSessionCharactersByTier, 250, 15, 30);
					}
					if (charInfo == null)
					{
						int randam = UnityEngine.Random.Range(0, allSessionCharactersByTier.Count);
						rewardCode = allSessionCharactersByTier[randam].id;
					}
					else
					{
						rewardCode = charInfo.id;
					}
				}
				else if (NonULCharactersByTier != null && NonULCharactersByTier.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, NonULCharactersByTier.Count);
					rewardCode = NonULCharactersByTier[randam].id;
				}
				break;
			case 2:
				if (tierWiseCharacterList != null && tierWiseCharacterList.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, tierWiseCharacterList.Count);
					rewardCode = tierWiseCharacterList[randam].id;
				}
				break;
        }
		return rewardCode;
	}

	private string GetRewardForCharacter(CombatReward reward)
	{
		// Applies the same tier and UnlockStyle rules as GetRewardForTier to fill in the id of a
		// character-card reward that arrived without one.
		string rewardCode = string.Empty;
		int mode = reward.UnlockStyle;
		List<CharacterInfo> tierWiseCharacterList = GameDb.DB.GetCharactersByTier("oc71-" + reward.id);
		List<CharacterInfo> allSessionCharactersByTier = SessionDb.DB.GetCharactersByTier("oc71-" + reward.id);
		List<CharacterInfo> NonULCharactersByTier = new List<CharacterInfo>();

        CharacterInfo[] collection = SessionDb.DB.GetAllCharacters();
        List<CharacterInfo> allSessionCharacters = collection.ToList();
        List<CharacterInfo> allLockedCharacters = GameDb.DB.GetAllLockedCharacters();

		/// Filter UL Characters.
		foreach (CharacterInfo charInfo in tierWiseCharacterList)
		{
			CharacterInfo character = allSessionCharactersByTier.Find(obj => obj.id == charInfo.id);
			if (character == null)
			{
				NonULCharactersByTier.Add(charInfo);
			}
		}
		switch (mode)
		{
			case 0:
				foreach (CharacterInfo charInfo in tierWiseCharacterList)
				{
					CharacterInfo character = allSessionCharactersByTier.Find(obj => obj.id == charInfo.id);
					if (character == null)
					{
						NonULCharactersByTier.Add(charInfo);
					}
				}
				if (NonULCharactersByTier != null && NonULCharactersByTier.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, NonULCharactersByTier.Count);
					rewardCode = NonULCharactersByTier[randam].id;
				}
				else if (allSessionCharactersByTier != null && allSessionCharactersByTier.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, allSessionCharactersByTier.Count);
					rewardCode = allSessionCharactersByTier[randam].id;
				}
				break;
			case 1:
				if (allSessionCharactersByTier != null && allSessionCharactersByTier.Count > 0)
				{
					CharacterInfo charInfo = GetCharacterInfo(allSessionCharactersByTier, 50, 1, 7);
					if (charInfo == null)
					{
						charInfo = GetCharacterInfo(allSessionCharactersByTier, 100, 8, 15);
					}

					if (charInfo == null)
					{
						charInfo = GetCharacterInfo(allSessionCharactersByTier, 250, 15, 30);
					}
					if (charInfo == null)
					{
						int randam = UnityEngine.Random.Range(0, allSessionCharactersByTier.Count);
						rewardCode = allSessionCharactersByTier[randam].id;
					}
					else
					{
						rewardCode = charInfo.id;
					}
				}
				else if (NonULCharactersByTier != null && NonULCharactersByTier.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, NonULCharactersByTier.Count);
					rewardCode = NonULCharactersByTier[randam].id;
				}
				break;
			case 2:
				if (tierWiseCharacterList != null && tierWiseCharacterList.Count > 0)
				{
					int randam = UnityEngine.Random.Range(0, tierWiseCharacterList.Count);
					rewardCode = tierWiseCharacterList[randam].id;
				}
				break;
		}

		return rewardCode;
	}

	/// <summary>
	/// Guards QuittingApplication so its grants run at most once per panel.
	/// </summary>
	private int quitCount = 0;

	public void QuittingApplication()
	{
		// Settles a dice that was opened but not finished when the panel is quit. The dice is
		// consumed, every reward left in _rewardsDupList is granted straight to the session
		// without animation, the canvas above the panel is torn down, and the panel is destroyed.
		// With the back background visible, no dice is in progress and nothing is granted.
		if (quitCount > 0)
		{
			return;
		}
		quitCount++;
        // If the dice tutorial is unfinished and this was the last dice, its group is marked
        // complete.
        if (!TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted)
        {
            int diceCount = _dicesList.Count;
            if (diceCount == 1 && !backButtonBG.activeInHierarchy)
            {
                TutorialController.Instance.SetTutorialGroupCompleted();
            }

        }
        if (!backButtonBG.activeInHierarchy)
		{
			if (_dicesList.Count != 0)
			{
				Dictionary<string, System.Object> diceInfo = _dicesList[0] as Dictionary<string, System.Object>;
				if (diceInfo.ContainsKey("CharacterCode"))
				{
					string code = diceInfo["CharacterCode"] as string;
					CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(code);
					Utility.AddTreasureToCharacter(code, new List<CombatReward>(), 0, 1.0f, string.Empty, characterInfo.battleType);
					SessionDb.DB.UpdatePvPAttackStatusInfo(characterInfo.pvpRewardId, 1);
				}
				else {
					if (screenDrivenType != "PVPDefenceLog")
					{
						TreasureDiceInfo tresureInfo = diceInfo["TreasureDiceInfo"] as TreasureDiceInfo;
						if (!tresureInfo.isDailyDice)
						{
							SessionDb.DB.RemoveTreasureDice(tresureInfo);
						}
						else {
							DailySpinCalculation.DeductRemainingDiceCount();
						}
					}
				}
			}
			if (screenDrivenType != "PVPDefenceLog")
			{
				RewardsSession.Instance.AddTreasureDiceCount(-1);
			}

            if (QuestController.Instance.CheckQuestActivity(QuestActivity.Unlock, "oc78", "dice"))
            {
                QuestController.Instance.AddCountForType(QuestActivity.Unlock, 1, "oc78", "dice");
            }
            AchievementsController.Instance.AddCountForType(Achievements_Type.TreasureDice, Achievements_SubType.Unlock, 1);

            // Iterates over a copy, because the card branches below remove entries from
            // _rewardsDupList during the loop.
            List<CombatReward> pendingRewards = new List<CombatReward>(_rewardsDupList);
            for (int i = 0; i < pendingRewards.Count; i++)
			{
				CombatReward reward = pendingRewards[i];
				string catCode = reward.categoryCode;
				string objCode = reward.id;


				// Uses the same roll as SetRewardIcons; rewards that were already rolled keep
				// their amount.
				if (reward.rewardCount == 0) { 
					int maxRand = (int)reward.maxAmount;
					int minRand = (int)reward.minAmount;
					reward.rewardCount = UnityEngine.Random.Range(minRand, maxRand);
				}

				if (string.IsNullOrEmpty(objCode))
				{
					string rewardCode = string.Empty;
					switch (catCode)
					{
						case Constants.Artifact_category:	// "oc52":
							ArtifactInfo[] artifacts = GameDb.DB.GetAllArtifacts();
							rewardCode = artifacts[UnityEngine.Random.Range(0, artifacts.Length)].id;
							break;
						case Constants.Trick_category:  // "oc50":
							TrickInfo[] trickInfo = GameDb.DB.GetAllTricks();
							rewardCode = trickInfo[UnityEngine.Random.Range(0, trickInfo.Length)].id;
							break;
						case Constants.CHARACTER_CARD_CATEGORY:
							rewardCode = GetRewardForCharacter(reward);
							break;
						case Constants.TOKEN_CATEGORY: // "oc88":
							rewardCode = Utility.GetRandomTokenCode();
							break;
					}
					objCode = rewardCode;
				}
				reward.categoryCode = catCode;
				reward.id = objCode;
				if (reward.categoryCode == Constants.Unlock_category ||reward.categoryCode == Constants.CHARACTER_CARD_CATEGORY || reward.categoryCode == Constants.TREASURE_DICE_category)
				{
                    
                    // Unlock rewards follow the same pick, threshold and conversion steps as
                    // SetRewardIcons, except that conversion rewards are granted at once instead
                    // of being queued.
                    if (reward.categoryCode == Constants.Unlock_category)
					{
						string code = GetRewardForTier(reward);
						if (!string.IsNullOrEmpty(code))
						{
							CharacterInfo charInfo = SessionDb.DB.GetCharacterById(code);
							if (charInfo == null)
							{
								charInfo = SessionDb.DB.GetLockedCharacterById(code);
								if (charInfo == null)
								{
									charInfo = GameDb.DB.GetAllLockedCharacters().Find(obj => (obj != null) && (obj.id == code));
								}
								if (charInfo != null)
								{
									TierInfo tier = GameDb.DB.GetTierById(charInfo.tier.Split(new char[] { '-' })[1]);
									if (tier != null)
									{
										List<CharacterInfo> lockedChars = SessionDb.DB.GetAllLockedCharacters().ToList();
										if (lockedChars != null && lockedChars.Count > 0)
										{
											CharacterInfo lockedChar = lockedChars.Find(obj => obj.id == charInfo.id);
											if (lockedChar != null)
											{
												charInfo.collectedCardCount = lockedChar.collectedCardCount;
												lockedChars.Remove(lockedChar);
											}
										}
										
										isCharacterUnlocked = false;
										int unlockCards = (tier.tiersRequirements == null) ? -1 : (tier.tiersRequirements.Count > 0) ? tier.tiersRequirements[0].cardCount : -1;
										if (unlockCards > 0)
										{
                                            Utility.AddCardToCharacter(charInfo, reward.rewardCount, "Dice");
                                            if (charInfo.collectedCardCount >= unlockCards)
											{																				
												Utility.UnlockCharacter(charInfo);
												isCharacterUnlocked = true;
                                                isCardUnlockAnimation = true;
												charInfo = SessionDb.DB.GetCharacterById(code);
												charInfo.collectedCardCount = charInfo.collectedCardCount - unlockCards;																						
											}
											code = charInfo.id;

										}
										if (!isCharacterUnlocked)
										{
											lockedChars.Add(charInfo);
											SessionDb.DB.AddLockedCharacter(charInfo);
										}
									}
								}
							}
							else
							{
								code = charInfo.id;
								Utility.AddCardToCharacter(charInfo, reward.rewardCount, "Dice");
							}
                            consolidatedReward.id = charInfo.id;

                        }
						else
						{
							TierInfo conversionTier = GameDb.DB.GetTierById(objCode);
							List<CombatReward> rewards;
							if (reward.UnlockStyle == 0)
							{
								rewards = conversionTier.ConversionRewards(reward.rewardCount);
							}
							else
							{
								rewards = conversionTier.ConversionLevelUpRewards(reward.rewardCount);
							}
							
							// Conversion rewards are granted one by one, using the same per-id
							// rules as the switch below.
							for (int j = 0; j < rewards.Count; j++)
							{
								CombatReward creward = rewards[j];
								switch (creward.id)
								{
									case Constants.CoinsCode:
										SessionDb.DB.currency.Add(CurrencyType.Coins, creward.rewardCount);
										break;
									case Constants.GemsCode:
										SessionDb.DB.currency.Add(CurrencyType.Gems, creward.rewardCount);
										break;
									case Constants.XpCode:
										Utility.UpdateCharacterXp("o615", creward.rewardCount, true);
										break;
									case Constants.LivesCode:
										SessionDb.DB.currency.Add(CurrencyType.Lives, creward.rewardCount);
										break;
									case Constants.MightTokenCode:
									case Constants.FireTokenCode:
									case Constants.MysticTokenCode:
									case Constants.DarkTokenCode:
									case Constants.ScienceTokenCode:
										SessionDb.DB.AddToken(creward.id, creward.rewardCount);
										consolidatedReward.id = creward.id;
										UnseenRewardSession.Instance.AddUnseenReward(creward.categoryCode, creward.rewardCount, creward.id, string.Empty);
										if (_dicesList != null && _dicesList.Count > 0)
										{
											Dictionary<string, System.Object> diceInfo = _dicesList[0] as Dictionary<string, System.Object>;
											if (diceInfo.ContainsKey("CharacterCode"))
											{
												string _Characterid = diceInfo["CharacterCode"] as string;
												CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(_Characterid);
												SessionDb.DB.SetTokenGivenInBattle(characterInfo.episodeId, characterInfo.battleId, creward.id);
											}
										}
										break;
									default:
										CollectibleManager.Instance.UpdateReward(creward.categoryCode, creward.id, creward.rewardLevel, creward.rewardCount);
										UnseenRewardSession.Instance.AddUnseenReward(creward.categoryCode, creward.rewardCount, creward.id, string.Empty);
										break;
								}
							}
						}
					}
					else if (reward.categoryCode == Constants.TREASURE_DICE_category)
                    {
						// A dice reward becomes a new stored dice, stamped with the server
						// timestamp, and raises the dice count.
						TreasureDiceInfo treasureObj = new TreasureDiceInfo();
						treasureObj.endTime = ServerTimer.Instance.TimeStamp;
						treasureObj.tresureCode = reward.id;
                        SessionDb.DB.AddTreasureDice(treasureObj);
                        RewardsSession.Instance.AddTreasureDiceCount(1, "DICE");

					}
					else if (reward.categoryCode == Constants.CHARACTER_CARD_CATEGORY)
					{
						// Owned characters get cards directly; others go through the
						// locked-character threshold steps.
						CharacterInfo charInfo = SessionDb.DB.GetCharacterById(reward.id);
						if (charInfo != null)
						{
							Utility.AddCardToCharacter(charInfo, reward.rewardCount, "DICE");
						}
						else
						{
							charInfo = GameDb.DB.GetCharacterById(reward.id);
							if (charInfo != null)
							{
								List<CharacterInfo> lockedChars = SessionDb.DB.GetAllLockedCharacters().ToList();
								if (lockedChars != null && lockedChars.Count > 0)
								{
									CharacterInfo lockedChar = lockedChars.Find(obj => obj.id == charInfo.id);
									if (lockedChar != null)
									{
										charInfo.collectedCardCount = lockedChar.collectedCardCount;
										lockedChars.Remove(lockedChar);
									}
								}

								isCharacterUnlocked = false;
								TierInfo tier = GameDb.DB.GetTierById(charInfo.tier.Split(new char[] { '-' })[1]);
								if (tier != null)
								{
									int unlockCards = (tier.tiersRequirements == null) ? -1 : (tier.tiersRequirements.Count > 0) ? tier.tiersRequirements[0].cardCount : -1;
									if (unlockCards > 0)
									{
                                        Utility.AddCardToCharacter(charInfo, reward.rewardCount, "Dice");
                                        if (charInfo.collectedCardCount >= unlockCards)
										{
											Utility.UnlockCharacter(charInfo);
											charInfo = SessionDb.DB.GetCharacterById(objCode);
											charInfo.collectedCardCount = charInfo.collectedCardCount - unlockCards;
											isCharacterUnlocked = true;
                                            isCardUnlockAnimation = true;
                                            _rewardCharacterInfo = charInfo;
                                            if (_rewardsDupList.Count != 0)
                                            {
                                                _rewardsDupList.RemoveAt(0);
                                            }
                                        }
                                        else
                                        {
                                            objCode = charInfo.id;
                                            isCardRankAnimation = true;
                                            _rewardCharacterInfo = charInfo;
                                            if (_rewardsDupList.Count != 0)
                                            {
                                                _rewardsDupList.RemoveAt(0);
                                            }
                                        }
                                    }
								}
								if (!isCharacterUnlocked)
								{
									lockedChars.Add(charInfo);
									SessionDb.DB.AddLockedCharacter(charInfo);
								}
                                consolidatedReward.id = charInfo.id;
                            }
						}
                        if (charInfo != null)
                        {
                            consolidatedReward.id = charInfo.id;
                        }
                    }
                    // Card, unlock and dice rewards are fully handled above, so the currency and
                    // token switch is skipped for them.
                    continue;
                }
                switch (objCode)
                    {
                        case Constants.CoinsCode:
                            SessionDb.DB.currency.Add(CurrencyType.Coins, reward.rewardCount);
                            break;
                        case Constants.GemsCode:
                            SessionDb.DB.currency.Add(CurrencyType.Gems, reward.rewardCount);
                            break;
                        case Constants.XpCode:
                            Utility.UpdateCharacterXp("o615", reward.rewardCount, true);
                            break;
                        case Constants.LivesCode:
                            SessionDb.DB.currency.Add(CurrencyType.Lives, reward.rewardCount);
                            break;
                        case Constants.MightTokenCode:
                        case Constants.FireTokenCode:
                        case Constants.MysticTokenCode:
                        case Constants.DarkTokenCode:
                        case Constants.ScienceTokenCode:
                            SessionDb.DB.AddToken(reward.id, reward.rewardCount);
                            consolidatedReward.id = reward.id;
                            UnseenRewardSession.Instance.AddUnseenReward(reward.categoryCode, reward.rewardCount, reward.id, string.Empty);
                            if (_dicesList != null && _dicesList.Count > 0)
                            {
                                Dictionary<string, System.Object> diceInfo = _dicesList[0] as Dictionary<string, System.Object>;
                                if (diceInfo.ContainsKey("CharacterCode"))
                                {
                                    string _Characterid = diceInfo["CharacterCode"] as string;
                                    CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(_Characterid);
                                    SessionDb.DB.SetTokenGivenInBattle(characterInfo.episodeId, characterInfo.battleId, reward.id);
                                }
                            }
                            break;
                        default:
                            CollectibleManager.Instance.UpdateReward(reward.categoryCode, reward.id, reward.rewardLevel, reward.rewardCount);
                            UnseenRewardSession.Instance.AddUnseenReward(reward.categoryCode, reward.rewardCount, reward.id, string.Empty);
                            break;
                    }
				}
				// Teardown after granting: the queue head is dropped and the game saved. Then
				// every canvas child from this panel's sibling index onward is removed, except
				// that a child named Level is only emptied.
				if (_dicesList != null && _dicesList.Count > 0)
                {
                    _dicesList.RemoveAt(0);
                }
                GameManager.Instance.SaveGame(GameSavingStates.DiceClaim);
				int count = transform.GetSiblingIndex();
				for (int childIndex = count; childIndex < UIManager.Instance.CanvasInstance.transform.childCount; childIndex++)
				{
					if (UIManager.Instance.CanvasInstance.transform.GetChild(childIndex).gameObject.name == "Level")
					{
						if (UIManager.Instance.CanvasInstance.transform.GetChild(childIndex).childCount > 0)
						{
							for (int n = 0; n < UIManager.Instance.CanvasInstance.transform.GetChild(childIndex).childCount; n++)
							{
								Destroy(UIManager.Instance.CanvasInstance.transform.GetChild(childIndex).GetChild(n).gameObject);
							}
						}
					}
					else
					{
						Destroy(UIManager.Instance.CanvasInstance.transform.GetChild(childIndex).gameObject);
					}
				}

				// Leftover reward, unlock and hint objects found anywhere in the scene are
				// destroyed.
				if (FindObjectOfType<DiceRewards>() != null)
				{
					Destroy(FindObjectOfType<DiceRewards>().transform.gameObject);
				}

				if (FindObjectOfType<CharacterUnlockAnimation>() != null)
				{
					Destroy(FindObjectOfType<CharacterUnlockAnimation>().transform.gameObject);
				}


				if (FindObjectOfType<HintPopUp>() != null)
				{
					Destroy(FindObjectOfType<HintPopUp>().transform.gameObject);
				}

				if (UIManager.Instance != null && UIManager.Instance.HudControllerInstance != null)
				{ 
					UIManager.Instance.HudControllerInstance._hudBloker.SetActive(false);
				}

				TutorialController.Instance.RemoveUIHand();
				// Remove unhooks OnTapAction from EndCharacterUnlockAnim before destroying the
				// panel.
				Remove();

				// Clears the in-progress flag and lets the main screen scroll react to the
				// dismissal.
				if (UIManager.Instance != null && UIManager.Instance.isDiceRewardInProcess)
				{
					UIManager.Instance.isDiceRewardInProcess = false;
					MainScreenScroll scroll = FindObjectOfType<MainScreenScroll>();
					if (scroll != null)
					{
						scroll.OnDicePanelDismiss();
					}
                
				}
		}
	}

	/// <summary>
	/// Adds the dice.
	/// </summary>
	private void AddDice()
	{
		// Credits a bought coin or gem dice product without charging its price; the confirm
		// handlers do the charging. A purchase analytics event is sent and the game saved.
		string eventName = string.Empty;
		Dictionary<string, System.Object> purchaseInfo = new Dictionary<string, System.Object>();
		purchaseInfo.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
		purchaseInfo.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
		switch (costType)
		{
			case Constants.Store_Type.Coins:
				purchaseInfo.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins));
				purchaseInfo.Add("coinsUsed", treasureStoreInfo.productCostAmount);
				break;
			case Constants.Store_Type.Gems:
				purchaseInfo.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
				purchaseInfo.Add("gemsUsed", treasureStoreInfo.productCostAmount);
				break;
		}
		for (int i = 0; i < treasureStoreInfo.productAmount; i++)
		{
			// productType is split on commas and dashes, and every second token is a dice code:
			// "A-x,B-y" gives x and y, so productAmount 2 adds four dice.
			string[] tempArray = treasureStoreInfo.productType.Split(new char[] { ',', '-' });
			for (int j = 1; j < tempArray.Length; j += 2)
			{
				string rewardCode = tempArray[j];
				TreasureDiceInfo treasureDice = new TreasureDiceInfo();
				treasureDice.endTime = ServerTimer.Instance.TimeStamp;
				treasureDice.tresureCode = rewardCode;
				treasureDice.name = treasureStoreInfo.name;
				SessionDb.DB.AddTreasureDice(treasureDice);
				RewardsSession.Instance.AddTreasureDiceCount(1, "DicePanel");
			}
		}
		purchaseInfo.Add("diceName", treasureStoreInfo.name);
		purchaseInfo.Add("panelName", "My Dice");
		if (SessionDb.DB != null)
		{
			purchaseInfo.Add("bucketName", SessionDb.DB.userInfo.bucketName);
			purchaseInfo.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
		}
		eventName = "Purchase_Dice_Buy";
		if (!string.IsNullOrEmpty(eventName))
		{
			AnalyticsManager.FireAnalyticsEvent(eventName, purchaseInfo);
		}
		GameManager.Instance.SaveGame(GameSavingStates.CurrencyConversion);
	}

	private void AddDiceToUI()
	{
		// Rebuilds the queue from every stored dice, with rewards from game data in the entry
		// shape SetData expects, and reloads the panel.
		List<System.Object> diceList = new List<System.Object>();
        List<TreasureDiceInfo> treasureDice = SessionDb.DB.GetAllTreasureDice();
		if (treasureDice.Count != 0)
		{
			for (int i = 0; i < treasureDice.Count; i++)
			{
				TreasureDiceInfo tresureInfo = treasureDice[i];
				DiceInfo diceInfo = GameDb.DB.GetDiceById(tresureInfo.tresureCode);
				List<CombatReward> diceRewards = diceInfo.diceRewards.ToList<CombatReward>();
				Dictionary<string, System.Object> diceInfoList = new Dictionary<string, System.Object>();
				diceInfoList.Add("TreasureDiceInfo", tresureInfo);
				diceInfoList.Add("Rewards", diceRewards);
				diceList.Add(diceInfoList);
			}
		}
        // Zeroed so that SetData refreshes the counter from the HUD.
        i_totalDiceCount = 0;
        SetData(diceList, screenDrivenType);
	}
	private void GemsUsedToPurchaseConfirmed(bool isConfirmed)
	{
		// Confirmed gem purchase: deducts the price, credits the dice, reloads the queue, flies a
		// dice icon to the HUD, then unhooks itself.
		if (isConfirmed)
		{
			SessionDb.DB.currency.Deduct(CurrencyType.Gems, productCostAmount, "DicePanel");
			AddDice();
			AddDiceToUI();
			ShowDiceAnimation();
			alertView.AlertDismissAction -= GemsUsedToPurchaseConfirmed;
			alertView = null;
		}
	}

	public void GotoStore()
	{
		// Buy button handler, blocked during the dynamic tutorial. A showing offer goes to
		// AddProduct; otherwise the coin or gem dice is bought through the current alert when the
		// balance covers productCostAmount.
		if(TutorialController.Instance.IsDynamicTutorialRunning)
		{
			return;
		}
		if (_isOfferShowing)
		{
			AddProduct();
		}
		else
		{
			switch (costType)
			{
				case Constants.Store_Type.Gems:
					{
						if (SessionDb.DB.currency.Contains(CurrencyType.Gems, productCostAmount, true))
						{
							// Uses the alert controller's current alert, whose dismissal callback
							// is GemsUsedToPurchaseConfirmed.
							alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
							alertView.StoreType(treasureStoreInfo);
							alertView.AlertDismissAction += GemsUsedToPurchaseConfirmed;
						}
						else
						{
							int episode = SessionDb.DB.GetCurrentEpisodeIndex();
							int level = SessionDb.DB.GetFinishedLevelsInEpisode(episode - 1) + 1;
							Dictionary<string, System.Object> gemsInfo = new Dictionary<string, System.Object>();
							gemsInfo.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
							gemsInfo.Add("currentNode", level);
							gemsInfo.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
							gemsInfo.Add("expectedGems", treasureStoreInfo.productCostAmount);
							gemsInfo.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
							gemsInfo.Add("drivenType", "Store");
							if (SessionDb.DB != null)
							{
								gemsInfo.Add("bucketName", SessionDb.DB.userInfo.bucketName);
								gemsInfo.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
							}

							AnalyticsManager.FireAnalyticsEvent("Less_Gems_Alert", gemsInfo);
                            // During tutorials, or while a dice is in progress, the shortage alert
                            // shows only an okay button.
                            if (!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning || UIManager.Instance.isDiceRewardInProcess)
							{
								GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().leftButtonObject.SetActive(true);
								GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(false);
								GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().m_TextLeftButtonl.text = LocalizationManager.Instance.GetText("okay");
							}
							else
							{
								GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(true);
							}
						}
					}
					break;
				case Constants.Store_Type.Coins:
					{
						if (SessionDb.DB.currency.Contains(CurrencyType.Coins, productCostAmount, true))
						{
							alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
							alertView.StoreType(treasureStoreInfo);
							// Coin purchases attach the confirm handler and press the alert's
							// right button from code, then fly the dice icon; the tutorial hand is
							// moved to the top.
							alertView.AlertDismissAction += CoinsUsedToPurchaseConfirmed;

							alertView.OnRightButtonClick();
							alertView.OnRightButtonClick();
							ShowDiceAnimation();
							if (diceTutorialhand != null)
							{
								diceTutorialhand.transform.SetAsLastSibling();
								diceTutorialhand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(300f, -345f);
							}
						}
						else
						{
							GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(true);
						}
					}
					break;
			}
		}
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
	}

	private void CoinsUsedToPurchaseConfirmed(bool isConfirmed)
	{
		// Confirmed coin purchase: deducts the price, then credits the dice and reloads the queue.
		// During the dice tutorial it may first show the tutorial hand, for the loot stage or for
		// the simple loot stage (episode index 2, finishedLevels 2 or more).
		if (isConfirmed)
		{
			SessionDb s = SessionDb.DB;
            s.currency.Deduct(CurrencyType.Coins, productCostAmount, "Store");

            int episode = s.GetCurrentEpisodeIndex();
            int level = s.GetFinishedLevelsInEpisode(episode - 1) + 1;

            if (isDiceTutorialRunning)
            {
               
                if (!s.isLootDiceTutorial)
                {
                    diceTutorialhand.SetActive(true);
					diceTutorialhand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
					diceTutorialhand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100f, -393f);
				}
                else if (!SessionDb.DB.isSimpleLootDiceTutorial && episode == 2 && level >= 2)
                {
					diceTutorialhand.SetActive(true);
					diceTutorialhand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
					diceTutorialhand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100f, -393f);
				}
            }

			AddDice();
			AddDiceToUI();
			alertView.AlertDismissAction -= CoinsUsedToPurchaseConfirmed;
			alertView = null;
		}
	}
	/// <summary>
	/// True while an offer product, not the coin or gem dice, fills the buy panel. It routes
	/// GotoStore to AddProduct and hides the paper background when no dice are left.
	/// </summary>
	private bool _isOfferShowing = false;

	private bool IsValid(StoreInfo info)
	{
		// Returns false when the product's started offer has ended. For install-based offers, that
		// means the session end time has passed and offerStartTime yields non-negative remaining
		// time; for other offers, it means the offer was purchased. A product with no started
		// offer is valid.
		bool result = true;
		OfferInfo info2 = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => (obj.code == info.id));

		if (info2 != null)
		{
			if (info.offerBasedOnInstall)
			{
				int offerLeftTime = info2.endTime - ServerTimer.Instance.ServerTimeStamp;
				if (offerLeftTime <= 0)
				{
					int currentLeftTime = (int)TimeCalculation.GetTotalRemainingSeconds(info.offerStartTime);
					if (currentLeftTime >= 0)
					{
						result = false;
					}
				}
			}
			else if (info2.isPurchased)
			{
				result = false;
			}
		}
		return result;
	}

	private bool IsParentShowing(StoreInfo info)
	{
		// For a product whose parent has the form "x-ID" (not empty or "0"), returns true when the
		// parent offer has not started, has ended, or is running while its offerStartTime yields
		// negative remaining time. A product without a parent gives false.
		bool result = false;

		string parentInfo = info.parent;
		if (!string.IsNullOrEmpty(parentInfo) && parentInfo != "0")
		{
			string parentId = parentInfo.Split(new char[] { '-' })[1];

			OfferInfo offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => (obj.code == parentId));
			if (offerInfo == null)
			{
				result = true;
			}
			else
			{
				int offerLeftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
				if (offerLeftTime > 0)
				{
					StoreInfo parentOfferInfo = GameDb.DB.GetStoreById(parentId);
					int parentLeftTime = (int)TimeCalculation.GetTotalRemainingSeconds(parentOfferInfo.offerStartTime);
					if (parentLeftTime < 0)
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Sets the more dice UI.
	/// </summary>
	private void SetMoreDiceUI()
	{
		// Fills the buy-more area with a random timed dice offer when one qualifies and the panel
		// was not opened from inventory; otherwise, with a coin or gem dice product.
		_isOfferShowing = false;
		// An offer qualifies when timeForOffer is set and not "0" and the productType prefix
		// before the first dash is the dice category. Offers hidden by Utility.IsParentShowing or
		// invalid under Utility.IsValid are dropped, and the rest are sorted by offerDisplayOrder.
		List<StoreInfo> filteredList = GameManager.Instance.gameDb.stores.FindAll(obj => (!string.IsNullOrEmpty(obj.timeForOffer) && obj.timeForOffer != "0" && obj.productType.Split(new char[] { '-' })[0] == Constants.TREASURE_DICE_category));
		filteredList.RemoveAll(Utility.IsParentShowing);
		filteredList.RemoveAll(info => !Utility.IsValid(info));
		filteredList.Sort((x, y) => x.offerDisplayOrder.CompareTo(y.offerDisplayOrder));
		if (screenDrivenType != "inventory" && filteredList != null && filteredList.Count > 0)
		{
			buyMorePanel.SetActive(false);
			diceOfferPanel.SetActive(true);
			int randam = UnityEngine.Random.Range(0, filteredList.Count);
			if (randam < 0)
			{
				randam = 0;
			}
			storeInfo = filteredList[randam];
			moreDiceOfferTitle.text = storeInfo.title;
			if (Utility.GetFont() != null)
			{
				moreDiceOfferTitle.font = Utility.GetFont();
			}
			_isOfferShowing = true;
			// Paid offers listen for purchase results; OnDestroy and onInappResult remove the
			// handler.
			if (storeInfo.costUsd > 0)
			{
				inappController = GameManager.Instance.GetComponent<InappController>();
				inappController.InAppPurchaseAction += onInappResult;
			}
			if (storeInfo.costUsd > 0)
			{
				// Uses the store's localized price when available, and "$" plus costUsd otherwise.
				string price = inappController.getLocalisedPrice(storeInfo.productIdentifier);
				if (!string.IsNullOrEmpty(price))
				{
					moreDiceOfferButtonText.text = price;
				}
				else
				{
					moreDiceOfferButtonText.text = "$" + storeInfo.costUsd.ToString();
				}
				moreDiceOfferGemsIcon.SetActive(false);
			}
			
			if (!string.IsNullOrEmpty(storeInfo.offerString))
			{
				offerPanel.SetActive(true);
				offerText.text = storeInfo.offerString;
				if (Utility.GetFont() != null)
				{
					offerText.font = Utility.GetFont();
				}
			}
			else if (offerPanel != null)
			{
				offerPanel.SetActive(false);
			}
			moreDiceOfferIcon.sprite = Utility.GetIconsImage(storeInfo.id + "_1");
			if (moreDiceOfferIcon.sprite == null)
			{
				// Uses the icon by store id, with a fixed fallback sprite.
				moreDiceOfferIcon.sprite = Utility.GetIconsImage("o1398_1");
			}
			moreDiceOfferIcon.SetNativeSize();
			if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
			{
				// Timed offers start the countdown.
				setTimer(storeInfo.timeForOffer);
			}
			if (!string.IsNullOrEmpty(storeInfo.subTitle) && subTitleText != null)
			{
				subTitleText.text = storeInfo.subTitle;
				if (Utility.GetFont() != null)
				{
					subTitleText.font = Utility.GetFont();
				}

			}
			else if (subTitleText != null)
			{
				subTitleText.text = string.Empty;
			}
		}
		else
		{
			buyMorePanel.SetActive(true);
			diceOfferPanel.SetActive(false);
			paperBG.SetActive(true);
			isGoldDice = true;
			List<StoreInfo> _dices = GameDb.DB.GetAllStoresForProductType(Constants.TREASURE_DICE_category);

			// Candidates are store-only dice priced in coins, meaning the second dash part of
			// productCostType is the coins code. The starting pick is random.
			_dices = _dices.FindAll(obj => (obj.showOnlyInOffer == 0 && obj.productIdentifier == string.Empty && obj.productCostType != string.Empty && obj.productCostType.Split(new char[] { '-' })[1] == Constants.CoinsCode));
			int dice = UnityEngine.Random.Range(0, _dices.Count);

            SessionDb s = SessionDb.DB;
            int episode = s.GetCurrentEpisodeIndex();
            int level = s.GetFinishedLevelsInEpisode(episode - 1) + 1;

			// Tutorial overrides: before the loot dice tutorial, the dice priced at 100 is taken.
			// In the simple loot stage (episode index 2, finishedLevels 2 or more), the first dice
			// priced at 200 or more is taken.
			if (!s.isLootDiceTutorial)
			{
				dice = _dices.FindIndex(obj => (obj.showOnlyInOffer == 0 && obj.productIdentifier == string.Empty && obj.productCostAmount == 100));
			}
			else if (SessionDb.DB != null && !SessionDb.DB.isSimpleLootDiceTutorial && episode == 2 && level >= 2)
			{
				dice = _dices.FindIndex(obj => (obj.showOnlyInOffer == 0 && obj.productIdentifier == string.Empty && obj.productCostAmount >= 200));
			}

			// From inventory, the product is fixed by _inventoryItem: trick, artifact, and any
			// other value each map to one store id.
			if (screenDrivenType == "inventory")
			{
				if (_inventoryItem == "trick")
				{
					List<StoreInfo> filter = GameDb.DB.GetAllStoresForProductType(Constants.TREASURE_DICE_category);
					treasureStoreInfo = filter.Find(obj => (obj.showOnlyInOffer == 0 && obj.productIdentifier == string.Empty && obj.id == "o1350"));
				}
				else if (_inventoryItem == "artifact")
				{
					List<StoreInfo> filter = GameDb.DB.GetAllStoresForProductType(Constants.TREASURE_DICE_category);
					treasureStoreInfo = filter.Find(obj => (obj.showOnlyInOffer == 0 && obj.productIdentifier == string.Empty && obj.id == "o1910"));
				}
				else
				{
					List<StoreInfo> filter = GameDb.DB.GetAllStoresForProductType(Constants.TREASURE_DICE_category);
					treasureStoreInfo = filter.Find(obj => (obj.showOnlyInOffer == 0 && obj.productIdentifier == string.Empty && obj.id == "o1149"));
				}
			}
			else
			{
				// FindIndex returns -1 when nothing matches, which falls back to the first
				// candidate.
				if (dice < 0)
				{
					dice = 0;
				}
				treasureStoreInfo = _dices[dice];
			}

			moreDiceTitle.text = treasureStoreInfo.title;
			if (Utility.GetFont() != null)
			{
				moreDiceTitle.font = Utility.GetFont();
			}
			productCostAmount = treasureStoreInfo.productCostAmount;
			moreDiceButtonText.text = treasureStoreInfo.productCostAmount.ToString();
			// Icon from the product code after the first dash, or from the store id if that has no
			// icon.
			string productCodeType = treasureStoreInfo.productType.Split(new char[] { '-' })[1];
			if (Utility.GetIconsImage(productCodeType + "_1") != null)
			{
				moreDiceIcon.sprite = Utility.GetIconsImage(productCodeType + "_1");
			}
			else
			{
				moreDiceIcon.sprite = Utility.GetIconsImage(treasureStoreInfo.id + "_1");
			}
			// productCostType has the form "category-code". For the currency category, the coins
			// code selects coin pricing with the coin sprite at half scale, and the gems code
			// selects gem pricing.
			string[] amountType = treasureStoreInfo.productCostType.Split(new char[] { '-' });
			switch (amountType[0])
			{
				case Constants.Currency_category:
					switch (amountType[1])
					{
						case Constants.CoinsCode:
							costType = Constants.Store_Type.Coins;
							if (costTypeIcon != null)
							{
								costTypeIcon.sprite = coinsSprite;
								costTypeIcon.transform.localScale = new Vector2(0.5f, 0.5f);
							}
							break;
						case Constants.GemsCode:
							costType = Constants.Store_Type.Gems;
							break;
					}
					break;
			}
			moreDiceIcon.SetNativeSize();
			moreDiceGemsIcon.SetActive(true);
		}
	}

	/// <summary>
	/// Inventory dice.
	/// </summary>
	private void InventoryDice()
	{
		// Fills the buy panel with the store-only dice o1350, as the trick case of SetMoreDiceUI
		// does, but leaves costType unchanged.
		buyMorePanel.SetActive(true);
		diceOfferPanel.SetActive(false);
		paperBG.SetActive(true);
		List<StoreInfo> filter = GameDb.DB.GetAllStoresForProductType(Constants.TREASURE_DICE_category);
		filter = filter.FindAll(obj => (obj.showOnlyInOffer == 0 && obj.productIdentifier == string.Empty));
		treasureStoreInfo = filter.Find(a => (a.id == "o1350"));

		moreDiceTitle.text = treasureStoreInfo.title;
		if (Utility.GetFont() != null)
		{
			moreDiceTitle.font = Utility.GetFont();
		}
		productCostAmount = treasureStoreInfo.productCostAmount;
		moreDiceButtonText.text = treasureStoreInfo.productCostAmount.ToString();
		string productCodeType = treasureStoreInfo.productType.Split(new char[] { '-' })[1];
		if (Utility.GetIconsImage(productCodeType + "_1") != null)
		{
			moreDiceIcon.sprite = Utility.GetIconsImage(productCodeType + "_1");
		}
		else
		{
			moreDiceIcon.sprite = Utility.GetIconsImage(treasureStoreInfo.id + "_1");
		}

		moreDiceIcon.SetNativeSize();
		moreDiceGemsIcon.SetActive(true);
	}

	/// <summary>
	/// Adds the product.
	/// </summary>
	private void AddProduct()
	{
		// Buys the offer by in-app purchase when online. When IAP conversion is on and the price
		// rounded up fits the credits, the credits are charged and PurchaseProduct is called with
		// true. For example, 5 credits and a 2.99 price leave 2 credits, and reaching 0 turns
		// conversion off.
		if (Utility.IsInternetAvailable())
		{
			if ((SessionDb.DB != null && SessionDb.DB.isIAPConversion) && (SessionDb.DB.IapCredits > 0) && (Mathf.CeilToInt(storeInfo.costUsd) <= SessionDb.DB.IapCredits))
			{
				SessionDb.DB.IapCredits -= Mathf.CeilToInt(storeInfo.costUsd);
				if(SessionDb.DB.IapCredits<=0)
				{
					SessionDb.DB.isIAPConversion = false;
				}
				inappController.PurchaseProduct(storeInfo, true, 1);
			}
			else
			{
				inappController.PurchaseProduct(storeInfo, false, 1);
			}
			GameManager.Instance.OfferTapAnalytics("My_Rewards", storeInfo);
		}
		else
		{
			GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
		}
	}

	private void onInappResult(StoreInfo purchased, bool status)
	{
		// Handles purchase results for the shown offer only. On success, it credits the dice once,
		// marks the offer expired or counts the purchase, stops the timer, unhooks itself, and
		// rebuilds the buy panel and the dice queue.
		if (purchased.id == storeInfo.id)
		{
			if (status)
			{
				// inAppRewardsAdded stops a repeated success callback from crediting the dice
				// twice.
				if (inappController.inAppRewardsAdded)
				{
					return;
				}
				inappController.inAppRewardsAdded = true;
				// Dice codes are read from productType the same way as in AddDice.
				for (int i = 0; i < storeInfo.productAmount; i++)
				{
					string[] tempArray = storeInfo.productType.Split(new char[] { ',', '-' });
					for (int j = 1; j < tempArray.Length; j += 2)
					{
						string rewardCode = tempArray[j];
						TreasureDiceInfo treasureDice = new TreasureDiceInfo();
						treasureDice.endTime = ServerTimer.Instance.TimeStamp;
						treasureDice.tresureCode = rewardCode;
						treasureDice.name = storeInfo.name;
						SessionDb.DB.AddTreasureDice(treasureDice);
						RewardsSession.Instance.AddTreasureDiceCount(1, "IAP");
					}
				}
				GameManager.Instance.InAppAnalytics("My_Rewards", storeInfo);
				if (offerInfo != null)
				{
					offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
				}
				CancelInvoke("updateTimerText");
				if (storeInfo.offerBasedOnInstall)
				{
					if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
					{
						if (offerInfo != null)
						{							
							offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
						}
						if (this != null)
						{
							CancelInvoke("updateTimerText");
							timerText.text = LocalizationManager.Instance.GetText("expired");
						}
					}
				}
				else
				{
					// Offers with a purchase counter record the purchase count and dates in the
					// session.
					if (storeInfo.purchaseCounter > 0)
					{
						offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => (obj.code == storeInfo.id));
						if (offerInfo != null)
						{
							offerInfo.offerPurchasedCount++;
							offerInfo.offerStartDate = storeInfo.offerStartTime;
							offerInfo.offerEndDate = storeInfo.offerEndTime;													
						}						
						SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, 0, false, 1, storeInfo.offerStartTime, storeInfo.offerEndTime);
					}
				}
				timerText.text = LocalizationManager.Instance.GetText("expired");
                if (inappController != null)
                {
                    inappController.InAppPurchaseAction -= onInappResult;
                    inappController = null;
                }
                // SetMoreDiceUI runs after unhooking, so a newly chosen paid offer attaches a
                // fresh handler.
                SetMoreDiceUI();
				AddDiceToUI();

				RewardsSession.Instance.ChangeOfferCount();

			}
		}
	}

	private void ShowAnimation(Destination destination)
	{
		// After a grant, plays the reward's move animation and moves on with ChangeReward after
		// 1.5 s, or at once in reveal mode.
		if (!isRevealButtonClick)
		{
			if(diceRewardObject!=null)
			{
				diceRewardObject.GetComponent<DiceRewards>().PlayMoveAnimation();
			}
			Invoke("ChangeReward", 1.5f);
		}
		else
		{
			ChangeReward();
		}
	}

	public void ShowReward()
	{
		// Shows the prepared reward objects, starts the character animations and Animate, and
		// allows tapping unless a reveal is in effect.
		if (rewardAnimationObject != null)
		{
			rewardAnimationObject.SetActive(true);
		}
		if (diceRewardObject != null)
		{
			diceRewardObject.SetActive(true);
		}
		if (isCardUnlockAnimation)
		{
			ShowCharacterUnlockAnimation();
		}
		if (isCardRankAnimation)
		{
			ShowCharacterRankAnimation();
		}
		Animate();
		if (!isReveal && !isRevealButtonClick)
		{
			tapAnyWhereButton.interactable = true;
		}
	}


	private void ShowCharacterUnlockAnimation()
	{
		// Show CharacterUnlockAnimation
		if (!isRevealButtonClick)
		{
			// Shows the unlock prefab for _rewardCharacterInfo with a one-time hint; in reveal
			// mode it goes straight to OnTapAction.
			if (!TutorialController.Instance.sessionInfo.isCharacterUnlockCompleted)
			{
				ShowCharacterUnlockDialogue();
			}
			cardUnlockAnimationObject = Instantiate(cardUnlockAnimationItem);
			// In the combat scene, the UI canvases are switched to render through the main camera
			// on the Effects sorting layer.
			if (GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
			{
				GameObject.FindWithTag("HudCanvas").GetComponent<Canvas>().worldCamera = Camera.main;
				GameObject.FindWithTag("HudCanvas").GetComponent<Canvas>().sortingLayerName = "Effects";
				GameObject.FindWithTag("MainSceneUICanvas").GetComponent<Canvas>().worldCamera = Camera.main;
				GameObject.FindWithTag("MainSceneUICanvas").GetComponent<Canvas>().sortingLayerName = "Effects";
				GameObject.FindWithTag("MainSceneUICanvas").GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
				GameObject.FindWithTag("MainSceneCanvas").GetComponent<Canvas>().worldCamera = Camera.main;
				GameObject.FindWithTag("MainSceneCanvas").GetComponent<Canvas>().sortingLayerName = "Effects";

			}

			cardUnlockAnimationObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
			cardUnlockAnimationObject.GetComponent<CharacterUnlockAnimation>().SetData(_rewardCharacterInfo, this, null);
			
			consolidatedReward.id = _rewardCharacterInfo.id;
			if (cardUnlockAnimationObject.GetComponentInChildren<Button>() != null)
			{
				// Tapping the prefab's button opens the card zoom, and showCardZoom makes
				// OnTapAction do the same.
				cardUnlockAnimationObject.GetComponentInChildren<Button>().onClick.AddListener(() => { ShowCharacterUnlockCardZoom(); });
			}
			showCardZoom = true;
		}
		else
		{
			consolidatedReward.id = _rewardCharacterInfo.id;
			OnTapAction();
		}
		ATSoundManager.Instance.PlaySound(audioSource, ac_CharacterRevel, false);
	}

	private void ShowCharacterUnlockCardZoom()
	{
		// Plays the zoomed unlock and subscribes OnTapAction to EndCharacterUnlockAnim;
		// ShowCharacterUnlockEndAnimation and Remove unhook it. When the player is underage or
		// Utility.IsFBEnable() is false, tapping is allowed after 3 s.
		showCardZoom = false;
		if (!isRevealButtonClick)
		{
			cardUnlockAnimationObject.GetComponent<CharacterUnlockAnimation>().ShowUnlockAnimation();
            if (SessionDb.DB.underAge || !Utility.IsFBEnable())
            {
                Invoke("enableButtonAction", 3f);
            }
        }
        else
		{
					OnTapAction();
		}
		SessionDb.DB.EndCharacterUnlockAnim += OnTapAction;
	}

    private void enableButtonAction()
    {
        tapAnyWhereButton.interactable = true;
    }
    private void ShowCharacterUnlockEndAnimation()
	{
        // Ends the unlock animation, shows the rewards bar after 0.1 s, and moves on with
        // ChangeReward after 3 s, or at once in reveal mode.
        isCardUnlockAnimation = false;
		if (!isRevealButtonClick)
		{
					cardUnlockAnimationObject.GetComponent<CharacterUnlockAnimation>().EndAnimation();
			Invoke("ShowRewardBottomForCharacters", 0.1f);
		}
		if (SessionDb.DB.EndCharacterUnlockAnim != null)
		{
			SessionDb.DB.EndCharacterUnlockAnim -= OnTapAction;
		}

		if (!isRevealButtonClick)
		{
			Invoke("ChangeReward", 3.0f);			
		}
		else
		{
			ChangeReward();
		}
	}

	private void ShowCharacterRankAnimation()
	{
		// Shows the rank-up card prefab with the card count. It also counts the quest, shows a
		// one-time hint, and taps automatically after 3 s unless the dynamic tutorial is running.
		if (!TutorialController.Instance.sessionInfo.isCharacterCardCompleted)
		{
			ShowCharacterCardDialogue();
		}
		if (QuestController.Instance.CheckQuestActivity(QuestActivity.unlockrankupcard, "oc24", string.Empty))
		{
			QuestController.Instance.AddCountForType(QuestActivity.unlockrankupcard, 1, "oc24", string.Empty);
		}

		if (!isRevealButtonClick)
		{
			cardRankAnimationObject = Instantiate(cardRankAnimationItem);
			// When the canvas has children, the prefab goes under its child named Level, which
			// must exist and is brought to the front.
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject levelSelect = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				cardRankAnimationObject.transform.SetParent(levelSelect.transform, false);
				levelSelect.transform.SetAsLastSibling();
			}
			else
			{
				cardRankAnimationObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
			cardRankAnimationObject.GetComponent<CharacterCardAnimation>().SetData(_rewardCharacterInfo, _rewardCount);
			consolidatedReward.id = _rewardCharacterInfo.id;
			Invoke("ShowRewardBottomForCharacters", 0.5f);
			if (!TutorialController.Instance.IsDynamicTutorialRunning)
			{
				if (!isRevealButtonClick)
				{
					Invoke("OnTapAction", 3.0f);
				}
				else
				{
					OnTapAction();
				}
			}		
		}
		else
		{
			OnTapAction();
		}
		ATSoundManager.Instance.PlaySound(audioSource, ac_RewardReveal, false);
	}

	private void ShowCharacterRankEndAnimation()
	{
        // Ends the rank animation and moves on after 1.5 s, or at once in reveal mode.
        isCardRankAnimation = false;
        if (!isRevealButtonClick)
		{
			cardRankAnimationObject.GetComponent<CharacterCardAnimation>().EndAnimation();
					Invoke("ChangeReward", 1.5f);
		}
		else
		{
			ChangeReward();
		}
	}

	private void Animate()
	{
		// Starts whichever reward prefabs exist, passing the destination chosen in SetRewardIcons.
		if (rewardAnimationObject != null)
		{
			rewardAnimationObject.GetComponent<DiceRewardAnimation>().PlayStartAnimation(_dest);
		}

		if (diceRewardObject != null)
		{
			diceRewardObject.GetComponent<DiceRewards>().PlayStartAnimation();
		}
	}

	private void ShowRewardStartAnimation(string code)
	{
		// Shows the generic reward prefab under TopHUD for non-character rewards and schedules the
		// automatic tap after 3 s. It also counts arena coins and picks the reveal sound by
		// category.
		if (!isRevealButtonClick)
		{
			diceRewardObject = Instantiate(diceRewardAnimationItem);
			diceRewardObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
			diceRewardObject.transform.SetAsFirstSibling();
			diceRewardObject.transform.localScale = Vector3.one;
			// Positioned below the top HUD, with a separate position for the iPad aspect ratio.
			diceRewardObject.transform.localPosition = new Vector3(65, -700, 0);
			if (Utility.AspectRatio == EAspectRatio.IPad)
			{
				diceRewardObject.transform.localPosition = new Vector3(40, -770, 0);
			}

			if (_dest == Destination.Coins && arenaBattleType == 1)
			{
                if (SessionDb.DB.isCoinOfferPurchased)
                {
                    int coinsCount = int.Parse(SessionDb.DB.coinsCount.ToString());
                    int Amt = (_rewardCount * coinsCount);
                    // The arena coin achievement counts the multiplied amount when the coin offer
                    // is bought.
                    AchievementsController.Instance.AddCountForType(Achievements_Type.Arenacoins, Achievements_SubType.Collect, Amt);
                }
                else {
                    AchievementsController.Instance.AddCountForType(Achievements_Type.Arenacoins, Achievements_SubType.Collect, _rewardCount);
                }

			}
			bool isFirstReward = false;
			diceRewardObject.GetComponent<DiceRewards>().SetAnimation(_dest, code, rewardCatCode, _rewardCount);
			// Hidden until ChangeReward or ShowReward activates it.
			diceRewardObject.SetActive(false);
			// Runs IsFirstReward 1.6 s later, which may show a one-time hint and cancel the
			// automatic tap; the this check covers a panel destroyed in the meantime.
			GameManager.Instance.GetDelayed(1.6f,
				 delegate ()
				 {
					 if (this != null)
					 {
						 isFirstReward = IsFirstReward(rewardCatCode, rewardObjectCode);
					 }
				 });
			if (isFirstReward)
			{
				isTutorialRunning = true;
				Invoke("EnabledTouchesFromTutorial", 1.5f);
				Invoke("OnTapAction", 18.0f);
			}
			else if (!TutorialController.Instance.IsDynamicTutorialRunning)
			{
				Invoke("OnTapAction", 3.0f);
			}
		}
		else
		{
			OnTapAction();
		}
		// Sound by category: currency picks by id, tricks, artifacts and tokens share one sound,
		// and everything else gets the generic reveal.
		switch (rewardCatCode)
		{
			case Constants.Currency_category:
				switch (rewardObjectCode)
				{
					case Constants.CoinsCode:
						ATSoundManager.Instance.PlaySound(audioSource, ac_CoinsReveal, false);
						break;
					case Constants.GemsCode:
						ATSoundManager.Instance.PlaySound(audioSource, ac_GemsReveal, false);
						break;
					case Constants.XpCode:
					case Constants.LivesCode:
						ATSoundManager.Instance.PlaySound(audioSource, ac_XPReveal, false);
						break;
				}
				break;
			case Constants.Trick_category:   //"oc50":
			case Constants.Artifact_category://"oc52":
			case Constants.TOKEN_CATEGORY:   //"oc88":
				ATSoundManager.Instance.PlaySound(audioSource, ac_ArtifactsTricks_Reveal, false);
				break;
			default:
				ATSoundManager.Instance.PlaySound(audioSource, ac_RewardReveal, false);
				break;
		}
	}

	private void ShowRewardBottomForCharacters()
	{
		// Adds the rewards bar for character rewards: under the HUD after an unlock, otherwise
		// under the canvas's Level child when the canvas has children.
		GameObject rewardBottom = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject;
		if (isCharacterUnlocked)
		{
			rewardBottom.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
		}
		else
		{
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject levelSelect = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				rewardBottom.transform.SetParent(levelSelect.transform, false);
				levelSelect.transform.SetAsLastSibling();
			}
			else
			{
				rewardBottom.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
		}
		rewardBottom.transform.localScale = Vector3.one;
		rewardBottom.transform.localPosition = Vector3.zero;
		rewardBottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
		rewardBottom.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(Destination.Characters);
	}

	private void ShowHandTutorial()
	{
		// Places the tutorial hand for the current dynamic step. Steps 3 and 5 show a moving hand
		// and steps 4 and 6 a tapping hand at the DiceReward position; step 1 taps at
		// SecondBattle, and other steps show nothing.
		TutorialController tc = TutorialController.Instance;
        int step = tc.GetTutorialCurrentStep();
        TutorialStep currentStep = null;
        switch(step)
        {
            case 3:
            case 5:
                currentStep = tc.GetDynamicStepForName("DiceReward");
                tc.ShowUIHand(currentStep.Position, HandAnimatorTrigger.Moving);
                break;

            case 4:
            case 6:
                currentStep = tc.GetDynamicStepForName("DiceReward");
                tc.ShowUIHand(currentStep.Position, HandAnimatorTrigger.Tap);
                break;

            case 1:
                currentStep = tc.GetDynamicStepForName("SecondBattle");
                tc.ShowUIHand(currentStep.Position, HandAnimatorTrigger.Tap);
                break;
        }
		
		
	}

	private void ShowCharacterUnlockDialogue()
	{
		// Shows the hint for the unlocked hero's type once, by setting isCharacterUnlockCompleted.
		string lockey = Utility.GetLocalizationKeyForUnlockedHero(_rewardCharacterInfo.characterType);
		TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText(lockey));
		TutorialController.Instance.sessionInfo.isCharacterUnlockCompleted = true;
	}
	private void ShowCharacterCardDialogue()
	{
		string lockey = LocalizationManager.Instance.GetText("rankUpCards");
		// Puts the character name in place of the <<FINN>> placeholder; the hint is shown once.
		lockey = lockey.Replace("<<FINN>>", _rewardCharacterInfo.name);

		TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, lockey);
		TutorialController.Instance.sessionInfo.isCharacterCardCompleted = true;
	}

	private void ShowTokenDialogue()
	{
		// Cancels the automatic tap so the hint stays up until the player acts; the trick and
		// artifact hints do the same.
		CancelInvoke("OnTapAction");
		string lockey = Utility.GetLocalizationKeyForToken(Utility.GetCharcterTypeFromToken(rewardObjectCode));
		TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText(lockey));
		TutorialController.Instance.sessionInfo.isTokenDialogueTutorialCompleted = true;
	}
	private void ShowTrickDialogue()
	{
		CancelInvoke("OnTapAction");
		TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("trickUnlock"));
		TutorialController.Instance.sessionInfo.isTricksDialogueTutorialCompleted = true;
	}
	private void ShowArtifactDialogue()
	{
		CancelInvoke("OnTapAction");
		TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("artifactUnlock"));
		TutorialController.Instance.sessionInfo.isArtifactsDialogueTutorialCompleted = true;
	}

	void setTimer(string timeForEvent)
	{
		// Local-time offers get a session record ending timeForOffer seconds from now on first
		// display and reuse it afterwards; other offers count down to the time string. The text
		// updates at once and then every second.
		if (storeInfo.isLocalTime)
		{
			offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => (obj.code == storeInfo.id));
			if (offerInfo == null)
			{
				// Example: timeForOffer "3600" records an end 3600 s after the current server
				// time.
				leftTime = int.Parse(storeInfo.timeForOffer);
				SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, ServerTimer.Instance.ServerTimeStamp + leftTime, false);
				offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => (obj.code == storeInfo.id));
			}
			else
			{
				leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
			}
		}
		else
		{
			leftTime = (int)TimeCalculation.GetTotalRemainingSeconds(timeForEvent);
		}
		updateTimerText();
		InvokeRepeating("updateTimerText", 1.0f, 1.0f);
	}

	void updateTimerText()
	{
		// Formats leftTime: a day or more shows the day count plus the localized days text,
		// otherwise hours:mm:ss, or mm:ss under an hour. Example: 3725 s gives 1:02:05, and 125 s
		// gives 02:05.
		TimeSpan time = TimeSpan.FromSeconds(leftTime);
		int days = time.Days;
		int hours = time.Hours;
		string minutes = time.Minutes.ToString();
		string seconds = time.Seconds.ToString();
		string timerString = string.Empty;
		bool isExpired = false;

		if (minutes.Length == 1)
		{
			minutes = "0" + minutes;
		}

		if (seconds.Length == 1)
		{
			seconds = "0" + seconds;
		}
		if (days > 0)
		{
			if (days == 1)
			{
				timerString = days.ToString() + " " + LocalizationManager.Instance.GetText("days");
			}
			else
			{
				timerString = days.ToString() + " " + LocalizationManager.Instance.GetText("days");
			}
		}
		else if (hours > 0 && hours < 10)
		{
			timerString = hours + ":" + minutes + ":" + seconds;
		}
		else if (hours >= 10)
		{
			timerString = hours + ":" + minutes + ":" + seconds;
		}
		else
		{
			timerString = minutes + ":" + seconds;
		}
		// Negative components mark the offer as expired and disable buying.
		if (days < 0 || hours < 0 || int.Parse(minutes) < 0)
		{
			isExpired = true;
		}
		// leftTime is refreshed after formatting, so the text shows the value computed on the
		// previous tick.
		if (offerInfo != null)
		{
			leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
		}
		else
		{
			leftTime = (int)TimeCalculation.GetTotalRemainingSeconds(storeInfo.timeForOffer);
		}
		if (isExpired)
		{
			timerText.text = LocalizationManager.Instance.GetText("expired");
			buyButton.interactable = false;
		}
		else
		{
			// When time has run out, the timer and its parent are hidden, buying is disabled, and
			// the repeat stops.
			if (leftTime < 0)
			{
				CancelInvoke("updateTimerText");
				timerText.gameObject.SetActive(false);
				timerText.transform.parent.gameObject.SetActive(false);
				buyButton.interactable = false;
			}
			else
			{
				timerText.text = timerString;
			}
		}
	}

	private void AddReward()
	{
		// Adds the summary cell for consolidatedReward.
		TSRewardCell icon = Instantiate(rewardCellCache).GetComponent<TSRewardCell>();
		icon.transform.SetParent(rewardCellCache.transform.parent, false);
		icon.Init(consolidatedReward, false, true, isCardUnlockAnimation);
		// Each reward tapped on the loot dice raises diceClaimCount, and the might token flag is
		// set once the count passes 2, so starting from 0 the third tap ends it. The simple loot
		// dice sets its flag on the first tap.
		if (!SessionDb.DB.isMightTokenCollected && diceCode == Constants.LootDice)
		{
			SessionDb.DB.diceClaimCount++;
		}
		if (!SessionDb.DB.isMightTokenCollected && diceCode == Constants.LootDice && SessionDb.DB.diceClaimCount > 2)
		{
			SessionDb.DB.isMightTokenCollected = true;
		}
		else if (!SessionDb.DB.isSimpleLootDiceTutorial && diceCode == Constants.SimpleLootDice)
		{
			SessionDb.DB.isSimpleLootDiceTutorial = true;
		}
	}

	private void SetAnimation(DiceAnimationType _anim)
	{
		switch (_anim)
		{
			case DiceAnimationType.launch:
				diceRewardAnimator.SetTrigger("SlideIn");
				GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
				break;
			case DiceAnimationType.open:
				diceRewardAnimator.SetTrigger("open");
				break;
			case DiceAnimationType.close:
				diceRewardAnimator.SetTrigger("close");
				break;
			case DiceAnimationType.end:
				diceRewardAnimator.SetTrigger("SlideBack");
				break;
			case DiceAnimationType.closeOut:
				diceRewardAnimator.SetTrigger("close");
				// closeOut plays close, then slides the panel back after 2 s through End.
				Invoke("End", 2f);
				break;
		}
	}
	private void RemoveAnimationbject()
	{
		// Destroys all reward prefabs and shows the next-dice-soon hint with tapping enabled.
		if (rewardAnimationObject != null)
		{
			rewardAnimationObject.GetComponent<DiceRewardAnimation>().ResetValue();
			Destroy(rewardAnimationObject);
			rewardAnimationObject = null;
		}
		if (cardUnlockAnimationObject != null)
		{
			Destroy(cardUnlockAnimationObject);
			cardUnlockAnimationObject = null;
		}

		if (cardRankAnimationObject != null)
		{
			Destroy(cardRankAnimationObject);
			cardRankAnimationObject = null;
		}
		if (diceRewardObject != null)
		{
			Destroy(diceRewardObject);
			diceRewardObject = null;
		}

		dragInfoText.text = LocalizationManager.Instance.GetText("nextdice_soon");
		dragInfoText.color = new Color(1, 1, 1, 1);
		dragInfoText.gameObject.SetActive(true);
		tapAnyWhereButton.interactable = true;
	}

	private void End()
	{
		diceRewardAnimator.SetTrigger("SlideBack");
	}

	public void GoToRewardPanel()
	{
		// With the HUD main menu present, returns home, selects bottom view 1, slides the panel
		// away and closes any character information screen. Otherwise, outside the main menu
		// scene, it records the MoreReward path and switches to rewards.
		if (UIManager.Instance.HudControllerInstance.mainMenuObject != null)
		{
			UIManager.Instance.HudControllerInstance.mainMenuObject.SetActive(true);
			if (GameObject.FindGameObjectWithTag("MainScreenScroll") != null)
			{
				UIManager.Instance.NavigationControllerInstance.GoToHomeScreen();
				MainScreenScroll mainScroll = GameObject.FindGameObjectWithTag("MainScreenScroll").GetComponent<MainScreenScroll>();
				mainScroll.bottomHUD.SelectView(1);
				End();
				if (FindObjectOfType<CharacterInformationNew>() != null)
				{
					FindObjectOfType<CharacterInformationNew>().DestroyScreen();
				}

			}
		}
		else
		{
			if (GameManager.Instance.sceneController.CurrentScene != Scenes.MainMenu)
			{
				UILocalStatus.SetScreenPath("MoreReward");
				UIManager.Instance.SwitchToReward();
			}
		}
	}

	public void DisableRewardPanel()
	{
		consolidateRewardPanel.SetActive(false);
	}

	public void Remove()
	{
        // Unhooks the unlock-end callback so no tap arrives after the panel is gone.
        if (SessionDb.DB.EndCharacterUnlockAnim != null)
		{
			SessionDb.DB.EndCharacterUnlockAnim -= OnTapAction;
		}
		Destroy(gameObject);
	}

	private bool IsFirstReward(string categoryCode, string objectCode)
	{
		// Returns true when a one-time hint is shown for this reward. Currency ids never get one;
		// token ids get one until the token hint is done, and the trick and artifact categories
		// until theirs are done. Token ids return before the category test.
		bool result = false;
		if (!string.IsNullOrEmpty(objectCode))
		{
			switch (objectCode)
			{
				case Constants.CoinsCode:
				case Constants.GemsCode:
				case Constants.XpCode:
				case Constants.LivesCode:
					return result;
				case Constants.MightTokenCode:
				case Constants.FireTokenCode:
				case Constants.MysticTokenCode:
				case Constants.DarkTokenCode:
				case Constants.ScienceTokenCode:
					if (!TutorialController.Instance.sessionInfo.isTokenDialogueTutorialCompleted)
					{
						ShowTokenDialogue();
						result = true;
					}
					return result;
			}
		}
		if (categoryCode == Constants.Trick_category)
		{
			if (!TutorialController.Instance.sessionInfo.isTricksDialogueTutorialCompleted)
			{
				result = true;
				ShowTrickDialogue();
			}
		}
		else if (categoryCode == Constants.Artifact_category)
		{
			if (!TutorialController.Instance.sessionInfo.isArtifactsDialogueTutorialCompleted)
			{
				result = true;
				ShowArtifactDialogue();
			}
		}
		return result;
	}

	void EnabledTouchesFromTutorial()
	{
		// Re-enables taps after the first-reward hint and points the hand at a fixed spot.
		isTutorialRunning = false;
		TutorialController tc = TutorialController.Instance;
		tc.ShowUIHand(new Vector2(640, -125), HandAnimatorTrigger.Tap);
	}

	private void ShowDicePurchaseTutorial()
	{
	}

	private void ShowDicePurchaseTutorialHand()
	{
		// Shows the cached or newly loaded tutorial hand on the HUD canvas, named StoreDiceAlert
		// and tapping at a fixed spot. It also enables the HUD blocker, which OnDestroy and
		// QuittingApplication disable.
		isDiceTutorialRunning = true;
		isGoldDice = false;

		GameObject hand = Globals.Instance.tutorialHandObject;
		if (hand == null)
		{
			hand = (Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject);
		}
		hand.SetActive(true);
		SessionDb.DB.isBattleDefeatTutorial = true;
		Canvas hud = GameObject.Find("HudCanvas").GetComponent<Canvas>();
		hand.transform.SetParent(hud.transform, false);

		hand.name = "StoreDiceAlert";
		hand.transform.SetAsLastSibling();
		Vector2 posOut = new Vector2(-243f, -393f);
		hand.transform.GetComponent<RectTransform>().anchoredPosition = posOut;
		hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");

		if (UIManager.Instance.HudControllerInstance != null)
		{
			UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
		}
	}

	private void ShowDiceAnimation()
	{
		// Flies a copy of the dice icon from the buy panel to the HUD dice icon, then bounces the
		// HUD dice.
		GameObject DiceObject = Resources.Load("Prefabs/UI/Other/Dice") as GameObject;
		DiceObject.transform.GetComponent<Image>().sprite = moreDiceIcon.sprite;
		Transform DicePanelPos = UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform;
		Transform startPosition = moreDiceIcon.transform;
		Transform EndPosition = UIManager.Instance.HudControllerInstance.transform.Find("TopHUD/DicePanel/Panel/DiceCircle/IconParent/Icon").transform;
		int numberOfSpins = 1;

		if (DiceObject != null && DicePanelPos != null && startPosition != null && EndPosition != null)
		{
			Sequence sequence = DOTween.Sequence();
			for (int i = 0; i < numberOfSpins; ++i)
			{
				GameObject dice = Instantiate(DiceObject);
				if (dice != null)
				{
					dice.transform.SetParent(DicePanelPos, false);
					dice.transform.SetAsLastSibling();
					dice.transform.position = startPosition.position;
					dice.transform.rotation = startPosition.rotation;
					dice.transform.localScale = startPosition.localScale;
					dice.SetActive(false);

					Sequence dicesingleClaim = DOTween.Sequence();

					// Jump, rotation and scale run together over 0.75 s; the jump has power -15
					// and a single hop.
					dicesingleClaim.Join(dice.transform.DOJump(EndPosition.position, -15, 1, 0.75f));

					dicesingleClaim.Join(dice.transform.DORotateQuaternion(EndPosition.rotation, 0.75f));

					dicesingleClaim.Join(dice.transform.DOScale(EndPosition.localScale, 0.75f));

					// The copy stays hidden until the tween starts and is destroyed when it ends.
					dicesingleClaim.OnStart(() =>
					{
						dice.SetActive(true);
					});
					dicesingleClaim.OnComplete(() =>
					{
						if (dice != null)
						{
							Destroy(dice);
						}
					});

					// With numberOfSpins at 1, a single copy flies after a 0.125 s delay.
					sequence.Join(dicesingleClaim).SetEase(Ease.Linear).SetDelay(0.125f);

				}
			}
			sequence.OnComplete(() =>
			{
				UIManager.Instance.HudControllerInstance.diceAnim.SetTrigger("DiceBounce");
			});
			sequence.Play();
		}
	}

	public void RevealButtonClick()
	{
		// Switches the rest of the current dice to immediate mode and hides the button.
		isRevealButtonClick = true;
		revealButton.SetActive(false);
	}
	void SetRevealButton()
	{
		// Called by Invoke 2 s after a drop, when condition is true.
		revealButton.SetActive(true);
	}
}

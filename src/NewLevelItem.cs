/*
 * Fills one battle card in an episode's level list and handles taps on it. SetData stores the
 * battle and progress values, then builds wave tabs and a flat enemy list, clones enemy and reward
 * cells from template objects, and sets up the auto-win controls, in that order because each step
 * reads what the one before built. The card writes GameManager's shared difficulty and replay
 * flags while it is built and writes them again before a battle starts. OnClick either opens the
 * battle detail through the owning EpisodeItem after a lives check or, with auto-win toggled on,
 * charges lives and shows the victory screen at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NewLevelItem : MonoBehaviour
{
	public Text BattleName;

	public Text enemyPowerValue;

	public Text battleCost;

	public Text heroRequirements;

	public Text lockText;

	public Text RewardsText;

	public Text AutoWinText;
	public Text AutoWinText2;

	public Text HardModeText;

	/// <summary>
	/// Star images for normal mode; SetEnemyAndRewardsUI turns on the first _numberOfStars of them,
	/// so the array must hold at least that many.
	/// </summary>
	public Image[] NormalModeStars;

	/// <summary>
	/// Star images for hard mode; index 3 is an extra star lit only when _hardStarCount is 1, so
	/// the array needs at least four entries in that case.
	/// </summary>
	public Image[] HardModeStars;

	public Image LockImage;

	/// <summary>
	/// Besides the tick itself, its parent is hidden under three stars and its grandparent is
	/// hidden for a locked, unplayable card.
	/// </summary>
	public Image autoWinTickMark;
	public Image autoWinWrongMark;

	/// <summary>
	/// Every enemy of every wave, flattened by calculateEnemiesAvgPower with waveNumber stamped
	/// from 1 upward.
	/// </summary>
	public List<CombatCharacterInfo> enemiesInfo = new List<CombatCharacterInfo>();

	public AudioSource audioSource;

	public AudioClip ac_LevelUnlock;

	public AudioClip ac_LevelTap;

	public Button ClickButton;

	private SpecialRewards specialRewards;

	private ReplayRewards replayReward;

	private CombatInfo battleInfo;

	private EpisodeItem _episodeItem;

	/// <summary>
	/// Star count for this battle; it picks the difficulty, how many stars show and whether
	/// auto-win is offered.
	/// </summary>
	private int _numberOfStars;

	/// <summary>
	/// A value of 1 lights the fourth hard-mode star and suppresses the hard label and the swap
	/// between hard and replay reward cells.
	/// </summary>
	private int _hardStarCount;

	private string _battleCode;

	private string _episodeCode;

	private bool _canPlay;

	private bool _isLocked;

	private bool _isBoss;

	/// <summary>
	/// While true, OnClick ignores taps.
	/// </summary>
	private bool _ishardAnimationPlaying;

	/// <summary>
	/// Reset to false by SetData, flipped by ToggleAutoWin, and read by OnClick to choose between a
	/// normal start and an auto-win.
	/// </summary>
	private bool _isAutoWinEnabled;

	/// <summary>
	/// Template tab cloned once per wave; each clone is named with its 1-based wave number so
	/// WaveTabClick can parse it back.
	/// </summary>
	public GameObject waveCache;

	/// <summary>
	/// Template enemy cell; clones go under the same parent and the template is hidden once they
	/// are built.
	/// </summary>
	public GameObject EnemyCellCache;

	/// <summary>
	/// Template reward cell; ToggleAutoWin walks its parent's children and finds clones by the
	/// names "replayReward" and "hardModeReward".
	/// </summary>
	public GameObject RewardCellCache;

	/// <summary>
	/// Hidden by CheckForAutoWin until auto-win is unlocked by episode progress.
	/// </summary>
	public GameObject AutoWinPanel;

	/// <summary>
	/// Rewards handed to RewardsHandler on a normal start; set to the list whose cells were shown,
	/// including entries with a nonzero chestindex that got no cell.
	/// </summary>
	private List<CombatReward> battleRewards;

	/// <summary>
	/// Whether this card is in replay mode; every card built sets GameManager.isReplayMode, so a start takes it back.
	/// </summary>
	private bool isReplayMode;

	/// <summary>
	/// Maps each enemy cell to its 1-based wave number so WaveTabClick can show one wave at a time.
	/// </summary>
	private Dictionary<CSEnemyCell, int> enemiesObjects = new Dictionary<CSEnemyCell, int>();

	/// <summary>
	/// Of the parameters, only isLocked, canPlay, numberOfStars, refObject, objCode, episodeCode,
	/// hardStarCount and CurrentIndex are read here; CurrentIndex is 0-based, so index 2 shows
	/// "battle 3".
	/// </summary>
	public void SetData(bool isLocked, bool canPlay, int numberOfStars, EpisodeItem refObject, string objCode, string episodeCode, bool isGiven, bool isHardChestGiven, int hardStarCount, EpisodeInfo info = null, int chapter = 0, int CurrentIndex = 0, int EpisodeLevelsCount = 0)
	{
		_episodeItem = refObject;
		_battleCode = objCode;
		_episodeCode = episodeCode;
		_isLocked = isLocked;
		_canPlay = canPlay;
		_numberOfStars = numberOfStars;
		_hardStarCount = hardStarCount;
		_isAutoWinEnabled = false;
		// battleInfo must be set before any of the three builder calls at the end, since all of
		// them read it.
		battleInfo = GameDb.DB.GetCombatById(_battleCode);
		bool unlockAnimationPlayed = SessionDb.DB.GetUnlockAnimationPlayed(_episodeCode, _battleCode);
		BattleName.text = LocalizationManager.Instance.GetText("battle") + " " + (CurrentIndex + 1);
		if (battleInfo.cost > 0)
		{
			battleCost.text = battleInfo.cost.ToString();
		}
		else
		{
			// A cost of zero or less hides the whole cost container rather than showing "0".
			battleCost.transform.parent.gameObject.SetActive(false);
		}
		heroRequirements.text = LocalizationManager.Instance.GetText("any_hero");
		// Each requirement that isn't Any overwrites the label, so with several specific
		// requirements the last one in the array is shown; with none it stays "any_hero".
		for (int i = 0; i < battleInfo.heroesRequirements.Length; i++)
		{
			if (battleInfo.heroesRequirements[i] != WizardController.CharacterType.Any)
			{
				switch (battleInfo.heroesRequirements[i])
				{
				case WizardController.CharacterType.Dark:
					heroRequirements.text = LocalizationManager.Instance.GetText("dark_hero");
					break;
				case WizardController.CharacterType.Fire:
					heroRequirements.text = LocalizationManager.Instance.GetText("fire_hero");
					break;
				case WizardController.CharacterType.Magic:
					heroRequirements.text = LocalizationManager.Instance.GetText("magic_hero");
					break;
				case WizardController.CharacterType.Might:
					heroRequirements.text = LocalizationManager.Instance.GetText("might_hero");
					break;
				case WizardController.CharacterType.Science:
					heroRequirements.text = LocalizationManager.Instance.GetText("science_hero");
					break;
				}
			}
		}
		// A card that is locked and not playable loses its button and auto-win controls and shows
		// the "win the previous battle" text; locked but playable cards stay tappable.
		if (_isLocked && !_canPlay)
		{
			LockImage.gameObject.SetActive(true);
			autoWinTickMark.transform.parent.parent.gameObject.SetActive(false);
			ClickButton.gameObject.SetActive(false);
			lockText.text = LocalizationManager.Instance.GetText("win_previous_battle");
			lockText.gameObject.SetActive(true);
		}
		// Order matters: SetEnemyAndRewardsUI needs enemiesInfo and the tab named "1" built here,
		// and CheckForAutoWin then repositions battleCost after the rewards are laid out.
		calculateEnemiesAvgPower();
		SetEnemyAndRewardsUI();
		CheckForAutoWin();
	}

	/// <summary>
	/// Builds one tab per wave and flattens all wave characters into enemiesInfo; it computes no
	/// power itself, which is left to CalculatePowerOfEnemyWave.
	/// </summary>
	private void calculateEnemiesAvgPower()
	{
		string currentLanguage = LocalizationManager.Instance.GetCurrentLanguage();
		for (int i = 0; i < battleInfo.enemies.Length; i++)
		{
			for (int j = 0; j < battleInfo.enemies[i].characters.Length; j++)
			{
				// Writes the 1-based wave number onto the character object itself so the flat list
				// still knows which wave each enemy belongs to.
				battleInfo.enemies[i].characters[j].waveNumber = i + 1;
				enemiesInfo.Add(battleInfo.enemies[i].characters[j]);
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(waveCache);
			gameObject.transform.SetParent(waveCache.transform.parent, false);
			if (Utility.GetFont() != null)
			{
				gameObject.transform.Find("waveText").GetComponent<Text>().font = Utility.GetFont();
			}
			// A battle with a single wave gets the plain "enemies" label instead of "wave 1";
			// either way, Korean ("ko") text uses a 110 size cap with minimum 10 and geometry
			// alignment, other languages 140 with minimum 1.
			if (battleInfo.enemies.Length == 1)
			{
				gameObject.transform.Find("waveText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("enemies");
				if (currentLanguage == "ko")
				{
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 110;
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 10;
					gameObject.transform.Find("waveText").GetComponent<Text>().fontSize = 110;
					gameObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = true;
				}
				else
				{
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 140;
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 1;
					gameObject.transform.Find("waveText").GetComponent<Text>().fontSize = 140;
					gameObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = false;
				}
			}
			else
			{
				gameObject.transform.Find("waveText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("wave") + " " + (i + 1);
				if (currentLanguage == "ko")
				{
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 110;
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 10;
					gameObject.transform.Find("waveText").GetComponent<Text>().fontSize = 110;
					gameObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = true;
				}
				else
				{
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 140;
					gameObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 1;
					gameObject.transform.Find("waveText").GetComponent<Text>().fontSize = 140;
					gameObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = false;
				}
			}
			gameObject.name = (i + 1).ToString();
			gameObject.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Reads the combat again by code, picks the difficulty and reward set, and clones the visible
	/// cells; it depends on enemiesInfo and the wave tabs already built.
	/// </summary>
	private void SetEnemyAndRewardsUI()
	{
		CombatInfo combatById = GameDb.DB.GetCombatById(_battleCode);
		for (int i = 0; i < enemiesInfo.Count; i++)
		{
			// Enemies flagged isDirect get no cell, matching CalculatePowerOfEnemyWave, which
			// leaves them out of the power total.
			if (enemiesInfo[i].isDirect)
			{
				continue;
			}
			GameObject cellObject = UnityEngine.Object.Instantiate(EnemyCellCache);
			CSEnemyCell enemyCell = cellObject.GetComponent<CSEnemyCell>();
			enemyCell.transform.SetParent(EnemyCellCache.transform.parent, false);
			enemyCell.Init(enemiesInfo[i]);
			enemiesObjects.Add(enemyCell, enemiesInfo[i].waveNumber);
		}
		// Selects the first wave tab and calls WaveTabClick directly so only wave 1 enemies are
		// visible and its power is shown.
		Transform transform = waveCache.transform.parent.Find("1");
		if (transform != null)
		{
			transform.GetComponent<Toggle>().isOn = true;
			WaveTabClick(transform.GetComponent<Toggle>());
		}
		// Normal and hard sets exclude replay rewards; the chance set holds any reward with a
		// positive distribution percentage, whatever its mode flags.
		CombatReward[] normalRewards = Array.FindAll(combatById.rewards, (CombatReward it) => (it.hardModeReward == 0) && (it.replayReward == 0));
		CombatReward[] hardRewards = Array.FindAll(combatById.rewards, (CombatReward it) => (it.hardModeReward == 1) && (it.replayReward == 0));
		CombatReward[] chanceRewards = Array.FindAll(combatById.rewards, (CombatReward it) => it.distributionPercentage > 0f);
		bool isCompleted = Utility.IsStoryModeBattleCompleted(_episodeCode, _battleCode);
		bool isHardCompleted = Utility.IsStoryModeBattleHardModeCompleted(_episodeCode, _battleCode);
		bool chestGivenInBattle = SessionDb.DB.GetChestGivenInBattle(_episodeCode, _battleCode);
		bool hardChestGivenInBattle = SessionDb.DB.GetHardChestGivenInBattle(_episodeCode, _battleCode);
		// Difficulty rule, repeated in CheckForAutoWin, ToggleAutoWin and ShowCharacterSelection:
		// a locked but playable card is always Normal; otherwise Hard when a star requirement
		// exists and is met, e.g. requirement 3 with 3 stars gives Hard, with 2 stars Normal.
		if (_isLocked && _canPlay)
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		}
		else if (combatById.hardModeStarRequirement != 0 && _numberOfStars >= combatById.hardModeStarRequirement)
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Hard;
		}
		else
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		}
		if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
		{
			if (NormalModeStars[0] != null)
			{
				NormalModeStars[0].transform.parent.parent.gameObject.SetActive(false);
			}
			if (HardModeStars[0] != null)
			{
				HardModeStars[0].transform.parent.parent.gameObject.SetActive(true);
			}
			for (int j = 0; j < _numberOfStars; j++)
			{
				HardModeStars[j].gameObject.SetActive(true);
			}
			// With hard mode showing, a hard star count of 1 adds the fourth star on top of the
			// ones copied from _numberOfStars.
			if (_hardStarCount == 1 && HardModeStars[3] != null)
			{
				HardModeStars[3].gameObject.SetActive(true);
			}
		}
		else
		{
			for (int k = 0; k < _numberOfStars; k++)
			{
				NormalModeStars[k].gameObject.SetActive(true);
			}
		}
		// Replay mode defaults to off and is turned on only in the branch below.
		GameManager.Instance.isReplayMode = isReplayMode = false;
		// Replay case: the battle is already completed at the current difficulty and its chest was
		// given, so only the chance rewards are shown as possible rewards.
		if ((GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && isCompleted && chestGivenInBattle) || (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && isHardCompleted && hardChestGivenInBattle))
		{
			RewardsText.text = LocalizationManager.Instance.GetText("possible_rewards");
			GameManager.Instance.isReplayMode = isReplayMode = true;
			for (int l = 0; l < chanceRewards.Length; l++)
			{
				// For this category code, the reward id is replaced by the token recorded for this
				// battle when SessionDb returns a non-empty one.
				if (chanceRewards[l].categoryCode == "oc88")
				{
					string tokenGivenInBattle = SessionDb.DB.GetTokenGivenInBattle(_episodeCode, _battleCode);
					if (tokenGivenInBattle != string.Empty)
					{
						chanceRewards[l].id = tokenGivenInBattle;
					}
				}
				// Rewards with a nonzero chestindex get no cell but remain in battleRewards.
				if (chanceRewards[l].chestindex != 0)
				{
					continue;
				}
				TSRewardCell rewardCell = UnityEngine.Object.Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
				rewardCell.transform.SetParent(RewardCellCache.transform.parent, false);
				rewardCell.Init(chanceRewards[l], false, false, false);
			}
			battleRewards = chanceRewards.ToList();
		}
		else if (GameManager.Instance.combatDifficulty == CombatDifficulty.Normal)
		{
			for (int m = 0; m < normalRewards.Length; m++)
			{
				if (normalRewards[m].chestindex != 0)
				{
					continue;
				}
				TSRewardCell rewardCell = UnityEngine.Object.Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
				rewardCell.transform.SetParent(RewardCellCache.transform.parent, false);
				rewardCell.Init(normalRewards[m], false, false, false);
			}
			battleRewards = normalRewards.ToList();
		}
		else if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
		{
			for (int n = 0; n < hardRewards.Length; n++)
			{
				if (hardRewards[n].chestindex != 0)
				{
					continue;
				}
				TSRewardCell rewardCell = UnityEngine.Object.Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
				rewardCell.transform.SetParent(RewardCellCache.transform.parent, false);
				rewardCell.Init(hardRewards[n], false, false, false);
				// Hard rewards are named so ToggleAutoWin can hide them when auto-win is switched
				// on.
				rewardCell.name = "hardModeReward";
			}
			// Chance rewards are built too but start hidden under the name "replayReward";
			// ToggleAutoWin swaps them in for the hard-mode cells.
			for (int n = 0; n < chanceRewards.Length; n++)
			{
				if (chanceRewards[n].categoryCode == "oc88")
				{
					string tokenGivenInBattle = SessionDb.DB.GetTokenGivenInBattle(_episodeCode, _battleCode);
					if (tokenGivenInBattle != string.Empty)
					{
						chanceRewards[n].id = tokenGivenInBattle;
					}
				}
				if (chanceRewards[n].chestindex != 0)
				{
					continue;
				}
				TSRewardCell rewardCell = UnityEngine.Object.Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
				rewardCell.transform.SetParent(RewardCellCache.transform.parent, false);
				rewardCell.Init(chanceRewards[n], false, false, false);
				rewardCell.name = "replayReward";
				rewardCell.gameObject.SetActive(false);
			}
			battleRewards = hardRewards.ToList();
		}
		// Templates are hidden so only the clones appear in the lists.
		EnemyCellCache.SetActive(false);
		RewardCellCache.SetActive(false);
	}

	/// <summary>
	/// Toggle callback for a wave tab; it returns when the toggle turns off, so only the newly
	/// selected tab does the work.
	/// </summary>
	public void WaveTabClick(Toggle toggle)
	{
		if (!toggle.isOn)
		{
			return;
		}
		// The tab's name is its 1-based wave number; e.g. tab "2" shows cells mapped to 2 and sums
		// the power of battleInfo.enemies[1].
		int waveNumber = int.Parse(toggle.gameObject.name);
		foreach (KeyValuePair<CSEnemyCell, int> enemiesObject in enemiesObjects)
		{
			if (enemiesObject.Value == waveNumber)
			{
				enemiesObject.Key.gameObject.SetActive(true);
			}
			else
			{
				enemiesObject.Key.gameObject.SetActive(false);
			}
		}
		CalculatePowerOfEnemyWave(waveNumber - 1);
	}

	/// <summary>
	/// Takes a 0-based wave index, sums Power over that wave's non-direct characters, and shows the
	/// total truncated to an integer, e.g. 1234.9 shows as 1234.
	/// </summary>
	private void CalculatePowerOfEnemyWave(int waveNumber)
	{
		float totalPower = 0f;
		for (int i = 0; i < battleInfo.enemies[waveNumber].characters.Length; i++)
		{
			if (battleInfo.enemies[waveNumber].characters[i].isDirect)
			{
				continue;
			}
			CharacterInfo characterById = GameDb.DB.GetCharacterById(battleInfo.enemies[waveNumber].characters[i].id);
			totalPower += characterById.Power;
		}
		enemyPowerValue.text = ((int)totalPower).ToString();
	}

	/// <summary>
	/// Returns early during parts of the tutorial, while a hard-mode animation runs, or during the
	/// defeat tutorial; each of these checks runs before the tap sound plays.
	/// </summary>
	public void OnClick()
	{
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && Utility.IsStoryModeBattleCompleted(_episodeCode, _battleCode))
		{
			return;
		}
		if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable" && !Utility.IsHardModeTutorialEnabled(_episodeCode, _battleCode))
		{
			return;
		}
		if (_ishardAnimationPlaying)
		{
			return;
		}
		if (SessionDb.DB.isBattleDefeatTutorial)
		{
			return;
		}
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
		int livesShort;
        CombatReward[] array;
        // Normal start: enough lives, or a purchased lives offer, lets the start go ahead; no
        // lives are deducted on this path.
        if (!_isAutoWinEnabled)
		{
			if (SessionDb.DB.currency.Get(CurrencyType.Lives) >= battleInfo.cost || SessionDb.DB.isLivesOfferPurchased)
			{
				RewardsHandler.Instance.BattleReward = battleRewards;
				GameManager.Instance.isReplayMode = isReplayMode;
				// The button stays non-interactable until ShowCharacterSelection runs after 0.5 s
				// and schedules EnableButton 1 s after that.
				ClickButton.interactable = false;
				Invoke("ShowCharacterSelection", 0.5f);
			}
			else
			{
				// Shortfall sent to the currency alert, e.g. cost 5 with 2 lives gives 3.
				livesShort = battleInfo.cost - SessionDb.DB.currency.Get(CurrencyType.Lives);
				GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreEnergy"), AlertType.NotEnough, CurrencyType.Lives, livesShort);
			}
		}
		else
		{
			// Auto-win: lives are charged here unless the lives offer is purchased, and only the
			// chance rewards are granted, whatever the difficulty.
			if (!SessionDb.DB.isLivesOfferPurchased)
			{
				SessionDb.DB.currency.Deduct(CurrencyType.Lives, battleInfo.cost, "Live");
			}
			array = Array.FindAll(battleInfo.rewards, (CombatReward it) => it.distributionPercentage > 0f);
			RewardsHandler.Instance.BattleReward = array.ToList();
			GameManager.Instance.isAutoWin = true;
			UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform.gameObject.SetActive(false);
			loadBattleVictoryScreenFromResources();
			ClickButton.interactable = false;
			Invoke("EnableButton", 1f);
			if (_isAutoWinEnabled)
			{
				// The first auto-win ever logs "Unique_Auto_Win" and stores 1 under that key;
				// every later one logs "Auto_Win_Use".
				if (!PlayerPrefs.HasKey("Unique_Auto_Win"))
				{
					PlayerPrefs.SetInt("Unique_Auto_Win", 0);
				}
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				// The event reads episode and battle codes from RewardsHandler, not this card's
				// fields; an empty battle code is sent as -1.
				dictionary.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
				string battleCode = RewardsHandler.Instance.battleCode;
				if (string.IsNullOrEmpty(battleCode))
				{
					dictionary.Add("episodeNode", -1);
				}
				else
				{
					dictionary.Add("episodeNode", battleCode);
				}
				dictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
				int autoWinLogged = PlayerPrefs.GetInt("Unique_Auto_Win");
				if (autoWinLogged.Equals(0))
				{
					AnalyticsManager.FireAnalyticsEvent("Unique_Auto_Win", dictionary);
					PlayerPrefs.SetInt("Unique_Auto_Win", 1);
				}
				else
				{
					AnalyticsManager.FireAnalyticsEvent("Auto_Win_Use", dictionary);
				}
			}
		}
		int tutorialCurrentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
		// During tutorial groups 3, 4 or 5 a tap on a battle card completes the current step.
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && (tutorialCurrentGroup == 3 || tutorialCurrentGroup == 4 || tutorialCurrentGroup == 5))
		{
			TutorialController.Instance.SetTutorialStepCompleted();
		}
		TutorialController.Instance.RemoveUIHand();
		Utility.RemoveTutorialDialogue();
	}

	/// <summary>
	/// Loads the victory prefab under the main canvas, removes the "(Clone)" suffix from its name,
	/// and places it just below the canvas's previously topmost child.
	/// </summary>
	private void loadBattleVictoryScreenFromResources()
	{
		GameObject victoryScreen;
		Transform canvas = MainCanvas.MainCanvasInstance.transform;
		string path = "Prefabs/UI/StoryModes/BattleVictory";
		victoryScreen = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
		victoryScreen.transform.SetParent(canvas, false);
		victoryScreen.name = victoryScreen.name.Split(new string[1] { "(Clone)" }, StringSplitOptions.None)[0];
		// After SetParent the screen is the last child; moving it to childCount - 2 keeps the
		// previous top child above it, e.g. 5 children gives index 3, and a lone child is clamped
		// to 0.
		int siblingIndex = canvas.childCount - 2;
		if (siblingIndex < 0)
		{
			siblingIndex = 0;
		}
		victoryScreen.transform.SetSiblingIndex(siblingIndex);
	}

	/// <summary>
	/// The difficulty is set again because every card that is built writes GameManager's shared
	/// difficulty, so the value may belong to another card.
	/// </summary>
	private void ShowCharacterSelection()
	{
		if (_isLocked && _canPlay)
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		}
		else if (battleInfo.hardModeStarRequirement != 0 && _numberOfStars >= battleInfo.hardModeStarRequirement)
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Hard;
		}
		else
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		}
		_episodeItem.ShowBattleDetail(_battleCode);
		Invoke("EnableButton", 1f);
	}

	/// <summary>
	/// Re-enables the start button after a start or an auto-win, undoing the interactable = false
	/// set in OnClick.
	/// </summary>
	private void EnableButton()
	{
		ClickButton.enabled = true;
		ClickButton.interactable = true;
	}

	/// <summary>
	/// Auto-win unlocks past episode 1, or in episode 1 once the computed level exceeds 3; e.g. 3
	/// finished levels give level 4 and unlock it, 2 give level 3 and keep the panel hidden.
	/// </summary>
	private void CheckForAutoWin()
	{
		int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
		int currentLevel = SessionDb.DB.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;
		bool isAutoWinUnlocked = false;
		if (episodeIndex > 1 || (episodeIndex == 1 && currentLevel > 3))
		{
			isAutoWinUnlocked = true;
		}
		if (!isAutoWinUnlocked)
		{
			AutoWinPanel.SetActive(false);
		}
		if (_isLocked && _canPlay)
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		}
		else if (battleInfo.hardModeStarRequirement != 0 && _numberOfStars >= battleInfo.hardModeStarRequirement)
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Hard;
		}
		else
		{
			GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		}
		// Under three stars only the requirement text shows and the cost sits at x 15; with three
		// or more the auto-win label shows.
		if (_numberOfStars < 3)
		{
			AutoWinText2.text = LocalizationManager.Instance.GetText("autowin_requirement");
			AutoWinText2.gameObject.SetActive(true);
			autoWinTickMark.gameObject.SetActive(false);
			autoWinWrongMark.gameObject.SetActive(false);
			autoWinTickMark.transform.parent.gameObject.SetActive(false);
			HardModeText.gameObject.SetActive(false);
			battleCost.GetComponent<RectTransform>().anchoredPosition = new Vector2(15f, -6f);
		}
		else
		{
			AutoWinText2.gameObject.SetActive(false);
			AutoWinText.text = LocalizationManager.Instance.GetText("autowin");
			AutoWinText.gameObject.SetActive(true);
			autoWinWrongMark.gameObject.SetActive(false);
			autoWinTickMark.gameObject.SetActive(false);
			// The "hard" label appears only when the stars exactly equal the requirement,
			// difficulty is Hard and no hard star has been earned; the cost moves to x 70 to make
			// room for it. _isAutoWinEnabled is always false here because SetData has just reset
			// it.
			if (!_isAutoWinEnabled && battleInfo.hardModeStarRequirement != 0 && _numberOfStars == battleInfo.hardModeStarRequirement && GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && _hardStarCount == 0)
			{
				HardModeText.text = LocalizationManager.Instance.GetText("hard");
				battleCost.GetComponent<RectTransform>().anchoredPosition = new Vector2(70f, -6f);
				HardModeText.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Does nothing unless auto-win is unlocked and the battle has at least three stars; otherwise
	/// it flips _isAutoWinEnabled and updates the marks, labels and reward cells to match.
	/// </summary>
	public void ToggleAutoWin()
	{
		int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
		int currentLevel = SessionDb.DB.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;
		bool isAutoWinUnlocked = false;
		if (episodeIndex > 1 || (episodeIndex == 1 && currentLevel > 3))
		{
			isAutoWinUnlocked = true;
		}
		if (isAutoWinUnlocked && _numberOfStars >= 3)
		{
			if (_isLocked && _canPlay)
			{
				GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
			}
			else if (battleInfo.hardModeStarRequirement != 0 && _numberOfStars >= battleInfo.hardModeStarRequirement)
			{
				GameManager.Instance.combatDifficulty = CombatDifficulty.Hard;
			}
			else
			{
				GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
			}
			_isAutoWinEnabled = !_isAutoWinEnabled;
			if (_isAutoWinEnabled)
			{
				HardModeText.gameObject.SetActive(false);
				autoWinWrongMark.gameObject.SetActive(false);
				autoWinTickMark.gameObject.SetActive(true);
				AutoWinText2.gameObject.SetActive(false);
				AutoWinText.text = LocalizationManager.Instance.GetText("autowin");
				AutoWinText.gameObject.SetActive(true);
				RewardsText.text = LocalizationManager.Instance.GetText("possible_rewards");
				battleCost.GetComponent<RectTransform>().anchoredPosition = new Vector2(15f, -6f);
				// In hard mode with no hard star, the hidden replay cells built by
				// SetEnemyAndRewardsUI take the place of the hard-mode cells, matching the chance
				// rewards OnClick grants on an auto-win.
				if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && _hardStarCount == 0)
				{
					foreach (Transform item in RewardCellCache.transform.parent)
					{
						if (item.name == "replayReward")
						{
							item.gameObject.SetActive(true);
						}
						else if (item.name == "hardModeReward")
						{
							item.gameObject.SetActive(false);
						}
					}
				}
			}
			else
			{
				// Switching auto-win off restores the hard label, the "myRewards" heading and the
				// hard-mode cells under the same condition CheckForAutoWin uses; otherwise only
				// the label is hidden and the cost moved back.
				if (battleInfo.hardModeStarRequirement != 0 && _numberOfStars == battleInfo.hardModeStarRequirement && GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && _hardStarCount == 0)
				{
					HardModeText.text = LocalizationManager.Instance.GetText("hard");
					battleCost.GetComponent<RectTransform>().anchoredPosition = new Vector2(70f, -6f);
					HardModeText.gameObject.SetActive(true);
					RewardsText.text = LocalizationManager.Instance.GetText("myRewards");
					foreach (Transform item2 in RewardCellCache.transform.parent)
					{
						if (item2.name == "replayReward")
						{
							item2.gameObject.SetActive(false);
						}
						else if (item2.name == "hardModeReward")
						{
							item2.gameObject.SetActive(true);
						}
					}
				}
				else
				{
					HardModeText.gameObject.SetActive(false);
					battleCost.GetComponent<RectTransform>().anchoredPosition = new Vector2(15f, -6f);
				}
				autoWinWrongMark.gameObject.SetActive(false);
				autoWinTickMark.gameObject.SetActive(false);
				AutoWinText2.gameObject.SetActive(false);
				AutoWinText.text = LocalizationManager.Instance.GetText("autowin");
				AutoWinText.gameObject.SetActive(true);
			}
		}
	}
}

/*
 * Controls one battle node on an episode map. SetData must run first: it stores the battle's
 * state, loads its CombatInfo and picks lock, unlock or star visuals in one of three branches. It
 * also schedules unlock animations with Invoke by method name and builds the token, special-reward
 * and replay-reward panels. SessionDb flags record which unlock animations have played, so each
 * one plays only once per battle. OnClick filters taps through tutorial, animation and lives
 * checks, and after 0.5 s ShowCharacterSelection chooses the difficulty and hands the battle code
 * to the owning EpisodeItem.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class LevelItem : MonoBehaviour
{
	public Image backgroundImage;
    public Image hardStar;
    public Image tokenCard;
    public GameObject starPanel;
    public GameObject flagPanel;
	public GameObject OneStarPanel;
	public GameObject TwoStarPanel;
	public GameObject ThreeStarPanel;
    public GameObject characterPanel;
    public GameObject dicePanel;
    public AudioSource audioSource;
    public AudioClip ac_LevelUnlock;
    public AudioClip ac_LevelTap;
    public Button ClickButton;
    private SpecialRewards specialRewards;
    private ReplayRewards replayReward;
    private CombatInfo battleInfo;
    private EpisodeItem _episodeItem;
    private EpisodeInfo _episodeInfo;
    private int _chapterNo;
    private int _numberOfStars;
    private string _battleCode, _episodeCode;
    /// <summary>
    /// SetData sets _isNormalDiceGiven to true, so the hard-difficulty checks depend only on stars
    /// and the hard-mode requirement.
    /// </summary>
    private bool _canPlay, _isLocked, _isBoss, _isNormalDiceGiven, _isHardDiceGiven;
    /// <summary>
    /// True while a hard-mode effect is scheduled; OnClick ignores taps until the invoked method
    /// clears it.
    /// </summary>
    private bool _ishardAnimationPlaying = false;

    /// <summary>
    /// Stores the arguments and loads battleInfo, which every other method here reads, so nothing
    /// else may run before this. GetCombatById is expected to return a battle for objCode. The
    /// isGiven argument is not read.
    /// </summary>
    public void SetData(bool isLocked, bool canPlay, int numberOfStars, EpisodeItem refObject, string objCode, string episodeCode, bool isGiven, bool isHardChestGiven, int hardStarCount, EpisodeInfo info = null, int chapter = 0, int CurrentIndex=0,int EpisodeLevelsCount=0)
    {
        _chapterNo = chapter;
        _episodeInfo = info;
        _episodeItem = refObject;
        _battleCode = objCode;
        _episodeCode = episodeCode;
        _isLocked = isLocked;
        _canPlay = canPlay;
        _numberOfStars = numberOfStars;
        _isNormalDiceGiven = true;
        _isHardDiceGiven = isHardChestGiven;
        battleInfo = GameDb.DB.GetCombatById(_battleCode);
        _isBoss = battleInfo.bossPresent;

        // Until the unlock animation has played once, the node starts on the lock sprite so
        // CallBreakAnimation can later swap it to the unlock sprite; the third branch below
        // overwrites it anyway.
        bool isAnimPlayed = SessionDb.DB.GetUnlockAnimationPlayed(this._episodeCode, this._battleCode);
        if (!isAnimPlayed)
        {
            if (!_isBoss)
            {
                this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/lock");
            }
            else
            {
                this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/lockBoss");
            }
        }
        // Locked but playable: the node is about to open. Stars and the hard star stay hidden, and
        // either the flag or the break animation is scheduled.
        if (_isLocked && _canPlay)
        {			
            if (isAnimPlayed)
            {
                if (!_isBoss)
                {
                    this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlock");
                }
                else
                {
                    this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlockBoss");
                }
            }
            this.starPanel.SetActive(false);
            float delayMultiplier = 0.0f;
            // A pending unlockedEpisodeCode pushes both animations back by 5 s, so the break runs
            // at 6.1 s instead of 1.1 s.
            if (!string.IsNullOrEmpty(SessionDb.DB.unlockedEpisodeCode))
            {
                delayMultiplier = 5f;
            }
			if (isAnimPlayed) {
				Invoke ("CallFlagAnimation", 0.3f + delayMultiplier);
			} else {							
                // Cancelling first keeps a second SetData call from leaving two break animations
                // pending.
                CancelInvoke("CallBreakAnimation");
                Invoke("CallBreakAnimation", 1.1f + delayMultiplier);
                // This runs on every SetData until CallBreakAnimation sets the played flag, so it
                // can repeat if the node is rebuilt before the break fires.
                Utility.AddUpdateCompletedStoryModeBattle(_episodeCode, _battleCode, -1, -1);
            }
            this.hardStar.gameObject.SetActive(false);
        }
        else if(_isLocked && !_canPlay)
        {
            if (!_isBoss)
            {
                this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/lock");
            }
            else
            {
                this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/lockBoss");
            }
            // Locked and not playable: the node shows the lock sprite, cannot be pressed, and
            // shows special rewards instead of stars.
            this.starPanel.SetActive(false);
            this.transform.SetSiblingIndex(1);
            this.ClickButton.interactable = false;
            this.hardStar.gameObject.SetActive(false);
            showSpecialRewards();
        }
        else
        {
            if (!_isBoss)
            {
                this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlock");
            }
            else
            {
                this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlockBoss");
            }
            // Otherwise the node is open, showing the unlock sprite and the star panel that
            // matches the star count.
            this.starPanel.SetActive(true);
            this.transform.SetSiblingIndex(1);
			// Counts outside 1 to 3, such as 0, leave the three star panels as they were.
			switch (this._numberOfStars) {
			case 1:
				this.OneStarPanel.SetActive (true);
				this.TwoStarPanel.SetActive (false);
				this.ThreeStarPanel.SetActive (false);
				break;
			case 2:
				this.OneStarPanel.SetActive (false);
				this.TwoStarPanel.SetActive (true);
				this.ThreeStarPanel.SetActive (false);
				break;
			case 3:
				this.OneStarPanel.SetActive (false);
				this.TwoStarPanel.SetActive (false);
				this.ThreeStarPanel.SetActive (true);
				break;
			}

            // With a requirement of 0 this block is skipped and the hard star is left as it is.
            if (battleInfo.hardModeStarRequirement != 0)
            {
                this.hardStar.gameObject.SetActive(true);
                if (hardStarCount != 0)
                {
                    this.hardStar.sprite = Resources.Load<Sprite>("Images/Episode/Common/starWing");
                }
                else
                {
                    this.hardStar.sprite = Resources.Load<Sprite>("Images/Episode/Common/starWingDisabled");
                }
                // With a requirement of 3, three stars schedule the hard unlock effect at 1.4 s;
                // with two stars nothing is scheduled.
                if (_numberOfStars >= battleInfo.hardModeStarRequirement)
                {
                    _ishardAnimationPlaying = true;
                    Invoke("playHardLevelUnlockAnimation", 1.4f);
                }
                // Both effects can be pending at once. Whichever runs first clears the tap block,
                // and each plays only if its own session flag is unset.
                if (hardStarCount == 1)
                {
                    _ishardAnimationPlaying = true;
                    Invoke("playHardLevelPlayAnimation", 1.4f);
                }
            }
        }
        // These two run in all three branches.
        SetTokens();
        ShowReplayRewards(CurrentIndex, EpisodeLevelsCount);
    }

    /// <summary>
    /// Counts how many chest slots across all waves carry this id; empty ids never match. Waves
    /// with chests [A, B] and [A] give 2 for A.
    /// </summary>
    private int GetChestCount(string id)
    {
        int waveCount = battleInfo.enemies.Length;
        int chestCount = 0;

        for (int waveIndex = 0; waveIndex < waveCount; ++waveIndex)
        {
            WaveInfo wave = battleInfo.enemies[waveIndex];
            int chestLength = wave.chests.Length;
            for (int chestIndex = 0; chestIndex < chestLength; ++chestIndex)
            {
                if ((!string.IsNullOrEmpty(wave.chests[chestIndex].id)) && (wave.chests[chestIndex].id == id))
                {
                    chestCount++;
                }
            }
        }

        return chestCount;
    }
    private void showSpecialRewards()
    {
        int battleLevel = GameDb.DB.GetCombatLevel(_episodeCode, _battleCode);
        List<CombatReward> rewards = battleInfo.rewards.Where(entity => entity.specialReward == 1).ToList();
        int nonChestRewardsCount = 0;
        // Appends one entry per non-empty chest slot, so a chest found in two slots is added
        // twice, each with a count of 2.
        for (int i = 0; i < battleInfo.enemies.Length; ++i)
        {
            for (int j = 0; j < battleInfo.enemies[i].chests.Length; ++j)
            {
                CombatReward data = new CombatReward();
                data.id = battleInfo.enemies[i].chests[j].id;
                data.rewardCount = GetChestCount(data.id);
                data.chancePercent = 100;
                if (battleInfo.enemies[i].chests[j].id != string.Empty)
                {
                    rewards.Add(data);
                    nonChestRewardsCount++;
                }
            }
        }

        // nonChestRewardsCount counts only the appended chest entries. The panel is therefore
        // built only when at least one special reward is present, and chests alone never create
        // it.
        if (rewards != null && rewards.Count > nonChestRewardsCount)
        {
            GameObject _specialRewardsPanel = Instantiate(Resources.Load("Prefabs/UI/StoryModes/SpecialRewardsPanel")) as GameObject;
            specialRewards = _specialRewardsPanel.GetComponent<SpecialRewards>();
            specialRewards.transform.SetParent(transform.parent, false);
            specialRewards.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0.0f);
            specialRewards.GetComponent<Toggle>().group = this.transform.parent.transform.gameObject.GetComponent<ToggleGroup>();
            specialRewards.gameObject.SetActive(true);
            // Combat levels below 4 pass -1 to Init and higher ones pass 1, so level 2 gives -1
            // and level 5 gives 1.
            if (battleLevel < 4)
            {
                specialRewards.Init(rewards, -1, battleInfo.IsChestAvailable);
            }
            else
            {
                specialRewards.Init(rewards, 1, battleInfo.IsChestAvailable);
            }
        }
    }
    void playHardLevelUnlockAnimation()
    {
        // Clearing the flag first re-enables taps even when the effect already played before.
        _ishardAnimationPlaying = false;
        bool isAnimPlayed = SessionDb.DB.GetHardUnlockAnimationPlayed(_episodeCode, _battleCode);
        if (!isAnimPlayed)
        {
            // The loop effect sits 100 units above the node and is destroyed after 5 s. It is
            // recorded so it never plays again for this battle.
            GameObject _winParticle = Instantiate(Resources.Load("Prefabs/UI/StoryModes/MapButtonUnlockLoop")) as GameObject;
            _winParticle.transform.SetParent(transform, false);
            _winParticle.transform.localPosition = new Vector3(0f, 100f, 0f);
            Destroy(_winParticle, 5f);
            SessionDb.DB.SetHardUnlockedAnimationPlayed(_episodeCode, _battleCode, true);
        }
    }
    void playHardLevelPlayAnimation()
    {
        _ishardAnimationPlaying = false;
        bool isAnimPlayed = SessionDb.DB.GetHardPlayedAnimationPlayed(_episodeCode, _battleCode);
        if (!isAnimPlayed)
        {
            // Same pattern as the unlock effect, with its own prefab and session flag.
            GameObject _winParticle = Instantiate(Resources.Load("Prefabs/UI/StoryModes/MapButtonUnlock")) as GameObject;
            _winParticle.transform.SetParent(transform, false);
            _winParticle.transform.localPosition = new Vector3(0f, 100f, 0f);
            Destroy(_winParticle, 5f);
            SessionDb.DB.SetHardPlayedAnimationPlayed(_episodeCode, _battleCode, true);
        }
    }
    public void OnClick()
    {
        // Taps are dropped in this order: an already completed battle while the tutorial is
        // unfinished, any battle but the enabled one during the HardModeEnable tutorial, a pending
        // hard-mode effect, and the battle defeat tutorial.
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
        if(SessionDb.DB.isBattleDefeatTutorial)
        {
            return;
        }


        int bgIndex = Utility.GetCharacterLevel("o615",true);
        ATSoundManager.Instance.PlaySound(audioSource, ac_LevelTap, false, 0.0f);
        // The lives check runs only when Globals exists and AdPanelCharacterSelection is not set.
        if (Globals.Instance != null && Globals.Instance.AdPanelCharacterSelection != true)
        {
            int startRefillAds = GameDb.DB.masterValues.adsResartAfterIap;
            int episodeForAds = GameDb.DB.masterValues.adsStartEpisode;
            int levelForAds = GameDb.DB.masterValues.adsStartLevel;
            // Both master values must be positive for ads to be considered at all.
            bool showAdPanel = (episodeForAds > 0) && (levelForAds > 0);
            if (showAdPanel)
            {
                SessionDb db = SessionDb.DB;
                int currentEpisodeId = db.GetCurrentEpisodeIndex();
                // Example with start episode 2 and start level 3: in episode 2 with two finished
                // levels the current level is 3, so ads apply; with one finished level it is 2 and
                // they do not.
                int currentLevelId = db.GetFinishedLevelsInEpisode(currentEpisodeId - 1) + 1;
                // Ads apply once the player is past the start episode or has reached the start
                // level within the start episode, and only when ads are enabled.
                showAdPanel = ((currentEpisodeId > episodeForAds) || (currentEpisodeId == episodeForAds && currentLevelId >= levelForAds)) && SessionDb.DB.isAdsEnabled;
            }
            // With too few lives for battleInfo.cost and no lives offer bought, the energy panel
            // opens on the HUD and the tap goes no further.
            if (showAdPanel && SessionDb.DB.currency.Get(CurrencyType.Lives) < battleInfo.cost && !SessionDb.DB.isLivesOfferPurchased)
            {
                GameObject _energyAlertPanel = Resources.Load("Prefabs/UI/Alerts/AdEnergyPanel") as GameObject;
                _energyAlertPanel = Instantiate(_energyAlertPanel);
                _energyAlertPanel.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
                _energyAlertPanel.GetComponent<EnergyAlertPanel>().Init(battleInfo.cost, null);
                return;
            }
        }

        int index = TutorialController.Instance.GetTutorialCurrentGroup();
        // Tutorial groups 3, 4 and 5 advance one step on this tap.
        if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
        {
            if (index == 3 || index == 4 || index == 5)
            {
                TutorialController.Instance.SetTutorialStepCompleted(null);
            }
        }

        TutorialController.Instance.RemoveUIHand();
        Utility.RemoveTutorialDialogue();

        // The button is disabled here and re-enabled by EnableButton 1 s after
        // ShowCharacterSelection, so it stays off for about 1.5 s. The early returns above leave
        // it enabled.
        this.GetComponent<Animator>().SetTrigger("Tap");
        this.ClickButton.enabled = false;
        Invoke("ShowCharacterSelection", 0.5f);
    }

    void ShowCharacterSelection()
    {
        // A node that is being unlocked also raises its flag animation when tapped.
        if (this._isLocked && this._canPlay)
        {
            this.GetComponent<Animator>().SetTrigger("Flag");
        }

        // Hard is chosen only when the battle has a hard mode and the stars meet its requirement.
        // A requirement of 3 with three stars gives Hard; with two stars it gives Normal.
        if (this._isLocked && this._canPlay)
        {
            GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
        }
        else if (battleInfo.hardModeStarRequirement != 0 && _numberOfStars >= battleInfo.hardModeStarRequirement && _isNormalDiceGiven == true)
        {
            GameManager.Instance.combatDifficulty = CombatDifficulty.Hard;
        }
        else
        {
            GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
        }
        // The chosen difficulty is already written to GameManager before the owning EpisodeItem
        // shows the battle detail.
        _episodeItem.ShowBattleDetail(_battleCode);
        Invoke("EnableButton", 1f);
    }
    private void EnableButton()
    {
        this.ClickButton.enabled = true;
    }
    void CallFlagAnimation()
    {
        this.GetComponent<Animator>().SetTrigger("Flag");
    }

    /// <summary>
    /// Plays the unlock sound, triggers Break or BreakBoss, swaps in the unlock sprite and records
    /// the animation, so later SetData calls take the flag path instead.
    /// </summary>
    void CallBreakAnimation()
    {
        ATSoundManager.Instance.PlaySound(audioSource, ac_LevelUnlock, false, 0.0f);
        if (!_isBoss)
        {
            this.GetComponent<Animator>().SetTrigger("Break");
        }
        else
        {
            this.GetComponent<Animator>().SetTrigger("BreakBoss");
        }      
        if (!_isBoss)
        {
            this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlock");
        }
        else
        {
            this.backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlockBoss");
        }
        SessionDb.DB.SetUnlockAnimationPlayed(_episodeCode, _battleCode, true);
    }

    public void UnlockOver()
    {
    }

    private void ShowHardModeHandTutorial()
    {
        TutorialController tutorialController = TutorialController.Instance;
        // Acts only while the hard mode tutorial is enabled for this battle and not yet completed.
        if (Utility.IsHardModeTutorialEnabled(_episodeCode, _battleCode) && !tutorialController.sessionInfo.isHardModeTutorialCompleted)
        {
            // The hand is placed at this node's position in root space, shifted right and down by
            // the fixed vector.
            Vector2 tutorialHandPosition = this.transform.root.InverseTransformPoint(this.transform.position) + new Vector3(100.212f, -80.718f, 0.0f);

            GameObject hand_ref = tutorialController.ShowUIHand(tutorialHandPosition, HandAnimatorTrigger.Tap, true, false);
            // If the canvas has any children, the hand goes under its Level child, which is
            // brought to the front; otherwise it goes under the canvas itself.
            if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                var levelTransform = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                hand_ref.transform.SetParent(levelTransform.transform, false);
                levelTransform.transform.SetAsLastSibling();
            }
            else
            {
                hand_ref.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }
            hand_ref.transform.SetAsLastSibling();
            TutorialController.Instance.IsDynamicTutorialRunning = true;
            // While this name stays set, OnClick ignores every battle that is not enabled for the
            // hard mode tutorial.
            TutorialController.Instance.DynamicTutorialName = "HardModeEnable";
            TutorialController.Instance.SetTutorialStepCompleted(null);
            HintPopUp hintPopup = tutorialController.ShowTutorialPopUp(HintPopUpType.BottomCenter, LocalizationManager.Instance.GetText("hardModeInitiated"), false, false, true, false, false);
        }
    }

    private void SetTokens()
    {
        string tokenId = SessionDb.DB.GetTokenGivenInBattle(_episodeCode, _battleCode);
        // With no recorded token, the card keeps its current sprite.
        if (!string.IsNullOrEmpty(tokenId))
        {
            this.tokenCard.sprite = Utility.GetIconsImage(tokenId + "_1");
        }
    }
    private void ShowReplayRewards(int LevelIndex =0,int TotalLevelCount=0)
    {
        CombatReward[] rewards = null;
        bool _isStoryModeBattleCompleted = Utility.IsStoryModeBattleCompleted(_episodeCode, _battleCode);
        bool _isStoryModeHardBattleCompleted = Utility.IsStoryModeBattleHardModeCompleted(_episodeCode, _battleCode);
        bool _isChestGivenInNormal = SessionDb.DB.GetChestGivenInBattle(_episodeCode, _battleCode);
        bool _isChestGivenInHard = SessionDb.DB.GetHardChestGivenInBattle(_episodeCode, _battleCode);
        bool _isReplay = false;
        // Sets the shared GameManager difficulty with the same rule as ShowCharacterSelection, as
        // a side effect of building the node.
        if (this._isLocked && this._canPlay)
        {
            GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
        }
        else if (battleInfo.hardModeStarRequirement != 0 && _numberOfStars >= battleInfo.hardModeStarRequirement && _isNormalDiceGiven == true)
        {
            GameManager.Instance.combatDifficulty = CombatDifficulty.Hard;
        }
        else
        {
            GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
        }

        // When hard mode is done or absent, replay rewards are listed only after the current
        // difficulty was completed with its chest given.
        if(Utility.IsStoryModeBattleHardModeCompleted(_episodeCode, _battleCode) || battleInfo.hardModeStarRequirement == 0)
        {
            if ((GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && _isStoryModeBattleCompleted == true && _isChestGivenInNormal == true)
            || ((GameManager.Instance.combatDifficulty == CombatDifficulty.Hard) && _isStoryModeHardBattleCompleted == true && _isChestGivenInHard == true))
            {
                rewards = Array.FindAll(battleInfo.rewards, it => it.distributionPercentage > 0);
                _isReplay = true;
            }
        }
        else
        {
            // Otherwise, Normal lists every reward with a positive distribution share as a replay,
            // and Hard lists hard-mode rewards that are not replay rewards.
            if (GameManager.Instance.combatDifficulty == CombatDifficulty.Normal)
            {
                rewards = Array.FindAll(battleInfo.rewards, it => it.distributionPercentage > 0);
                _isReplay = true;
            }
            else if(GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
            {
                rewards = Array.FindAll(battleInfo.rewards, it => it.hardModeReward == 1 && it.replayReward == 0);
                _isReplay = false;
            }
        }

        // The panel is built only under this condition. Whenever it holds, a branch above has
        // already assigned rewards, so the loop never sees null.
        if ((GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && _isStoryModeBattleCompleted == true && _isChestGivenInNormal == true)
            || ((GameManager.Instance.combatDifficulty == CombatDifficulty.Hard) && _isStoryModeHardBattleCompleted == true && _isChestGivenInHard == true))
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                // Rewards in category oc88 take the token id recorded for this battle, when one
                // exists.
                if (rewards[i].categoryCode == "oc88")
                {
                    string tokenGivenInBattle = SessionDb.DB.GetTokenGivenInBattle(_episodeCode, _battleCode);
                    if (tokenGivenInBattle != string.Empty)
                    {
                        rewards[i].id = tokenGivenInBattle;
                    }
                }
            }
            int battleLevel = GameDb.DB.GetCombatLevel(_episodeCode, _battleCode);
            int episodeNo = GameDb.DB.GetEpisodeNo(_episodeCode);


            


            if (rewards != null && rewards.Length > 0)
            {
                GameObject _replayRewardsPanel = Instantiate(Resources.Load("Prefabs/UI/StoryModes/ReplayRewardsPanel")) as GameObject;
                replayReward = _replayRewardsPanel.GetComponent<ReplayRewards>();
                replayReward.transform.SetParent(transform.parent, false);
                replayReward.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0.0f);
                replayReward.GetComponent<Toggle>().group = this.transform.parent.transform.gameObject.GetComponent<ToggleGroup>();
                // The Init side follows the node's index within the episode. With 6 levels,
                // indices up to 2 get -1 and later ones get 1; with 8 levels the split is at 3.
                // Totals outside 1 to 10, such as the default 0, call no Init.
                if (TotalLevelCount > 0 && TotalLevelCount <= 5)
                {
                    if (LevelIndex <= 1)
                    {
                        replayReward.Init(rewards.ToList(), -1, this, _isReplay);
                    }
                    else
                    {
                        replayReward.Init(rewards.ToList(), 1, this, _isReplay);
                    }

                }
                else if (TotalLevelCount == 6)
                {
                    if (LevelIndex <= 2)
                    {
                        replayReward.Init(rewards.ToList(), -1, this, _isReplay);
                    }
                    else
                    {
                        replayReward.Init(rewards.ToList(), 1, this, _isReplay);
                    }

                }
                else if (TotalLevelCount >= 7 && TotalLevelCount <= 9)
                {
                    if (LevelIndex <= 3)
                    {
                        replayReward.Init(rewards.ToList(), -1, this, _isReplay);
                    }
                    else
                    {
                        replayReward.Init(rewards.ToList(), 1, this, _isReplay);
                    }
                }
                else if(TotalLevelCount==10)
                {
                    if (LevelIndex <= 4)
                    {
                        replayReward.Init(rewards.ToList(), -1, this, _isReplay);
                    }
                    else
                    {
                        replayReward.Init(rewards.ToList(), 1, this, _isReplay);
                    }
                }

                // Each node that builds a panel overwrites this shared list, so it holds the
                // rewards of the last one built.
                RewardsHandler.Instance.BattleReward = rewards.ToList();
            }
        }
    }
}

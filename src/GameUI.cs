/*
 * Runs the in-battle HUD of a wizard arena. It shows or hides HUD children by name when the battle
 * starts and ends, reacts to ArenaManager's game-start, new-wave and game-over events, and draws
 * the wave progress toggles. Each frame Update picks the wizard whose turn timer is closest to
 * done (CharacterUpdate). While every wizard is idle in base, it runs that wizard's countdown and
 * fast-forwards the arena (CharacterTimerUpdate). Ability slots come from abilitiesDictionary,
 * which InitializeAbilities builds and UpdateAbilities draws into the TrickItemUI items;
 * abilityTurnDict holds per-wizard turn counts that UpdateAbilitiesQueue and the static turn-data
 * events feed back into those slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EasyMobile;

using DG;
using DG.Tweening;

public class GameUI : MonoBehaviour
{
	/// <summary>
	/// Several loops index slots 0 to 4 directly, so this array must hold at least five items.
	/// </summary>
	public TrickItemUI[] abilities;

	public TrickItemUI[] Abilities
	{
		get { return abilities; }
	}

	/// <summary>
	/// TotalWaves activates only the first totalWaves toggles. ShowWaveUI marks each toggle by
	/// swapping its graphic's overrideSprite between waveProgressSprite and waveCompletedSprite.
	/// </summary>
	public Toggle[] waveToggles;
	public Sprite waveProgressSprite;
	public Sprite waveCompletedSprite;
	/// <summary>
	/// Indexed in step with waveToggles. The entry of a completed wave is resized to 75 by 75.
	/// </summary>
	public GameObject[] waveBackground;
	public GameObject leftCharacterDetails;
	public GameObject rightCharacterDetails;

	public Sprite meleeSprite;
	public Sprite projectileSprite;
	public Sprite beamSprite;
	public Sprite defenceSprite;
	public Sprite aoeSprite;

	public Sprite mightSprite;
	public Sprite magicSprite;
	public Sprite scienceSprite;
	public Sprite fireSprite;
	public Sprite darkSprite;

    // new variables for gesture icons
    public Sprite meleeGestureIcon;
    public Sprite projectileGestureIcon;
    public Sprite beamGestureIcon;
    public Sprite defenceGestureIcon;
    public Sprite aoeGestureIcon;
    public Sprite diceLordIcon;

    public Sprite healthBonus;
    public Sprite cooldownBonus;

    /// <summary>
    /// Indexed by artifact level minus one, so level 1 uses element 0 and level 3 uses element 2.
    /// </summary>
    public Sprite[] artifactLevels;

    /// <summary>
    /// Awake loads these four frames from Resources. GetRedBackgroud and GetBlueBackgroud return
    /// redFrame and blueFrame.
    /// </summary>
    Sprite redFrame;
    Sprite blueFrame;
    Sprite trickRedFrame;
    Sprite trickBlueFrame;

    public GameObject artifacto622GameObjects;
    public GameObject artifacto623GameObjects;
    public GameObject artifacto665GameObjects;
    public GameObject artifacto669GameObjects;
    public GameObject artifacto671GameObjects;

    public GameObject characterImageParent;
    public GameObject wavePanel;
    public GameObject artifactPanel;
    public GameObject CounterObject;
	public GameObject ArenaCounterPanel;
    public GameObject toolTipHelp;
    public GameObject blockButton;
    public GameObject comboButton;
    public GameObject trickExpandButton;
	public GameObject winButton;
	public GameObject loseButton;
    public GameObject HelpButton;
	public GameObject Tricks;
    public GameObject autoGame;
    public GameObject autoPlayButton;
    public GameObject autoStopButton;

	public AnimationCurve CharacterBouncecurve;
	public AnimationCurve TextEffectCureve;
	public Text characterCounterText;
    public Text attackName;
    public Text attackDescription;
    public Text gestureName;

    public Text gameTimer;
	public Text ArenaCounterText;
	public Text AlreadySelectedText;
	public Image CircleFillImage;
	public Image characterImage;
    public Image characterBarImage;
    public Image gestureImage;

    public AudioClip tick;
	public AudioClip go;

	/// <summary>
	/// ShowAbility looks up tooltip text in this character's baseAttackInfo, so it must be set
	/// before a tooltip is requested.
	/// </summary>
	public CharacterInfo lastSelectedCharacter;
	public CharacterInfoPanel characterInfoPanel;
	public CharacterLookup characterLookUp;
    public TrickManager trickManager;
    public ArenaManager arenaManager;
	public Animator wavePanelAnimator;
	/// <summary>
	/// Holds the wizard whose turn countdown is shown. While it is null and the game has started,
	/// Update calls CharacterUpdate every frame until a candidate is found.
	/// </summary>
	public WizardController upcomingWizard;

    public AttackCounter attackCounter;

    private float startTime;
    private bool isGameOver;
    private bool isGameStarted;
    /// <summary>
    /// Holds the whole seconds CharacterTimerUpdate last wrote to the counter text, using the same
    /// rounded-up value.
    /// </summary>
    public int timeLeftForCharacterToReady;
	private int previousTime;
	private int totalWaves;
    /// <summary>
    /// Maps each wizard to its display-ready abilities in slot order. InitializeAbilities clears
    /// and rebuilds it, and OnWizardDeath removes dead wizards.
    /// </summary>
    public Dictionary<WizardController, List<Ability>> abilitiesDictionary = new Dictionary<WizardController, List<Ability>>();
    /// <summary>
    /// Lists the slot items UpdateAbilities filled on its last pass, in slot order. It is cleared
    /// at the start of every pass.
    /// </summary>
    public List<TrickItemUI> activeAbilities = new List<TrickItemUI>();
    /// <summary>
    /// Hold the slide-out and slide-in tweens of UpdateAttackIcons. Each tween's own OnKill
    /// callback sets its field back to null.
    /// </summary>
    private DG.Tweening.Sequence sequenceOne, sequenceTwo;
    private CharacterDetails characterDetails;
    /// <summary>
    /// Per wizard, stores the turn count recorded for each AttackInfo. UpdateAbilitiesQueue and
    /// UpdateAbilityTurnCountData remove the old entry for an ability before adding its new one.
    /// </summary>
    private Dictionary<WizardController, List<AbilityTurnData>> abilityTurnDict = new Dictionary<WizardController, List<AbilityTurnData>>();

    public int TotalWaves
	{
		get { return totalWaves; }
		// Besides storing the count, the setter shows only the first value toggles. For example,
		// with five toggles a value of 3 activates toggles 0 to 2 and hides 3 and 4.
		set
		{
			totalWaves = value;
			for(int i=0; i < waveToggles.Length; i++)
			{
				waveToggles[i].gameObject.SetActive(i < totalWaves);
			}
		}
	}

	/// <summary>
	/// Awake runs before Start, so arenaManager is already found when Start reads it and subscribes
	/// to its events. Resources.Load returns null for a path with no asset.
	/// </summary>
	void Awake() {
      
        arenaManager = UnityEngine.Object.FindObjectOfType<ArenaManager>();

        redFrame = Resources.Load<Sprite>("UI/AbilityPanelIcons/action/trickRed");
        blueFrame = Resources.Load<Sprite>("UI/AbilityPanelIcons/action/trickBlue");
        trickRedFrame = Resources.Load<Sprite>("UI/AbilityPanelIcons/action/trickCircleBg");
        trickBlueFrame = Resources.Load<Sprite>("UI/AbilityPanelIcons/action/trickCircleBg");
	}

    void Start()
	{
        // This count of finished levels gates two HUD items in the loop below. Help is hidden
        // below 1 and AutoGame below 3.
        int episodeIndex = SessionDb.DB.GetFinishedLevelsInEpisode(0);

        arenaManager.abilityBars.SetActive(false);

        // Every direct child is tested against all the name rules, and a later rule can hide a
        // child an earlier one left alone. For example, a Help child stays hidden when the count
        // is below 1, even with timeouts off in the first scene.
        foreach(Transform item in this.transform)
        {
            if (item.name.Contains("Help"))
            {
                if (arenaManager.TurnHadler.EnableTimeout || !GameManager.Instance.isFirstScene)
                {
                    item.gameObject.SetActive(false);
                }

            }
            TrickInfo[] playerTricks = System.Array.FindAll(SessionDb.DB.GetAllTricks(), trick => trick != null && !string.IsNullOrEmpty(trick.id) && trick.count > 0);

            if (item.name.Contains("Tricks") && trickManager.isTricksAvailable)
            {
                item.gameObject.SetActive(true);
            }
            if(item.name.Contains("Help") && episodeIndex < 1)
            {
                item.gameObject.SetActive(false);
            }

            if (item.name.Contains("AutoGame") && episodeIndex < 3)
            {
                item.gameObject.SetActive(false);
            }

            if (item.name.Contains("Blocker") && !Utility.IsTapToBlockEnabled())
            {
                item.gameObject.SetActive(false);
            }

            // Mana is matched by exact name, while the other rules match any name containing the
            // word.
            if (item.name == "Mana" && !Utility.IsMojoEnabled())
            {
                item.gameObject.SetActive(false);
            }

            if (item.name == "AbilityBars" && !Utility.IsMojoEnabled())
            {
                // Only the ManaBar under AbilityBars is hidden; the AbilityBars object itself
                // stays as it is.
                item.Find("Image/ManaBar").gameObject.SetActive(false);
            }
        }
        
        winButton.SetActive(false);
		loseButton.SetActive(false);

        // The four texts take the font only when Utility.GetFont returns one. Otherwise their
        // assigned fonts stay.
        if (Utility.GetFont() != null)
        {
            gestureName.font = Utility.GetFont();
            attackName.font = Utility.GetFont();
            attackDescription.font = Utility.GetFont();
            ArenaCounterText.font = Utility.GetFont();
        }
        // OnDestroy removes these three handlers again, guarded by a null check on arenaManager.
        arenaManager.OnGameStart += OnGameStart;
		arenaManager.OnNewWaveCreated += OnWaveStarted;
		arenaManager.OnGameOver += OnGameOver;

        toolTipHelp.SetActive(false);

        // Each slot forwards its trick placement to the arena's tricks manager.
        for (int i = 0; i < Abilities.Length; i++)
        {
            Abilities[i].OnTrickPlaced += arenaManager.tricksManager.OnTrickPlaced;
        }
        
        // The tricks container, Tricks and autoGame start hidden. GameStartTimer and
        // ShowCharacterDetails turn autoGame on later, but only once the heal tutorial is done.
        trickManager.container.gameObject.SetActive(false);
        Tricks.SetActive(false);
        autoGame.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (arenaManager != null)
        {
            arenaManager.OnGameStart -= OnGameStart;
            arenaManager.OnNewWaveCreated -= OnWaveStarted;
            arenaManager.OnGameOver -= OnGameOver;
        }
    }
    /// <summary>
    /// Records the start time and picks the first upcoming wizard before touching the wave UI.
    /// </summary>
    void OnGameStart() {

        isGameStarted = true;
		startTime = Time.time;
		CharacterUpdate();

		// A single-wave battle has no progress to show, so the wave panel is hidden. Otherwise the
		// current wave is marked as in progress.
		if (totalWaves == 1)
		{
			wavePanel.SetActive(false);
		}
		else 
		{
			OnWaveStarted(arenaManager.currentWaveID);
		}
	}
	
	void OnWaveStarted(int waveNumber)
	{
		ShowHideWaveUI(waveNumber);
	}

	/// <summary>
	/// isGameOver must be set first. Update then stops the countdown, and UpdateAbilities, reached
	/// through UpdateWizardAbilitiesIcons at the end, fills no slot, so all five slots move to y
	/// -250 and are disabled.
	/// </summary>
	void OnGameOver(WizardController.Team team)
	{
		isGameOver = true;
		OnCharacterDeSelected();
		
        foreach (Transform item in this.transform)
        {
            // Matches any child whose name contains one of these words, except Mana, which must
            // match exactly. WavePanel is also hidden, by exact name below.
            if(item.name.Contains("Pause") || item.name.Contains("AutoGame") || item.name.Contains("IndicatorPanel") || item.name.Contains("Help") || item.name.Contains("Tricks") ||  item.name.Contains("Blocker") || item.name == "Mana")
            {
                item.gameObject.SetActive(false);
            }
            if (item.name == "AbilityBars") { 
                item.Find("Image/ManaBar").gameObject.SetActive(false);
            }
            if (item.name == "WavePanel")
            {
                item.gameObject.SetActive(false);
            }
        }

        // disable attack counter objects
        if (attackCounter != null && attackCounter.attackCounterObj != null && arenaManager.turnbasedSystem == false)
        {
            // The counter is hidden only in real-time battles, the same condition under which
            // GameStartTimer shows it.
            attackCounter.attackCounterObj.SetActive(false);
        }

		arenaManager.animSpeedUpButton.gameObject.SetActive(false);

        UpdateWizardAbilitiesIcons();
    }

    void Update()
    {
        // disable help-tool tip if tapped anywhere on the screen
        if (Input.GetMouseButton(0))
        {
            // GetMouseButton is true on every frame a press is held, so the tooltip also closes
            // while a finger drags.
            if (toolTipHelp.activeSelf)
            {
                HideToolTip();
            }
        }

        // Until the game ends, the countdown advances only on frames where TimerRun reports every
        // wizard idle. Without an upcoming wizard, CharacterUpdate keeps searching once the game
        // has started.
        if (!isGameOver)
		{
			if (upcomingWizard != null)
			{
				if (TimerRun())
				{
					CharacterTimerUpdate();
				}
			}
			else if(isGameStarted)
			{
				CharacterUpdate();
			}
		}
    }

    /// <summary>
    /// Returns true only if the list is not empty and every wizard is a treasure chest, or is not
    /// attack-ready, not attacking and in base. The first wizard that fails, or a null entry,
    /// returns false at once. For example, a chest plus an idle wizard in base gives true, and one
    /// attacking wizard gives false.
    /// </summary>
    private bool TimerRun()
    {
        bool updateTime = false;

        WizardController[] allWizards = WizardController.FindAll(WizardController.Team.Both);
        for (int i = 0; i < allWizards.Length; i++)
        {
            if (allWizards[i] != null && (allWizards[i].IsTreasureChest || (!allWizards[i].AttackReady && allWizards[i].attacking == false && allWizards[i].InBase == true)))
            {
                updateTime = true;
                continue;
            }
            else
            {
                updateTime = false;
                break;
            }
        }

        return updateTime;
    }

	void ShowHideWaveUI(int waveNumber)
	{
        ShowWaveUI(waveNumber);
	}

	public void OnCharacterDeSelected()
	{
	}

	/// <summary>
	/// levelIndex is the finished-level count of the episode at index episodeIndex - 1, plus one.
	/// The tutorial therefore hears of the selection only in episode 1 while that count is zero.
	/// </summary>
	public void OnCharacterSelected(WizardController wizardController)
	{
        int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
        int levelIndex = SessionDb.DB.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;

        if (episodeIndex == 1 && levelIndex == 1)
        {
            TutorialController.Instance.WizardGotSelected(wizardController);
        }
    }
  
    /// <summary>
    /// Slides all five slots out, then fills them with the wizard's abilities and slides the filled
    /// ones back in. Calling it again kills any running slide first.
    /// </summary>
    void UpdateAttackIcons(WizardController wizard)
    {
        // Kill(false) skips the OnComplete callbacks, so a pending slide-in for the previously
        // shown wizard never runs. The OnKill callbacks then reset the fields to null.
        if ((sequenceOne != null) && (sequenceOne.IsActive()))
        {
            sequenceOne.Kill(false);
        }

        if ((sequenceTwo != null) && (sequenceTwo.IsActive()))
        {
            sequenceTwo.Kill(false);
        }

        AttackTrigger.TriggerType triggerType;

        Sprite attackIconSprite = null;
        AbilitiesModel abilitiesModel = null;

        string iconsPath = "UI/AbilityPanelIcons/action/";
        int abilitiesCount = 0;

        sequenceOne = DOTween.Sequence();

        for (int i = 0; i < 5; i++)
        {
            RectTransform rectTransform = Abilities[i].GetComponent<RectTransform>();

            // Each slot moves to y -250 over 0.25 s. The first slot starts at once and the others
            // wait 0.125 s.
            sequenceOne.Join(rectTransform.DOAnchorPosY(-250, 0.25f, false).SetDelay(i != 0 ? 0.125f : 0));
        }

        // SetUpdate(true) runs the sequence on unscaled time, so it plays at normal speed even
        // when Time.timeScale is changed or zero.
        sequenceOne.SetEase(Ease.Linear).SetUpdate(true).Play<Sequence>();

        sequenceOne.OnStart(() =>
        {
            for (int i = 0; i < 5; i++)
            {
                // The slots are disabled as soon as they start moving, so they cannot be used
                // while hidden.
                Abilities[i].DisableItem();
            }
        } );

        sequenceOne.OnComplete(() => 
        {
            for (int i = 0; i < 5; i++)
            {
                Abilities[i].IgnoreLayout(true);
            }

            sequenceTwo = DOTween.Sequence();

            // Slots are filled in the order of activeAbilites. abilitiesCount counts only
            // abilities that are shown, so skipped ones leave no gap. For example, abilities
            // [Counter, X, Y] put X in slot 0 and Y in slot 1, and abilities with no Damages are
            // skipped as well.
            for (int j = 0; j < wizard.activeAbilites.Length; j++)
            {
                triggerType = wizard.activeAbilites[j].triggerType;
                abilitiesModel = wizard.activeAbilites[j];

                if (abilitiesModel.Damages.Length > 0)
                {
                    AttackDamage.DamageType damageType = abilitiesModel.Damages[0].damageType;
                    if (damageType == AttackDamage.DamageType.Counter || damageType == AttackDamage.DamageType.GroupCounter || damageType == AttackDamage.DamageType.Resurrect)
                    { 
                        continue;
                    }

                    // A Damage entry followed by a Shield entry uses the DamageAOE icon. Any other
                    // ability loads the icon named after its first damage type's enum name.
                    if (abilitiesModel.Damages.Length > 1 && abilitiesModel.Damages[0].damageType == AttackDamage.DamageType.Damage && abilitiesModel.Damages[1].damageType == AttackDamage.DamageType.Shield)
                    {
                        attackIconSprite = Resources.Load<Sprite>(iconsPath + "DamageAOE");
                    }
                    else
                    {
                        attackIconSprite = Resources.Load<Sprite>(iconsPath + abilitiesModel.Damages[0].damageType);
                    }

                    Sprite backgroundSprite = null;
                    // None and AOE triggers get the red frame and all other triggers get the blue
                    // one, the same rule InitializeAbilities uses.
                    if (triggerType == AttackTrigger.TriggerType.None || triggerType == AttackTrigger.TriggerType.AOE)
                    {
                        backgroundSprite = GetRedBackgroud(abilitiesModel);
                    }
                    else
                    {
                        backgroundSprite = GetBlueBackgroud(abilitiesModel);
                    }

                    TrickItemUI trickItem = Abilities[abilitiesCount];
                    trickItem.SetWizard(abilitiesModel, wizard, attackIconSprite, backgroundSprite, 0);
                    trickItem.transform.Find("IconDrop/Icon").transform.localScale = Vector3.one * 0.97f;

                    RectTransform rectTransform = trickItem.GetComponent<RectTransform>();
                    // Each filled slot slides back to y 0, staggered the same way as the
                    // slide-out.
                    sequenceTwo.Join(rectTransform.DOAnchorPosY(0, 0.25f, false).SetDelay(abilitiesCount != 0 ? 0.125f : 0).OnStart(() =>
                    {
                    }));

                    abilitiesCount ++;
               }
            }

            sequenceTwo.SetEase(Ease.Linear).SetUpdate(true).Play<Sequence>();
            sequenceTwo.OnComplete(() => 
            {
                // The tutorial is told of the selection only if at least one slot was filled.
                if (abilitiesCount > 0)
                {
                    TutorialController.Instance.WizardGotSelected(wizard);
                }
            });

            sequenceTwo.OnKill(() => {
                sequenceTwo = null;
            });
        });

        sequenceOne.OnKill(() => { 
            sequenceOne = null;
        });
    }

    /// <summary>
    /// Applies to the artifact objects in this HUD. All five are hidden first, so icons from the
    /// previously shown wizard do not remain. A listed id then shows its object with the sprite for
    /// its level; for example, level 2 uses artifactLevels[1]. Unknown ids and null entries are
    /// ignored.
    /// </summary>
    public void SetArtifactIcons(WizardController wizard)
    {
        ArtifactInfo[] artifacts = wizard.artifacts;

        if (artifacts == null || artifacts.Length == 0)
        {
            artifactPanel.SetActive(false);
        }
        else
        {
            artifactPanel.SetActive(false);
        }

        artifacto622GameObjects.SetActive(false);
        artifacto623GameObjects.SetActive(false);
        artifacto665GameObjects.SetActive(false);
        artifacto669GameObjects.SetActive(false);
        artifacto671GameObjects.SetActive(false);

        // A null artifacts array leaves every artifact object hidden.
        for (int i = 0; artifacts != null && i < artifacts.Length; i++)
        {
            if (artifacts[i] != null)
            {
                switch (artifacts[i].id)
                {
                    case "o622":
                        artifacto622GameObjects.SetActive(true);
                        artifacto622GameObjects.GetComponent<Image>().sprite = artifactLevels[(artifacts[i].level - 1)];
                        break;

                    case "o623":
                        artifacto623GameObjects.SetActive(true);
                        artifacto623GameObjects.GetComponent<Image>().sprite = artifactLevels[(artifacts[i].level - 1)];
                        break;

                    case "o665":
                        artifacto665GameObjects.SetActive(true);
                        artifacto665GameObjects.GetComponent<Image>().sprite = artifactLevels[(artifacts[i].level - 1)];
                        break;

                    case "o669":
                        artifacto669GameObjects.SetActive(true);
                        artifacto669GameObjects.GetComponent<Image>().sprite = artifactLevels[(artifacts[i].level - 1)];
                        break;

                    case "o671":
                        artifacto671GameObjects.SetActive(true);
                        artifacto671GameObjects.GetComponent<Image>().sprite = artifactLevels[(artifacts[i].level - 1)];
                        break;

                    default:
                        break;
                }
            }
        }
    }
   
   /// <summary>
   /// Maps a gesture to its attack-style sprite. Any gesture not listed falls back to
   /// defenceSprite.
   /// </summary>
   public  Sprite GetSprite(GestureRecognizer.GestureType type)
   {
       switch (type)
       {
           case GestureRecognizer.GestureType.Circle:
               return defenceSprite;
           case GestureRecognizer.GestureType.Slash:
               return meleeSprite;
           case GestureRecognizer.GestureType.TouchAndHold:
               return projectileSprite;
           case GestureRecognizer.GestureType.DragStart:
               return beamSprite;
           case GestureRecognizer.GestureType.TouchHoldDrag:
               return aoeSprite;
           default:
               return defenceSprite;
       }
   }


   /// <summary>
   /// Any character type not listed falls back to darkSprite.
   /// </summary>
   public Sprite GetCharacterTypeSprite(WizardController.CharacterType type)
   {
       switch (type)
       {
           case WizardController.CharacterType.Dark:
               return darkSprite;
           case WizardController.CharacterType.Science:
               return scienceSprite;
           case WizardController.CharacterType.Might:
               return mightSprite;
           case WizardController.CharacterType.Magic:
               return magicSprite;
           case WizardController.CharacterType.Fire:
               return fireSprite;
           default:
               return darkSprite;
       }
   }

	public void ShowTrickUI()
	{
        trickManager.ToggleTricks();

        int episodeIndex = SessionDb.DB.GetFinishedLevelsInEpisode(0);
        // The combo animation plays only once the finished-level count for episode 0 is above 1.
        // The combo button's parent must also carry an Animator.
        if (episodeIndex > 1)
        {
            if (comboButton.transform.parent != null)
            {
                comboButton.transform.parent.GetComponent<Animator>().SetTrigger("ShowCombo");
            }
        }
    }

    public void OnTricksButton()
    {
        // The tap sound plays even when the toggle below is blocked.
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

		// While CanLearnGesture reports true for the Tricks tutorial, the button leaves the tricks
		// panel unchanged.
		if (TutorialController.Instance.sessionInfo.CanLearnGesture(GestureRecognizer.GestureType.DragStart, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Tricks))
		{
			return;
		}

		trickManager.ToggleTricks();
	}

    public void OnTricksShowAllButton()
    {
        trickManager.ExpandTricks();
    }

	/// <summary>
	/// waveNumber is the zero-based index of the wave now in progress. With three toggles, 0 marks
	/// toggle 0 in progress; 2 marks toggle 2 in progress and toggle 1 completed; 3 marks toggle 2
	/// completed. Single-wave battles return at once because they have no wave panel.
	/// </summary>
	public void ShowWaveUI(int waveNumber)
	{
		if (totalWaves == 1)
		{
			return;
		}

        wavePanelAnimator.gameObject.SetActive(true);
        // waveNumber equal to the toggle count still passes this test. It falls into the last
        // branch, which marks the last toggle completed.
        if (waveToggles != null && waveToggles.Length > 0 && waveNumber <= waveToggles.Length)
        {
            if (waveNumber == 0)
            {
                Image waveImage = (Image)waveToggles[waveNumber].graphic;
                if (waveImage != null && waveProgressSprite != null)
                {
                    waveImage.overrideSprite = waveProgressSprite;
                    waveToggles[waveNumber].isOn = true;
                }
            }
            else if (waveNumber > 0 && waveNumber < waveToggles.Length)
            {
                Image waveImage = (Image)waveToggles[waveNumber].graphic;
                // The wave before the current one is shown as completed, and its background grows
                // to 75 by 75.
                Image previousWaveImage = (Image)waveToggles[waveNumber - 1].graphic;
                if (waveImage != null && waveProgressSprite != null)
                {
                    waveImage.overrideSprite = waveProgressSprite;
                    waveToggles[waveNumber].isOn = true;
                }
                if (previousWaveImage != null && waveCompletedSprite != null)
                {
                    previousWaveImage.overrideSprite = waveCompletedSprite;
                    waveToggles[waveNumber - 1].isOn = true;

                    if(waveBackground != null && waveBackground.Length > 0)
                    {
                        waveBackground[waveNumber - 1].GetComponent<RectTransform>().sizeDelta = new Vector2(75, 75);
                    }
                }
            }
            else
            {
                Image waveImage = (Image)waveToggles[waveNumber - 1].graphic;
                if (waveImage != null && waveCompletedSprite != null)
                {
                    waveImage.overrideSprite = waveCompletedSprite;
                    waveToggles[waveNumber - 1].isOn = true;

                    if (waveBackground != null && waveBackground.Length > 0)
                    {
                        waveBackground[waveNumber - 1].GetComponent<RectTransform>().sizeDelta = new Vector2(75, 75);
                    }
                }
            }
		}
	}
	public void HideWaveUI()
	{
		wavePanelAnimator.SetTrigger("HidePanel");
	}

    /// <summary>
    /// Picks the toggle from arenaManager.currentWaveID. On the last wave (totalWaves - 1) it ticks
    /// that wave's toggle, otherwise the previous one. For example, with 4 waves and currentWaveID
    /// 2, toggle 1 is ticked.
    /// </summary>
    public void ShowWaveCheckMark(int waveNumber)
    {
        if (waveToggles != null && waveToggles.Length > 0)
        {
            if(arenaManager.currentWaveID == totalWaves-1)
            {
                waveToggles[arenaManager.currentWaveID].isOn = true;
            }
            else
            {
                waveToggles[arenaManager.currentWaveID - 1].isOn = true;
            }
        }
    }

    /// <summary>
    /// AttackCode must have the form id_slot. The part before the underscore must match an id in
    /// lastSelectedCharacter.baseAttackInfo, and the part after it sets the tooltip height. For
    /// example, "abc_2" places the tooltip at y -256.
    /// </summary>
    public void ShowAbility(string AttackCode)
    {        
        AttackInfo attackInfo = Array.Find(lastSelectedCharacter.baseAttackInfo, (info) => { return info.id == AttackCode.Split('_')[0]; });
        string id = AttackCode.Split('_')[1];

        // Slot 3 sits lowest, at y -406. Any slot text other than 1, 2 or 3 uses the top position,
        // y 35.
        if (id == "3")
        {
            toolTipHelp.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(224, -406);
        }
        else if (id == "2")
        {
            toolTipHelp.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(224, -256);
        }
        else if (id == "1")
        {
            toolTipHelp.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(224, -109);
        }
        else
        {
            toolTipHelp.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(224, 35);
        }

        attackName.text = attackInfo.name;
        attackDescription.text = attackInfo.description;
        // GetIconSprite also writes the localized gesture name into gestureName as a side effect.
        gestureImage.sprite = GetIconSprite(attackInfo.gestureType, attackInfo.triggerType);

        toolTipHelp.SetActive(true);

        // CancelInvoke with no arguments cancels every pending Invoke on this component. Repeated
        // taps therefore restart the 3 s hide timer instead of closing the tooltip early.
        if (IsInvoking())
        {
            this.CancelInvoke();
        }

        Invoke("HideToolTip", 3);
    }

    /// <summary>
    /// Also called from Update whenever a press is held while the tooltip is visible.
    /// </summary>
    public void HideToolTip()
    {
        toolTipHelp.SetActive(false);
    }

    public void ShowUI()
    {
        this.GetComponent<Animator>().SetTrigger("ShowUI");
    }

    public void OnShowHelpAction()
    {
		arenaManager.ShowHelp(GestureRecognizer.GestureType.None, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Characters, false, true);
    }

	public void CharacterUpdate()
	{
        // Wizards are sorted by RemainingTimeSecs before attacking wizards and summons are
        // dropped, so index 0 is the idle wizard closest to its turn. For example, A 4 s, B 1.5 s
        // (attacking) and C 2 s sort to B, C, A, filter to C, A, and C becomes upcoming.
        WizardController[] leftWizards = WizardController.FindAll(WizardController.Team.Both);
        
        leftWizards = Array.FindAll(leftWizards, (WizardController w) => { return w != null; });
        
        if (leftWizards.Length > 0)
		{ 
			Array.Sort(leftWizards, (WizardController x, WizardController y) => { return x.TurnTimer.RemainingTimeSecs.CompareTo(y.TurnTimer.RemainingTimeSecs); });
			
            leftWizards = Array.FindAll(leftWizards, (WizardController w) => { return w.attacking == false && w.IsSummon == false; });

            if (leftWizards.Length > 0)
            {
                // An upcoming wizard that is already attack-ready is kept until something else
                // changes it. Only a null or not-ready one is replaced.
                if (upcomingWizard != leftWizards[0])
                {
                    if (upcomingWizard == null || !upcomingWizard.AttackReady)
                    {
                        // A treasure chest at the front is passed over in favour of the next
                        // candidate.
                        if (leftWizards[0] != null && leftWizards[0].IsTreasureChest == false)
                        {
                            upcomingWizard = leftWizards[0];
                        }
                        else if (leftWizards.Length > 1)
                        {
                            upcomingWizard = leftWizards[1];
                        }

                        if (upcomingWizard == null)
                        {
                            return;
                        }

                        // The character bounce plays each time the upcoming wizard changes.
                        StartCoroutine(ShowCharacterAnimation());

                        // upcomingWizard is set here, as the case where the only candidate is a
                        // treasure chest returns above.
                        if (!upcomingWizard.AttackReady)
                        {
                            OnCharacterDeSelected();
                        }
                    }
                }
            }
            else
            {
                // When every wizard is attacking or a summon, no wizard is upcoming and the
                // selection is cleared.
                OnCharacterDeSelected();
            }

        }
    }
    /// <summary>
    /// Counts down 4 s of scaled time. It shows "3", "2" and "1" for a second each, then the
    /// localized go text for the last second; for example, 2.7 s left shows "2" and 0.8 s shows go.
    /// The Animate trigger and the sound fire only when the shown text changes.
    /// </summary>
    public IEnumerator GameStartTimer()
    {
        float TotalTime = 4;
        string prevVal = string.Empty;
        string val = string.Empty;

        ArenaCounterPanel.SetActive(true);
        AudioSource audioSource = GetComponent<AudioSource>();

        while (TotalTime > 0)
        {
            TotalTime -= Time.deltaTime;

            if (TotalTime > 1)
            {
                val = ((int)TotalTime).ToString();

                if (val != prevVal)
                {
                    ArenaCounterText.GetComponent<Animator>().SetTrigger("Animate");

                    if (audioSource != null)
                    {
                        ATSoundManager.Instance.PlaySound(audioSource, tick, false, 0f);
                    }

                    ArenaCounterText.text = val;
                    prevVal = val;
                }
            }
            else
            {
                val = LocalizationManager.Instance.GetText("go");

                if (val != prevVal)
                {
                    ArenaCounterText.GetComponent<Animator>().SetTrigger("Animate");

                    if (audioSource != null)
                    {
                        ATSoundManager.Instance.PlaySound(audioSource, go, false, 0f);
                    }

                    ArenaCounterText.text = val;
                    prevVal = val;
                }
            }

            yield return null;
        }
        // Once the countdown ends the panel hides. The attack counter appears only when auto play
        // is off, the battle is real-time and the counter is not already active.
        ArenaCounterPanel.SetActive(false);

        // show attack counter
        if (attackCounter != null && attackCounter.attackCounterObj != null
            && attackCounter.attackCounterObj.activeInHierarchy == false
            && arenaManager.IsAutoPlayEnabled == false && arenaManager.turnbasedSystem == false)
        {                           
            attackCounter.attackCounterObj.SetActive(true);
            attackCounter.TriggerAnimation("AttackCounterLoop", attackCounter.counterAnimator);
        }

        // The arena's time-scale counter is reset to 0 before IncreaseTimeScaleValue is called.
        arenaManager.timeScalecount = 0;
        arenaManager.IncreaseTimeScaleValue();

        // anim speedUp button
        int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
        int levelIndex = SessionDb.DB.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;

        // The speed-up and auto-play buttons appear only after the heal tutorial is done.
        if (SessionDb.DB.isHealTutorialDone)
        {
            arenaManager.animSpeedUpButton.gameObject.SetActive(true);
            autoGame.gameObject.SetActive(true);
        }
        else
        {
            arenaManager.animSpeedUpButton.gameObject.SetActive(false);
            autoGame.gameObject.SetActive(false);
        }

        // turn on ability-panel
        arenaManager.abilityBars.SetActive(true);
    }

    /// <summary>
    /// Bounces the character image up by 0.2 on x and y, then back down, over about one second. The
    /// HUD Animator is disabled meanwhile so it cannot overwrite the scale. The curve is sampled
    /// with the raw time, so the second half uses curve values between 0.5 and 1.
    /// </summary>
    IEnumerator ShowCharacterAnimation()
	{
		float time = 0;
		Vector3 startScale = characterImageParent.transform.localScale;
		GetComponent<Animator>().enabled = false;

		while (time < 1)
		{
			time += Time.deltaTime;
			if (time < 0.5f)
			{
				characterImageParent.transform.localScale = Vector3.Lerp(startScale, startScale + new Vector3(0.2f, 0.2f, 0), CharacterBouncecurve.Evaluate(time));
			}
			else
			{
				characterImageParent.transform.localScale = Vector3.Lerp(startScale + new Vector3(0.2f, 0.2f, 0), startScale, CharacterBouncecurve.Evaluate(time));
			}
			yield return null;
		}
		// The exact starting scale is restored and the Animator is turned back on, whatever value
		// the curve ended at.
		GetComponent<Animator>().enabled = true;
		characterImageParent.transform.localScale = startScale;
	}

	/// <summary>
	/// Time advances at one tenth of deltaTime, so reaching 0.4 takes about 4 s. Each half is
	/// rescaled to 0 to 1 before the curve is sampled.
	/// </summary>
	IEnumerator ShowTextAnimation()
	{
		float time = 0;
		Vector3 startScale = new Vector3(0.65f, 0.65f, 0.65f);
		while (time < 0.4f)
		{
			time += Time.deltaTime * 0.1f;
			if (time < 0.2f)
			{
				characterCounterText.transform.localScale = Vector3.Lerp(startScale, startScale + new Vector3(0.15f, 0.15f, 0), CharacterBouncecurve.Evaluate(time / 0.2f));
			}
			else
			{
				characterCounterText.transform.localScale = Vector3.Lerp(startScale + new Vector3(0.15f, 0.15f, 0), startScale, CharacterBouncecurve.Evaluate((time - 0.2f) / 0.2f));
			}
			yield return null;
		}
		characterCounterText.transform.localScale = startScale;
	}

	/// <summary>
	/// Holds the counter text at 0.9 scale for 0.6 s of scaled time, then sets it back to 0.65.
	/// </summary>
	public IEnumerator MakeCounterPop()
	{      
		float time = 0;
		Vector3 startScale = new Vector3(0.65f, 0.65f, 0.65f);

		characterCounterText.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		
		yield return new WaitForSeconds(0.6f);

		characterCounterText.transform.localScale = startScale;
	}


	/// <summary>
	/// Requires a non-null upcomingWizard, which Update ensures before calling. Each call
	/// fast-forwards the arena while time remains, then draws the rounded-up seconds and the fill
	/// ratio.
	/// </summary>
	public void CharacterTimerUpdate()
	{
		float remaining = upcomingWizard.TurnTimer.Timeout - upcomingWizard.TurnTimer.CurrentTime;

		if(remaining > 0)
		{
			// FastForward is called on every frame that time remains, and remaining is read again
			// afterwards.
			arenaManager.FastForward();
			remaining = upcomingWizard.TurnTimer.Timeout - upcomingWizard.TurnTimer.CurrentTime;
		}

		if (previousTime != (int)remaining)
		{
			previousTime = (int)remaining;
		}

		// Adding 1 before truncating rounds the display up. With Timeout 5 and CurrentTime 2.3,
		// remaining is 2.7, the text shows "3" and the fill is 0.46. A negative value is not
		// incremented, and (int) of -0.4 gives "0".
		if (remaining >= 0)
		{
			remaining++;
            CircleFillImage.fillAmount = upcomingWizard.TurnTimer.CurrentTime / upcomingWizard.TurnTimer.Timeout;
			if (!CounterObject.activeSelf)
            {
                CounterObject.SetActive(true);
            }
		}
		
		characterCounterText.text = ((int)remaining).ToString();
		timeLeftForCharacterToReady = (int)remaining;

	    // Once the timer has run out and the wizard is attacking, CharacterUpdate picks the next
	    // upcoming wizard.
	    if (upcomingWizard.TurnTimer.Timeout - upcomingWizard.TurnTimer.CurrentTime <= 0 && upcomingWizard.attacking)
	    {
            CharacterUpdate();
	    }
	}
    
    public void UpdateWizardAbilitiesIcons()
    {
        UpdateAbilities();
    }

    /// <summary>
    /// gesture is a numeric gesture code. The default case returns the melee icon without writing
    /// gestureName, so the previous name stays on screen.
    /// </summary>
    Sprite GetIconSprite(int gesture, AttackTrigger.TriggerType triggerType)
    {
        switch (gesture)
        {
            case 2: // slash
            case 6: // rightZSlash
            case 10: // leftZSlash
                gestureName.text = LocalizationManager.Instance.GetText("slash");
                return meleeGestureIcon;

            case 8: // touchHoldDrag
                    // check if AOE available
                if (triggerType == AttackTrigger.TriggerType.AOE)
                {
                    gestureName.text = LocalizationManager.Instance.GetText("touchDragAOE");
                    return aoeGestureIcon;
                }else
                {
                    gestureName.text = LocalizationManager.Instance.GetText("touchDrag");
                    return beamGestureIcon;
                }

            case 1: // Tap Tap
            case 9: // c gesture tap
            case 11: // inverted c gesture tap
            case 15: // touchHoldAndTap
                gestureName.text = LocalizationManager.Instance.GetText("tap_tap");
                return projectileGestureIcon;

            default:
                return meleeGestureIcon;
        }
    }

    /// <summary>
    /// Both frame getters ignore the model and return the frames loaded in Awake.
    /// </summary>
    public Sprite GetRedBackgroud(AbilitiesModel model)
    {
        return redFrame;
    }

    public Sprite GetBlueBackgroud(AbilitiesModel model)
    {
        return blueFrame;
    }

    /// <summary>
    /// Rebuilds abilitiesDictionary from scratch. It covers every Left-team wizard, or only
    /// selectedWizard when one is given. Wizards left with no displayable abilities get no entry.
    /// </summary>
    public void InitializeAbilities(WizardController selectedWizard = null)
    {
        // reset
        if (abilitiesDictionary == null)
        {
            abilitiesDictionary = new Dictionary<WizardController, List<Ability>>();
        }
        else
        {
            abilitiesDictionary.Clear();
        }

        WizardController[] wizards = WizardController.FindAll(WizardController.Team.Left);

        if (selectedWizard != null)
        {
            wizards = new WizardController[1];
            wizards[0] = selectedWizard;
        }

        if (wizards == null)
        {
            return;
        }
        
        wizards = Array.FindAll(wizards, (WizardController w) => { return w != null; });

        if (wizards == null || wizards.Length == 0)
        {
            return;
        }

        for (int i = 0; i < wizards.Length; i++)
        {
            WizardController wizard = wizards[i];

            // Counter, group-counter and resurrect abilities are left out. Entries whose Damages
            // array is empty pass the filter.
            AttackInfo[] attackAbilities = Array.FindAll(wizard.activeAbilites, (AttackInfo info) =>
            {
                if (info != null && info.Damages.Length > 0)
                {
                    AttackDamage.DamageType damageType = info.Damages[0].damageType;
                    if (damageType == AttackDamage.DamageType.Counter || damageType == AttackDamage.DamageType.GroupCounter || damageType == AttackDamage.DamageType.Resurrect)
                    {
                        return false;
                    }
                }

                return true;
            });

            if (attackAbilities == null || attackAbilities.Length == 0)
            {
                continue;
            }

            List<Ability> listAbilities = new List<Ability>();

            // Sorting ascending on isNonGestureAbility puts abilities with value 0 in the first
            // slots.
            Array.Sort(attackAbilities, (AttackInfo x, AttackInfo y) => { return x.isNonGestureAbility.CompareTo(y.isNonGestureAbility); });

            for (int j = 0; j < attackAbilities.Length; j++)
            {
                AttackInfo info = attackAbilities[j];
                bool isAoe = info.Damages.Length > 1 && info.Damages[0].damageType == AttackDamage.DamageType.Damage && info.Damages[1].damageType == AttackDamage.DamageType.Shield;
                bool isDamage = info.Damages.Length > 0 && info.Damages[0].damageType == AttackDamage.DamageType.Damage;

                Sprite iconSprite;

                // These wizard ids get a fixed sprite for abilities whose first damage is Damage.
                if ((wizard.id == "o1160" || wizard.id == "o1314") && isDamage)
                {
                    iconSprite = meleeSprite;
                }
                else if (wizard.id == "o930" && isDamage)
                {
                    iconSprite = aoeSprite;
                }
                else if (wizard.id == "o862" && isDamage)
                {
                    iconSprite = projectileSprite;
                }
                else
                {
                    // A Damage ability followed by a Shield damage uses the DamageAOE icon.
                    // Otherwise the file is named after the first damage type. An ability with no
                    // damage entry gets no icon.
                    iconSprite = info.Damages.Length == 0 ? null : Resources.Load<Sprite>("UI/AbilityPanelIcons/action/" + (isAoe == false ? info.Damages[0].damageType.ToString() : "DamageAOE"));
                }

                // A Damage ability with isNonGestureAbility 0 always ends with the BasicDamage
                // icon, overriding even the id-specific choice above. The id-specific sprites
                // therefore survive only for abilities whose isNonGestureAbility is not 0.
                if (info.Damages.Length > 0 && info.Damages[0].damageType == AttackDamage.DamageType.Damage && info.isNonGestureAbility == 0)
                {
                    iconSprite = Resources.Load<Sprite>("UI/AbilityPanelIcons/action/BasicDamage");
                }

                // isAoe is reused here to mean blue frame: true for any trigger other than None
                // and AOE.
                isAoe = info.triggerType != AttackTrigger.TriggerType.None && info.triggerType != AttackTrigger.TriggerType.AOE;
                Sprite outlineSprite = isAoe == false ? GetRedBackgroud(info) : GetBlueBackgroud(info);

                // remainingCount starts at the ability's attackDuration. UpdateAbilitiesQueue may
                // then overwrite it from stored turn data.
                Ability ability = new Ability()
                {
                    abilityWizard = wizard,
                    abilityAttackInfo = info,
                    abilityIconSprite = iconSprite,
                    abilityOutlineSprite = outlineSprite,

                    remainingCount = info.attackDuration,
                };

                listAbilities.Add(ability);
            }

            if (listAbilities.Count > 0)
            {
                // Dictionary.Add throws on a repeated key, which the Clear at the top avoids
                // across calls.
                abilitiesDictionary.Add(wizard, listAbilities);
                
                // Initalize wizard ability durations
                if (selectedWizard != null)
                {
                    // Each ability passes through UpdateAbilitiesQueue, and every one of those
                    // calls also redraws the slots.
                    if (listAbilities != null && listAbilities.Count > 0)
                    {
                        for (int k = 0; k < listAbilities.Count; k++)
                        {
                            UpdateAbilitiesQueue(wizard, listAbilities[k].abilityAttackInfo, listAbilities[k].remainingCount);
                        }
                    }
                }

                // subscribe to event
                wizard.OnDeath += OnWizardDeath;
                // Stun start and end both redraw the slots, because UpdateAbilities skips stunned
                // wizards.
                wizard.TurnTimer.OnStuned += UpdateAbilities;
                wizard.TurnTimer.OnResumeStun += UpdateAbilities;
            }
        }
    }

    /// <summary>
    /// Unsubscribes the dead wizard and drops its abilities, redrawing only when it had an entry.
    /// Its abilityTurnDict entries are kept.
    /// </summary>
    void OnWizardDeath(WizardController wizard)
    {
        if (wizard != null)
        {
            wizard.OnDeath -= OnWizardDeath;
            wizard.TurnTimer.OnStuned -= UpdateAbilities;
            wizard.TurnTimer.OnResumeStun -= UpdateAbilities;

            if (abilitiesDictionary != null)
            {
                if (abilitiesDictionary.ContainsKey(wizard))
                {
                    abilitiesDictionary.Remove(wizard);
                    UpdateAbilities();
                }
            }

            if (trickManager != null)
            {
                trickManager.DisableTopHud();
            }
        }
    }

    /// <summary>
    /// Fills slots in dictionary order, skipping summons, stunned wizards and abilities with
    /// remainingUsage 0. With three wizards that each have two usable abilities, slots 0 to 2 get
    /// each wizard's first ability, and slots 3 and 4 are hidden.
    /// </summary>
    private void UpdateAbilities()
    {
        activeAbilities.Clear();

        int count = 0;

        if (!isGameOver)
        {
            int episodeIndex = SessionDb.DB.GetFinishedLevelsInEpisode(0);

            if (episodeIndex >= 0 && abilitiesDictionary != null && abilitiesDictionary.Count > 0)
            {
                foreach (var item in abilitiesDictionary)
                {
                    if (!item.Key.IsSummon && !item.Key.IsStunning)
                    {
                        if (item.Value != null && item.Value.Count > 0)
                        {
                            foreach (Ability ability in item.Value)
                            {
                                if (ability.abilityAttackInfo.remainingUsage != 0)
                                {
                                    if (count < Abilities.Length)
                                    {
                                        TrickItemUI trickItem = Abilities[count];
                                        trickItem.SetWizard(ability.abilityAttackInfo, ability.abilityWizard, ability.abilityIconSprite, ability.abilityOutlineSprite, ability.remainingCount);
                                        RectTransform rectTransform = trickItem.GetComponent<RectTransform>();
                                        rectTransform.anchoredPosition = Vector2.zero;
                                        activeAbilities.Add(trickItem);
                                        count++;
                                        // With more than one wizard, each wizard gets only its
                                        // first usable ability. A lone wizard can fill every slot.
                                        if (abilitiesDictionary.Count > 1)
                                        {
                                            // only eneble 1 ability
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        if (count >= Abilities.Length)
                        {
                            break;
                        }
                    }
                }
            }
        }

        // Slots past the last filled one move to y -250 and are disabled. After game over count
        // stays 0, so all five are hidden.
        for (int i = count; i < 5; i++)
        {
            TrickItemUI trickItem = Abilities[i];
            RectTransform rectTransform = trickItem.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(0, -250);
            trickItem.DisableItem();
            trickItem.IgnoreLayout(true);
        }
    }

    /// <summary>
    /// Recomputes one ability's remaining count from stored turn data, then redraws the slots. It
    /// does nothing for a wizard not in abilitiesDictionary. Gesture abilities (isNonGestureAbility
    /// 0) that already have a turn entry keep their values unchanged.
    /// </summary>
    public void UpdateAbilitiesQueue(WizardController wizard, AttackInfo attackInfo, int remainingCount)
    {
        if (wizard != null && abilitiesDictionary != null && abilitiesDictionary.ContainsKey(wizard))
        {
            List<Ability> listAbility = abilitiesDictionary[wizard];

            if (abilityTurnDict != null && abilityTurnDict.Count > 0)
            {
                if (abilityTurnDict.ContainsKey(wizard))
                {
                    List<AbilityTurnData> abilityTurns = abilityTurnDict[wizard];
                    if (abilityTurns != null && abilityTurns.Count > 0)
                    {
                        AbilityTurnData abilityTurn = abilityTurns.Find(obj => obj.abilityAttackInfo == attackInfo);

                        if (abilityTurn != null)
                        {
                            if (abilityTurn.abilityAttackInfo.isNonGestureAbility != 0)
                            {
                                Ability ability = listAbility.Find(obj => obj.abilityAttackInfo == attackInfo);
                                int index = listAbility.FindIndex(obj => obj.abilityAttackInfo == attackInfo);

                                // The old turn entry is removed before the new count is computed,
                                // so AddAbilityTurnData below leaves a single entry for this
                                // ability.
                                removeAbilityTurnData(wizard, attackInfo);

                                if (abilityTurn.abilityAttackInfo.isUsed == true)
                                {
                                    // A used ability whose stored count has reached attackDuration
                                    // is reset. For example, with duration 3, a count of 3 gives
                                    // remainingCount 0 and isUsed false, while a count of 1 keeps
                                    // isUsed and sets remainingCount to 1.
                                    if (abilityTurn.turnCount == attackInfo.attackDuration)
                                    {
                                        ability.abilityAttackInfo.isUsed = false;
                                        ability.remainingCount = 0;
                                    }
                                    else
                                    {
                                        ability.abilityAttackInfo.isUsed = true;
                                        ability.remainingCount = abilityTurn.turnCount;
                                    }
                                }
                                else
                                {
                                    ability.abilityAttackInfo.isUsed = false;
                                    ability.remainingCount = 0;
                                }

                                // Ability is a struct, so Find returned a copy, and the changed
                                // copy must be written back into the list.
                                listAbility[index] = ability;
                                AddAbilityTurnData(wizard, attackInfo, ability.remainingCount);
                        
                                abilitiesDictionary[wizard] = listAbility;
                            }
                        }
                        else
                        {
                            // An ability with no turn entry yet is recorded with a count of 0.
                            AddAbilityTurnData(wizard, attackInfo, 0);
                        }
                    }
                }
                else
                {
                    AddAbilityTurnData(wizard, attackInfo, 0);
                }
            }
            else
            {
                AddAbilityTurnData(wizard, attackInfo, 0);
            }

            UpdateAbilities();
        }
    }

    /// <summary>
    /// Appends a turn entry to the wizard's list, creating the list on the wizard's first entry. It
    /// does not check for an existing entry for the same ability.
    /// </summary>
    private void AddAbilityTurnData(WizardController wizard, AttackInfo attackInfo, int Count)
    {
        if (abilityTurnDict.Count <= 0)
        {
            AddTurnData(wizard, attackInfo, Count);
        }
        else
        {
            if (abilityTurnDict.ContainsKey(wizard))
            {
                List<AbilityTurnData> abilityTurns = abilityTurnDict[wizard];
                AbilityTurnData abilityTurn = new AbilityTurnData()
                {
                    abilityWizard = wizard,
                    abilityAttackInfo = attackInfo,
                    turnCount = Count
                };
                abilityTurns.Add(abilityTurn);
                
                abilityTurnDict[wizard] = abilityTurns;
            }
            else
            {
                AddTurnData(wizard, attackInfo, Count);
            }
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the wizard already has a list, so callers use this only after
    /// finding no key.
    /// </summary>
    private void AddTurnData(WizardController wizard, AttackInfo attackInfo, int Count)
    {
        List<AbilityTurnData> abilityTurns = new List<AbilityTurnData>();

        AbilityTurnData abilityTurn = new AbilityTurnData()
        {
            abilityWizard = wizard,
            abilityAttackInfo = attackInfo,
            turnCount = Count
        };
        
        abilityTurns.Add(abilityTurn);
        
        abilityTurnDict.Add(wizard, abilityTurns);
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException when the wizard has no list, so this is only reached
    /// after ContainsKey succeeded in UpdateAbilitiesQueue.
    /// </summary>
    private void removeAbilityTurnData(WizardController wizard, AttackInfo attackInfo)
    {
        if (abilityTurnDict != null && abilityTurnDict.Count > 0)
        {
            List<AbilityTurnData> abilityTurns = abilityTurnDict[wizard];
            if (abilityTurns != null)
            {
                AbilityTurnData abilityTurn = abilityTurns.Find(obj => obj.abilityAttackInfo == attackInfo);
                if (abilityTurn != null)
                {
                    abilityTurns.Remove(abilityTurn);
                }
                abilityTurnDict[wizard] = abilityTurns;
            }
        }
    }

    /// <summary>
    /// Receives turn data from slot items and from CombatAILevel2. Objects that are not
    /// AbilityTurnData are ignored. The incoming object itself is changed and stored. A wizard
    /// whose list exists but is empty gets nothing added.
    /// </summary>
    public void UpdateAbilityTurnCountData(System.Object obj)
    {
        AbilityTurnData abilityTurn = obj as AbilityTurnData;
        if (abilityTurn != null && abilityTurnDict != null)
        {
            if (abilityTurnDict.ContainsKey(abilityTurn.abilityWizard))
            {
                List<AbilityTurnData> abilityTurns = abilityTurnDict[abilityTurn.abilityWizard];
                if (abilityTurns != null && abilityTurns.Count > 0)
                {
                    AbilityTurnData abilityTurnData = abilityTurns.Find(ability => ability.abilityAttackInfo == abilityTurn.abilityAttackInfo);
                    AbilityTurnData ability = abilityTurn;
                    // The incoming entry's turn count is added to the stored one, and the incoming
                    // entry replaces it. Example: stored 2, incoming 1, stored result 3. If no
                    // entry for this ability exists, the incoming entry is added as it is.
                    ability.turnCount = ability.turnCount + (abilityTurnData != null ? abilityTurnData.turnCount : 0);
                    abilityTurns.Remove(abilityTurnData);
                    abilityTurns.Add(ability);

                    abilityTurnDict[abilityTurn.abilityWizard] = abilityTurns;
                }
            }
            else
            {
                List<AbilityTurnData> abilityTurns = new List<AbilityTurnData>();
                abilityTurns.Add(abilityTurn);
                abilityTurnDict.Add(abilityTurn.abilityWizard, abilityTurns);
            }
        }
    }

    /// <summary>
    /// These three static subscriptions are removed again in OnDisable, so a disabled HUD receives
    /// no turn data or selection events.
    /// </summary>
    private void OnEnable()
    {
        TrickItemUI.OnUpdateAbilityTurnData += UpdateAbilityTurnCountData;
        TouchController.OnCharacterSelected += UpdateEnemyCharacterDetails;
        CombatAILevel2.OnUpdateAbilityTurnDataAI += UpdateAbilityTurnCountData;
    }

    private void OnDisable()
    {
        TrickItemUI.OnUpdateAbilityTurnData -= UpdateAbilityTurnCountData;
        TouchController.OnCharacterSelected -= UpdateEnemyCharacterDetails;
        CombatAILevel2.OnUpdateAbilityTurnDataAI -= UpdateAbilityTurnCountData;
    }

    /// <summary>
    /// Shows the highlighted Left-team wizard on the left panel, plus the selected Right-team
    /// wizard on the right panel if there is one. It then re-enables the wave panel, ability bars
    /// and the tutorial-gated buttons. Treasure chests are never chosen.
    /// </summary>
    public void ShowCharacterDetails()
    {
        WizardController[] leftWizards = WizardController.FindAll(WizardController.Team.Both);

        leftWizards = Array.FindAll(leftWizards, (WizardController obj) => obj != null && obj.IsTreasureChest == false);

        WizardController ownedSelectedWiz = Array.Find(leftWizards, (WizardController obj) => obj != null && obj.isHighlighted);
        WizardController enemySelectedWiz = Array.Find(leftWizards, (WizardController obj) => obj != null && obj.isSelected);

        if (ownedSelectedWiz != null && ownedSelectedWiz.team == WizardController.Team.Left)
        {
            CharacterDetails heroDetails = new CharacterDetails();
            UpdateCharacterDetails(ownedSelectedWiz, ref heroDetails);

            leftCharacterDetails.GetComponent<DisplayCharacterDetails>().Init(heroDetails);
            leftCharacterDetails.SetActive(true);

            // Update enemy character details if any
            if (enemySelectedWiz != null && enemySelectedWiz.team == WizardController.Team.Right)
            {
                CharacterDetails enemyDetails = new CharacterDetails();
                UpdateCharacterDetails(enemySelectedWiz, ref enemyDetails);

                rightCharacterDetails.GetComponent<DisplayCharacterDetails>().Init(enemyDetails);
                rightCharacterDetails.SetActive(true);
            }

            // Enable remaining UI elements
            if (wavePanel != null && totalWaves > 1)
            {
                wavePanel.SetActive(true);
            }

            arenaManager.abilityBars.SetActive(true);

            if (SessionDb.DB.isHealTutorialDone)
            {
                arenaManager.animSpeedUpButton.gameObject.SetActive(true);
                arenaManager.ArenaGameUI.autoGame.SetActive(true);
            }
            else
            {
                arenaManager.animSpeedUpButton.gameObject.SetActive(false);
                arenaManager.ArenaGameUI.autoGame.SetActive(false);
            }

        }
    }

    public void UpdateEnemyCharacterDetails()
    {
        // The enemy panel is hidden first, so it stays hidden when no enemy is selected.
        rightCharacterDetails.SetActive(false);

        WizardController[] leftWizards = WizardController.FindAll(WizardController.Team.Both);

        leftWizards = Array.FindAll(leftWizards, (WizardController obj) => obj != null && obj.IsTreasureChest == false);

        WizardController enemySelectedWiz = Array.Find(leftWizards, (WizardController obj) => obj != null && obj.isSelected);
        
        // Update enemy character details if any
        if (enemySelectedWiz != null && enemySelectedWiz.team == WizardController.Team.Right)
        {
            CharacterDetails enemyDetails = new CharacterDetails();
            UpdateCharacterDetails(enemySelectedWiz, ref enemyDetails);

            rightCharacterDetails.GetComponent<DisplayCharacterDetails>().Init(enemyDetails);
            rightCharacterDetails.SetActive(true);
        }
    }

    /// <summary>
    /// Copies the wizard's type, health, cooldown, id, level and rank into the given details
    /// object. A null wizard or null details object leaves it unchanged.
    /// </summary>
    void UpdateCharacterDetails(WizardController wizard, ref CharacterDetails charDetails)
    {
        if (wizard != null && charDetails != null)
        {
            charDetails.characterType = wizard.characterType;

            charDetails.currentCoolDown = wizard.TurnTimer.CurrentTime;
            charDetails.currentHealth = wizard.health;
            charDetails.id = wizard.id;
            charDetails.totalCoolDown = wizard.TurnTimer.Timeout;
            charDetails.totalInitialHealth = wizard.initialHealth;

            charDetails.level = wizard.level;
            charDetails.rank = wizard.rank;
        }
    }

    /// <summary>
    /// Value type: copies taken from abilitiesDictionary lists must be written back for changes to
    /// persist.
    /// </summary>
    public struct Ability
    {
        public WizardController abilityWizard;
        public AttackInfo abilityAttackInfo;
        public Sprite abilityIconSprite;
        public Sprite abilityOutlineSprite;
        public int remainingCount;
    }
}

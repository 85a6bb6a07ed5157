/*
 * Tracks a player's progress through a sequence of main tutorial groups and a set of named dynamic
 * tutorials, both parsed from a bundled JSON resource, and records completion in a TutorialSession
 * taken from SessionDb. Step and group counters move forward through SetTutorialStepCompleted and
 * SetTutorialGroupCompleted, while GetStep and GetDynamicStepForName give UI code the step to show
 * in dialogues, popups and a pointing hand placed on the "HudCanvas" canvas. A shared sorted list
 * maps character, trick or tutorial-type keys to a gesture/trigger pair. The CheckAndSetUp methods
 * fill it before combat, and ShowTrickTutorial, ShowAbilityTutorial and IsGestureTutorialAvailable
 * read it to decide which gesture hint the ArenaManager shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

using DG.Tweening;

/// <summary>
/// Lazily created singleton. The constructor is private, so Instance is the normal way in, and the
/// public setter lets callers replace or clear the shared instance.
/// </summary>
public sealed class TutorialController{
		
	static TutorialController _tutorialController;

	public static TutorialController Instance{
		get	{
			// The first access runs the constructor, which loads and rewrites the tutorial file
			// and reads the session, so it does file work on whatever call touches Instance first.
			if (_tutorialController == null)	{
				_tutorialController = new TutorialController ();
			}
			return _tutorialController;
		}
		set	{
			_tutorialController = value;
		}
	}

    /// <summary>
    /// Animator trigger hashes are computed once per instance and used by OnCompleteHandMove, which
    /// avoids hashing strings on every hand animation.
    /// </summary>
    int tap = Animator.StringToHash("Tap");
    int moving = Animator.StringToHash("Moving");
    int movingNextSlot = Animator.StringToHash("MovingNextSlot");

    
    /// <summary>
    /// _currentGroup is 1-based, so group N is _tutorialList[N-1]. It can reach Count+1 once every
    /// main group is done. _currentStep is a 1-based index into that group's steps. Dynamic
    /// tutorials keep their own step counter so a dynamic tutorial does not disturb main-group
    /// progress.
    /// </summary>
    int _currentGroup = 1;
	int _currentStep = 1;
	int _currentDynamicTutorialStep = 1;

	/// <summary>
	/// The main list holds the first four JSON groups in order. The dynamic list holds the groups
	/// after the fifth, and they are looked up by tutorialName rather than by position.
	/// </summary>
	List<TutorialInfo> _tutorialList;
    List<TutorialInfo> _dynamicTutorialList;
    /// <summary>
    /// The panel is set through SetMainPanel and may be null, so every OnTutorialCompletion call
    /// checks it first.
    /// </summary>
    MainScreenScroll _mainScreenPanel;
    /// <summary>
    /// The arena manager is found lazily with FindObjectOfType and cached. It stays null outside a
    /// scene that contains one.
    /// </summary>
    ArenaManager arenaManager;
    /// <summary>
    /// While this is true, step and group completion act on the dynamic tutorial named by
    /// _dynamicTutorialName instead of the main groups.
    /// </summary>
    bool _isDynamicTutorialRunning = false;
	string _dynamicTutorialName = string.Empty;

	public bool IsDynamicTutorialRunning 
	{
		get 
		{
			return _isDynamicTutorialRunning;
		}
		set 
		{
			_isDynamicTutorialRunning = value;
		}
	}

	public string DynamicTutorialName
	{
		get 
		{
			return _dynamicTutorialName;
		}
		set 
		{
			_dynamicTutorialName = value;
		}
	}

	/// <summary>
	/// Session record where completion flags, counts and the last completed group are written.
	/// </summary>
	public TutorialSession sessionInfo;
	public bool isHandCreated;
	public bool isActiviAbilityTutorial;

	/// <summary>
	/// The tutorial data is loaded before the session is read. Resuming starts at the group after
	/// the last completed one: groupCompleted 2 gives _currentGroup 3, and -1 means none are done,
	/// so it stays at 1. The step always restarts at 1, so a group left partway through is replayed
	/// from its first step.
	/// </summary>
	private TutorialController()
	{
		_tutorialList = new List<TutorialInfo> ();
		_dynamicTutorialList = new List<TutorialInfo> ();
		ReadTutorialInfo ();
		sessionInfo = SessionDb.DB.GetTutorialSession();
		if (sessionInfo.groupCompleted != -1) {
			_currentGroup = sessionInfo.groupCompleted + 1;
		}
	}

	/// <summary>
	/// Only the static reference is cleared. The next Instance access builds a fresh controller
	/// that re-reads the JSON and the session.
	/// </summary>
	public void Destroy(){
		_tutorialController = null;
	}

	~TutorialController(){
		_tutorialList = null;
        _dynamicTutorialList = null;
    }

	public int GetTutorialCurrentGroup(){
		return _currentGroup;
	}

	/// <summary>
	/// While a dynamic tutorial runs, callers get its step counter. Otherwise they get the
	/// main-group step.
	/// </summary>
	public int GetTutorialCurrentStep(){
        if (_isDynamicTutorialRunning)
		{
			return _currentDynamicTutorialStep;
		}
		return _currentStep;
	}

	/// <summary>
	/// Both step counters go back to 1. The group index and the running flag are left unchanged.
	/// </summary>
	public void ResetCurrentTutorial()
	{
		_currentStep = 1;
		_currentDynamicTutorialStep = 1;
	}

    /// <summary>
    /// Finishes the current group (or dynamic tutorial) at once, whatever step it is on. It does
    /// the same bookkeeping that SetTutorialStepCompleted does after a group's last step, but
    /// without firing analytics.
    /// </summary>
    public void SetTutorialGroupCompleted() {

        // After the last main group, _currentGroup is Count+1, so the bounds check yields null
        // instead of indexing past the end.
        var group = (_currentGroup <= _tutorialList.Count) ? _tutorialList[_currentGroup - 1] : null;

        // The main group only advances when no dynamic tutorial is running. A running dynamic
        // tutorial always takes the else branch.
        if ((group != null) && !_isDynamicTutorialRunning)
        {
            _currentStep = 1;

            // The group number is recorded before incrementing, so a rebuilt controller resumes at
            // the following group.
            sessionInfo.groupCompleted = _currentGroup;
            _currentGroup++;

            // With four main groups, finishing group 4 makes _currentGroup 5, which is greater
            // than 4, so the whole main tutorial is flagged complete.
            if (_currentGroup > _tutorialList.Count)
            {
                sessionInfo.IsTutorialCompleted = true;
                if (_mainScreenPanel != null)
                {
                    _mainScreenPanel.OnTutorialCompletion(true);
                }
            }
        }
        else if (_isDynamicTutorialRunning) {
            // If no dynamic tutorial has this name, nothing changes and the running flag stays
            // true.
            group = _dynamicTutorialList.Find( obj => obj.tutorialName == _dynamicTutorialName );
            if (group != null)
            {
                _currentDynamicTutorialStep = 1;
                // Maps the tutorial name to its session flag. Names without a case still end the
                // tutorial below. CharacterDrag only bumps a counter, so it sets no completion
                // flag. The same mapping appears in SetTutorialStepCompleted, and a new dynamic
                // tutorial needs a case in both places.
                switch (_dynamicTutorialName)
                {
                    case "BattleReward":
                        sessionInfo.isBattleRewardTutorialCompleted = true;
                        break;
                    case "DiceReward":
                        sessionInfo.isDiceTutorialCompleted = true;
                        if (_mainScreenPanel != null)
                        {
                            _mainScreenPanel.OnTutorialCompletion(true);
                        }
                        break;
                    case "LevelUp":
                        sessionInfo.isLevelUpTutorialCompleted = true;
                        break;
                    case "CharacterUpgrade":
                        sessionInfo.isCharacterUpgradeTutorialCompleted = true;
                        sessionInfo.characterUpgradeTutorialCount++;
                        sessionInfo.isCharacterGalleryTutorialCompleted = true;
                        break;
                    case "CharacterRankUp":
                        sessionInfo.isCharacterRankUpTutorialCompleted = true;
                        break;
                    case "PVP":
                        sessionInfo.isPvpTutorialCompleted = true;
                        break;
                    case "SpinWheel":
                        sessionInfo.isSpinWheelTutorialCompleted = true;
                        break;
                    case "HardModeEnable":
                        sessionInfo.isHardModeTutorialCompleted = true;
                        break;
                    case "Artifacts":
                        sessionInfo.isArtifactTutorialCompleted = true;
                        break;
					case "CharacterDrag":
						sessionInfo.characterTutorialCount++;
						break;
					case "DailyBonus":
						sessionInfo.isDailyRewardsTutorialCompleted = true;
						break;
					case "DailyQuest":
						sessionInfo.isDailyQuestTutorialCompleted = true;
						break;
                }

                // Clearing the running state sends later step and group calls back to the main
                // groups.
                _isDynamicTutorialRunning = false;
                _dynamicTutorialName = string.Empty;
                if (_mainScreenPanel != null)
                {
                    _mainScreenPanel.OnTutorialCompletion(true);
                }
            }
        }

    }
	

	/// <summary>
	/// Advances one step of the main group or the running dynamic tutorial. The optional id is only
	/// sent as an analytics parameter.
	/// </summary>
	public void SetTutorialStepCompleted(string DefaultHeroSelectionId = null)
	{
        var group = (_currentGroup <= _tutorialList.Count) ? _tutorialList[_currentGroup - 1] : null;

        if (group != null && !_isDynamicTutorialRunning) 
		{
			// The counter moves before analytics, so the step just finished sits at index
			// _currentStep-2. Finishing step 1 makes _currentStep 2, and the event uses
			// tutorialSteps[0].
			_currentStep++;
			//Analytics
			var parameters = new Dictionary<string, object>();
			// The bucket values and the character id are only attached when user info is loaded.
			// Otherwise the event fires with an empty parameter set.
			if (SessionDb.DB != null && SessionDb.DB.userInfo != null) {
				if (DefaultHeroSelectionId != null)
				{
					parameters.Add("CharacterId",DefaultHeroSelectionId);
				}
				parameters.Add("bucketName",SessionDb.DB.userInfo.bucketName);
				parameters.Add("bucketCode",SessionDb.DB.userInfo.bucketCode);

			}
			// The event name ends with the TutorialID enum name of the finished step.
			AnalyticsManager.FireAnalyticsEvent("Tutorial_Step_"+group.tutorialSteps[_currentStep-2].id,parameters);

            // Once the counter passes the group's step count, the group rolls over exactly as in
            // SetTutorialGroupCompleted.
            if (_currentStep > group.tutorialSteps.Count) {
                _currentStep = 1;

                sessionInfo.groupCompleted = _currentGroup;
                _currentGroup++;

                if (_currentGroup > _tutorialList.Count)
                {
                    sessionInfo.IsTutorialCompleted = true;
                    if(_mainScreenPanel != null)
                    {
                        _mainScreenPanel.OnTutorialCompletion(true);
                    }
                }
            }
        
		}
        else if (_isDynamicTutorialRunning)
        {
            // The dynamic counter moves even if the named tutorial is not found below.
            _currentDynamicTutorialStep++;

            group = _dynamicTutorialList.Find(obj => obj.tutorialName == _dynamicTutorialName);
            if (group != null)
            {
                // In the dynamic branch, analytics fire only when the last step finishes, not for
                // intermediate steps.
                if (_currentDynamicTutorialStep > group.tutorialSteps.Count)
                {
					//Analytics
					if (group.tutorialSteps.Count > _currentDynamicTutorialStep - 2) {
						// When the counter is Count+1, the index Count-1 is the last step, so the
						// guard above holds on this path.
						var parameters = new Dictionary<string, object>();
						if (SessionDb.DB != null && SessionDb.DB.userInfo != null) {
							parameters.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
							parameters.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
						}
						AnalyticsManager.FireAnalyticsEvent ("Tutorial_Step_" + group.tutorialSteps [_currentDynamicTutorialStep - 2].id, parameters);
					}


                    // The counter is reset before the session flags are set, so the next dynamic
                    // tutorial starts at step 1.
                    _currentDynamicTutorialStep = 1;
                    switch (_dynamicTutorialName)
                    {
                        case "BattleReward":
                            sessionInfo.isBattleRewardTutorialCompleted = true;
                            break;
                        case "DiceReward":
                            sessionInfo.isDiceTutorialCompleted = true;
                            if (_mainScreenPanel != null)
                            {
                                _mainScreenPanel.OnTutorialCompletion(true);
                            }
                            break;
                        case "LevelUp":
                            sessionInfo.isLevelUpTutorialCompleted = true;
                            break;
						case "CharacterUpgrade":
							sessionInfo.isCharacterUpgradeTutorialCompleted = true;
							sessionInfo.characterUpgradeTutorialCount++;
							sessionInfo.isCharacterGalleryTutorialCompleted = true;
                            break;
                        case "CharacterRankUp":
                            sessionInfo.isCharacterRankUpTutorialCompleted = true;
                            break;
                        case "PVP":
                            sessionInfo.isPvpTutorialCompleted = true;
                            break;
                        case "SpinWheel":
                            sessionInfo.isSpinWheelTutorialCompleted = true;
                            break;
					case "CharacterDrag":
						sessionInfo.characterTutorialCount++;
						break;
					case "Artifacts":
						sessionInfo.isArtifactTutorialCompleted = true;
						break;
                        case "HardModeEnable":
                            sessionInfo.isHardModeTutorialCompleted = true;
                            break;
                        case "DailyBonus":
                            sessionInfo.isDailyRewardsTutorialCompleted = true;
                            break;
                        case "DailyQuest":
                            sessionInfo.isDailyQuestTutorialCompleted = true;
                            break;
                    }

                    // Ending the dynamic tutorial hands control back to the main groups and tells
                    // the panel it finished.
                    _isDynamicTutorialRunning = false;
                    _dynamicTutorialName = string.Empty;
                    if (_mainScreenPanel != null)
                    {
                        _mainScreenPanel.OnTutorialCompletion(true);
                    }
                }
                else if (_dynamicTutorialName == "PVP")
                {
                    if (_mainScreenPanel != null)
                    {
                        _mainScreenPanel.ShowPVPHand();
                    }
                } 
            }
        }
    }

    public void SetMainPanel(MainScreenScroll scroll)
    {
        _mainScreenPanel = scroll;
    }

	/// <summary>
	/// There is no bounds check, so this is only valid while the main tutorial is unfinished and
	/// _currentStep is within the current group.
	/// </summary>
	public TutorialStep GetStep()
	{
		TutorialInfo group = _tutorialList [_currentGroup - 1];
		return group.tutorialSteps [_currentStep-1];
	}

    /// <summary>
    /// Returns null when the name is unknown, because the lookup result is null and the exception
    /// is caught. It also returns null when the dynamic step counter is past that tutorial's steps.
    /// </summary>
    public TutorialStep GetDynamicStepForName(string name)
    {
        try
        {
            TutorialInfo group = _dynamicTutorialList.Find(obj => obj.tutorialName == name);
            return group.tutorialSteps[_currentDynamicTutorialStep - 1];
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Keys are character codes, trick or attack ids, or tutorial-type names, and values are boxed
    /// gesture/trigger pairs. SortedList keeps keys ordered, so the index loops in the Show methods
    /// visit them by key order rather than insertion order. Add throws on a duplicate key, which is
    /// why most adds check Contains first.
    /// </summary>
    private SortedList list = new SortedList();

    /// <summary>
    /// Rebuilds the list from scratch for the given characters, recording at most one learnable
    /// gesture per character code. Any trick entries are cleared too, so CheckAndSetUpTrickGesture
    /// has to run after this to keep them.
    /// </summary>
    public void CheckAndSetUpGestureList(string[] wizardCodes)
    {

        list.Clear();
        for (int i = 0; i < wizardCodes.Length; i++)
        {
            int len = 0;
            CharacterInfo wizardInfo = null;
            AttackInfo[] wizardAttacks;  
            
            // During the first two groups, or in direct combat, the base character definitions
            // from GameDb are used. Otherwise the player's own copies from SessionDb are used.
            if (_currentGroup < 3 || GameManager.Instance.CombatType == CombatGamePlayType.DirectCombat)
            {
                wizardInfo = GameDb.DB.GetCharacterById(wizardCodes[i]);
                wizardAttacks = wizardInfo.GetAttackInfo(WizardController.Team.Left);
            }
            else
            {
                wizardInfo = SessionDb.DB.GetCharacterById(wizardCodes[i]);
                wizardAttacks = wizardInfo.GetAttackInfo(WizardController.Team.Left);

                // All the check related to Active Ability Tutorial
                if (SessionDb.DB.currentEpisodeCode == "o962")
                {
                    // Only for that episode, a character whose ability tutorial exists and is not
                    // yet marked done gets the gesture of the attack at its current rank, added
                    // before its ordinary attacks are examined.
                    AbilityTutorial abilityTutorial = wizardInfo.GetAbilityTutorial();

                    // Have to show Active Ability Tutorial
                    if (abilityTutorial != null && !abilityTutorial.value)
                    {
                        GestureRecognizer.GestureType gestureType;
                        AttackTrigger.TriggerType triggerType;

                            AttackInfo attackInfo = wizardInfo.GetLevelAttackInfo(wizardInfo.rank);

                            if (attackInfo != null && attackInfo.isNonGestureAbility == 0)
                            {
                                //Active ability
                                attackInfo.GetGestureTypeBasedOnInfo(out triggerType, out gestureType);
                                var attackTupple = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(gestureType, triggerType);

                                if (!sessionInfo.CanLearnGesture(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.Characters))
                                {
                                    sessionInfo.DecreaseCountForGesture(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.Characters);
                                }

                                list.Add(wizardCodes[i], attackTupple);
                            }
                    }
                }
            }


            // Abilities with a non-zero isNonGestureAbility are dropped, leaving only attacks
            // performed by gesture.
            wizardAttacks = Array.FindAll(wizardAttacks, a => a.isNonGestureAbility == 0);
            

            len = wizardAttacks.Length;
            for (int j = 0; j < len; j++)
            {
                GestureRecognizer.GestureType gestureType;
                AttackTrigger.TriggerType triggerType;

                // Get gesture info.
                wizardAttacks[j].GetGestureTypeBasedOnInfo(out triggerType, out gestureType);

                if (sessionInfo.CanLearnGesture(gestureType, triggerType, TutorialSession.TutorialType.Characters))
                {
                    var attackTupple = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(gestureType, triggerType);
                    // The first attack whose gesture can still be learned claims the character's
                    // entry, and later attacks for the same character are skipped.
                    if (!list.Contains(wizardCodes[i]))
                    {
                        list.Add(wizardCodes[i], attackTupple);
                    }
                }
            }
        }

    }



    /// <summary>
    /// Adds entries without clearing the list, in three passes. The first covers owned tricks with
    /// a positive count (Tricks), the second the tricks carried by each selected hero
    /// (CharacterTricks), and the third the non-gesture abilities of each selected hero
    /// (ActiveAbilites). Every entry uses DragStart with the item's own trigger type.
    /// </summary>
    public void CheckAndSetUpTrickGesture(AbilitiesModel[] trickCodes)
    {
        var alltricks = SessionDb.DB.GetAllTricks();
        trickCodes = null;
        trickCodes = (TrickInfo[])Array.FindAll(alltricks, t => (t != null && !string.IsNullOrEmpty(t.id) && t.count > 0)).Clone();

        int len = trickCodes.Length;

        for (int i = 0; i < len; i++)
        {
            if (trickCodes[i] != null)
            {
                GestureRecognizer.GestureType type = GestureRecognizer.GestureType.DragStart;
                AttackTrigger.TriggerType triggerType = trickCodes[i].triggerType;

                TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.Tricks;

                // An item is skipped when the list already has an entry keyed by this tutorial
                // type's name whose pair matches.
                if (!Instance.IsGestureTutorialAvailable(type, triggerType, tutorialType))
                {
                    if (sessionInfo.CanLearnGesture(type, triggerType, tutorialType))
                    {
                        var attackTupple = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(type, triggerType);
                        if (!list.Contains(trickCodes[i].id))
                        {
                            list.Add(trickCodes[i].id, attackTupple);
                        }
                    }
                }
            }
        }

        
        int trickLen = SessionDb.DB.SelectedHeroesCodes.Length;

        for (int j = 0; j < trickLen; j++)
        {
            CharacterInfo wizardInfo = SessionDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[j]);

            // Falls back to GameDb when the selected hero is not in the player's session data.
            if (wizardInfo == null)
            {
                // If the session db info characters are not there in play then we are using game db characcters in play.
                wizardInfo = GameDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[j]);
            }

            trickCodes = Array.FindAll (wizardInfo.tricks, t => (t != null && !string.IsNullOrEmpty(t.id)));
            if (trickCodes.Length > 0)
            {
                int len1 = trickCodes.Length;
                for (int i = 0; i < len1; i++)
                {
                    if (trickCodes[i] != null)
                    {
                        GestureRecognizer.GestureType type = GestureRecognizer.GestureType.DragStart;
                        AttackTrigger.TriggerType triggerType = trickCodes[i].triggerType;

                        TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.CharacterTricks;

                        if (!Instance.IsGestureTutorialAvailable(type, triggerType, tutorialType))
                        {
                            if (sessionInfo.CanLearnGesture(type, triggerType, tutorialType))
                            {
                                var attackTupple = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(type, triggerType);
                                if (!list.Contains(trickCodes[i].id))
                                {
                                    list.Add(trickCodes[i].id, attackTupple);
                                }
                            }
                        }
                    }
                }
            }
        }


        int activeAbilityLen = SessionDb.DB.SelectedHeroesCodes.Length;

        for (int i = 0; i < activeAbilityLen; i++)
        {
            CharacterInfo wizardInfo = SessionDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[i]);

            if (wizardInfo == null)
            {
                wizardInfo = GameDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[i]);
            }

            AttackInfo[] wizardAttacks = wizardInfo.GetAttackInfo(wizardInfo.rank);

            trickCodes = Array.FindAll(wizardAttacks, a => a != null && !String.IsNullOrEmpty(a.id) && a.isNonGestureAbility > 0);

            // Counts the hero's other attacks. With three attacks of which one is a non-gesture
            // ability, normalAttackCount is 2.
            int normalAttackCount = wizardAttacks.Length - trickCodes.Length;
            

            if (trickCodes.Length > 0)
            {
                int len1 = trickCodes.Length;
                for (int j = 0; j < len1; j++)
                {
                    if (trickCodes[j] != null)
                    {
                        GestureRecognizer.GestureType type = GestureRecognizer.GestureType.DragStart;
                        AttackTrigger.TriggerType triggerType = trickCodes[j].triggerType;

                        TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.ActiveAbilites;


                        if (!Instance.IsGestureTutorialAvailable(type, triggerType, tutorialType))
                        {
                            if (sessionInfo.CanLearnGesture(type, triggerType, tutorialType))
                            {
                                var attackTupple = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(GestureRecognizer.GestureType.DragStart, triggerType);
                                // Active abilities are only offered when the feature is enabled,
                                // or when the hero has no other attacks to teach.
                                if (Utility.IsActiveAbilityTutorialEnabled() || (normalAttackCount == 0))
                                {
                                    if (!list.Contains(trickCodes[j].id))
                                    {
                                        list.Add(trickCodes[j].id, attackTupple);
                                    }
                                }
                            }
                        }


                    }
                }
            }
        }
    }

    /// <summary>
    /// Registers a Click/None entry under the tutorial type's name when that tutorial can still be
    /// learned. It returns true in that case even if the entry already existed.
    /// </summary>
    public bool CheckTutorial(TutorialSession.TutorialType tutorialType)
    {
        GestureRecognizer.GestureType type = GestureRecognizer.GestureType.Click;
        AttackTrigger.TriggerType triggerType = AttackTrigger.TriggerType.None;

        if (sessionInfo.CanLearnGesture(type, triggerType, tutorialType))
        {
            var attackTupple = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(type, triggerType);
            if (!list.Contains(tutorialType.ToString()))
            {
                list.Add(tutorialType.ToString(), attackTupple);
            }

            return true;
        }

        return false;
    }
		
	/// <summary>
	/// Returns true only when an entry keyed by the tutorial type's name exists and its stored pair
	/// equals the given gesture and trigger. For Characters and Chest, the pair is read from the
	/// wizard's id key, so a wizard must be passed for those types.
	/// </summary>
	public bool IsGestureTutorialAvailable(GestureRecognizer.GestureType type, AttackTrigger.TriggerType triggerType, TutorialSession.TutorialType tutorialType, WizardController wizard = null)
    {

        if (list.Contains(tutorialType.ToString()))
        {
            KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> attackTupple;
            if (tutorialType == TutorialSession.TutorialType.Characters || tutorialType == TutorialSession.TutorialType.Chest)
            {
                attackTupple = (KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>)list[wizard.id];
            }
            else
            {
                attackTupple = (KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>)list[tutorialType.ToString()];
            }

            if (attackTupple.Key == type && attackTupple.Value == triggerType)
            {
                return true;
            }
        }
        return false;
    }
	/// <summary>
	/// When the arena allows it, shows the auto-gestured-attack hint and, five seconds later,
	/// closes it and counts it as seen. This only happens if the same hint is still the active
	/// gesture tutorial, so a hint replaced or dismissed in between is left alone.
	/// </summary>
	public void CheckAndShowAutoGesturedAttackTutorial(WizardController wizard)
    {
        if (arenaManager == null)
        {
            arenaManager = UnityEngine.Object.FindObjectOfType<ArenaManager>();
        }

        if (arenaManager == null)
        {
            return;
        }

		if(arenaManager.isAutoGesturedAttackTutorialAvailable())
        {
			var sequence = DOTween.Sequence();
			sequence.AppendInterval(5f);
			// Independent update lets the five-second wait run in real time, even when
			// Time.timeScale is zero.
			sequence.SetUpdate(true);
			sequence.Play();
			sequence.OnStart(() =>
				{
					arenaManager.isGestureTutorial = true;
					arenaManager.helpScreenUI.OnShowHintPopUp(wizard, TutorialSession.TutorialType.AutoGesturedAttack, GestureRecognizer.GestureType.None);
					arenaManager.tutorialEmptyScreen.SetActive(false);
					arenaManager.currentTutorialType = TutorialSession.TutorialType.AutoGesturedAttack;
				});
			sequence.OnComplete( () =>
				{
					if(arenaManager.isGestureTutorial && arenaManager.currentTutorialType == TutorialSession.TutorialType.AutoGesturedAttack)
					{
						arenaManager.isGestureTutorial = false;
                    
						// The view is counted under Click/None for this tutorial type, the same
						// pair that CheckTutorial registers.
						Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, arenaManager.currentTutorialType);
						arenaManager.tutorialEmptyScreen.SetActive(false);
						arenaManager.ResetTutorial(false);
					}
				});
        }
    }

    
	public void WizardGotSelected(WizardController wizard)
	{
	}

    public void ShowTutorial()
    {
        if (arenaManager == null)
        {
            arenaManager = UnityEngine.Object.FindObjectOfType<ArenaManager>();
        }

        if ((arenaManager != null) && (!arenaManager.isGestureTutorial))
        {
        }
    }
	
	private bool isATrickUsed = false;
	/// <summary>
	/// Shows at most one trick hint for the selected wizard and returns whether one was chosen. It
	/// returns false when tricks are limited, when no attack moves remain, or when the list is
	/// empty.
	/// </summary>
	public bool ShowTrickTutorial(){
		
		if(arenaManager != null && arenaManager.tricksManager != null && arenaManager.tricksManager.istrickLimited)
		{
				return false;
		}
	
		if (CalculateWinStars.ATTACK_MOVES < 1)
		{
			return false;
		}
				
		if (arenaManager == null)
		{
			arenaManager = UnityEngine.Object.FindObjectOfType<ArenaManager>();
		}
		
		string trickCode = string.Empty;
		
		if(list.Count==0)
		{
			return false;
		}		
			
		int i =0;
		
		// First pass: the selected wizard's own tricks are checked in the list's key order, and
		// the first learnable one gets a CharacterTricks hint.
		TrickInfo[] charTricks = System.Array.FindAll(arenaManager.TurnHadler.selectedWizard.tricks, t => (t != null && !string.IsNullOrEmpty(t.id)));

		for(i=0;i<list.Count;i++){
			trickCode = list.GetKey(i) as string;

			if(charTricks != null && charTricks.Length > 0 && System.Array.Find(charTricks, t1 => t1.id == trickCode) != null)
			{
				KeyValuePair<GestureRecognizer.GestureType,AttackTrigger.TriggerType> attackTupple = (KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>)list[trickCode];
				
				if((arenaManager != null) && (!arenaManager.isGestureTutorial) && sessionInfo.CanLearnGesture(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.CharacterTricks))
				{
					arenaManager.ShowHelp(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.CharacterTricks,false,true);
					return true;
				}
			}
			
		}
		
        // Second pass: tricks picked in the tricks manager are checked the same way as Tricks
        // hints.
        charTricks = Array.FindAll(arenaManager.tricksManager.selectedTricksData, t => (t != null && !string.IsNullOrEmpty(t.id)));

        for (i = 0; i < list.Count; i++)
        {
            trickCode = list.GetKey(i) as string;

            if (charTricks != null && charTricks.Length > 0 && Array.Find(charTricks, t1 => t1.id == trickCode) != null)
            {
                KeyValuePair<GestureRecognizer.GestureType,AttackTrigger.TriggerType> attackTupple = (KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>)list[trickCode];

				if ((arenaManager != null) && (!arenaManager.isGestureTutorial) && sessionInfo.CanLearnGesture(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.Tricks))
                {
                    TrickItemUI trickItem = arenaManager.tricksManager.GetTrickItem(attackTupple.Value);

                    // The help only appears when the trick has uses left, but the method returns
                    // true as soon as a learnable match is found.
                    if (trickItem.trickData.count > 0)
                    {
                        arenaManager.ShowHelp(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.Tricks, false, true);
                    }
                    return true;
                }
            }
        }
		return false;
	}
	
	/// <summary>
	/// Shows an active-ability hint when a listed ability is usable now. Usable means its bars are
	/// visible, no gesture tutorial is running, the selected wizard is ready to attack, and some
	/// ability is affordable, still has uses and differs from the last one used.
	/// </summary>
	public bool ShowAbilityTutorial(string id, int rank){

		string trickCode = string.Empty;

		if(list.Count==0)
		{
			return false;
		}		

        if (arenaManager == null)
        {
            arenaManager = UnityEngine.Object.FindObjectOfType<ArenaManager>();
        }

        if (arenaManager == null)
        {
            return false;
        }

        List<AttackInfo> activeAbilites = new List<AttackInfo>();

        foreach (TrickItemUI item in arenaManager.ArenaGameUI.activeAbilities)
        {
            AttackInfo attackData = item.trickData as AttackInfo;
            // An ability counts when it has turns or uses left and the current mojo covers its
            // mana cost. With 3 mojo, an ability needing 4 is excluded.
            if (attackData != null && (attackData.NoOfTurns != 0 || attackData.remainingUsage != 0) && arenaManager.heroMojoCounter >= attackData.manaNeededToPerform)
            {
                activeAbilites.Add(attackData);
            }
        }

        AttackInfo[] wizardAttacks = (AttackInfo[])activeAbilites.ToArray();

        wizardAttacks = Array.FindAll(wizardAttacks, a => a.isNonGestureAbility > 0);

        int i = 0;
        
        for(i=0;i<list.Count;i++){
            trickCode = (list.GetKey(i) as string);
			
			if(Array.Find(wizardAttacks,t1 => t1.id == trickCode) != null)
			{
				KeyValuePair<GestureRecognizer.GestureType,AttackTrigger.TriggerType> attackTupple = (KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>)list[trickCode];
				
				if(arenaManager == null)
				{
					arenaManager = UnityEngine.Object.FindObjectOfType<ArenaManager>();
				}

                    if ((arenaManager != null) && arenaManager.abilityBars.activeInHierarchy && (!arenaManager.isGestureTutorial) && sessionInfo.CanLearnGesture(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.ActiveAbilites))
                    {
                        foreach (TrickItemUI item in arenaManager.ArenaGameUI.activeAbilities)
                        {
                            AttackInfo attackInfo = item.trickData as AttackInfo;

                            if ((attackInfo != null) && (arenaManager.heroMojoCounter >= attackInfo.manaNeededToPerform) && attackInfo.remainingUsage != 0
                                && arenaManager.TurnHadler.selectedWizard.AttackReady
                                && attackInfo != Globals.Instance.lastAttackInfo)
                            {
                                // Any running tutorial is reset before the new hint is shown.
                                arenaManager.ResetTutorial(true);
                                arenaManager.ShowHelp(attackTupple.Key, attackTupple.Value, TutorialSession.TutorialType.ActiveAbilites, false, true);
                                return true;
                            }
                        }
                    }
			}		
		}

        return false;
	}

	/// <summary>
	/// Picks a strategy hint for a left-team wizard from its GameDb attacks. Each break only leaves
	/// the inner damage loop, so later attacks can overwrite the choice. If attack 1 heals and
	/// attack 2 taunts, the result is TapForTaunt, and an attack with neither keeps the earlier
	/// value.
	/// </summary>
	void ShowStrtegy(WizardController wizard){
		if (wizard.team == WizardController.Team.Left) {
			StrategyHintHandler.StrategyHintType hintType = StrategyHintHandler.StrategyHintType.None;
			if(GameDb.DB.GetCharacterById(wizard.id) == null) return;
			AttackInfo[] attackInfo = GameDb.DB.GetCharacterById(wizard.id).GetAttackInfo (WizardController.Team.Left);
			
			int len = attackInfo.Length;

			for (int i=0; i < len; i++) {
				AttackDamage[] damages = attackInfo[i].Damages;
				for (int j = 0; j < damages.Length; j++){
					if (damages[j].damageType == AttackDamage.DamageType.Shield || damages[j].damageType == AttackDamage.DamageType.Resistance || damages[j].damageType == AttackDamage.DamageType.Heal){
						hintType = StrategyHintHandler.StrategyHintType.DrawCicleForShieldOrHeal;
						break;
					}
					if (damages[j].damageType == AttackDamage.DamageType.Taunt){
						hintType = StrategyHintHandler.StrategyHintType.TapForTaunt;
						break;
					}
				}
			}
			
			wizard.arenaManager.strategyHintHandler.ShowStrategyHelp (hintType);
		}
	}

	/// <summary>
	/// Instantiates the gameplay hint prefab under HudCanvas without keeping world position, so it
	/// uses the prefab's own layout. All flags and timings are passed straight to HintPopUp.Show. A
	/// GameObject named HudCanvas must exist.
	/// </summary>
	public HintPopUp ShowTutorialPopUp (HintPopUpType popUpType, string description, bool changeScene = false, bool needToTriggerNext = false, bool needToCompleteBefore = true,bool noStepCompletion = false,bool dontBringUp = false, float hideAfterSecs = 0, float showAfterSecs = 0) {
		GameObject hintPopUp = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/UI/Tutorial/GamePlayHintPopUp"));
		Canvas parentCanvas = GameObject.Find ("HudCanvas").GetComponent<Canvas> ();
		hintPopUp.transform.SetParent(parentCanvas.transform,false);
		HintPopUp popUpComp = hintPopUp.GetComponent (typeof(HintPopUp)) as HintPopUp;
		popUpComp.Show(popUpType, description, changeScene, needToTriggerNext, needToCompleteBefore,noStepCompletion,dontBringUp,hideAfterSecs,showAfterSecs);
		return popUpComp;
	}

	/// <summary>
	/// Builds a one-off step whose text comes from the localisation key, with a fixed position and
	/// a normal expression, and shows it in the tutorial dialogue prefab.
	/// </summary>
	public void ShowDynamicTutorialDialogue(string description, string localisationKey)
    {
		GameObject tutDialogueObj = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialDialogueView1"));
		Canvas parentCanvas = GameObject.Find ("HudCanvas").GetComponent<Canvas> ();
		tutDialogueObj.transform.SetParent(parentCanvas.transform,false);
		TutorialStep stepInfo = new TutorialStep();
		stepInfo.description = LocalizationManager.Instance.GetText(localisationKey);
        stepInfo.position = "30,0";
        stepInfo.localizationKey = localisationKey;
        stepInfo.expression = DialogueData.CharacterExpression.Normal;
		tutDialogueObj.transform.GetComponent<TutorialDialogueView> ().SetData (stepInfo, false, false,false,true,false);
	}

	/// <summary>
	/// Unlike the dynamic dialogue, this one is moved to the last sibling so it draws above the
	/// other HudCanvas children.
	/// </summary>
	public GameObject ShowTutorialDialogue (TutorialStep stepInfo, bool changeScene = false, bool needToTriggerNext = false, bool needToCompleteBefore = false,bool noStepCompletion = false,bool dontBringUp = false) {
		GameObject tutDialogueObj = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialDialogueView1"));
		Canvas parentCanvas = GameObject.Find ("HudCanvas").GetComponent<Canvas> ();
		tutDialogueObj.transform.SetParent(parentCanvas.transform,false);
		tutDialogueObj.transform.SetAsLastSibling();
		tutDialogueObj.transform.GetComponent<TutorialDialogueView> ().SetData (stepInfo, changeScene, needToTriggerNext,needToCompleteBefore,noStepCompletion,dontBringUp);
		return tutDialogueObj;
	}

	/// <summary>
	/// Only one hand is meant to be visible. Any object tagged TutorialHand is destroyed first,
	/// then the shared hand from Globals is reused or the prefab is instantiated. It is placed
	/// under HudCanvas on top and started at (-954, 500).
	/// </summary>
	public GameObject ShowUIHand(Vector2 posiion, HandAnimatorTrigger triggerType, bool showText = true, bool moveHand = false)
	{
        moveHand = false;      
		RemoveUIHand ();

		GameObject hand = Globals.Instance.tutorialHandObject;
		
		if(hand == null)
		hand = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand"));
		hand.SetActive (true);
		Canvas parentCanvas = GameObject.Find ("HudCanvas").GetComponent<Canvas> ();
		hand.transform.SetParent(parentCanvas.transform,false);
		hand.transform.SetAsLastSibling();
		hand.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-954f,500f);
		// The Tap and Drag labels are only switched off here and are never switched back on.
		if(!showText){
			hand.transform.Find("Parent/Tap/Text").gameObject.SetActive(false);
			hand.transform.Find("Parent/Drag/Text").gameObject.SetActive(false);
		}
		if (moveHand) {
			var sequence = DOTween.Sequence();
			sequence.Append(hand.transform.DOLocalMove(posiion, 1.5f).SetDelay(0f).SetEase(Ease.Linear).OnStart(()=>{

			}));
			sequence.OnComplete(()=>{
				OnCompleteHandMove(hand, triggerType);
			});
			sequence.Play();
		}
		else
		{
			// The hand jumps straight to the target anchored position, and its animation is
			// triggered at once.
			hand.transform.GetComponent<RectTransform> ().anchoredPosition = posiion;
			OnCompleteHandMove(hand, triggerType);
		}

		return hand;
	}

	/// <summary>
	/// Sets the animator trigger on the hand's "Parent" child that matches the requested animation.
	/// Other enum values set no trigger.
	/// </summary>
	void OnCompleteHandMove(GameObject hand, HandAnimatorTrigger triggerType)
	{
		Animator animator = hand.transform.Find("Parent").GetComponent<Animator>();
		switch(triggerType)
		{
		case HandAnimatorTrigger.Tap:
			animator.SetTrigger(tap);
			break;
		case HandAnimatorTrigger.Moving:
			animator.SetTrigger(moving);
			break;
		case HandAnimatorTrigger.MovingNextSlot:
			animator.SetTrigger(movingNextSlot);
			break;
		}

	}
	/// <summary>
	/// Destroys only the first object found with the tag.
	/// </summary>
	public void RemoveUIHand() {
		if((GameObject.FindGameObjectWithTag("TutorialHand")) != null) GameObject.Destroy((GameObject.FindGameObjectWithTag("TutorialHand")));
	}

	/// <summary>
	/// True only for the episode at index 1 and its battles at index 0 or 3, and only while that
	/// story battle is not completed.
	/// </summary>
	public bool IsDiceTutorialEnabled(string episodeCode, string battleCode, bool isHardMode) {

		int currentBattleIndex = SessionDb.DB.GetCurrentBattleIndex (episodeCode, battleCode);
		int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex ();

		if (episodeIndex == 1) {
			if (currentBattleIndex == 0 || currentBattleIndex == 3) {
				return !Utility.IsStoryModeBattleCompleted (episodeCode, battleCode);
			}
		}

		return false;
	}

    /// <summary>
    /// Copies the bundled TutorialInfo text asset into the data directory through FileEncryptor on
    /// every construction, then parses it back from there. Edits to the file on disk do not survive
    /// a new controller.
    /// </summary>
    void ReadTutorialInfo ()
    {
		TextAsset tutorialText = Resources.Load<TextAsset> ("TutorialInfo/TutorialInfo");
		FileEncryptor.Write (Utility.DataPathWithDirectory ("TutorialInfo") +
			"/TutorialInfo" + SKConstants.FILE_FORMAT_YESGNO_ME, tutorialText.text);

        RefineTutorialInfo ();
    }

    /// <summary>
    /// Expects top-level keys Group1 to GroupN with no gaps, and StepN keys inside each group. A
    /// missing key gives a null lookup and throws. Enum.Parse also throws on unknown Expression or
    /// Id names.
    /// </summary>
    void RefineTutorialInfo ()
    {
		string summary = FileEncryptor.Read (Utility.DataPathWithDirectory ("TutorialInfo") +
			"/TutorialInfo" + SKConstants.FILE_FORMAT_YESGNO_ME);
        Dictionary<string, object> dictionary = Json.Deserialize(summary) as Dictionary<string, object>;

        for (int i = 0; i < dictionary.Count; i++)
        {
            TutorialInfo info;

            info = new TutorialInfo();

            Dictionary<string, object> attributes = dictionary["Group" + (i + 1)] as Dictionary<string , object>;

            for (int j = 0; j < attributes.Count; j++)
            {
                // Groups from Group6 onward hold a TutorialName entry, so their steps are read as
                // Step1 to Step(count-1).
                if ((i >= 5) && (j == attributes.Count - 1)) // last step of dynamic tutorial group has tutorial name
                {
                    info.tutorialName = attributes["TutorialName"] as string;
                }
                else
                {
                    TutorialStep step = new TutorialStep();

                    Dictionary<string, object> stepAttributes = attributes["Step" + (j + 1)] as Dictionary<string, object>;

                    step.buttonText = stepAttributes["ButtonText"] as string;
                    step.description = stepAttributes["Description"] as string;
                    step.header = stepAttributes["Header"] as string;
                    step.popUpStyle = stepAttributes["PopUpStyle"] as string;
                    step.position = stepAttributes["Position"] as string;
                    step.expression = (DialogueData.CharacterExpression)Enum.Parse(typeof(DialogueData.CharacterExpression), stepAttributes["Expression"] as string);
                    step.id = (TutorialID)Enum.Parse(typeof(TutorialID), stepAttributes["Id"] as string);
                    step.localizationKey = stepAttributes["LocalizationKey"] as string;

                    // When two steps share an id, only the first one is kept.
                    TutorialStep stepForId = info.tutorialSteps.Find( obj => obj.id == step.id );

                    if (stepForId == null)
                    {
                        info.tutorialSteps.Add(step);
                    }
                }
            }

            // Indexes 0 to 3 (Group1 to Group4) become main groups, and indexes from 5 on become
            // dynamic tutorials. Index 4 (Group5) is parsed but stored nowhere. With eight groups,
            // that gives four main groups and three dynamic ones.
            if (i < 4)
            {
                _tutorialList.Add(info);
            }
            else if (i > 4)
            {
                _dynamicTutorialList.Add(info);
            }
            else
            {
                // skip generic tutorial
            }
		}
	}

    /// <summary>
    /// While the main tutorial is unfinished at group 4, a player with at most two characters gets
    /// one character unlocked at random from a pool built from the master value.
    /// </summary>
    public void UnlockTutorialCharacter()
    {
        if (!sessionInfo.IsTutorialCompleted && GetTutorialCurrentGroup() == 4 && (SessionDb.DB.GetAllCharacters().Length <= 2))
        {
            // The master value is a comma-separated list of type-value entries. Empty entries, for
            // example from a trailing comma, are skipped, and entries with other type codes add
            // nothing.
            string[] unlockConditions = GameDb.DB.masterValues.tutorialUnlockTiers.Split(',');
            List<CharacterInfo> charactersToBeUnlocked = new List<CharacterInfo>();
            foreach(var unlockCondition in unlockConditions) {
                if (!string.IsNullOrEmpty(unlockCondition)) {
                    var splitUnlockCondition = unlockCondition.Split('-');
                    var conditionType = splitUnlockCondition[0];
                    if (conditionType == "oc71") {
                        charactersToBeUnlocked.AddRange(GameDb.DB.GetCharactersByTier(splitUnlockCondition[1]));
                    }else if (conditionType == "oc24") {
                        charactersToBeUnlocked.Add(GameDb.DB.GetCharacterById(splitUnlockCondition[1]));
                    }
                }
            }
            if (charactersToBeUnlocked.Count > 0) {
                // Random.Range with integer bounds excludes the upper bound, so every pooled
                // character has an equal chance. A character added by both rules appears twice and
                // so has double the chance.
                Utility.UnlockCharacter(charactersToBeUnlocked[UnityEngine.Random.Range(0, charactersToBeUnlocked.Count)]);
            }
        }
    }
}

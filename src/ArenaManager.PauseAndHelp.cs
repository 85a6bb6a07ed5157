/*
 * Runs the battle's pause, auto play, quit and in-battle tutorial flows, which share
 * Time.timeScale and the flags isPaused, isAutoPlayEnabled, isGestureTutorial and isHelpVisible.
 * PauseGameInBackground switches between paused and running, fires a pause analytics event and
 * hides the tutorial overlay through HideHelp. AutoPlay hands the left team's heroes to their
 * CombatAILevel2 components or gives them back to the player. Tutorials instantiate the Tutorial
 * prefab into the tutorial and tutorialManager fields and usually freeze time while shown;
 * HideHelp hides part of that object and RemoveHelp destroys it. Quit reports stopwatch times,
 * restores the time scale and raises OnGameQuit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class ArenaManager : MonoBehaviour
{
    /// <summary>
    /// Shows or hides every non-null wizard in the list, and the default show = false hides them.
    /// Hiding pauses each turn timer and hides its UI. Showing resumes the timer only when the
    /// turn-based handler is not paused, and turns the UI back on only for a wizard that is not
    /// mid-attack, so an attack in progress keeps its UI off.
    /// </summary>
    public void HideWizards(List<WizardController> wizards, bool show = false)
    {
        wizards.ForEach(h =>
        {
            if (h != null)
            {
                // Only the MeshRenderer is toggled; the GameObject stays active, so its components
                // keep running while it is invisible.
                h.gameObject.GetComponent<MeshRenderer>().enabled = show;
                if (show == true)
                {
                    if (!turnBasedHandler.IsPaused)
                        h.TurnTimer.Resume(false, h);
                    if (h.attacking == false)
                        h.SetUIActive(show);
                }
                else
                {
                    h.TurnTimer.Pause();
                    h.SetUIActive(show);
                }
            }
        });
    }

    /// <summary>
    /// Switches the pause state. An explicit call (isBackground false) while time is frozen resumes
    /// the game; any other call pauses it, including a background call while already paused.
    /// Example: the app goes to the background with the doors open, so the game pauses with
    /// isGameMovedBackground true; the player then taps resume, the first branch runs, and because
    /// the last pause came from the background, ResetTutorial is skipped.
    /// </summary>
    public void PauseGameInBackground(bool isBackground)
    {
        // Before the doors open, and after Quit clears doorsOpened, going to the background is
        // ignored, so no pause screen appears.
        if (!doorsOpened && isBackground)
            return;

        // While a dialogue is visible the call does nothing, whether pausing or resuming.
        if (isDialougVisible)
            return;

        // Resuming depends on the frozen time scale, not on isPaused, so a game frozen by a
        // tutorial also counts as paused here.
        if (Time.timeScale == 0 && isBackground == false)
        {
            isPaused = false;
            Time.timeScale = 1.0f;
            if (pauseScreen != null)
                pauseScreen.SetActive(false);
            ATSoundManager.Instance.ResumeAllSound();

            // The tutorial restarts only when the pause being left was an explicit one and no
            // gesture tutorial is running.
            if (!isGameMovedBackground && !isGestureTutorial)
                ResetTutorial(true);

            // Turns the tutorial's battle UI back on after the pause branch hid it.
            HideHelp(false);
        }
        else
        {
            isPaused = true;
            Time.timeScale = 0.0f;
            if (pauseScreen != null)
                pauseScreen.SetActive(true);
            // The analytics event and PauseTutorial apply only to the player's own pause, not to a
            // pause caused by the app going to the background.
            if (isBackground == false)
            {
                Dictionary<string, object> dictParameters = new Dictionary<string, object>();
                string episodeName = string.Empty;

                // In normal combat the episode lookup result is used directly; in other modes a
                // missing live event leaves the name empty.
                if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
                {
                    episodeName = GameDb.DB.GetEpisodeById(RewardsHandler.Instance.episodeCode).name;
                }
                else
                {
                    var liveEvent = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
                    if (liveEvent != null)
                        episodeName = liveEvent.name;
                }

                string battleId = RewardsHandler.Instance.battleCode;
                // A missing battle code is reported as the number -1 and a present one as the code
                // string, so currentNode can hold either type.
                if (string.IsNullOrEmpty(battleId))
                {
                    dictParameters.Add("currentNode", -1);
                }
                else
                {
                    dictParameters.Add("currentNode", RewardsHandler.Instance.battleCode);
                }
                dictParameters.Add("battleMode", GameManager.Instance.CombatType.ToString());
                dictParameters.Add("episodeName", episodeName);
                dictParameters.Add("episodeNode", RewardsHandler.Instance.episodeNo);
                // currentWaveID counts from zero, and the report counts waves from 1.
                dictParameters.Add("waveNumber", currentWaveID + 1);
                dictParameters.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
                AnalyticsManager.FireAnalyticsEvent("GamePlay_Pause", dictParameters);
                if (!isGestureTutorial)
                    PauseTutorial();
            }

            HideHelp(true);
            ATSoundManager.Instance.PauseAllSound();
        }
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

        // Subscribers receive the new isPaused value only after the screen and sound changes are
        // done.
        if (OnGamePaused != null)
            OnGamePaused(isPaused);

        // Stored after the branch, so the next resume can tell how the previous pause started.
        isGameMovedBackground = isBackground;

        // These tutorial types keep the game frozen while shown, so time is forced back to 0 even
        // after a resume, and the resume branch above cannot restart time under them.
        if (isGestureTutorial)
        {
            if (currentTutorialType == TutorialSession.TutorialType.Block ||
                currentTutorialType == TutorialSession.TutorialType.ReplayBlock ||
                currentTutorialType == TutorialSession.TutorialType.Combo ||
                currentTutorialType == TutorialSession.TutorialType.EnergyCollectables ||
                currentTutorialType == TutorialSession.TutorialType.HealthCollectables ||
                currentTutorialType == TutorialSession.TutorialType.MojoDrop)
            {
                Time.timeScale = 0;
            }
        }
    }

    /// <summary>
    /// The player's pause button path. It is the same toggle with isBackground false, so pressing
    /// it again resumes.
    /// </summary>
    public void PauseGame()
    {
        PauseGameInBackground(false);
    }

    /// <summary>
    /// Read-only view of the flag that AutoPlay flips; ShowStrategyHelp checks it before showing
    /// help.
    /// </summary>
    public bool IsAutoPlayEnabled
    {
        get { return isAutoPlayEnabled; }
    }

    /// <summary>
    /// Flips auto play. The loop reads isAutoPlayEnabled before the flip at the end, so its true
    /// branch turns the AI off and its false branch turns it on. Only left-team, non-summon wizards
    /// with a CombatAILevel2 component are changed. A running gesture tutorial is first counted for
    /// AutoPlay and then ended.
    /// </summary>
    public void AutoPlay()
    {
        if (isGestureTutorial)
        {
            TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.AutoPlay);
            // isGestureTutorial is cleared before ResetTutorial(false), so the code that follows
            // treats the battle as having no gesture tutorial.
            isGestureTutorial = false;
            ResetTutorial(false);
        }
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        var wizards = WizardController.FindAll(WizardController.Team.Both);

        var heroes = System.Array.FindAll(wizards, w => w.team == WizardController.Team.Left);

        WizardController selectedHeroInAutoMode = null;

        System.Array.ForEach(heroes, h =>
        {
            var combatAI = h.GetComponent<CombatAILevel2>();
            // Summons and heroes without the AI component are left unchanged.
            if (combatAI != null && !h.IsSummon)
            {
                if (isAutoPlayEnabled)
                {
                    // The selected hero's highlight animation comes back and the hero is
                    // remembered, so gameUI.OnCharacterSelected can reselect it after the loop.
                    if (h.GetComponent<SelectionTrigger>().selected)
                    {
                        EnableSelectedHeroAnim(h);
                        selectedHeroInAutoMode = h;
                    }
                    combatAI.DisableCombatAI();
                    ResetTutorial(false);
                    combatAI.enabled = false;
                }
                else
                {
                    if (h.GetComponent<SelectionTrigger>().selected)
                    {
                        DisableSelectedHeroAnim(h);
                    }
                    // This is the reverse order of the off branch: the component is enabled first,
                    // then EnableCombatAI runs.
                    combatAI.enabled = true;
                    combatAI.EnableCombatAI();
                    PauseTutorial();
                    // A hero whose turn waits for the player (its OnAttackReady passed, the highlight
                    // circle under it) is played by the AI; the timers stay paused until its attack ends.
                    var circle = touchController.highlightedSelectionCircle;
                    if (h.AttackReady && circle != null && circle.activeSelf && (Vector2)circle.transform.position == (Vector2)h.transform.position)
                        combatAI.StartTimer();
                    // Passing an empty list clears any targets the player could tap while the AI
                    // plays.
                    gestureTargets.UpdateTargets(new List<WizardController>());
                }
            }
        });

        // Flipped only after every hero has been switched, so the branches above see the old
        // value.
        isAutoPlayEnabled = !isAutoPlayEnabled;

        if (selectedHeroInAutoMode != null)
        {
            gameUI.OnCharacterSelected(selectedHeroInAutoMode);
        }

        if (autoPlayAnimator != null)
        {
            autoPlayAnimator.SetTrigger(isAutoPlayEnabled ? "Stop" : "Start");
        }

        if (IsAutoPlayEnabled)
        {
            // The attack counter is hidden during auto play only outside the turn-based system,
            // and it is shown again when auto play stops.
            if (gameUI != null && gameUI.attackCounter != null && !turnbasedSystem)
            {
                gameUI.attackCounter.attackCounterObj.SetActive(false);
            }

            gameUI.autoPlayButton.SetActive(false);
            gameUI.autoStopButton.SetActive(true);
        }
        else
        {
            if (gameUI != null && gameUI.attackCounter != null && !turnbasedSystem)
            {
                gameUI.attackCounter.attackCounterObj.SetActive(true);
            }
            ArenaGameUI.ShowCharacterDetails();
            gameUI.autoPlayButton.SetActive(true);
            gameUI.autoStopButton.SetActive(false);
        }

        // Only turning auto play on is reported; turning it off fires no event.
        if (isAutoPlayEnabled)
        {
            var analyticsDictionary = new Dictionary<string, object>();
            analyticsDictionary.Add("episodeCode", RewardsHandler.Instance.episodeCode);
            string battleId = RewardsHandler.Instance.battleCode;
            if (string.IsNullOrEmpty(battleId))
            {
                analyticsDictionary.Add("currentNode", -1);
            }
            else
            {
                analyticsDictionary.Add("currentNode", battleId);
            }
            // Living heroes are the roster length minus heroDeadCount. For example, 4 heroes with
            // 1 dead reports 3.
            analyticsDictionary.Add("numberOfHeros", combatInfo.heroes.characters.Length - heroDeadCount);
            analyticsDictionary.Add("waveNumber", currentWaveID + 1);

            analyticsDictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            analyticsDictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            AnalyticsManager.FireAnalyticsEvent("GamePlay_Tap_Auto", analyticsDictionary);
        }
        // The screen stays awake while the AI plays unattended, and the system setting returns
        // when auto play is turned off.
        Screen.sleepTimeout = isAutoPlayEnabled ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// Sets the time scale directly, without touching isPaused or the pause screen. 0 freezes the
    /// game and 1 is normal speed.
    /// </summary>
    public void GameTimeScale(float speed)
    {
        Time.timeScale = speed;
    }

    /// <summary>
    /// Leaves the battle. It stops the wave and battle stopwatches and reports them as quit outside
    /// DirectCombat. It restores time to normal before raising OnGameQuit, so the next scene does not
    /// start frozen.
    /// </summary>
    public void Quit()
    {
        // With doorsOpened false, later background pauses return at once in PauseGameInBackground.
        doorsOpened = false;
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        // In DirectCombat nothing is reported and neither stopwatch is stopped here.
        if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
        {
            // Stopping the "WaveTime" stopwatch reports the current wave as quit, with its elapsed
            // time.
            var waveTime = StopWatchManager.Instance.StopAndGetTime("WaveTime");
            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters.Add("battleMode", GameManager.Instance.CombatType.ToString());
            dictParameters.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
            string battleId = RewardsHandler.Instance.battleCode;
            if (string.IsNullOrEmpty(battleId))
            {
                dictParameters.Add("currentNode", -1);
            }
            else
            {
                dictParameters.Add("currentNode", RewardsHandler.Instance.battleCode);
            }

            dictParameters.Add("waveDuration", waveTime);
            dictParameters.Add("waveNumber", currentWaveID + 1);
            dictParameters.Add("waveStatus", "Quit");
            // The bucket fields are added only when the session database exists; the other keys
            // are always sent.
            if ( SessionDb.DB != null)
            {
                dictParameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                dictParameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            }
            dictParameters.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
            AnalyticsManager.FireAnalyticsEvent("GamePlay_Wave_Time_Spent", dictParameters);
        }
        // Same condition as the block above, used here for the battle-wide "BattleTime" stopwatch,
        // which has its own event.
        if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
        {
            var battleTime = StopWatchManager.Instance.StopAndGetTime("BattleTime");
            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters.Add("battleMode", GameManager.Instance.CombatType.ToString());
            dictParameters.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
            string battleId = RewardsHandler.Instance.battleCode;
            if (string.IsNullOrEmpty(battleId))
            {
                dictParameters.Add("currentNode", -1);
            }
            else
            {
                dictParameters.Add("currentNode", RewardsHandler.Instance.battleCode);
            }
            dictParameters.Add("battleDuration", battleTime);
            dictParameters.Add("battleStatus", "Quit");
            dictParameters.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
            if (SessionDb.DB != null)
            {
                dictParameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                dictParameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            }
            AnalyticsManager.FireAnalyticsEvent("GamePlay_Battle_Time_Spent", dictParameters);
        }
        Time.timeScale = 1;
        if (OnGameQuit != null)
        {
            OnGameQuit();
        }
    }

    /// <summary>
    /// Closes the help overlay only when one is showing, so a second call does nothing. For block
    /// tutorials, CanLearnGesture is called with the Click gesture before the tutorial object and
    /// its manager component are destroyed.
    /// </summary>
    public void RemoveHelp()
    {
        if (isHelpVisible)
        {
            isHelpVisible = false;
            if (helpScreenUI != null)
                helpScreenUI.gameObject.SetActive(false);

            if (tutorial != null)
            {
                // The Block test reads the manager's own tutorialType, while the ReplayBlock test
                // reads currentTutorialType.
                if (tutorialManager.tutorialType == TutorialSession.TutorialType.Block || currentTutorialType == TutorialSession.TutorialType.ReplayBlock)
                {
                    TutorialController.Instance.sessionInfo.CanLearnGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, tutorialManager.tutorialType);
                }

                Destroy(tutorial);
                Destroy(tutorialManager);
            }
        }
    }

    /// <summary>
    /// Shows or hides the "Parent_Battle" child under the tutorial's "handgestures1" object and
    /// leaves the tutorial alive. PauseGameInBackground hides it on pause and shows it on resume.
    /// Nothing happens when no tutorial exists, and the Find calls expect that hierarchy in the
    /// prefab.
    /// </summary>
    public void HideHelp(bool hide)
    {
        if (tutorial != null)
        {
            var handGestures1 = tutorial.transform.Find("handgestures1");
            var UIParent = handGestures1.Find("Parent_Battle");
            // The active state is changed only when it differs from the one requested.
            if (hide)
            {
                if(UIParent.gameObject.activeSelf)
                    UIParent.gameObject.SetActive(false);
            }
            else
            {
                if (!UIParent.gameObject.activeSelf)
                    UIParent.gameObject.SetActive(true);
            }
        }
    }

    public void ShowHelp(GestureRecognizer.GestureType gesture = GestureRecognizer.GestureType.None, AttackTrigger.TriggerType trigger = AttackTrigger.TriggerType.None, TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.Characters, bool isHint = false,bool showBanner = true)
    {
    }

    void OnTutorialAnimationCycleFinished()
    {
    }

    void ShowDialogue(AbilitiesModel model)
    {
    }

    /// <summary>
    /// Maps a damage type to its tutorial prompt text. Any type not listed returns null, so callers
    /// must handle a null string.
    /// </summary>
    private string GetTutorialTextForDamageType(AttackDamage.DamageType damageType)
    {
        switch (damageType)
        {
            case AttackDamage.DamageType.AttackBuffs:
                return "Use Attack Buff";
            case AttackDamage.DamageType.Cooldown:
                return "Use CoolDown";
            case AttackDamage.DamageType.Counter:
                return "Use Counter";
            case AttackDamage.DamageType.Damage:
                return "Use AOE Damage";
            case AttackDamage.DamageType.DamageBooster:
                return "Use Damage Booster";
            case AttackDamage.DamageType.GroupCounter:
                return "Use Group Counter";
            case AttackDamage.DamageType.Heal:
                return "Use Heal";
            case AttackDamage.DamageType.Resistance:
                return "Use Resistance";
            case AttackDamage.DamageType.Resurrect:
                return "Use Resurrect";
            case AttackDamage.DamageType.Shield:
                return "Use Shield";
            case AttackDamage.DamageType.Stun:
                return "Use Stun";
            case AttackDamage.DamageType.Taunt:
                return "Use Taunt";
        }
        return null;
    }

    /// <summary>
    /// Unsubscribes itself from LastDialogueRemoved, so it runs once for each subscription.
    /// </summary>
    void OnFinishedDialogues()
    {
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedDialogues;
    }

    /// <summary>
    /// Picks a random kind of help for the selected wizard: 1 starts the general character
    /// tutorial, 2 an active ability tutorial (or a trick when no ability qualifies), and 3 a
    /// character trick tutorial.
    /// </summary>
    void ShowRandomHelp(GestureRecognizer.GestureType gesture = GestureRecognizer.GestureType.None, AttackTrigger.TriggerType trigger = AttackTrigger.TriggerType.None, TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.Characters)
    {
        KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gestureSelected = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(gesture, trigger);

        AttackTrigger[] attackTriggers = turnBasedHandler.selectedWizard.GetComponents<AttackTrigger>();
        attackTriggers = Array.FindAll(attackTriggers, (AttackTrigger attackTrigger) =>
        {
            return attackTrigger.enabled && attackTrigger.team != WizardController.Team.Right && attackTrigger.IsNonGestureAbility;
        });
        // An active ability qualifies when it is non-null, still has turns or uses left, and
        // heroMojoCounter covers its manaNeededToPerform. For example, an ability that needs 3
        // mana is excluded when the counter is 2.
        AttackInfo[] ActiveAttackAbilities = Array.FindAll(turnBasedHandler.selectedWizard.activeAbilites, a => a != null && (a.NoOfTurns != 0 || a.remainingUsage != 0) && !(heroMojoCounter < a.manaNeededToPerform));
        TrickInfo[] tricksData = Array.FindAll(turnBasedHandler.selectedWizard.tricks, t => t != null && !string.IsNullOrEmpty(t.id));

        // Unity's integer Random.Range excludes its maximum, so a randomCount of 2 always gives 1.
        // When the active ability tutorial is enabled or there are no gesture abilities, each
        // non-empty pool adds one: with both pools filled, randomCount is 4 and the draw is 1, 2
        // or 3.
        int randomCount = 2;
        AttackInfo[] abilitiesInfos = Array.FindAll(turnBasedHandler.selectedWizard.abilitesInfo, a => a.isNonGestureAbility == 0);

        if (Utility.IsActiveAbilityTutorialEnabled() || abilitiesInfos.Length == 0)
        {
            randomCount += ActiveAttackAbilities.Length > 0 ? 1 : 0;
            randomCount += tricksData.Length > 0 ? 1 : 0;
        }
        int random = UnityEngine.Random.Range(1, randomCount);

        // Without gesture abilities the general tutorial is skipped. With no tricks, case 2 is
        // forced; otherwise a coin flip picks 2 or 3.
        if (abilitiesInfos.Length == 0)
        {
            if (tricksData.Length == 0)
            {
                random = 2;
            }
            else
            {
                random = UnityEngine.Random.Range(0, 2) == 0 ? 2 : 3;
            }
        }

        switch (random)
        {
            case 1:
                // Enemies come from the current wave's entry, and the allies are all heroes except
                // the selected one.
                tutorialManager.Init(turnBasedHandler.selectedWizard, enemyWizards[currentWaveID].Value.ToArray(), heroWizards.FindAll(wiz => wiz != turnBasedHandler.selectedWizard).ToArray());
                break;

            case 2:
                if (ActiveAttackAbilities.Length > 0)
                {
                    tutorialType = TutorialSession.TutorialType.ActiveAbilites;
                    // One ability is picked uniformly at random. Its UI item is looked up by id
                    // among gameUI.Abilities, and the gesture becomes a DragStart with the
                    // ability's own trigger type.
                    AttackInfo selectedAttackInfo = ActiveAttackAbilities[UnityEngine.Random.Range(0, ActiveAttackAbilities.Length)];
                    string code = selectedAttackInfo.id;
                    TrickItemUI trickItem = Array.Find(gameUI.Abilities, a => a.trickData != null && a.trickData.id == code);
                    gestureSelected = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(GestureRecognizer.GestureType.DragStart, selectedAttackInfo.triggerType);

                    tutorialManager.InitNonGestureAbilityTutorial(trickItem, turnBasedHandler.selectedWizard, enemyWizards[currentWaveID].Value.ToArray(), heroWizards.ToArray(), gestureSelected,TutorialSession.TutorialType.CharacterTricks);
                }
                else
                {
                    // With no qualifying active ability, a trick is chosen from tricksData.
                    tutorialType = TutorialSession.TutorialType.CharacterTricks;
                    AbilitiesModel selectedAttackInfo=null;

                    if(ActiveAttackAbilities.Length>0)
                    {
                        selectedAttackInfo = ActiveAttackAbilities[UnityEngine.Random.Range(0, ActiveAttackAbilities.Length)];
                    }
                    else if (tricksData.Length > 0)
                    {
                        selectedAttackInfo = tricksData[UnityEngine.Random.Range(0, tricksData.Length)];
                    }
                    TrickItemUI characterTrickItem = Array.Find(gameUI.Abilities, a => a.trickData != null && a.trickData.id == selectedAttackInfo.id);
                    // When no ability UI item matches the trick's id, the tutorial falls back to
                    // the tricks manager. That item is looked up by the trigger in
                    // gestureSelected, which on this path is still the caller's trigger argument.
                    if (characterTrickItem != null)
                    {
                        tutorialManager.AttackCode = selectedAttackInfo.id;
                        gestureSelected = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(GestureRecognizer.GestureType.DragStart, selectedAttackInfo.triggerType);
                        tutorialManager.InitNonGestureAbilityTutorial(characterTrickItem, turnBasedHandler.selectedWizard, enemyWizards[currentWaveID].Value.ToArray(), heroWizards.ToArray(), gestureSelected,TutorialSession.TutorialType.CharacterTricks);
                    }
                    else
                    {
                        tutorialType = TutorialSession.TutorialType.Tricks;
                        tricksData = Array.FindAll(tricksManager.selectedTricksData, t => t != null && !string.IsNullOrEmpty(t.id));
                        characterTrickItem = tricksManager.GetTrickItem(gestureSelected.Value);
                        tutorialManager.InitTrickTutorial(characterTrickItem, enemyWizards[currentWaveID].Value.ToArray(), heroWizards.FindAll(wiz => wiz != turnBasedHandler.selectedWizard).ToArray(), gestureSelected);
                    }
                }
                break;
            // Case 3 is reached only when tricksData has entries, either through a randomCount of
            // 4 or through the coin flip above, so the random index is in range.
            case 3:
                tutorialType = TutorialSession.TutorialType.CharacterTricks;
                AbilitiesModel selectedAttackInfo1 = tricksData[UnityEngine.Random.Range(0, tricksData.Length)];
                TrickItemUI characterTrickItem1 = Array.Find(gameUI.Abilities, a => a.trickData != null && a.trickData.id == selectedAttackInfo1.id);
                if (characterTrickItem1 != null)
                {
                    tutorialManager.AttackCode = selectedAttackInfo1.id;
                    gestureSelected = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(GestureRecognizer.GestureType.DragStart, selectedAttackInfo1.triggerType);
                    tutorialManager.InitNonGestureAbilityTutorial(characterTrickItem1, turnBasedHandler.selectedWizard, enemyWizards[currentWaveID].Value.ToArray(), heroWizards.ToArray(), gestureSelected,TutorialSession.TutorialType.CharacterTricks);
                }
                else
                {
                    tutorialType = TutorialSession.TutorialType.Tricks;
                    tricksData = Array.FindAll(tricksManager.selectedTricksData, t => t != null && !string.IsNullOrEmpty(t.id));
                    characterTrickItem1 = tricksManager.GetTrickItem(gestureSelected.Value);
                    tutorialManager.InitTrickTutorial(characterTrickItem1, enemyWizards[currentWaveID].Value.ToArray(), heroWizards.FindAll(wiz => wiz != turnBasedHandler.selectedWizard).ToArray(), gestureSelected);
                }
                break;
            // Any other value also starts the general character tutorial.
            default:
                tutorialManager.Init(turnBasedHandler.selectedWizard, enemyWizards[currentWaveID].Value.ToArray(), heroWizards.FindAll(wiz => wiz != turnBasedHandler.selectedWizard).ToArray());
                break;
        }
    }

    /// <summary>
    /// Shows the tap-to-block tutorial at most once for each time canShowBlockTutorial is set. The
    /// flag is cleared before any check, so a call rejected by a feature switch, a running
    /// tutorial, auto play or a wave animation still uses up the chance. On success it creates the
    /// Tutorial prefab, marks a gesture tutorial, freezes time and sets isTapToBlockTutorial, which
    /// StopTapToBlockTutorial later clears.
    /// </summary>
    public void ShowTapToBlockTutorial(WizardController attacker, WizardController opponent, TutorialSession.TutorialType tutorialType= TutorialSession.TutorialType.Block)
    {
        if (canShowBlockTutorial)
        {
            canShowBlockTutorial = false;
            // Rejected when the global tap-to-block switch is off, or when the local
            // isTapToBlockEnabled is off and the type is Block or ReplayBlock; other types skip
            // the local check.
            if (!Utility.IsTapToBlockEnabled() || (!isTapToBlockEnabled && (tutorialType == TutorialSession.TutorialType.Block || tutorialType == TutorialSession.TutorialType.ReplayBlock)))
            {
                return;
            }

            if (isGestureTutorial || isAutoPlayEnabled || isWaveAnimationShowing)
            {
                return;
            }

            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

            // These current-tutorial fields are set before the help check below, so they change
            // even when an already visible help makes the call return.
            currentTutorialGesture = GestureRecognizer.GestureType.Click;
            currentTrigger = AttackTrigger.TriggerType.None;
            currentTutorialType = tutorialType;
            KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gestureSelected = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(currentTutorialGesture, currentTrigger);

            if (isHelpVisible || isGestureTutorial)
                return;

            if (!isHelpVisible)
            {
                isHelpVisible = true;
                if (helpScreenUI != null)
                    helpScreenUI.gameObject.SetActive(true);

                // The prefab is loaded by path from a Resources folder; the as cast gives null if
                // the asset is missing or is not a GameObject.
                tutorial = Instantiate(Resources.Load("Prefabs/GamePlay/Tutorial")) as GameObject;

                if (tutorial != null)
                {

                    tutorialManager = tutorial.GetComponent<TutorialManager>();
                    tutorialManager.arenaManager = this;
                    if (tutorialManager != null)
                    {
                        isGestureTutorial = true;
                        tutorialManager.InitBlockTutorial(attacker, opponent, gestureSelected, tutorialType);
                        // Time stays at 0 until StopTapToBlockTutorial sets it back to 1. A pause
                        // and resume in between keeps it at 0 through the Block rule in
                        // PauseGameInBackground.
                        Time.timeScale = 0;
                        isTapToBlockTutorial = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs only when isMojoDropTutorialAvailable allows it. It shows the hint popup for
    /// TurnHadler's selected wizard, freezes time and shows the black backdrop. MojoDrop is in
    /// PauseGameInBackground's list, so pausing and resuming keeps time frozen.
    /// </summary>
    public void ShowMojoDropTutorial()
    {
        if (isMojoDropTutorialAvailable())
        {
            isGestureTutorial = true;
            helpScreenUI.OnShowHintPopUp(TurnHadler.selectedWizard, TutorialSession.TutorialType.MojoDrop, GestureRecognizer.GestureType.None);
            currentTutorialType = TutorialSession.TutorialType.MojoDrop;
            Time.timeScale = 0;
            tutorialBlackScreen.SetActive(true);
        }
    }

    public void StopMojoTutorial()
    {

    }

    /// <summary>
    /// Fires an analytics event under the given name with episode, wave and player-level details.
    /// isTutorial is sent as the string "true" or "false", taken from isGestureTutorial at the
    /// moment of the call.
    /// </summary>
    public void MojoAnalytics(string mojoTutorialName)
    {
        Dictionary<string, object> dictParameters = new Dictionary<string, object>();
        string episodeName = string.Empty;

        if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
        {
            episodeName = GameDb.DB.GetEpisodeById(RewardsHandler.Instance.episodeCode).name;
        }
        else
        {
            var liveEvent = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
            if (liveEvent != null)
                episodeName = liveEvent.name;
        }

        dictParameters.Add("episodeName", episodeName);
        dictParameters.Add("episodeNode", RewardsHandler.Instance.episodeNo);
        dictParameters.Add("waveNumber", currentWaveID + 1);
        dictParameters.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
        dictParameters.Add("isTutorial", isGestureTutorial ? "true" : "false");
        AnalyticsManager.FireAnalyticsEvent(mojoTutorialName, dictParameters);
    }

    /// <summary>
    /// Same one-shot unsubscribe pattern as OnFinishedDialogues, for the public handler.
    /// </summary>
    public void OnFinisheDialogues()
    {
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinisheDialogues;
    }

    /// <summary>
    /// Ends the tap-to-block tutorial once the player has blocked: the game frozen for it runs again.
    /// </summary>
    public void StopTapToBlockTutorial()
    {
        // The guard means a call with no tap-to-block tutorial running leaves time alone, and
        // repeated calls do nothing.
        if (!isTapToBlockTutorial)
            return;
        isTapToBlockTutorial = false;
        Time.timeScale = 1;
        // ResetTutorial(true) runs only after time has been restored.
        ResetTutorial(true);
    }
    public void StopCollectablesTutorial()
    {

    }

    /// <summary>
    /// Shows a text-only strategy tutorial with no gesture and no trigger, unless help is already
    /// visible or auto play is on. Unlike the block tutorial, it leaves time running and does not
    /// set isGestureTutorial.
    /// </summary>
    public void ShowStrategyHelp(string description)
    {
        if (!isHelpVisible&&!IsAutoPlayEnabled)
        {
            isHelpVisible = true;
            if (helpScreenUI != null)
                helpScreenUI.gameObject.SetActive(true);

            KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gestureSelected = new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(GestureRecognizer.GestureType.None, AttackTrigger.TriggerType.None);
            tutorial = Instantiate(Resources.Load("Prefabs/GamePlay/Tutorial")) as GameObject; if (tutorial != null)
            {
                tutorialManager = tutorial.GetComponent<TutorialManager>();
                tutorialManager.arenaManager = this;
                if (tutorialManager != null)
                {
                    tutorialManager.InitStrategyTutorial(gestureSelected, description);
                }
            }
        }

    }

    /// <summary>
    /// Chooses the react animation trigger for a character hit by an attack. The default is
    /// "ReactMajor", and an attack linked to this character through a Friend or Self trigger gives
    /// an empty name. A Stun in damages overrides both. A KnockDown attack without a stun also gets
    /// a Stun damage of 1.5 added to attack.Damages, which changes the attack object itself.
    /// </summary>
    private string GetReactTriggerName(ref AttackDamage[] damages, IAttack attack, WizardController character)
    {
        string reactname = "ReactMajor";

        AttackDamage dam = Array.Find(damages, d => d.damageType == AttackDamage.DamageType.Stun);
        AttackTrigger[] attackTriggers = character.GetComponents<AttackTrigger>();
        AttackTrigger triggerItem = Array.Find(attackTriggers, t => t.attack == attack);
        if (triggerItem != null)
        {
            if (triggerItem.triggerType == AttackTrigger.TriggerType.Friend || triggerItem.triggerType == AttackTrigger.TriggerType.Self)
            {
                reactname = string.Empty;
            }
        }

        if (dam != null)
        {
            // Example: with a Stun in damages, an attack whose ReactTriggerName is "Hit" gives
            // "Stun", while one whose name is "KnockDown" gives "KnockDown".
            reactname = attack.ReactTriggerName == "KnockDown" ? attack.ReactTriggerName : "Stun";
        }
        else if (attack.ReactTriggerName == "KnockDown")
        {
            reactname = attack.ReactTriggerName;
            // The array is copied into a list, extended and written back, because an array cannot
            // grow. The check reads the damages argument, while the new Stun goes into
            // attack.Damages.
            List<AttackDamage> damageList = attack.Damages.ToList();
            AttackDamage stun = new AttackDamage();
            stun.damageType = AttackDamage.DamageType.Stun;
            stun.damage = 1.5f;
            damageList.Add(stun);
            attack.Damages = damageList.ToArray();
        }
        return reactname;
    }
}

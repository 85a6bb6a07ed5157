/*
 * Runs a one-time, step-by-step battle tutorial as a lazily created singleton: basic attack,
 * special attack, switching the selected character, taunt and heal, each gated by its own flag on
 * SessionDb.DB. WizardGotSelected is the entry point, and the Show methods chain so that each call
 * lands on the earliest unfinished step. A step shows a localized hint, usually dims the screen,
 * disables the other ability buttons and points a hand at the one to use, then subscribes a
 * completion handler. Each handler unsubscribes itself, sets its flag, re-enables the buttons and
 * fires an analytics event. Handlers never start the next step; that waits for the next
 * WizardGotSelected call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Besides the singleton reference the class holds no fields, so all progress is read from and
/// written to SessionDb.DB flags and TouchController statics.
/// </summary>
public class GamePlayTutorial {
    private static GamePlayTutorial instance;

    private GamePlayTutorial() { }

    /// <summary>
    /// Builds the instance on first read and returns the same one afterwards.
    /// </summary>
    public static GamePlayTutorial Instance
    {
        get 
        {
            if (instance == null)
            {
                instance = new GamePlayTutorial();
            }
            return instance;
        }
    }

    /// <summary>
    /// True only when all five step flags are set; it does not look at GamePlayTutorialFinish,
    /// which only HealTutorialDone sets.
    /// </summary>
    private bool IsGamePlayTutorialDone() {
        if (SessionDb.DB.isBasicAbilityAttackTutorialDone && SessionDb.DB.isSpecialDamageAttackTutorialDone && SessionDb.DB.isTargetSelectionTutorialDone && SessionDb.DB.isTauntTutorialDone && SessionDb.DB.isHealTutorialDone) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// If the basic attack flag is unset the basic step runs; otherwise the special step runs, and
    /// it passes through to later steps whose flags are already set.
    /// </summary>
    public void WizardGotSelected(WizardController wizard) {
        if (IsGamePlayTutorialDone()) {
            return;
        }
        // Also stops when the overall finish flag is set, even if IsGamePlayTutorialDone returned
        // false.
        if (SessionDb.DB != null && SessionDb.DB.GamePlayTutorialFinish) {
            return;
        }
        if (SessionDb.DB.isBasicAbilityAttackTutorialDone) {
            ShowSpecialDamageAttackTutorial(wizard);
        } else {
            ShowBasicAttackTutorial(wizard);
        }
    }

    public void ShowBasicAttackTutorial(WizardController wizard) {
        // Only living right-team wizards count; the hint, dimming and pointers need at least two
        // of them.
        WizardController [] spells = WizardController.FindAll (WizardController.Team.Right);
        spells = Array.FindAll (spells, delegate(WizardController obj) {
            return obj != null && !obj.IsDead;
        });
        if (spells != null && spells.Length > 1) {
            // The hint text appears only if the selected wizard still has full health, e.g. 100 of
            // 100; at 90 of 100 only the black screen and pointers are set up.
            WizardController wiz = Array.Find (spells, delegate(WizardController obj) {
                return obj != null && obj.isSelected;
            });
            if (wiz.initialHealth == wiz.health) {
                wizard.arenaManager.helpScreenUI.SetDescription (LocalizationManager.Instance.GetText ("basic_attack_tutorial"));
                wizard.arenaManager.helpScreenUI.OnShowHint (wizard, TutorialSession.TutorialType.ActiveAbilites, GestureRecognizer.GestureType.None);
            }
            wizard.arenaManager.tutorialBlackScreen.SetActive (true);
            // Abilities whose isNonGestureAbility is nonzero have their buttons disabled, and
            // those with 0 get the hand pointer.
            for (int s = 0; s < wizard.activeAbilites.Length; s++) {
                if (wizard.activeAbilites [s].isNonGestureAbility != 0) {
                    for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                        // Buttons are matched to abilities by reference; a trickData that is not
                        // an AttackInfo becomes null through the as cast and matches no ability.
                        if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                            wizard.arenaManager.ArenaGameUI.abilities [k].DisableIteminTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
                        }
                    }
                } else {
                    // Only the first button matching this ability receives the pointer.
                    TrickItemUI trickItem=null;
                    for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                        if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                            trickItem = wizard.arenaManager.ArenaGameUI.abilities [k];
                            break;
                        }
                    }
                    if(trickItem!=null)
                        wizard.arenaManager.tutorialManager.InitActiveAbilityHandPointer (trickItem, wizard);
                }
            }
        }
        // Subscribed whether or not the block above ran; BasicAttackDone removes one subscription
        // each time it fires.
        wizard.OnBasicAttackTutorialCompleted += BasicAttackDone;
    }

    /// <summary>
    /// Runs only when the basic attack flag is set, or when called directly; if the special flag is
    /// already set it moves on to the target selection step.
    /// </summary>
    public void ShowSpecialDamageAttackTutorial(WizardController wizard) {
        if (SessionDb.DB.isSpecialDamageAttackTutorialDone) {
            ShowTargetsSelectionCircleTutorial (wizard);
        } else {
            wizard.arenaManager.helpScreenUI.SetDescription (LocalizationManager.Instance.GetText ("special_attack_tutorial"));
            wizard.arenaManager.helpScreenUI.OnShowHint (wizard, TutorialSession.TutorialType.ActiveAbilites, GestureRecognizer.GestureType.None);
            wizard.arenaManager.tutorialBlackScreen.SetActive (true);
            for (int s = 0; s < wizard.activeAbilites.Length; s++) {
                // The reverse of the basic step's test: only abilities with isNonGestureAbility
                // equal to 1 get the pointer, and all others are disabled.
                if (wizard.activeAbilites [s].isNonGestureAbility != 1) {
                    for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                        if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                            wizard.arenaManager.ArenaGameUI.abilities [k].DisableIteminTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
                        }
                    }
                } else {
                    TrickItemUI trickItem=null;
                    for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                        if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                            trickItem = wizard.arenaManager.ArenaGameUI.abilities [k];
                            break;
                        }
                    }
                    if(trickItem!=null)
                        wizard.arenaManager.tutorialManager.InitActiveAbilityHandPointer (trickItem, wizard);
                }
            }
            wizard.OnSpecialAttackTutorialCompleted += SpecialAttackDone;
        }
    }

    /// <summary>
    /// Teaches switching the selected character. Unlike the other steps it leaves the black screen
    /// off and sets no ability pointer.
    /// </summary>
    public void ShowTargetsSelectionCircleTutorial(WizardController wizard) {
        if (SessionDb.DB.isTargetSelectionTutorialDone) {
            ShowTauntTutorial (wizard);
        } else {
            WizardController [] spells = WizardController.FindAll (WizardController.Team.Right);
            // Dead wizards are counted here, unlike in the basic step, so two right-team wizards
            // are needed even if one has died.
            if (spells.Length > 1) {
                // The hand points at the first right-team wizard that is not selected.
                spells = Array.FindAll (spells, delegate(WizardController obj) {
                    return !obj.isSelected;
                });
                if (spells.Length > 0) {
                    wizard.arenaManager.helpScreenUI.SetDescription (LocalizationManager.Instance.GetText ("character_switching"));
                    wizard.arenaManager.helpScreenUI.OnShowHint (wizard, TutorialSession.TutorialType.ActiveAbilites, GestureRecognizer.GestureType.None);
                    wizard.arenaManager.tutorialManager.InitCharacterSelectionHandPointer (spells [0], wizard);
                    // The static event and running flag are shared on TouchController;
                    // TargetSelectionDone removes the handler and clears the flag.
                    TouchController.OnCharacterSelectionTutorialDone += TargetSelectionDone;
                    TouchController.isTargetSelectionTutorialRunning = true;
                    // Disables buttons by position, the first N in the UI list where N is the
                    // ability count, instead of matching each button's trickData.
                    for (int k = 0; k < wizard.activeAbilites.Length; k++) {
                        wizard.arenaManager.ArenaGameUI.abilities [k].DisableIteminTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Without a taunt ability the method returns here, so the heal step is not reached in this
    /// call either.
    /// </summary>
    public void ShowTauntTutorial(WizardController wizard) {
        if (SessionDb.DB.isTauntTutorialDone) {
            ShowHealTutorial (wizard);
        } else {
            AttackInfo info = GetAttackInfo (wizard, AttackDamage.DamageType.Taunt);
            if (info == null) {
                return;
            }
            wizard.arenaManager.helpScreenUI.SetDescription (LocalizationManager.Instance.GetText ("taunt_tutorial"));
            wizard.arenaManager.helpScreenUI.OnShowHint (wizard, TutorialSession.TutorialType.ActiveAbilites, GestureRecognizer.GestureType.None);
            wizard.arenaManager.tutorialBlackScreen.SetActive (true);
            for (int s = 0; s < wizard.activeAbilites.Length; s++) {
                // Every ability except the taunt one is disabled; the taunt button alone gets the
                // pointer.
                if (wizard.activeAbilites [s] != info) {
                    for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                        if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                            wizard.arenaManager.ArenaGameUI.abilities [k].DisableIteminTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
                        }
                    }
                } else {
                    TrickItemUI trickItem=null;
                    for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                        if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                            trickItem = wizard.arenaManager.ArenaGameUI.abilities [k];
                            break;
                        }
                    }
                    if(trickItem!=null)
                        wizard.arenaManager.tutorialManager.InitActiveAbilityHandPointer (trickItem, wizard);
                }
            }
            // Listens on the same OnSpecialAttackTutorialCompleted event the special step uses, so
            // TauntTutorialDone runs when that event fires.
            wizard.OnSpecialAttackTutorialCompleted += TauntTutorialDone;
        }
    }

    /// <summary>
    /// The last step; it returns early when the flag is set, when there is no heal ability, or when
    /// no ally is hurt enough.
    /// </summary>
    public void ShowHealTutorial(WizardController wizard) {
        if (SessionDb.DB.isHealTutorialDone) {
            return;
        }
        AttackInfo info = GetAttackInfo (wizard, AttackDamage.DamageType.Heal);
        if (info == null) {
            return;
        }
        // Picks the first ally on the wizard's own team at or below 80 percent health, e.g. 80
        // qualifies but 81 does not; with none, the step is tried again on a later selection.
        WizardController[] allies = WizardController.FindAll (wizard.team);
        WizardController target = Array.Find (allies, delegate (WizardController obj) {
            return obj.HealthPercentage <= 80;
        });
        if (target == null) {
            return;
        }
        wizard.arenaManager.helpScreenUI.SetDescription (LocalizationManager.Instance.GetText ("heal_tutorial"));
        wizard.arenaManager.helpScreenUI.OnShowHint (wizard, TutorialSession.TutorialType.ActiveAbilites, GestureRecognizer.GestureType.None);
        wizard.arenaManager.tutorialBlackScreen.SetActive (true);
        for (int s = 0; s < wizard.activeAbilites.Length; s++) {
            if (wizard.activeAbilites [s] != info) {
                for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                    if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                        wizard.arenaManager.ArenaGameUI.abilities [k].DisableIteminTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
                    }
                }
            } else {
                    TrickItemUI trickItem=null;
                    for (int k = 0; k < wizard.arenaManager.ArenaGameUI.abilities.Length; k++) {
                        if (wizard.arenaManager.ArenaGameUI.abilities [k].trickData as AttackInfo == wizard.activeAbilites [s]) {
                            trickItem = wizard.arenaManager.ArenaGameUI.abilities [k];
                            break;
                        }
                    }
                    if(trickItem!=null)
                        wizard.arenaManager.tutorialManager.InitActiveAbilityHandPointer (trickItem, wizard);
            }
        }
        // Also rides OnSpecialAttackTutorialCompleted; HealTutorialDone removes it after one
        // firing.
        wizard.OnSpecialAttackTutorialCompleted += HealTutorialDone;
    }

    /// <summary>
    /// Returns the first active ability whose first damage entry has the given type, or null for a
    /// null wizard, no abilities or no match. Only Damages[0] is checked, so an ability listing
    /// Taunt second is not found for Taunt.
    /// </summary>
    private AttackInfo GetAttackInfo(WizardController wiz, AttackDamage.DamageType damage) {
        AttackInfo info=null;
        if (wiz != null && wiz.activeAbilites != null && wiz.activeAbilites.Length > 0) {
            for (int i = 0; i < wiz.activeAbilites.Length; i++) {
                if (wiz.activeAbilites [i].Damages != null && wiz.activeAbilites [i].Damages.Length > 0 && wiz.activeAbilites [i].Damages [0].damageType == damage) {
                    info = wiz.activeAbilites [i];
                    break;
                }
            }
        }
        return info;
    }

    void BasicAttackDone (WizardController wizard)
    {
        // Removing the handler first keeps later firings of the event from repeating this step's
        // work.
        wizard.OnBasicAttackTutorialCompleted -= BasicAttackDone;
        WizardController [] spells = WizardController.FindAll (WizardController.Team.Right);
        spells = Array.FindAll (spells, delegate(WizardController obj) {
            return obj != null && !obj.IsDead;
        });
        // Setting this flag makes the next WizardGotSelected call start at the special attack
        // step.
        SessionDb.DB.isBasicAbilityAttackTutorialDone = true;
        wizard.arenaManager.tutorialBlackScreen.SetActive (false);
        // Re-enables buttons by position over the first N UI entries, N being the wizard's ability
        // count.
        for (int k = 0; k < wizard.activeAbilites.Length; k++) {
            wizard.arenaManager.ArenaGameUI.abilities [k].EnableItemAfterTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
        }
        // Every completion event sends the hero's id under the heroName key.
        Dictionary<string, object> param = new Dictionary<string, object>{ { "heroName", wizard.id } };
        TriggerAnalytics ("Tutorial_step_attack1", param);
    }

    void SpecialAttackDone(WizardController wizard)
    {
        wizard.OnSpecialAttackTutorialCompleted -= SpecialAttackDone;
        SessionDb.DB.isSpecialDamageAttackTutorialDone = true;
        wizard.arenaManager.tutorialBlackScreen.SetActive (false);
        for (int k = 0; k < wizard.activeAbilites.Length; k++) {
            wizard.arenaManager.ArenaGameUI.abilities [k].EnableItemAfterTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
        }
        Dictionary<string, object> param = new Dictionary<string, object>{ { "heroName", wizard.id } };
        TriggerAnalytics ("Tutorial_step_attack2", param);
    }

    /// <summary>
    /// Reached through TouchController's static event, not a wizard event, so the handler is
    /// removed from there.
    /// </summary>
    void TargetSelectionDone (WizardController wizard)
    {
        TouchController.OnCharacterSelectionTutorialDone -= TargetSelectionDone;
        SessionDb.DB.isTargetSelectionTutorialDone = true;
        for (int k = 0; k < wizard.activeAbilites.Length; k++) {
            wizard.arenaManager.ArenaGameUI.abilities [k].EnableItemAfterTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
        }
        // Clearing the running flag and calling ResetTutorial(false) ends this step; there is no
        // black screen to hide because this step never turned it on.
        TouchController.isTargetSelectionTutorialRunning = false;
        wizard.arenaManager.ResetTutorial (false);
        Dictionary<string, object> param = new Dictionary<string, object>{ { "heroName", wizard.id } };
        TriggerAnalytics ("Tutorial_step_TargetChange", param);
    }

    void TauntTutorialDone(WizardController wizard)
    {
        wizard.OnSpecialAttackTutorialCompleted -= TauntTutorialDone;
        SessionDb.DB.isTauntTutorialDone = true;
        wizard.arenaManager.tutorialBlackScreen.SetActive (false);
        for (int k = 0; k < wizard.activeAbilites.Length; k++) {
            wizard.arenaManager.ArenaGameUI.abilities [k].EnableItemAfterTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
        }
        Dictionary<string, object> param = new Dictionary<string, object>{ { "heroName", wizard.id } };
        TriggerAnalytics ("Tutorial_step_Taunt", param);
    }

    void HealTutorialDone(WizardController wizard)
    {
        wizard.OnSpecialAttackTutorialCompleted -= HealTutorialDone;
        SessionDb.DB.isHealTutorialDone = true;
        wizard.arenaManager.tutorialBlackScreen.SetActive (false);
        for (int k = 0; k < wizard.activeAbilites.Length; k++) {
            wizard.arenaManager.ArenaGameUI.abilities [k].EnableItemAfterTutorial (wizard.arenaManager.ArenaGameUI.abilities [k].trickData);
        }
        // Sets the overall finish flag only when all five step flags are now true. Because this
        // handler has just set the heal flag, that happens when the other four steps were already
        // done.
        if (SessionDb.DB.isBasicAbilityAttackTutorialDone && SessionDb.DB.isSpecialDamageAttackTutorialDone && SessionDb.DB.isTargetSelectionTutorialDone && SessionDb.DB.isTauntTutorialDone && SessionDb.DB.isHealTutorialDone && SessionDb.DB != null) {
            SessionDb.DB.GamePlayTutorialFinish = true;
        }
        Dictionary<string, object> param = new Dictionary<string, object>{ { "heroName", wizard.id } };
        TriggerAnalytics ("Tutorial_step_Heal", param);
    }

    /// <summary>
    /// A thin wrapper so every step reports through AnalyticsManager in the same way.
    /// </summary>
    private void TriggerAnalytics(string eventName, Dictionary<string, object> param) {
        AnalyticsManager.FireAnalyticsEvent (eventName, param);
    }
}

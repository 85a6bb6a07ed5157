/*
 * Coordinates turn-based pauses across all wizards in the arena. StopAllWizardTimers freezes every
 * wizard's turn and shield timers and sets the wizard's timeScale to 0.1. ResumeAllWizardTimers
 * undoes this for living, non-summoned, non-stunned wizards. It then re-reads the selection from
 * each wizard's SelectionTrigger and replays the turn timers queued through AddTurnTimer during
 * the pause. Init must run first: it creates the handler's own Timer, finds the ArenaManager, and
 * reads the pause length and timeout unlock from the databases. Selecting heroes and enemies also
 * goes through this class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TurnBasedHandler : MonoBehaviour
{
    /// <summary>
    /// The pause length. In the first scene it is replaced by the database value.
    /// </summary>
    public int resumeTime = 10;

    [SerializeField]
    private bool enableTurnBased = false;

    [SerializeField]
    [Range(0f, 1f)]
    private float slowDown;

    private bool enableTimeout = false;

    /// <summary>
    /// True between StopAllWizardTimers and ResumeAllWizardTimers. It is also exposed as IsPaused.
    /// </summary>
    [HideInInspector]
    public bool stopAllTimers = false;

    public Timer turnTimer;

    public bool turnBasedGestureCheck = true;

    [HideInInspector]
    public bool selectionEffectOnlyOnce = false;
    
    public bool isTrickOrAbilityTutorialshown = false;

    [HideInInspector]
    public WizardController selectedWizard;

    public WizardController previousSelectedWizard;
    private ArenaManager arenaManager;
    /// <summary>
    /// Turn timers deferred during a pause, at most one per wizard. They are replayed and cleared
    /// on resume.
    /// </summary>
    private List<ResumeWizardInfo> resumeWizards = new List<ResumeWizardInfo>();

    public List<WizardController> attackReadyWizards = new List<WizardController>();

    public bool IsTurnBaseEnabled
    {
        get => enableTurnBased;
        set => enableTurnBased = value;
    }

    public float ShowDownTimer => slowDown;

    public bool EnableTimeout
    {
        get => enableTimeout;
        set => enableTimeout = value;
    }

    public bool IsPaused
    {
        get => stopAllTimers;
        set => stopAllTimers = value;
    }

    public float CurrentTurnTime
    {
        get
        {
            if (turnTimer != null)
            {
                return turnTimer.CurrentTime;
            }

            return 0;
        }
    }

    public void Init()
    {
        if (GameManager.Instance.isFirstScene)
        {
            resumeTime = GameDb.DB.masterValues.pauseTurnTime;
        }

        var completedlevel = SessionDb.DB.GetFinishedLevelsInEpisode(0);
        // Timeouts unlock once the number of finished levels in episode 0 reaches the database
        // threshold.
        if (completedlevel >= GameDb.DB.masterValues.enableTimeoutLevel)
        {
            enableTimeout = true;
        }

        // OnDestroy unhooks from this timer, so it relies on Init having created it.
        turnTimer = gameObject.AddComponent<Timer>();
        arenaManager = FindObjectOfType<ArenaManager>();
    }

    public bool CanStartTurnTimer(WizardController wizard)
    {
        // Allowed when turn-based play is off, when nothing is paused, or for the selected wizard.
        // During a pause, only the other wizards wait.
        if (!IsTurnBaseEnabled || !stopAllTimers || selectedWizard == wizard)
        {
            return true;
        }

        return false;
    }

    public bool AddTurnTimer(WizardController wizard, float time, bool resetTimer = true, WizardController.IdleState.State state = WizardController.IdleState.State.Waiting)
    {
        // A wizard that is already queued is rejected with false, so the first queued request
        // wins.
        if (resumeWizards.FindAll(obj => obj.wizard == wizard).Count > 0)
        {
            return false;
        }

        var resumeWizard = new ResumeWizardInfo();
        resumeWizard.wizard = wizard;
        resumeWizard.time = time;
        resumeWizard.resetTimer = true;
        resumeWizard.state = state;
        resumeWizards.Add(resumeWizard);
        return true;
    }

    public void WizardSelection(WizardController wizardController)
    {
        selectedWizard = wizardController;
        // Left-team heroes are marked selected through their trigger's SelectMe. Right-team
        // targets only get the enemyselected flag.
        if (selectedWizard != null && selectedWizard.team == WizardController.Team.Left)
        {
            if (selectedWizard.GetComponent<SelectionTrigger>() != null && !(selectedWizard.GetComponent<SelectionTrigger>().selected))
            {
                selectedWizard.GetComponent<SelectionTrigger>().SelectMe();
            }

            if (selectedWizard != null && arenaManager != null && arenaManager.turnbasedSystem)
            {
                // When the arena's turn-based system is on, the selection effect plays only if
                // selectionEffectOnlyOnce was set, and playing it clears the flag.
                if (selectionEffectOnlyOnce)
                {
                    StartCoroutine(selectedWizard.StartSelectionEffectCoroutine());
                    selectionEffectOnlyOnce = false;
                }
            }
            else if (selectedWizard != null)
            {
                StartCoroutine(selectedWizard.StartSelectionEffectCoroutine());
            }
        }
        else if (selectedWizard != null && selectedWizard.team == WizardController.Team.Right)
        {
            if (selectedWizard.GetComponent<SelectionTrigger>() != null && !(selectedWizard.GetComponent<SelectionTrigger>().enemyselected))
            {
                selectedWizard.GetComponent<SelectionTrigger>().enemyselected = true;
            }

            StartCoroutine(selectedWizard.StartSelectionEffectCoroutine());
        }
    }

    public void StopAllWizardTimers(WizardController wizard)
    {
        stopAllTimers = true;
        // Team.Both gathers both sides, and every non-null wizard returned is frozen.
        var wizards = WizardController.FindAll(WizardController.Team.Both);
        Array.ForEach(wizards, a =>
        {
            if (a != null)
            {
                var shields = a.GetComponents<Shield>();
                for (var i = 0; i < shields.Length; i++)
                {
                    if (shields[i].ShieldTimer != null)
                    {
                        shields[i].ShieldTimer.Pause();
                    }
                }

                a.TurnTimer.Pause();
                // The wizard's timeScale drops to 0.1 while paused. Resume sets it back to 1 only
                // for the wizards it resumes.
                a.timeScale = 0.1f;
            }
        });
    }

    public void ResumeAllWizardTimers(WizardController wizard, bool isTurnOver = true)
    {
        // Returns early unless turn-based play is on and a pause is active, so a second call does
        // nothing.
        if (!IsTurnBaseEnabled || !IsPaused)
        {
            return;
        }

        if (turnTimer != null)
        {
            turnTimer.OnTimeout -= HandleAttackReady;
            turnTimer.Reset();
        }

        if (isTurnOver)
        {
            arenaManager.DisableSelectedHeroAnim(wizard);
        }
        stopAllTimers = false;

        var wizards = WizardController.FindAll(WizardController.Team.Both);
        Array.ForEach(wizards, a =>
        {
            // Dead, summoned and stunned wizards are skipped, so they keep their paused timers and
            // their 0.1 timeScale.
            if (a != null && !a.IsDead && !a.IsSummon && !a.IsStunning)
            {
                var shields = a.GetComponents<Shield>();
                for (var i = 0; i < shields.Length; i++)
                {
                    if (shields[i].ShieldTimer != null)
                    {
                        shields[i].ShieldTimer.Resume(false, a, false);
                    }
                }

                a.TurnTimer.Resume(false, a, false);
                a.timeScale = 1f;
            }
        });

        // The selection is re-read from the first wizard whose SelectionTrigger is marked
        // selected, or null if there is none. GetComponent is called on every wizard, so each one
        // is expected to carry that component.
        selectedWizard = Array.Find(wizards, w =>
        {
            var selectedValue = true;
            return w.GetComponent<SelectionTrigger>().selected == selectedValue;
        });

        if (resumeWizards.Count > 0)
        {
            // The queue is copied and cleared before replay, so entries added during replay go
            // into a fresh queue instead of the list being walked.
            var tempList = new List<ResumeWizardInfo>(resumeWizards);
            resumeWizards.Clear();

            tempList.ForEach(obj =>
            {
                if (obj != null && !obj.wizard.IsDead)
                {
                    var shield = obj.wizard.GetComponent<Shield>();
                    // A queued state is reset to Waiting when the wizard has a shield or taunt
                    // component that is no longer active.
                    if (shield != null && !shield.IsActive)
                    {
                        obj.state = WizardController.IdleState.State.Waiting;
                    }

                    var tauntAttack = obj.wizard.GetComponent<TauntAttack>();
                    if (tauntAttack != null && !tauntAttack.IsActive)
                    {
                        obj.state = WizardController.IdleState.State.Waiting;
                    }

                    obj.wizard.ResumeTurnTimer(obj.time, obj.resetTimer, obj.state);
                }
            });
            tempList = null;
        }
    }

    private void HandleAttackReady()
    {
    }

    public WizardController GetAttackReadyWizard()
    {
        // Returns the first left-team hero only when every living, non-summoned hero is
        // attack-ready. Otherwise it returns null, including when there are no such heroes.
        var wizards = WizardController.FindAll(WizardController.Team.Both);
        wizards = Array.FindAll(wizards, a => a != null && !a.IsSummon && a.team == WizardController.Team.Left && !a.IsDead);

        var attackReady = Array.FindAll(wizards, a => a.AttackReady);
        if (attackReady.Length > 0 && attackReady.Length == wizards.Length)
        {
            return attackReady[0];
        }
        return null;
    }

    public void EnableAllies(WizardController wizard)
    {
    }

    private void OnDestroy()
    {
        turnTimer.OnTimeout -= HandleAttackReady;
    }

    public void SelectWizard(WizardController wizard)
    {
        // Summons, dead wizards and treasure chests cannot be selected.
        if (!wizard.IsSummon && !wizard.IsDead && !wizard.IsTreasureChest)
        {
            if (IsTurnBaseEnabled)
            {
                WizardSelection(wizard);
            }
            else
            {
                var wizards = WizardController.FindAll(WizardController.Team.Both);
                var selectedWizard = Array.FindAll(wizards, w =>
                {
                    var teamValue = WizardController.Team.Left;
                    var selectedValue = true;
                    return w.team == teamValue && w.selectionTrigger.selected == selectedValue;
                });
                // Outside turn-based play, a hero is selected only if no left-team hero is already
                // selected. Right-team wizards are ignored here.
                if (selectedWizard.Length == 0 && wizard.team == WizardController.Team.Left)
                {
                    this.selectedWizard = wizard;
                    wizard.selectionTrigger.SelectMe();
                    StartCoroutine(wizard.StartSelectionEffectCoroutine());
                }
            }
        }
    }

    /// <summary>
    /// One deferred turn-timer request, holding the arguments later passed to ResumeTurnTimer.
    /// </summary>
    private class ResumeWizardInfo
    {
        public WizardController wizard;
        public float time;
        public bool resetTimer;
        public WizardController.IdleState.State state;
    }
}

/*
 * Helpers for the arena's turn flow: picking the living, non-summon left-team wizard furthest
 * along its turn timer, starting that wizard's countdown watch, stepping the time-scale counter
 * between waves, and sending the current wave's enemies to their bases. The isWatchRunning flag is
 * shared state. StartTimer's return value sets it and the timer's completion callback clears it,
 * so a second watch cannot start while one is still running. The remaining static members are
 * small predicates, comparers and actions shaped for search, sort and ForEach calls.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Diagnostics;

public partial class ArenaManager : MonoBehaviour
{
    public void CheckAndShowCountdownWatch()
    {
        // Nothing happens under autoplay or while a watch already runs.
        if (!IsAutoPlayEnabled && !isWatchRunning)
        {
            WizardController[] heroes = WizardController.FindAll(WizardController.Team.Left);
            if (heroes != null)
            {
                // The watch is only started when no left wizard is ready to attack or attacking.
                if (Array.FindAll(heroes, delegate (WizardController w)
                {
                    return w != null && (w.AttackReady || w.attacking);
                }).Length == 0)
                {
                    heroes = Array.FindAll(heroes, delegate (WizardController w)
                    {
                        return !w.IsSummon && !w.IsDead;
                    });
                    if (heroes != null && heroes.Length > 0)
                    {
                        // The sort is ascending by progress, so the last element is the most
                        // advanced. For progress values 0.2, 0.9 and 0.5, the order becomes 0.2,
                        // 0.5, 0.9, and the 0.9 wizard is chosen. Array.Sort is unstable, so the
                        // winner among ties is not fixed.
                        Array.Sort(heroes, delegate (WizardController x, WizardController y)
                        {
                            return x.TurnTimerProgress.CompareTo(y.TurnTimerProgress);
                        });
                        WizardController selectedCharacter = heroes[heroes.Length - 1];
                        var watch = selectedCharacter.gui.wizardBarsUI.watch;
                        if (watch != null)
                        {
                            // The flag stays false if StartTimer returns false. Otherwise the
                            // callback resets it when the timer finishes, allowing a later call to
                            // start a new watch.
                            isWatchRunning = watch.StartTimer(() =>
                            {
                                isWatchRunning = false;
                            });
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same choice as the watch logic but skips the readiness check. Returns null when no
    /// living non-summon left wizard exists.
    /// </summary>
    public WizardController GetNextAttacker()
    {
        WizardController[] heroes = WizardController.FindAll(WizardController.Team.Left);
        if (heroes != null)
        {
            heroes = Array.FindAll(heroes, delegate (WizardController w)
            {
                return w != null && !w.IsSummon && !w.IsDead;
            });
            if (heroes != null && heroes.Length > 0)
            {
                Array.Sort(heroes, delegate (WizardController x, WizardController y)
                {
                    return x.TurnTimerProgress.CompareTo(y.TurnTimerProgress);
                });
                WizardController selectedCharacter = heroes[heroes.Length - 1];
                return selectedCharacter;
            }
        }
        return null;
    }

    #region Next Wave Handling

    /// <summary>
    /// Steps the counter 0→2→1→0 and calls IncreaseTimeScaleValue on each step. Any other counter
    /// value is left as is and the call is skipped.
    /// </summary>
    private void NextWaveWizardSpeed () {
		if (timeScalecount == 0) {
			timeScalecount = 2;
			IncreaseTimeScaleValue ();
		} else if (timeScalecount == 1) {
			timeScalecount = 0;
			IncreaseTimeScaleValue ();
		} else if (timeScalecount == 2) {
			timeScalecount = 1;
			IncreaseTimeScaleValue ();
		}
    }
  
    #endregion

    private void CallMoveToBase()
    {
        // If no entry matches currentWaveID, List.Find yields a default pair, so the overload
        // receives a null wizard list.
        CallMoveToBase(enemyWizards.Find((KeyValuePair<int, List<WizardController>> data) => data.Key == currentWaveID).Value);

        // Listeners are notified only after the move order has been issued.
        if (OnWizardStartMoving != null) OnWizardStartMoving();
    }

    private bool IsCurrentWave(KeyValuePair<int, List<WizardController>> data)
    {
        return data.Key == currentWaveID;
    }

    private bool IsCurrentWave2(KeyValuePair<int, List<WizardController>> data)
    {
        return data.Key == currentWaveID;
    }

    private static void SetWaveTeamRight(WaveInfo obj)
    {
        obj.team = WizardController.Team.Right;
    }

    private static bool HasVoiceOver(WizardController w)
    {
        return GameManager.Instance.CharacterCodeWithVOs.Contains(w.id);
    }

    private static bool HasVoiceOver2(WizardController w)
    {
        return GameManager.Instance.CharacterCodeWithVOs.Contains(w.id);
    }

    /// <summary>
    /// Orders by rendered height, shortest first. Each wizard must carry a Renderer component.
    /// </summary>
    private static int CompareRendererHeight(WizardController a, WizardController b)
    {
        return a.GetComponent<Renderer>().bounds.size.y
            .CompareTo(b.GetComponent<Renderer>().bounds.size.y);
    }

    private static int CompareRendererHeight2(WizardController a, WizardController b)
    {
        return a.GetComponent<Renderer>().bounds.size.y
            .CompareTo(b.GetComponent<Renderer>().bounds.size.y);
    }

    private static bool IsNotNull(WizardController obj)
    {
        return obj != null;
    }

    private static bool IsNotNull2(WizardController obj)
    {
        return obj != null;
    }

    /// <summary>
    /// Orders by base x descending, so the wizard furthest right comes first.
    /// </summary>
    private static int CompareBaseXDescending(WizardController x, WizardController y)
    {
        return y.CurrentBasePosition.x.CompareTo(x.CurrentBasePosition.x);
    }

    private static int CompareBaseXAscending(WizardController x, WizardController y)
    {
        return x.CurrentBasePosition.x.CompareTo(y.CurrentBasePosition.x);
    }

    /// <summary>
    /// Orders spawn points by y ascending, lowest first.
    /// </summary>
    private static int CompareSpawnPointY(Vector2 a, Vector2 b)
    {
        return a.y.CompareTo(b.y);
    }

    /// <summary>
    /// An artifact counts only when it exists and has a non-empty id.
    /// </summary>
    private static bool IsValidArtifact(ArtifactInfo a)
    {
        return a != null && !string.IsNullOrEmpty(a.id);
    }

    private static bool IsValidTrick(TrickInfo a)
    {
        return a != null && !string.IsNullOrEmpty(a.id);
    }

    /// <summary>
    /// Orders attacks by priority ascending, so lower numbers come first.
    /// </summary>
    private static int CompareAttackPriority(AttackInfo a, AttackInfo b)
    {
        return a.priority.CompareTo(b.priority);
    }

    private static int CompareAttackPriority2(AttackInfo a, AttackInfo b)
    {
        return a.priority.CompareTo(b.priority);
    }

    private static bool IsNotDirect(CombatCharacterInfo c)
    {
        return !c.isDirect;
    }

    private static bool IsNotDirect2(CombatCharacterInfo c)
    {
        return !c.isDirect;
    }

    /// <summary>
    /// Null entries are skipped, so lists holding destroyed wizards can be passed as they are.
    /// </summary>
    private static void PauseTurnTimer(WizardController h)
    {
        if (h != null)
        {
            h.TurnTimer.Pause();
        }
    }

    private static bool IsNull(WizardController wiz)
    {
        return wiz == null;
    }

    private static bool IsRepeatable(CombatCharacterInfo c)
    {
        return c.isRepetable;
    }

    private static bool IsAlive(WizardController obj)
    {
        return obj != null && !obj.IsDead;
    }

    /// <summary>
    /// Ends every IAttack except Shield. Components that are not IAttack are ignored.
    /// </summary>
    private static void EndNonShieldAttack(MonoBehaviour att)
    {
        IAttack a = att as IAttack;
        if (a != null && !(att is Shield))
        {
            a.EndAttack();
        }
    }

    /// <summary>
    /// The target is 8 units right of the current position at the same height. The wizard then
    /// walks there.
    /// </summary>
    private static void WalkForward(WizardController wizard)
    {
        wizard.nextBasePosition = new Vector2(wizard.transform.position.x + 8, wizard.transform.position.y);
        wizard.MoveToNextBase(WizardController.IdleState.State.Walk);
    }

    private static bool IsNotNull3(WizardController obj)
    {
        return obj != null;
    }

    private static int CompareRendererHeight3(WizardController a, WizardController b)
    {
        return a.GetComponent<Renderer>().bounds.size.y
            .CompareTo(b.GetComponent<Renderer>().bounds.size.y);
    }

    /// <summary>
    /// Matches only left-team wizards, and w must not be null.
    /// </summary>
    private static bool IsLeftTeam(WizardController w)
    {
        return w.team == WizardController.Team.Left;
    }
}

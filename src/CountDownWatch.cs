/*
 * Shows a radial countdown above a wizard's head that drains as the wizard's turn timer advances.
 * StartTimer arms the watch and stores a one-shot callback. OnTimerStarted records the timer's
 * current progress as the starting point. Update then drains fillImage from 1 to 0 across the rest
 * of the timer and fires the End trigger, and OnTimerEnded runs the callback once. The animator
 * triggers Start, Stop and End drive the visuals. Wizard must be set before OnDestroy, which
 * unsubscribes from both the wizard and its arena manager.
 */
using System;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CountDownWatch : MonoBehaviour
{
    public Animator animator;
    public Image fillImage;
    public RectTransform rectTransform;
    public RectTransform pauseRectTransform;

    /// <summary>
    /// A one-shot callback: OnTimerEnded invokes it and clears it, and each successful StartTimer
    /// replaces it.
    /// </summary>
    private event Action onTimerEnded;
    private Bone headBone;
    /// <summary>
    /// The turn-timer progress recorded when draining began. Update measures the remaining fill
    /// relative to this value.
    /// </summary>
    private float normalizedTime;
    /// <summary>
    /// isWatchRunning means StartTimer has armed the watch. isTimerRunning means the fill is
    /// actively draining.
    /// </summary>
    private bool isTimerRunning;
    private bool isWatchRunning;

    private WizardController wizard;

    public bool IsWatchRunning
    {
        get => isWatchRunning;
        set => isWatchRunning = value;
    }

    public WizardController Wizard
    {
        get => wizard;
        set
        {
            wizard = value;
            wizard.OnAttackBegin += OnAttackBegin;
            wizard.OnDeath += OnDeath;
            wizard.arenaManager.OnWaveCompleted += OnWaveCompleted;
            wizard.arenaManager.OnGameOver += OnGameOver;
            if (wizard.GetComponent<SkeletonAnimator>() != null)
            {
                // The bone is looked up once here. Update follows it so the watch stays above the
                // head.
                headBone = wizard.GetComponent<SkeletonAnimator>().skeleton.FindBone("ImpactHeadFx");
            }
        }
    }

    public bool StartTimer(Action OnTimerEnded)
    {
        // If the watch is already armed, this returns false and keeps the earlier callback.
        if (!IsWatchRunning)
        {
            IsWatchRunning = true;

            onTimerEnded = OnTimerEnded;
            fillImage.fillAmount = 0;
            animator.SetTrigger("Start");

            return true;
        }

        return false;
    }

    public void OnTimerStarted()
    {
        if (IsWatchRunning && !isTimerRunning)
        {
            // If the turn timer is already full there is nothing to drain, so the watch ends
            // immediately.
            if (wizard.TurnTimer.NormalizedTime == 1f)
            {
                fillImage.fillAmount = 0f;
                animator.SetTrigger("End");
            }
            else
            {
                isTimerRunning = true;

                fillImage.fillAmount = 1;
                normalizedTime = wizard.TurnTimer.NormalizedTime;
            }
        }
    }

    public void OnTimerEnded()
    {
        if (IsWatchRunning)
        {
            if (onTimerEnded != null)
            {
                onTimerEnded();
                onTimerEnded = null;
            }

            if (isTimerRunning)
            {
                isTimerRunning = false;
            }
        }
    }

    public void OnTimerStopped()
    {
        if (IsWatchRunning)
        {
            IsWatchRunning = false;
            isTimerRunning = false;
        }
    }

    private void OnAttackBegin()
    {
        if (IsWatchRunning)
        {
            animator.SetTrigger("Stop");
        }
    }

    private void OnWaveCompleted(int waveNumber)
    {
        Dismiss();
    }

    private void OnDeath(WizardController wizardController)
    {
        if (wizard == wizardController)
        {
            Destroy();
        }
    }

    private void OnGameOver(WizardController.Team team)
    {
        if (wizard.team == team)
        {
            Destroy();
        }
    }

    private void Update()
    {
        if (headBone != null)
        {
            if (wizard != null)
            {
                if (!wizard.attacking)
                {
                    // Converts the bone's skeleton-space coordinates to world space and lifts the
                    // watch 0.75 units. The position stays fixed while the wizard is attacking.
                    var position = wizard.transform.TransformPoint(new Vector3(headBone.WorldX, headBone.WorldY, 0));
                    var position2 = new Vector3(position.x, position.y + 0.75f, 0);
                    rectTransform.parent.transform.position = position2;
                }
            }
            else
            {
                // If the wizard has been destroyed, the whole watch object is destroyed with it.
                Destroy(rectTransform.parent.gameObject);
            }
        }

        // update fill amount to current
        if (isTimerRunning && fillImage.fillAmount > 0)
        {
            // Example: draining started at 0.4 and the timer is now at 0.7, so fill = 1 - (0.3 /
            // 0.6) = 0.5. A timer at 1 gives 0, which fires End only once, because the outer check
            // requires a fill above 0.
            fillImage.fillAmount = 1 - ((wizard.TurnTimer.NormalizedTime - normalizedTime) / (1 - normalizedTime));
            if (fillImage.fillAmount <= 0)
            {
                fillImage.fillAmount = 0;
                animator.SetTrigger("End");
            }
        }
    }

    private void Dismiss()
    {
        if (IsWatchRunning)
        {
            if (isTimerRunning)
            {
                fillImage.fillAmount = 0;
                animator.SetTrigger("End");
            }

            animator.SetTrigger("Stop");
        }
    }

    private void Destroy()
    {
        // Runs any pending callback and disarms the watch before the shrink, so listeners are not
        // left waiting on a watch that is disappearing.
        OnTimerEnded();
        OnTimerStopped();
        // Shrinks the watch to nothing over 0.125 seconds, then destroys the parent object that
        // Update positions.
        rectTransform.DOScale(Vector3.zero, 0.125f).OnComplete(() =>
        {
            Destroy(rectTransform.parent.gameObject);
        }).SetEase(Ease.InQuart);
    }

    private void OnDestroy()
    {
        wizard.OnAttackBegin -= OnAttackBegin;
        wizard.OnDeath -= OnDeath;
        wizard.arenaManager.OnWaveCompleted -= OnWaveCompleted;
        wizard.arenaManager.OnGameOver -= OnGameOver;
    }
}

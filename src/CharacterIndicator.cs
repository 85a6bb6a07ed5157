/*
 * Passes a wizard's attack-ready, attack-end and death-animation events on to listeners as this
 * indicator's own callbacks. The subscriptions are made in Start, and only if wizard is already
 * assigned by then. On death it notifies listeners and destroys itself half a second later. On
 * attack end it also reactivates its game object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterIndicator : MonoBehaviour
{
    public Image characterIcon;

    public WizardController wizard;

    public Action<CharacterIndicator> OnAttackStart;
    public Action OnAttackEnd;
    public Action<CharacterIndicator> OnDeath;

    private void Start()
    {
        if (wizard != null)
        {
            wizard.OnAttackReady += OnAttackReady;
            wizard.OnAttackEnd += OnAttackFinished;
            wizard.OnDeathAnimationComplete += OnDead;
        }
    }

    private void OnDead(WizardController wizard)
    {
        if (OnDeath != null)
        {
            OnDeath(this);
        }

        Destroy(gameObject, 0.5f);
    }

    private void OnAttackFinished()
    {
        if (OnAttackEnd != null)
        {
            OnAttackEnd();
        }

        gameObject.SetActive(true);
    }

    private void OnAttackReady()
    {
        if (OnAttackStart != null)
        {
            OnAttackStart(this);
        }
    }

    private void OnDestroy()
    {
        if (wizard != null)
        {
            wizard.OnAttackReady -= OnAttackReady;
            wizard.OnAttackEnd -= OnAttackFinished;
        }

        // Clearing both callbacks drops the references to listeners once the indicator is gone.
        OnAttackStart = null;
        OnAttackEnd = null;
    }
}

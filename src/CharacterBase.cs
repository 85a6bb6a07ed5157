/*
 * Draws the spinning, type-coloured base under one wizard and the selection marker above it.
 * Assigning Wizard subscribes to the wizard's attack, death and game-over events and to the static
 * gesture-target list, then picks the base sprite. OnDestroy removes those same subscriptions
 * through the wizard field, so Wizard must be set before the object is destroyed. A single looping
 * tween spins the base: attack-ready plays it and attack-end pauses it. Every frame, the base's
 * position is written back to the wizard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class CharacterBase : MonoBehaviour
{
    public SpriteRenderer baseSpriteRenderer;
    public SpriteRenderer selectionSpriteRenderer;
    public Sprite[] baseSprites;

    /// <summary>
    /// The spin tween's OnKill callback sets this back to null, which lets the start and stop
    /// handlers rebuild it when needed.
    /// </summary>
    private Tween rotationTween;
    private WizardController wizard;

    public WizardController Wizard
    {
        get => wizard;
        // The setter reads the value's events, arenaManager and characterType at once, so it must
        // not be given null.
        set
        {
            wizard = value;
            wizard.OnAttackReady += StartRotation;
            wizard.OnAttackEnd += StopRotation;
            wizard.OnDeath += OnDeath;

            if (wizard.arenaManager != null)
            {
                wizard.arenaManager.OnGameOver += OnGameOver;
            }

            GestureTargets.OnTargetsUpdated += OnTargetsUpdated;

            SetBaseSprite(wizard.characterType);
        }
    }

    private void Start()
    {
        if (rotationTween == null)
        {
            StartRotationTween();
        }
    }

    private void StartRotationTween()
    {
        // Turns the z angle from 0 to -360 over 2 seconds at a linear rate and loops forever (-1),
        // while the x tilt stays at 60 degrees. SetUpdate(true) runs it on unscaled time, so it
        // ignores Time.timeScale.
        rotationTween = DOVirtual.Float(0, -360, 2, amount =>
        {
            // The callback can outlive this component. Unity's overloaded null check keeps it from
            // touching a destroyed renderer.
            if (this != null && baseSpriteRenderer != null)
            {
                baseSpriteRenderer.transform.rotation = Quaternion.Euler(60, 0, amount);
            }
        }).OnKill(() => rotationTween = null).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(true);

        // The tween is created paused, so the base only spins between attack-ready and attack-end.
        rotationTween.Pause();
    }

    /// <summary>
    /// The order of baseSprites must match the types: Dark 0, Fire 1, Magic 2, Might 3, Science 4.
    /// Any other type hides the base instead.
    /// </summary>
    private void SetBaseSprite(WizardController.CharacterType type)
    {
        if (type == WizardController.CharacterType.Dark)
        {
            baseSpriteRenderer.sprite = baseSprites[0];
        }
        else if (type == WizardController.CharacterType.Fire)
        {
            baseSpriteRenderer.sprite = baseSprites[1];
        }
        else if (type == WizardController.CharacterType.Magic)
        {
            baseSpriteRenderer.sprite = baseSprites[2];
        }
        else if (type == WizardController.CharacterType.Might)
        {
            baseSpriteRenderer.sprite = baseSprites[3];
        }
        else if (type == WizardController.CharacterType.Science)
        {
            baseSpriteRenderer.sprite = baseSprites[4];
        }
        else
        {
            baseSpriteRenderer.enabled = false;
        }
    }

    private void StartRotation()
    {
        if (rotationTween == null)
        {
            StartRotationTween();
        }

        if (rotationTween != null)
        {
            rotationTween.Play();
        }
    }

    private void StopRotation()
    {
        // Rebuilds a killed tween in its paused state, so a later StartRotation can simply play
        // it.
        if (rotationTween == null)
        {
            StartRotationTween();
        }

        if (rotationTween != null)
        {
            rotationTween.Pause();
        }
    }

    private void OnDeath(WizardController wizard)
    {
        // The death event passes the dying wizard, so only the base tied to that wizard reacts.
        if (this.wizard == wizard)
        {
            Destroy();
        }
    }

    private void OnGameOver(WizardController.Team team)
    {
        Destroy();
    }

    private void OnTargetsUpdated(List<WizardController> targets)
    {
        selectionSpriteRenderer.enabled = wizard != null && targets.Contains(wizard);
    }

    /// <summary>
    /// Deactivates the wizard's bars and this object rather than destroying them. The event
    /// subscriptions remain until Unity actually destroys the object.
    /// </summary>
    private void Destroy()
    {
        wizard.gui.wizardBarsUI.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        wizard.OnAttackReady -= StartRotation;
        wizard.OnAttackEnd -= StopRotation;
        wizard.OnDeath -= OnDeath;

        if (wizard.arenaManager != null)
        {
            wizard.arenaManager.OnGameOver -= OnGameOver;
        }

        GestureTargets.OnTargetsUpdated -= OnTargetsUpdated;

        if (rotationTween != null)
        {
            rotationTween.Kill();
        }
    }

    private void Update()
    {
        if (wizard != null)
        {
            wizard.CurrentBasePosition = transform.position;
        }
    }
}

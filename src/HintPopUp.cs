/*
 * Animated tutorial hint box. Show starts a coroutine that plays the hide animation of any hint
 * already up, and only when none was up waits and fires the show trigger for the requested anchor;
 * it then records the type and text. OnShowStart fills and sizes the text box and anchors the
 * panel. OnHideFinished resets the panel, re-fires the show trigger for the stored type and runs a
 * one-shot callback. popUpType is the shared state: Hide reads it to pick a hide trigger and
 * resets it to None, and the show path sets it afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;

[Serializable]
public class HintPopUp : TutorialDialogueView
{
    public Animator animator;
    public Transform box;
    public RectTransform animationPanel;
    [SerializeField]
    public RectTransform characterBgPanel;
    bool isTutorialHint;
    string description;

    /// <summary>
    /// Trigger hashes are computed once per instance, so SetTrigger needs no string lookup; Reset
    /// is fired right after each hide trigger.
    /// </summary>
    int TopLeftCorner_Show = Animator.StringToHash("TopLeftCorner_Show");
    int TopLeftCorner_Hide = Animator.StringToHash("TopLeftCorner_Hide");
    int BottomCenter_Show = Animator.StringToHash("BottomCenter_Show");
    int BottomCenter_Hide = Animator.StringToHash("BottomCenter_Hide");
    int BottomCentre_AboveAbility = Animator.StringToHash("BottomCentre_AboveAbility");
    int BottomCentre_AboveAbilityHide = Animator.StringToHash("BottomCentre_AboveAbilityHide");
    int Reset = Animator.StringToHash("Reset");

    public HintPopUpType popUpType;

    /// <summary>
    /// One-shot: OnHideFinished calls it and then clears it, so it has to be attached again for
    /// each hide.
    /// </summary>
    public Action OnFinishAnimation;

    //Inspector Properties
    public HintPopUpType inspectorPopUp;
    public string descriptionInfo;
    public bool fullBox = true;
    // Method to Show Hint: HintPopUpType popUpType - start position, string description: text message

    public void Show(HintPopUpType popUpType, string description, float hideAfterSecs = 0, float showAfterSecs = 0)
    {
        // A hideAfterSecs of zero or less keeps the hint until Hide is called. showAfterSecs
        // delays the show trigger only when no hint was visible.
        StartCoroutine(SetUpHint(popUpType, description, hideAfterSecs, showAfterSecs));
    }

    private IEnumerator SetUpHint(HintPopUpType popUpType, string description, float hideAfterSecs = 0, float showAfterSecs = 0)
    {
        // Hide dismisses any current hint and reports whether one was up. If one was, no show
        // trigger fires here; OnHideFinished fires it later for the type stored below. For
        // example, with TopLeft visible, Show(BottomCenter) fires TopLeftCorner_Hide now and
        // BottomCenter_Show from OnHideFinished.
        if (!Hide())
        {
            yield return new WaitForSeconds(showAfterSecs);
            switch (popUpType)
            {
                case HintPopUpType.TopLeft:
                case HintPopUpType.TopCenter:
                case HintPopUpType.TopRight:
                    animator.SetTrigger(TopLeftCorner_Show);
                    break;
                case HintPopUpType.BottomCenter:
                case HintPopUpType.BottomLeft:
                case HintPopUpType.BottomRight:
                    animator.SetTrigger(BottomCenter_Show);
                    break;
                case HintPopUpType.BottomCentreAboveAbility:
                    animator.SetTrigger(BottomCentre_AboveAbility);
                    break;
            }
        }

        // Assigned after Hide has reset the type to None, so this is the type that OnShowStart,
        // OnHideFinished and the next Hide will use.
        this.popUpType = popUpType;
        this.description = description;
        if (hideAfterSecs > 0)
        {
            // Hide is called by name. Because Hide cancels any pending call first, an older timer
            // cannot close a newer hint.
            Invoke("Hide", hideAfterSecs);
        }
    }

    public void Show(HintPopUpType popUpType, string description, bool changeScene, bool needToTriggerNext, bool needToCompleteBefore, bool noStepCompletion, bool dontBringUp, float hideAfterSecs = 0, float showAfterSecs = 0)
    {
        // These flags are read by ButtonAction when the hint's button is pressed; showing itself
        // works as in the simpler overload.
        _changeScene = changeScene;
        _needToTriggerNext = needToTriggerNext;
        _needToCompleteBefore = needToCompleteBefore;
        _noStepCompletion = noStepCompletion;
        this.StartCoroutine(this.SetUpHint(popUpType, description, hideAfterSecs, showAfterSecs));
    }

    public void SetView(string description)
    {
        descriptionText.text = description;
        // Line spacing follows the current language code: 0.7 for ru, tr and fr, 1 for ko and ja,
        // and 0.6 for all others.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            descriptionText.lineSpacing = 0.7f;
        }
        else if(LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            descriptionText.lineSpacing = 1f;
        }
        else if ( LocalizationManager.Instance.GetCurrentLanguage() == "tr" || LocalizationManager.Instance.GetCurrentLanguage() == "fr")
        {
            descriptionText.lineSpacing = 0.7f;
        }
        else
        {
            descriptionText.lineSpacing = 0.6f;
        }
        if (Utility.GetFont() != null)
        {
            descriptionText.font = Utility.GetFont();
        }
    }

    /// <summary>
    /// The box width is the text's preferred width, capped at 1260, and the panel adds the
    /// character panel's width to it. A 900-wide text with a 300-wide character panel gives a
    /// 1200-wide panel. Centre types then shift left by half that width, right types by the full
    /// width minus 50, and bottom rows move to y = -367.
    /// </summary>
    public void OnShowStart()
    {
        SetView(description);
        if (!animationPanel.gameObject.activeSelf)
        {
            animationPanel.gameObject.SetActive(true);
        }
        
        float descriptionWidth = 0.0f;
        // Without a box the width stays 0, so the panel becomes only as wide as the character
        // panel.
        if (box != null)
        {
            RectTransform rect = box.GetComponent<RectTransform>();

            descriptionWidth = descriptionText.preferredWidth;


            if (descriptionWidth > 1260f)
            {
                descriptionWidth = 1260f;
            }


            box.GetComponent<RectTransform>().sizeDelta = new Vector2(descriptionWidth, rect.sizeDelta.y);
        }
        Vector2 spaceShip;
         spaceShip = new Vector2(0f, 0f);
        if(Utility.AspectRatio== EAspectRatio.IPad)
        {
            spaceShip.x -= 156f;
        }
        descriptionWidth = descriptionWidth + characterBgPanel.sizeDelta.x;


        animationPanel.sizeDelta = new Vector2(descriptionWidth, animationPanel.sizeDelta.y);

        float xSpace = 50;
        switch (popUpType)
        {
            case HintPopUpType.TopCenter:
                animationPanel.anchorMax = new Vector2(0.5f, 1f);
                animationPanel.anchorMin = new Vector2(0.5f, 1f);
                spaceShip.x = -descriptionWidth / 2;
                spaceShip.y = 0;
                break;
            case HintPopUpType.TopLeft:
                animationPanel.anchorMax = new Vector2(0f, 1f);
                animationPanel.anchorMin = new Vector2(0f, 1f);
                spaceShip.y = 0;
                spaceShip.x = 0;
                break;
            case HintPopUpType.TopRight:
                animationPanel.anchorMax = new Vector2(1f, 1f);
                animationPanel.anchorMin = new Vector2(1f, 1f);
                spaceShip.x = -descriptionWidth + xSpace;
                spaceShip.y = 0;
                break;
            case HintPopUpType.BottomCenter:
                animationPanel.anchorMax = new Vector2(0.5f, 0f);
                animationPanel.anchorMin = new Vector2(0.5f, 0f);
                spaceShip.x = -descriptionWidth / 2;
                spaceShip.y = -367;
                break;
            case HintPopUpType.BottomCentreAboveAbility:
                animationPanel.anchorMax = new Vector2(0.5f, 0f);
                animationPanel.anchorMin = new Vector2(0.5f, 0f);
                // The above-ability position is fixed rather than derived from the width.
                spaceShip.x = -500;
                spaceShip.y = 300;
                break;
            case HintPopUpType.BottomLeft:
                animationPanel.anchorMax = new Vector2(0f, 0f);
                animationPanel.anchorMin = new Vector2(0f, 0f);
                spaceShip.x = 0;
                spaceShip.y = -367f;
                break;
            case HintPopUpType.BottomRight:
                animationPanel.anchorMax = new Vector2(1f, 0f);
                animationPanel.anchorMin = new Vector2(1f, 0f);
                spaceShip.x = -descriptionWidth + xSpace;
                spaceShip.y = -367;
                break;
        }
       
        animationPanel.anchoredPosition = spaceShip;

        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip, false);

    }


    /// <summary>
    /// Returns the panel, hidden, to a bottom-left anchor at (0, -367) and resets the animator. It
    /// then re-fires the show trigger for popUpType. After a plain Hide that type is None, so
    /// nothing shows; after a replacement it is the new hint's type.
    /// </summary>
    public void OnHideFinished()
    {
        animationPanel.anchorMax = Vector2.zero;
        animationPanel.anchorMin = Vector2.zero;
        if (animationPanel.gameObject.activeSelf)
        {
            animationPanel.gameObject.SetActive(false);
        }
        animationPanel.anchoredPosition = new Vector2(0, -367);
        animator.SetTrigger(Reset);
        switch (popUpType)
        {
            case HintPopUpType.TopLeft:
            case HintPopUpType.TopCenter:
            case HintPopUpType.TopRight:
                animator.SetTrigger(TopLeftCorner_Show);
                break;
            case HintPopUpType.BottomCenter:
            case HintPopUpType.BottomLeft:
            case HintPopUpType.BottomRight:
                animator.SetTrigger(BottomCenter_Show);
                break;
            case HintPopUpType.BottomCentreAboveAbility:
                animator.SetTrigger(BottomCentre_AboveAbility);
                break;
        }
        // Cleared after the call, so a later hide does not run the same callback again.
        if (OnFinishAnimation != null)
        {
            OnFinishAnimation();
            OnFinishAnimation = null;
        }
    }
    // Hide method that will hide the pop up automatically
    public virtual bool Hide()
    {
        // Returns true only when a hint type was set, which SetUpHint uses to tell whether a hide
        // animation has just started.
        bool status = false;
        if (IsInvoking("Hide"))
        {
            CancelInvoke("Hide");
        }
        switch (popUpType)
        {
            case HintPopUpType.TopLeft:
            case HintPopUpType.TopCenter:
            case HintPopUpType.TopRight:
                animator.SetTrigger(TopLeftCorner_Hide);
                animator.SetTrigger(Reset);
                status = true;
                break;
            case HintPopUpType.BottomCenter:
            case HintPopUpType.BottomLeft:
            case HintPopUpType.BottomRight:
                animator.SetTrigger(BottomCenter_Hide);
                animator.SetTrigger(Reset);
                status = true;
                break;
            case HintPopUpType.BottomCentreAboveAbility:
                animator.SetTrigger(BottomCentre_AboveAbilityHide);
                animator.SetTrigger(Reset);
                status = true;
                break;

        }
        popUpType = HintPopUpType.None;
        return status;
    }

    public override void ButtonAction()
    {
        // tutorial step completion
        if(!_needToCompleteBefore && !_noStepCompletion)
        {
            TutorialController.Instance.SetTutorialStepCompleted();
        }
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        // With an animator, a plain hint hides and is removed one second later, while a chained
        // hint is removed at once. Without an animator, the object is destroyed and the next step
        // or the map switch follows.
        if (animator != null)
        {
            if (!_needToTriggerNext)
            {
                Hide();
                Invoke("Remove", 1);
            }
            else
            {
                Remove();
            }
        }
        else
        {
            Destroy(gameObject);

            if (_needToTriggerNext)
            {
                ShowNextStep();
            }
            else if (_changeScene)
            {
                UIManager.Instance.SwitchToMap();
            }
        }
    }
}

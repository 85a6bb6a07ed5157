/*
 * Runs the tutorial overlay during a battle. It shows a gesture icon and instruction text, lifts
 * the input blockers that match the current step, places and rotates a pointing arrow, and asks
 * the shared HintPopUp to show a localized hint. SetUI or SetDescription fills gestureText first,
 * and for some tutorial types the OnShowHintPopUp and OnShowHint variants read that text back as
 * the hint message. ShowHint places the arrow and EnableArrow toggles it. OnTutorialFinished, also
 * reached through the arena's remove-help event, hides the arrow and the hint and clears the
 * active-ability flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class HelpScreenUI : MonoBehaviour
{
	/// <summary>
	/// Source of the gesture and character sprites; Awake fills it from the scene when it is left
	/// unset in the inspector.
	/// </summary>
	public GameUI gameUIInstacnce;
	public Image abilityImage;
	public Image gestureImage;
	public Text gestureText;
    public Image characterIcon;
    public Text characterName;

    /// <summary>
    /// Each blocker covers a part of the game UI; SetUI deactivates the ones the current tutorial
    /// step lets the player use.
    /// </summary>
    public GameObject rightPanelBlocker;
    public GameObject trickPanelBlocker;
    public GameObject trickButtonBlocker;
    public GameObject turnFasterButtonBlocker;
    public GameObject autoPlayBlocker;
    public GameObject blockBlocker;
    public GameObject comboBlocker;
    /// <summary>
    /// Covers the whole play area; DisableTouches and EnableTouches switch it together with this
    /// overlay object.
    /// </summary>
    public GameObject gameTouchBlocker;

    /// <summary>
    /// ShowHint sets this arrow's local position and rotation directly from the computed display
    /// point.
    /// </summary>
    public Animator tutorialArrow;
    public GameObject gamePlayHintPopUp;

    private ArenaManager arenaManager;

    public HintPopUp hintPopUpView;
    

    private void Awake()
    {
        if(gameUIInstacnce == null)
        {
            gameUIInstacnce = FindObjectOfType<GameUI>();
        }

        // The subscription below and every hint method dereference arenaManager, so an
        // ArenaManager must be in the scene when Awake runs.
        arenaManager = FindObjectOfType<ArenaManager>();

        if (Utility.GetFont() != null)
        {
            gestureText.font = Utility.GetFont();
        }
        // Removed again in OnDestroy, so the arena stops calling back into this overlay once it is
        // gone.
        arenaManager.OnRemoveHelp += OnRemoveHelp;
    }

    /// <summary>
    /// Apart from autoPlayBlocker on collectable steps, this method only ever deactivates blockers,
    /// so areas it opens are never closed again here. The gesture key picks the icon, and the
    /// trigger target picks the localized prefix, with the localized damage type appended in lower
    /// case. For example, touch-and-hold on Enemy with DamageType.Damage gives the touchHoldEnemy
    /// text, a space, then the damage name in lower case.
    /// </summary>
    public void SetUI(KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gesture, string description = "", TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.Characters, AttackDamage.DamageType damageType = AttackDamage.DamageType.Damage)
    {
        // The trick panel and right panel open for every tutorial type; the chain below opens only
        // the control that the step teaches.
        trickPanelBlocker.SetActive(false);
        if (tutorialType == TutorialSession.TutorialType.AutoPlay)
        {
            autoPlayBlocker.SetActive(false);
        }
        else if (tutorialType == TutorialSession.TutorialType.Block || tutorialType == TutorialSession.TutorialType.ReplayBlock)
        {
            blockBlocker.SetActive(false);
        }
        else if (tutorialType == TutorialSession.TutorialType.Combo)
        {
            comboBlocker.SetActive(false);
        }
        else if (tutorialType == TutorialSession.TutorialType.HealthCollectables || tutorialType == TutorialSession.TutorialType.EnergyCollectables)
        {
            // Collectable steps open the play area for touches but cover the auto-play control.
            gameTouchBlocker.SetActive(false);
            autoPlayBlocker.SetActive(true);
        }
        rightPanelBlocker.SetActive(false);
        switch (gesture.Key)
        {
            case GestureRecognizer.GestureType.Circle:
                gestureImage.sprite = gameUIInstacnce.defenceGestureIcon;
                gestureText.text = "Draw a circle around Wizard";
                break;

            case GestureRecognizer.GestureType.Slash:
                // Slash shows the caller's description as given, with the melee icon.
                gestureImage.sprite = gameUIInstacnce.meleeGestureIcon;
                gestureText.text = description;
                break;

            case GestureRecognizer.GestureType.TouchAndHold:
                gestureImage.sprite = gameUIInstacnce.projectileGestureIcon;
                if (gesture.Value == AttackTrigger.TriggerType.Enemy)
                {
                    gestureText.text = LocalizationManager.Instance.GetText("touchHoldEnemy") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();
                }
                else if (gesture.Value == AttackTrigger.TriggerType.Friend)
                {
                    gestureText.text = LocalizationManager.Instance.GetText("touchHoldAlly") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();

                }
                else
                {
                    gestureText.text = LocalizationManager.Instance.GetText("touchHoldHero") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();
                }

                break;

            case GestureRecognizer.GestureType.DragStart:
                // Inside the trick tutorials, AOE and Enemy both give the same icon and the
                // dragDropEnemy text, and Friend gives dragDropHero. Any other trigger leaves the
                // icon and text as they were. ActiveAbilites changes only the text and keeps the
                // previous sprite.
                if (tutorialType == TutorialSession.TutorialType.CharacterTricks || tutorialType == TutorialSession.TutorialType.Tricks)
                {
                    if (gesture.Value == AttackTrigger.TriggerType.AOE)
                    {
                        gestureImage.sprite = gameUIInstacnce.diceLordIcon;
                        gestureText.text = LocalizationManager.Instance.GetText("dragDropEnemy") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();
                    }
                    else if (gesture.Value == AttackTrigger.TriggerType.Enemy)
                    {
                        gestureImage.sprite = gameUIInstacnce.diceLordIcon;
                        gestureText.text = LocalizationManager.Instance.GetText("dragDropEnemy") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();
                    }
                    else if (gesture.Value == AttackTrigger.TriggerType.Friend)
                    {
                        gestureImage.sprite = gameUIInstacnce.diceLordIcon;
                        gestureText.text = LocalizationManager.Instance.GetText("dragDropHero") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();
                    }
                }
                else if(tutorialType == TutorialSession.TutorialType.ActiveAbilites)
                {
                    gestureText.text = description;
                }
                else if (gesture.Value == AttackTrigger.TriggerType.AOE)
                {
                    gestureImage.sprite = gameUIInstacnce.aoeGestureIcon;
                    gestureText.text = LocalizationManager.Instance.GetText("touchDragAOEDes") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();
                }
                else
                {
                    gestureImage.sprite = gameUIInstacnce.beamGestureIcon;
                    gestureText.text = LocalizationManager.Instance.GetText("touchDragEnemy") + " " + Utility.GetLocalizedDamageType(damageType).ToLower();
                }
                break;

            case GestureRecognizer.GestureType.None:
                gestureImage.sprite = gameUIInstacnce.diceLordIcon;
                gestureText.text = description;
                break;

            case GestureRecognizer.GestureType.Click:
                gestureImage.sprite = gameUIInstacnce.diceLordIcon;
                // The tap instruction follows the tutorial type, matching the blocker lifted at
                // the top of this method; other types show the description.
                if (tutorialType == TutorialSession.TutorialType.AutoPlay)
                {
                    gestureText.text = LocalizationManager.Instance.GetText("tapToAutoPlay");
                }
                else if (tutorialType == TutorialSession.TutorialType.Block || tutorialType == TutorialSession.TutorialType.ReplayBlock)
                {
                    gestureText.text = LocalizationManager.Instance.GetText("tapToBlock");
                }
                else if (tutorialType == TutorialSession.TutorialType.Combo)
                {
                    gestureText.text = LocalizationManager.Instance.GetText("tapToCombo");
                }
                else
                {
                    gestureText.text = description;
                }

                break;
        }
    }

    public void ShowHideGameUI(bool value)
    {
        // Toggles each direct child of the game UI rather than the GameUI object itself, then
        // always ends the tutorial overlay, even when value is true.
        for (int a = 0; a < gameUIInstacnce.transform.childCount; a++)
        {
            gameUIInstacnce.transform.GetChild(a).gameObject.SetActive(value);
        }
        OnTutorialFinished();
    }
    public void OnShowHintPopUp(WizardController wizard, TutorialSession.TutorialType tutorialType, GestureRecognizer.GestureType gestureType = GestureRecognizer.GestureType.None)
    {
        // Nothing is shown outside a gesture tutorial. Each branch below passes the local point
        // (120, 0) to ShowHint and then shows its hint at a fixed anchor.
        if (!arenaManager.isGestureTutorial) return;

        Vector3 displayPoint = Vector3.zero;
        if (tutorialType == TutorialSession.TutorialType.Block || tutorialType == TutorialSession.TutorialType.ReplayBlock)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            // For Block, the block_damage hint appears only while the session's count for this
            // gesture is zero. Later Block calls, and every ReplayBlock call, show block_mojo
            // instead.
            int count = TutorialController.Instance.sessionInfo.GestureCount(gestureType, AttackTrigger.TriggerType.None, tutorialType);
            if(tutorialType == TutorialSession.TutorialType.Block &&count == 0)
            {
                hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("block_damage"));
            }
            else
            {
                hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("block_mojo"));
            }
        }
        else if (tutorialType == TutorialSession.TutorialType.Combo)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("mojo_bonus_attack"));
        }
        else if (tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.CharacterTricks)
        {
            displayPoint = new Vector3(120f, 0f); 
            ShowHint(displayPoint, tutorialType);
            // Reads back the text SetUI or SetDescription wrote, so one of them must run before
            // this call.
            hintPopUpView.Show(HintPopUpType.TopLeft, gestureText.text);
            if(tutorialType == TutorialSession.TutorialType.ActiveAbilites)
            {
                // OnTutorialFinished clears this flag again.
                TutorialController.Instance.isActiviAbilityTutorial = true;
            }
        }

        else if (tutorialType == TutorialSession.TutorialType.Tricks)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.BottomCenter, LocalizationManager.Instance.GetText("firstTrickUsage"));
        }
        else if (tutorialType == TutorialSession.TutorialType.Characters)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, gestureText.text);
        }
        else if (tutorialType == TutorialSession.TutorialType.Chest)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("firstChestTutorial"));
        }
        else if (tutorialType == TutorialSession.TutorialType.HealthCollectables)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("healthCollectableTutorial"));
        }
        else if (tutorialType == TutorialSession.TutorialType.EnergyCollectables)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("energyCollectableTutorial"));
        }
        else if (tutorialType == TutorialSession.TutorialType.Mojo)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.BottomCentreAboveAbility, LocalizationManager.Instance.GetText("collect_mojo"));
        }
        else if (tutorialType == TutorialSession.TutorialType.MojoDescription)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.BottomCentreAboveAbility, LocalizationManager.Instance.GetText("atk_mojo"));
        }
        else if (tutorialType == TutorialSession.TutorialType.MojoDrop)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("3hit_mojo"));
        }
    }
    public void OnShowHintPopUp(TrickItemUI trickItemUI, TutorialSession.TutorialType tutorialType, GestureRecognizer.GestureType gestureType)
    {
        Vector3 displayPoint = Vector3.zero;
        // Converts the trick item's world position into the local space of its root transform.
        // ShowHint then adds its per-type offset and uses the result as the arrow's local
        // position.
        displayPoint = trickItemUI.transform.root.InverseTransformPoint(trickItemUI.transform.position);
        ShowHint(displayPoint, tutorialType);
        if(tutorialType == TutorialSession.TutorialType.Tricks)
        {
            hintPopUpView.Show(HintPopUpType.BottomCenter, LocalizationManager.Instance.GetText("firstTrickUsage"));
        }
    }
    public void OnShowHintPopUp()
    {
    }
    /// <summary>
    /// Outside a gesture tutorial, the arrow and hint are hidden, but the arrow is still moved
    /// below. Characters and Chest lift the point by one unit with angle 0, so (120, 0) becomes
    /// (120, 1, 0). Ability and trick types lift it one unit and turn the arrow 180 degrees. Block,
    /// Combo and ReplayBlock keep the point at angle 0. Mojo types replace the point with (-600,
    /// -550) at 90 degrees. Any other type keeps the arrow's previous rotation.
    /// </summary>
    void ShowHint(Vector3 displayPoint, TutorialSession.TutorialType tutorialType)
    {
        if (!arenaManager.isGestureTutorial)
        {
            EnableArrow(false);
            hintPopUpView.Hide();
        }
        else
        {
            EnableArrow(true);
        }
        Vector2 hintPopUpSize = gamePlayHintPopUp.GetComponent<RectTransform>().sizeDelta;
        hintPopUpSize.x = hintPopUpSize.x / 100f;
        hintPopUpSize.y = hintPopUpSize.y / 100f;
        if (tutorialType == TutorialSession.TutorialType.Characters || tutorialType == TutorialSession.TutorialType.Chest)
        {
            displayPoint = displayPoint + new Vector3(0f, 1f, 0f);
            tutorialArrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        }
        else if (tutorialType == TutorialSession.TutorialType.ActiveAbilites ||
            tutorialType == TutorialSession.TutorialType.CharacterTricks ||
            tutorialType == TutorialSession.TutorialType.Tricks)
        {
            displayPoint = displayPoint + new Vector3(0f, 1f, 0f);
            tutorialArrow.transform.eulerAngles = new Vector3(0f, 0f, 180f);
        }
        else if(tutorialType == TutorialSession.TutorialType.Block ||
            tutorialType == TutorialSession.TutorialType.Combo ||
            tutorialType == TutorialSession.TutorialType.ReplayBlock)
        {
            tutorialArrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        }

        else if(tutorialType == TutorialSession.TutorialType.Mojo || tutorialType == TutorialSession.TutorialType.MojoDescription)
        {
            displayPoint = new Vector3(-600f, -550f, 0f);
            tutorialArrow.transform.eulerAngles = new Vector3(0f, 0f, 90f);
            EnableArrow(true, true);
        }
       
        tutorialArrow.transform.localPosition = (displayPoint);
    }
    /// <summary>
    /// Only when arrowEnable is true is the overlay itself activated; otherwise the arrow follows
    /// the enable argument.
    /// </summary>
    public void EnableArrow(bool enable, bool arrowEnable = false)
    {
        // With arrowEnable true, the enable argument is ignored; neither branch ever deactivates
        // the overlay object.
        if (arrowEnable)
        {
            tutorialArrow.gameObject.SetActive(arrowEnable);
            this.gameObject.SetActive(arrowEnable);
        }
        else
        {
            tutorialArrow.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Hides the arrow and the hint, clears the active-ability flag and asks the tutorial manager
    /// to remove its hand. The null checks let it run when the popup or the arena references are
    /// absent.
    /// </summary>
    public void OnTutorialFinished()
    {
        EnableArrow(false);
        if (hintPopUpView != null)
        {
            hintPopUpView.Hide();
        }
        if (TutorialController.Instance.isActiviAbilityTutorial == true)
        {
            TutorialController.Instance.isActiviAbilityTutorial = false;
        }
        if (arenaManager != null && arenaManager.tutorialManager != null)
        {

            arenaManager.tutorialManager.RemoveUIHand();
        }
    }
	void OnRemoveHelp(GestureRecognizer.GestureType type)
	{
        OnTutorialFinished();
	}
    void OnShowHelp(GestureRecognizer.GestureType type)
    {

    }

    public void DisableTouches()
    {
        // Shows this overlay together with the full-screen blocker. EnableTouches hides both, so
        // overlay visibility and the touch block always change together.
        gameObject.SetActive(true);
        gameTouchBlocker.SetActive(true);
    }

    public void EnableTouches()
    {
        gameObject.SetActive(false);
        gameTouchBlocker.SetActive(false); 
    }

    void OnDestroy()
    {
        if (arenaManager != null)
        {
            arenaManager.OnRemoveHelp -= OnRemoveHelp;
        }
    }

    /// <summary>
    /// Uses the same points and hints as OnShowHintPopUp for the ability, trick, character, chest
    /// and collectable types. Unlike it, there is no isGestureTutorial check, no Block, Combo or
    /// Mojo branch and no active-ability flag, and other types do nothing.
    /// </summary>
    public void OnShowHint(WizardController wizard, TutorialSession.TutorialType tutorialType, GestureRecognizer.GestureType gestureType)
    {
        Vector3 displayPoint = Vector3.zero;
        if (tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.CharacterTricks)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, gestureText.text);
        }

        else if (tutorialType == TutorialSession.TutorialType.Tricks)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.BottomCenter, LocalizationManager.Instance.GetText("firstTrickUsage"));
        }
        else if (tutorialType == TutorialSession.TutorialType.Characters)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, gestureText.text);
        }
        else if (tutorialType == TutorialSession.TutorialType.Chest)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("firstChestTutorial"));
        }
        else if (tutorialType == TutorialSession.TutorialType.HealthCollectables)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("healthCollectableTutorial"));
        }
        else if (tutorialType == TutorialSession.TutorialType.EnergyCollectables)
        {
            displayPoint = new Vector3(120f, 0f);
            ShowHint(displayPoint, tutorialType);
            hintPopUpView.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("energyCollectableTutorial"));
        }
    }

    /// <summary>
    /// Sets the text that the Characters and ability hints read back from gestureText.
    /// </summary>
    public void SetDescription(string description)
    {
        gestureText.text = description;
    }
    
}

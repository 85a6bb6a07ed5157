/*
 * Links a wizard's configured gesture and trigger type to its attack. It listens to the scene's
 * GestureRecognizer and, when an event matches, gathers targets and calls the attack's StartAttack
 * or AttackAtPosition. Drag gestures run a mode that lasts across frames: Update follows the
 * pointer and either tints an area circle by whether the opponents under it are all in base, or
 * locks opponents one by one into a chain of beam segments. A later PointerUp or DragStart event
 * ends the mode and fires. Four overlay objects are static, so every AttackTrigger shares them. In
 * gesture tutorials an attack fires only for the expected gesture, and the tutorial's progress
 * counter is advanced.
 */
using Facebook.Unity;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static GestureRecognizer;
/// <summary>
/// Needs a WizardController and a SelectionTrigger on the same GameObject, and a GameObject named
/// "WizardUI/BottomPanel/BottomCircle" under it for beam drags. Awake and the drag code fetch these
/// without null checks.
/// </summary>
public class AttackTrigger : MonoBehaviour
{
	/// <summary>
	/// With a DragStart gesture, Enemy starts the area-circle drag and every other value starts the
	/// beam drag. None is passed only when counting chest tutorial progress.
	/// </summary>
	public enum TriggerType
	{
		None = -1,
		Enemy = 0,
		Center = 1,
		Friend = 2,
		Self = 3,
		AOE = 4
	}
	/// <summary>
	/// Must equal the event type for the selection-based stages of AbilityRecognisedEvent.
	/// TouchHoldDrag also makes Start set LateExecute on the attack.
	/// </summary>
	public GestureRecognizer.GestureType gestureType;
	public TriggerType triggerType;
	/// <summary>
	/// Must implement IAttack, or Awake throws. AbilityRecognisedEvent, Update and Start all cast
	/// it with as.
	/// </summary>
	public MonoBehaviour attack;
	/// <summary>
	/// When set to Right, AbilityRecognisedEvent ignores every gesture for this trigger.
	/// </summary>
	public WizardController.Team team = WizardController.Team.Both;
	private GestureRecognizer gestureRecognizer;
	[HideInInspector]
	public WizardController wizard;
	private SelectionTrigger selectionTrigger;
	/// <summary>
	/// When true, recognizer events are ignored, and only OnNonGestureAbilityRecognisedEvent can
	/// trigger the attack.
	/// </summary>
	private bool isNonGestureAbility;
	/// <summary>
	/// Beam drag in progress: Update locks targets under the pointer and redraws the live segment.
	/// </summary>
	private bool touchDragActive;
	/// <summary>
	/// Area drag in progress: Update moves the shared circle and tints it by insideArea.
	/// </summary>
	private bool touchDragAOEActive;
	/// <summary>
	/// Set after a touch-and-hold on this wizard. The next PointerUp or DragStart fires at the
	/// pointer position.
	/// </summary>
	private bool touchHoldDragActive;
	/// <summary>
	/// The static overlays are shared by all instances. Awake creates each one only while it is
	/// still null.
	/// </summary>
	public static GameObject circle;
	public static GameObject dragCircle;
	public static GameObject bottomGreenCircle;
	private static GameObject ShieldGreenOverlay;
	private Sprite redCircle;
	private Sprite greenCircle;
	/// <summary>
	/// Width in world units of the red circle sprite at scale 1, which GetCircleScale uses to size
	/// the circle to a radius.
	/// </summary>
	private float circleWorldSize;
	/// <summary>
	/// Recomputed every frame in Update and read when an area drag is released.
	/// </summary>
	private bool insideArea;
	/// <summary>
	/// Targets locked during a beam drag, kept in lock order so the last one can be unlocked by
	/// backtracking.
	/// </summary>
	private List<WizardController> beamEnemy;
	private List<GameObject> enemyCircle;
	/// <summary>
	/// One LineRenderer per beam segment. The last entry is the live segment that follows the
	/// pointer.
	/// </summary>
	private List<LineRenderer> lineRenderers;
	/// <summary>
	/// Starts at 1 and goes up by one for each lock, so the last locked target sits at index
	/// beamCount - 2.
	/// </summary>
	private int beamCount = 1;
	private LineRenderer beamLineRenderer;
	private Material lineMaterial;
	/// <summary>
	/// Lets only one lock or unlock happen per pointer visit. AddEnemyToList clears it, and it is
	/// set again once the pointer is away from every opponent.
	/// </summary>
	private bool canPerform = true;
	private int prevBeamCount;
	/// <summary>
	/// One third of the last lock circle's width. The next segment starts this far outside that
	/// circle.
	/// </summary>
	private float enemyCircleOffset;
	/// <summary>
	/// World-space start of the live beam segment.
	/// </summary>
	private Vector2 beamStartPos = Vector2.zero;
	/// <summary>
	/// Start point followed by the end point of each completed segment, so an unlock can restore
	/// the previous start.
	/// </summary>
	private List<Vector2> linePositions = new List<Vector2>();
	/// <summary>
	/// Kept by AddBottomCircle and RemoveBottomCircle; AddEnemyToList does not add to it.
	/// </summary>
	private Dictionary<WizardController, GameObject> enemyCircles = new Dictionary<WizardController, GameObject>();
	private ArenaManager arenaManager;
	private List<WizardController> meleeWizards = new List<WizardController>();
	/// <summary>
	/// Nullable so that the first frame after a drag starts always applies a color. After that,
	/// ChangeColor runs only when insideArea flips.
	/// </summary>
	private bool? aoeColorInside;
	public bool IsNonGestureAbility { get => isNonGestureAbility; set => isNonGestureAbility = value; }

	private void Awake()
	{
		// Scene lookups done once per instance. The wizard's OnAttackEnd is subscribed right away,
		// so WizardController must already be present.
		gestureRecognizer = FindObjectOfType<GestureRecognizer>();
		arenaManager = FindObjectOfType<ArenaManager>();
		wizard = GetComponent<WizardController>();
		wizard.OnAttackEnd += OnAttackEnd;
		selectionTrigger = GetComponent<SelectionTrigger>();
		// A null attack passes this check. Any non-IAttack behaviour stops setup with an exception
		// naming this object.
		if (!(attack is IAttack) && attack != null)
		{
			throw new UnityException(attack.GetType().ToString() + " is not a valid attack: " + name);
		}
		(attack as IAttack).TriggerType = triggerType;
		// Only the first AttackTrigger to wake creates each shared overlay. Later instances reuse
		// the same objects.
		if (circle == null)
		{
			circle = Instantiate(Resources.Load<GameObject>("Prefabs/GamePlay/GestureCircle"));
			circle.name = "GestureCircle";
			circle.GetComponent<SpriteRenderer>().sortingLayerName = "Characters";
			circle.GetComponent<SpriteRenderer>().sortingOrder = -2;
		}
		if (dragCircle == null)
		{
			dragCircle = Instantiate(Resources.Load<GameObject>("Prefabs/GamePlay/Circle"));
			dragCircle.name = "DragCircle";
			dragCircle.GetComponent<SpriteRenderer>().sortingLayerName = "Characters";
			dragCircle.GetComponent<SpriteRenderer>().sortingOrder = -2;
		}
		if (bottomGreenCircle == null)
		{
			bottomGreenCircle = Instantiate(Resources.Load<GameObject>("Prefabs/GamePlay/GreenCircle"));
			bottomGreenCircle.name = "SelectionCircle";
			bottomGreenCircle.GetComponent<SpriteRenderer>().sortingLayerName = "Characters";
			bottomGreenCircle.GetComponent<SpriteRenderer>().sortingOrder = -2;
		}
		if (ShieldGreenOverlay == null)
		{
			ShieldGreenOverlay = Instantiate(Resources.Load<GameObject>("Prefabs/GamePlay/GreenShieldImage"));
			ShieldGreenOverlay.name = "ShieldGreenOverlay";
			ShieldGreenOverlay.GetComponent<SpriteRenderer>().sortingLayerName = "Effects";
			ShieldGreenOverlay.GetComponent<SpriteRenderer>().sortingOrder = 1;
		}
		if (lineMaterial == null)
		{
			lineMaterial = Resources.Load<Material>("Materials/BeamLineMaterial");
		}
		// Every instance loads its own sprite references and resets the shared circle to the red
		// sprite before measuring its width.
		greenCircle = Resources.Load<Sprite>("UI/GamePlay/green");
		redCircle = Resources.Load<Sprite>("UI/GamePlay/orange");
		circle.GetComponent<SpriteRenderer>().sprite = redCircle;
		// The same cyan is restored when a beam drag starts and after each lock.
		dragCircle.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.94f, 0.93f);
		circleWorldSize = circle.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
		beamEnemy = new List<WizardController>();
		enemyCircle = new List<GameObject>();
		lineRenderers = new List<LineRenderer>();
		enemyCircles.Clear();
	}

	private void OnAttackEnd()
	{
		DestroyEnemyCircles();
		if (attack is MeleeAttack)
		{
			(attack as MeleeAttack).ResetBeamLines();
			(attack as MeleeAttack).totalWizardCount = 0;
			meleeWizards.Clear();
		}
		else if (attack is BeamAttack)
		{
			(attack as BeamAttack).ResetBeamLines();
			(attack as BeamAttack).totalWizardCount = 0;
			meleeWizards.Clear();
		}
	}


	private void Start()
	{
		if (gestureRecognizer != null)
		{
			// Paired with the removals in OnDestroy. A new delegate built from the same method and
			// target compares equal, so the unsubscribe matches.
			gestureRecognizer.OnGesture += new System.Action<GestureRecognizer.GestureEvent>(OnGestureRecognisedEvent);
			gestureRecognizer.OnWizardAddedToGesture += new System.Action<WizardController>(OnWizardAddedToGesture);
			gestureRecognizer.OnGestureEndAbruptly += OnGestureEndAbruptly;
		}
		// Because the overlays are shared, each instance's Start hides them again.
		if (circle != null)
		{
			circle.gameObject.SetActive(false);
		}
		if (dragCircle != null)
		{
			dragCircle.gameObject.SetActive(false);
		}
		if (bottomGreenCircle != null)
        {
			bottomGreenCircle.gameObject.SetActive(false);
		}
		if(ShieldGreenOverlay != null)
        {
			ShieldGreenOverlay.gameObject.SetActive(false);
		}
		IAttack iAttack = attack as IAttack;
		if (gestureType == GestureType.TouchHoldDrag)
		{
			iAttack.LateExecute = true;
		}
		// Friend, or Self with a gesture other than DragStart or TouchHoldDrag, targets the
		// wizard's own team. Everything else targets the other side: a Left wizard gets Right, and
		// any other team value gets Left.
		if (triggerType == TriggerType.Friend || (triggerType == TriggerType.Self && gestureType != GestureType.DragStart && gestureType != GestureType.TouchHoldDrag))
		{
			iAttack.TriggerTeam = wizard.team;
		}
		else
		{
			iAttack.TriggerTeam = ((wizard.team == WizardController.Team.Left) ? WizardController.Team.Right : WizardController.Team.Left);
		}
	}

    /// <summary>
    /// This resets when melee targets were collected or a beam drag is active. Otherwise the
    /// attack's beam lines and totalWizardCount stay as they are.
    /// </summary>
    private void OnGestureEndAbruptly()
    {
        // meleeWizards is only ever cleared in the code shown, so in practice this runs while a
        // beam drag is active. Nothing fires.
        if (meleeWizards.Count > 0 || touchDragActive)
        {
			meleeWizards.Clear();
			// Undoes the beam-drag setup made at DragStart, including the pause, so the game does
			// not stay paused after an aborted drag.
			if (touchDragActive)
			{
				touchDragActive = false;
				beamCount = 1;
				beamEnemy.Clear();
				DestroyBeamTrail();
				DestroyEnemyCircles();
				dragCircle.SetActive(false);
				gestureRecognizer.OnGamePaused(false);
			}
			if(attack is MeleeAttack)
            {
				(attack as MeleeAttack).ResetBeamLines();
				(attack as MeleeAttack).totalWizardCount = 0;
			}
			else if(attack is BeamAttack)
            {
				(attack as BeamAttack).ResetBeamLines();
				(attack as BeamAttack).totalWizardCount = 0;
			}
		}
		
    }

    private void OnDestroy()
	{
		if (gestureRecognizer != null)
		{
			gestureRecognizer.OnGesture -= new System.Action<GestureRecognizer.GestureEvent>(OnGestureRecognisedEvent);
			gestureRecognizer.OnWizardAddedToGesture -= new System.Action<WizardController>(OnWizardAddedToGesture);
			gestureRecognizer.OnGestureEndAbruptly -= OnGestureEndAbruptly;
		}
		// The circle is shared, so it is hidden only when this instance was the one using it.
		if (touchDragActive || touchHoldDragActive || touchDragAOEActive)
		{
			if (circle != null)
			{
				circle.gameObject.SetActive(false);
			}
		}
		DestroyBeamTrail();
		DestroyEnemyCircles();
		wizard.OnAttackEnd -= OnAttackEnd;
	}

	/// <summary>
	/// Another way to lock: the recognizer's pointer lookup feeds opponents to AddEnemyToList. Any
	/// other result re-arms canPerform.
	/// </summary>
	public void CheckForEnemyOnPosition()
	{
		WizardController wizardController = GestureRecognizer.GetWizardAtCurrentPointer();
		if (wizardController != null && wizardController.team != wizard.team)
		{
			AddEnemyToList(wizardController);
		}
		else
		{
			canPerform = true;
		}
	}

	

	/// <summary>
	/// Subscribed in Start and removed in OnDestroy. It has no body, so the event has no effect
	/// here.
	/// </summary>
	private void OnWizardAddedToGesture(WizardController obj)
	{
	}

	private void Update()
	{
		// The local IAttack hides the attack field for the rest of Update.
		IAttack attack = this.attack as IAttack;
		Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Beam drag: lock or unlock whatever is under the pointer, then redraw the live segment.
		// Its end stops at the rim of the drag circle, half its width from the pointer.
		if (touchDragActive)
		{
			IsAnyWizardInArea();
			beamLineRenderer = GetCurrentLineRenderer();
			Bounds bounds = dragCircle.GetComponent<SpriteRenderer>().bounds;
			Vector3 size = bounds.size;
			DrawBeamLine(size.x / 2f);

		}
		// The shared circle follows the pointer every frame, even while it is hidden.
		circle.transform.position = new Vector2(position.x, position.y); ;
		Vector3 position2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		insideArea = false;
		if (touchDragAOEActive)
		{
			// insideArea ends true only when at least one opponent is within EffectRadius and
			// every one of them is InBase. For two opponents with one out of base it is false.
			WizardController[] current = WizardController.OpponentsInRadius(attack.EffectRadius, wizard.team, position2, wizard);
			if (current.Length > 0)
			{
				foreach (WizardController wizardController in current)
				{
					if (!wizardController.InBase)
					{
						insideArea = false;
						break;
					}
					insideArea = true;
				}
			}
		}
		if (touchDragAOEActive)
		{
			circle.GetComponent<SpriteRenderer>().sprite = (insideArea ? greenCircle : redCircle);
			// The sprite is set every frame, but ChangeColor, which vibrates on Red, runs only
			// when the inside state changes.
			if (aoeColorInside != insideArea)
			{
				aoeColorInside = insideArea;
				if (insideArea)
				{
					ChangeColor(GestureColor.Green);
				}
				else
				{
					ChangeColor(GestureColor.Red);
				}
			}
		}
	}

	/// <summary>
	/// Turns a world radius into a uniform scale: radius 1.5 with a sprite 1 unit wide gives 1.5 *
	/// 2 / 1 = 3.
	/// </summary>
	private float GetCircleScale(float radius)
	{
		return radius * 2f / circleWorldSize;
	}

	

	private void OnGestureRecognisedEvent(GestureRecognizer.GestureEvent gestureEvent)
	{
		if (isNonGestureAbility)
		{
			return;
		}
		// Recognizer TouchAndHold events stop here. The TouchAndHold stage of
		// AbilityRecognisedEvent is reached only through OnNonGestureAbilityRecognisedEvent.
		if (gestureEvent.type == GestureType.TouchAndHold)
		{
			return;
		}
		AbilityRecognisedEvent(gestureEvent);
	}

	/// <summary>
	/// Public entry that skips both recognizer filters, used for abilities started without a drawn
	/// gesture.
	/// </summary>
	public void OnNonGestureAbilityRecognisedEvent(GestureRecognizer.GestureEvent gestureEvent)
	{
		AbilityRecognisedEvent(gestureEvent);
	}

	private void AbilityRecognisedEvent(GestureRecognizer.GestureEvent gestureEvent)
	{

		// Own-team or dead wizards become null. A living opponent with a living summon is
		// redirected to the summon; if the summon is dead, the opponent itself is kept.
		Func<WizardController, WizardController> GetTarget = delegate (WizardController other)
		{
			if (other.team == wizard.team)
			{
				return (WizardController)null;
			}
			return (other.IsDead) ? ((WizardController)null) : ((!(other.summonWizard != null)) ? other : ((!other.summonWizard.IsDead) ? other.summonWizard : other));
		};
		// Stages below run in sequence. Each stage that acts sets gestureEvent.handled, and every
		// later stage then returns.
		if (wizard.attacking)
		{
			return;
		}
		IAttack iAttack = attack as IAttack;
		if (team == WizardController.Team.Right || arenaManager.IsAutoPlayEnabled)
		{
			return;
		}
		// A matching gesture on a selected wizard whose attack is not ready gives orange feedback
		// and nothing else.
		if (selectionTrigger.selected && gestureType == gestureEvent.type && !wizard.AttackReady)
		{
			gestureRecognizer.ChangeColor(GestureRecognizer.GestureColor.Orange);
			return;
		}
		else
		{
			if (arenaManager.TurnHadler.IsTurnBaseEnabled && !selectionTrigger.selected)
			{
				return;
			}
			// PointerUp and DragStart both end any drag mode this instance has open, before the
			// DragStart stage below can open a new one.
			if (gestureEvent.type == GestureType.PointerUp || gestureEvent.type == GestureType.DragStart)
			{
				if (touchDragAOEActive || IsNonGestureAbility)
				{
					if (IsNonGestureAbility)
					{
						// Non-gesture abilities have no area drag, so insideArea comes from the
						// event's wizards instead of the value from Update.
						insideArea = IsInsideArea(gestureEvent.wizards);
					}
					Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					Vector2 vector = new Vector2(position.x, position.y);
					// The area mode ends whatever insideArea is. A release that is not inside
					// clears the circle and fires nothing.
					circle.gameObject.SetActive(false);
					touchDragAOEActive = false;
					if (insideArea)
					{
                        // AOE attacks fire at the release point. Other attacks gather the
                        // opponents within EffectRadius of that point and map them through
                        // GetTarget.
                        if (iAttack.AttackType == AttackType.AOE)
						{
							// In a tutorial the attack fires only when the expected gesture is
							// DragStart and the session is Characters or Chest. The event is still
							// marked handled afterwards.
							if (arenaManager.isGestureTutorial)
							{
								if (arenaManager.currentTutorialGesture == GestureRecognizer.GestureType.DragStart)
								{
									if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Characters || arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
									{
										iAttack.AttackAtPosition(vector);

										if(GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
										{
											SessionDb.DB.GetCharacterById(wizard.id).UpdateGestureAbility(iAttack.AttackCode);
										}
										if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
										{
											TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Chest);
										}
										else
										{
											TutorialController.Instance.sessionInfo.IncreaseCountForGesture(arenaManager.currentTutorialGesture, arenaManager.currentTrigger);
										}
										arenaManager.isGestureTutorial = false;
										arenaManager.ResetTutorial(false);
									}
								}
							}
							else
							{
								iAttack.AttackAtPosition(vector);
							}
							gestureEvent.handled = true;
						}
						else
						{
							WizardController[] opponents = WizardController.OpponentsInRadius(iAttack.EffectRadius, wizard.team, vector, wizard);
							opponents = Functional.Select(opponents, (WizardController other) => GetTarget(other));
							if (arenaManager.isGestureTutorial)
							{
								if (arenaManager.currentTutorialGesture == GestureRecognizer.GestureType.DragStart)
								{
									if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Characters || arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
									{
										iAttack.StartAttack(opponents);
										TriggerAnalyticEvent(wizard);
										if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
										{
											SessionDb.DB.GetCharacterById(wizard.id).UpdateGestureAbility(iAttack.AttackCode);
										}
										if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
										{
											TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Chest);
										}
										else
										{
											TutorialController.Instance.sessionInfo.IncreaseCountForGesture(arenaManager.currentTutorialGesture, arenaManager.currentTrigger);
										}
										arenaManager.isGestureTutorial = false;
										arenaManager.ResetTutorial(false);
									}
								}
							}
							else
							{
								iAttack.StartAttack(opponents);
								TriggerAnalyticEvent(wizard);
							}
							arenaManager.DisableSelectedHeroAnim(wizard);
							gestureEvent.handled = true;
						}
					}
					DestroyBeamTrail();
				}
				// Release of a touch-hold drag fires at the pointer's world position and lifts the
				// pause.
				if (touchHoldDragActive)
				{
					iAttack.AttackAtPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
					touchHoldDragActive = false;
					circle.gameObject.SetActive(false);
					gestureEvent.handled = true;
					DestroyBeamTrail();
					gestureRecognizer.OnGamePaused(false);
				}
				if (touchDragActive)
				{
					touchDragActive = false;
					// If the beam drag ends with no locked targets, nothing fires, but the mode is
					// still torn down and the event handled.
					if (beamEnemy != null && beamEnemy.Count > 0)
					{
						if (arenaManager.isGestureTutorial)
						{
							if (arenaManager.currentTutorialGesture == GestureRecognizer.GestureType.DragStart)
							{
								if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Characters|| arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
								{
									iAttack.StartAttack(beamEnemy.ToArray());
									TriggerAnalyticEvent(wizard);
									if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
									{
										SessionDb.DB.GetCharacterById(wizard.id).UpdateGestureAbility(iAttack.AttackCode);
									}
									if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
									{
										TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Chest);
									}
									else
									{
										TutorialController.Instance.sessionInfo.IncreaseCountForGesture(arenaManager.currentTutorialGesture, arenaManager.currentTrigger);
									}
									arenaManager.isGestureTutorial = false;
									arenaManager.ResetTutorial(false);
								}
							}
						}
						else
						{
							iAttack.StartAttack(beamEnemy.ToArray());
							TriggerAnalyticEvent(wizard);
						}
					}
					arenaManager.DisableSelectedHeroAnim(wizard);
					gestureEvent.handled = true;
					beamCount = 1;
					DestroyBeamTrail();
					dragCircle.SetActive(false);
					gestureRecognizer.OnGamePaused(false);
				}
			}
			else
			{
				// Reached for every other event type: a dead wizard, a missing attack or an
				// unready attack stops here.
				if (wizard.IsDead || iAttack == null)
				{
					return;
				}
				if (!wizard.AttackReady)
				{
					return;
				}
			}
		}
		if (gestureEvent.handled)
		{
			return;
		}
		if (gestureEvent.type == GestureType.TouchAndHold)
		{
			// The event must include this wizard, and the trigger must be configured for
			// TouchHoldDrag.
			WizardController wizardController = Array.Find(gestureEvent.wizards, (WizardController other) => other == wizard);
			if (wizardController != null && gestureType == GestureType.TouchHoldDrag)
			{
				selectionTrigger.SelectMe();
				if (arenaManager.isGestureTutorial)
				{
					if (arenaManager.currentTutorialGesture == GestureRecognizer.GestureType.TouchAndHold)
					{
						// The target array holds only this wizard. The hold-drag mode entered
						// below then fires AttackAtPosition on release.
						iAttack.StartAttack(new WizardController[1]
						{
						wizardController
						});
						TriggerAnalyticEvent(wizard);
						if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
						{
							SessionDb.DB.GetCharacterById(wizard.id).UpdateGestureAbility(iAttack.AttackCode);
						}
						if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
						{
							TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Chest);
						}
						else
						{
							if (wizardController.team == WizardController.Team.Right)
							{
								TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.TouchAndHold, arenaManager.currentTrigger);
							}
							else
							{
								TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.TouchAndHold, arenaManager.currentTrigger);
							}
						}
						arenaManager.isGestureTutorial = false;
						arenaManager.ResetTutorial(false);
					}
				}
				else
				{
					iAttack.StartAttack(new WizardController[1]
					{
					wizardController
					});
					TriggerAnalyticEvent(wizard);
				}
				arenaManager.DisableSelectedHeroAnim(wizard);
				touchHoldDragActive = true;
				circle.gameObject.SetActive(true);
				// The circle is sized so its radius matches the attack's EffectRadius in world
				// units.
				float circleScale = GetCircleScale(iAttack.EffectRadius);
				circle.transform.localScale = new Vector3(circleScale, circleScale, 1f);
			}
		}
		if (gestureEvent.handled)
		{
			return;
		}
		if (gestureEvent.type == GestureType.DragStart)
		{
			// A drag that begins on this wizard opens a drag mode only when the trigger is
			// configured for DragStart.
			WizardController wizardController2 = Array.Find(gestureEvent.wizards, (WizardController other) => other == wizard);
			if (wizardController2 != null && gestureType == GestureType.DragStart)
			{
				selectionTrigger.SelectMe();
				if (triggerType == TriggerType.Enemy)
				{
					touchDragAOEActive = true;
					aoeColorInside = null;
				}
				else
				{
					// Beam mode: create the first segment and begin it right of the wizard, a
					// third of its bottom circle's width out. That point is also recorded as the
					// first anchor, and the game is paused.
					touchDragActive = true;
					CreateLineRenderer();
					beamLineRenderer = GetCurrentLineRenderer();
					linePositions.Clear();
					SpriteRenderer component = transform.Find("WizardUI/BottomPanel/BottomCircle").GetComponent<SpriteRenderer>();
					beamLineRenderer.SetPosition(0, new Vector3(transform.position.x + component.bounds.size.x / 3f, transform.position.y, transform.position.z));
					beamStartPos = new Vector2(transform.position.x + component.bounds.size.x / 3f, transform.position.y);
					linePositions.Add(beamStartPos);
					ChangeColor(GestureRecognizer.GestureColor.Green);
					dragCircle.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.94f, 0.93f);
					beamEnemy.Clear();
					dragCircle.SetActive(true);
					gestureRecognizer.OnGamePaused(true);
				}
				gestureEvent.handled = true;
			}
		}
		if (gestureEvent.handled)
		{
			return;
		}
		// The remaining stages need this trigger's own gesture on a selected wizard.
		if (gestureType != gestureEvent.type || !selectionTrigger.selected)
		{
			return;
		}
		if (triggerType == TriggerType.Enemy && gestureEvent.wizards.Length > 0)
		{
			WizardController[] array = Functional.Select(gestureEvent.wizards, (WizardController other) => GetTarget(other));
			if (array.Length > 0)
			{
				// For TouchAndHold or DoubleTap, melee or beam line state is cleared before a new
				// start. array is never null here and its length was checked above.
				if (array != null && array.Length > 0 && (gestureType == GestureType.TouchAndHold || gestureType == GestureType.DoubleTap))
				{
					if (attack is MeleeAttack)
					{
						(attack as MeleeAttack).ResetBeamLines();
						(attack as MeleeAttack).totalWizardCount = 0;
						meleeWizards.Clear();
					}
					else if (attack is BeamAttack)
					{
						(attack as BeamAttack).ResetBeamLines();
						(attack as BeamAttack).totalWizardCount = 0;
						meleeWizards.Clear();
					}
				}
				if (arenaManager.isGestureTutorial)
				{
					if (arenaManager.currentTutorialGesture == gestureType)
					{
						iAttack.StartAttack(array);
						TriggerAnalyticEvent(wizard);
						if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
						{
							SessionDb.DB.GetCharacterById(wizard.id).UpdateGestureAbility(iAttack.AttackCode);
						}
						if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
						{
							TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Chest);
						}
						else
						{
							TutorialController.Instance.sessionInfo.IncreaseCountForGesture(arenaManager.currentTutorialGesture, arenaManager.currentTrigger);
						}
						arenaManager.isGestureTutorial = false;
						arenaManager.ResetTutorial(false);
					}
				}
				else
				{
					iAttack.StartAttack(array);
					TriggerAnalyticEvent(wizard);
				}
				arenaManager.DisableSelectedHeroAnim(wizard);
				meleeWizards.Clear();
				gestureEvent.handled = true;
			}
		}
		if (gestureEvent.handled)
		{
			return;
		}
		if (triggerType == TriggerType.Friend && gestureEvent.wizards.Length > 0)
		{
			// Friend targets are the teammates in the event. The attack starts one second later in
			// the coroutine, but the event is marked handled now.
			WizardController[] validWizards = Array.FindAll(gestureEvent.wizards, (WizardController other) => other.team == wizard.team);
			if (validWizards.Length > 0)
			{
				StartCoroutine(ShieldAttackStartCoroutine(iAttack,validWizards));
				arenaManager.DisableSelectedHeroAnim(wizard);
				gestureEvent.handled = true;
			}
		}
		if (gestureEvent.handled)
		{
			return;
		}
		if (triggerType == TriggerType.Self && gestureEvent.wizards.Length > 0)
		{
			// Self fires only when this wizard itself is among the event's wizards.
			WizardController[] validWizards = Array.FindAll(gestureEvent.wizards, (WizardController other) => other == wizard);
			if (validWizards.Length > 0 && validWizards[0].transform == base.transform)
			{
				StartCoroutine(ShieldAttackStartCoroutine(iAttack, validWizards));
				arenaManager.DisableSelectedHeroAnim(wizard);
				gestureEvent.handled = true;
			}
		}
		if (gestureEvent.handled)
		{
			return;
		}
		if (triggerType == TriggerType.Center)
		{
			// Center fires only for an event with no wizards. It targets every living opponent in
			// base, except one whose summon has nonzero health.
			if (gestureEvent.wizards == null || gestureEvent.wizards.Length == 0)
			{
				Func<WizardController, bool> predicate = delegate (WizardController opp)
				{
					var condition = !opp.IsDead && opp.InBase && opp.team != wizard.team;
					if (opp.summonWizard != null && opp.summonWizard.health != 0)
						condition = false;
					return condition;
				};
				WizardController[] targets = Array.FindAll(WizardController.FindAll(WizardController.Team.Both), new Predicate<WizardController>(predicate));
				iAttack.StartAttack(targets);
				TriggerAnalyticEvent(wizard);
				arenaManager.DisableSelectedHeroAnim(wizard);
				gestureEvent.handled = true;
			}
		}
		if (gestureEvent.handled)
		{
			return;
		}
	}
	/// <summary>
	/// Shows the shared shield overlay on the first target, waits one second, then fires.
	/// Coroutines running at once share the same overlay. The first target must have a
	/// SkeletonAnimator, because it is read without a check.
	/// </summary>
	IEnumerator ShieldAttackStartCoroutine(IAttack thisAttack, WizardController[] validWizards)
    {
		if (validWizards != null && validWizards.Length > 0)
		{
			// The chest bone's position is in skeleton space. TransformPoint turns it into world
			// space. Without the bone the overlay goes to the target's base position.
			Bone topChestBone = validWizards[0].gameObject.GetComponent<SkeletonAnimator>().skeleton.FindBone("ImpactChestFx");
            if (topChestBone != null)
            {
				ShieldGreenOverlay.transform.position = validWizards[0].transform.TransformPoint(new Vector3(topChestBone.worldX, topChestBone.worldY));
			}
            else
            {
				ShieldGreenOverlay.transform.position = validWizards[0].CurrentBasePosition;
			}
			ShieldGreenOverlay.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(1f);
		// In a tutorial only Circle or Slash as the expected gesture fires. Either way the overlay
		// is hidden after the wait.
		if (arenaManager.isGestureTutorial)
		{
			if (arenaManager.currentTutorialGesture == GestureRecognizer.GestureType.Circle
				|| arenaManager.currentTutorialGesture == GestureRecognizer.GestureType.Slash)
			{
				thisAttack.StartAttack(validWizards);
				TriggerAnalyticEvent(wizard);
				if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
				{
					SessionDb.DB.GetCharacterById(wizard.id).UpdateGestureAbility(thisAttack.AttackCode);
				}
				if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
				{
					TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Chest);
				}
				else
				{
					TutorialController.Instance.sessionInfo.IncreaseCountForGesture(arenaManager.currentTutorialGesture, AttackTrigger.TriggerType.Self);
				}
				arenaManager.isGestureTutorial = false;
				arenaManager.ResetTutorial(false);
			}
		}
		else
		{
			thisAttack.StartAttack(validWizards);
			TriggerAnalyticEvent(wizard);
		}
		arenaManager.DisableSelectedHeroAnim(wizard);
		ShieldGreenOverlay.gameObject.SetActive(false);
	}
public void ChangeColor(GestureRecognizer.GestureColor gestureColor)
	{
		// The default tint is kept for None and any color not listed. Red and Orange also vibrate
		// the device.
		Color tintColor = new Color(29f / 255f, 59f / 255f, 206f / 255f, 1f);
		switch (gestureColor)
		{
			case GestureRecognizer.GestureColor.None:
				break;
			case GestureRecognizer.GestureColor.Red:
				tintColor = new Color(1f, 0f, 0f, 1f);
				Handheld.Vibrate();
				break;
			case GestureRecognizer.GestureColor.Orange:
				tintColor = new Color(1f, 1f, 0f, 1f);
				Handheld.Vibrate();
				break;
			case GestureRecognizer.GestureColor.Green:
				tintColor = new Color(0.36f, 1f, 0.25f);
				break;
			case GestureRecognizer.GestureColor.Blue:
				tintColor = new Color(0.25f, 0.94f, 0.93f);
				break;
		}
		// Only the current beam segment is tinted. Without a segment the call does nothing
		// visible.
		if (beamLineRenderer != null)
		{
			beamLineRenderer.material.SetColor("_TintColor", tintColor);
		}
	}

	/// <summary>
	/// Requires beamLineRenderer to be set. The end point is pulled back toward the start by
	/// offset: start (0,0), pointer (4,0), offset 0.5 ends the line at (3.5,0).
	/// </summary>
	public void DrawBeamLine(float offset = 0f)
	{
		beamLineRenderer.enabled = true;
		Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float beamLength = Vector2.Distance(beamStartPos, pointer);
		Vector2 normalized = (beamStartPos - new Vector2(pointer.x, pointer.y)).normalized;
		normalized = offset * normalized;
		dragCircle.transform.position = new Vector2(pointer.x, pointer.y);
		// The BeamTrail object is created at the origin, so its local positions match world
		// positions even with useWorldSpace off.
		beamLineRenderer.SetPosition(1, new Vector3(pointer.x + normalized.x, pointer.y + normalized.y, 10f));
		beamLineRenderer.enabled = true;
		// Flips the texture vertically when the pointer is left of the start. The x tiling is four
		// repeats per world unit, so a length of 4 gives 16.
		int vFlip = ((normalized.x > 0f) ? (-1) : 1);
		if (beamLength < 1f)
		{
			beamLineRenderer.material.mainTextureScale = new Vector2(beamLength * 4f, vFlip);
		}
		else
		{
			beamLineRenderer.material.mainTextureScale = new Vector2(beamLength * 4f, vFlip);
		}
	}

	private void DestroyBeamTrail()
	{
		foreach (LineRenderer lineRenderer in lineRenderers)
		{
			if (lineRenderer != null)
			{
				// Destroys each segment's whole GameObject, not just the component.
				Destroy(lineRenderer.gameObject);
			}
		}
		lineRenderers.Clear();
	}

	/// <summary>
	/// Locks a target and keeps the enemyCircles dictionary in sync. It draws no line and leaves
	/// beamCount unchanged.
	/// </summary>
	public void AddBottomCircle(WizardController wizard)
	{
		if (!beamEnemy.Contains(wizard))
		{
			beamEnemy.Add(wizard);
			wizard.soundEffect.PlaySound(wizard.soundEffect.targetLock, false);
			GameObject gameObject = Instantiate(bottomGreenCircle.gameObject);
			gameObject.SetActive(true);
			gameObject.transform.position = wizard.CurrentBasePosition;
			gameObject.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
			enemyCircles.Add(wizard, gameObject);
			enemyCircle.Add(gameObject);
		}
	}

	/// <summary>
	/// Pairs with AddBottomCircle, which is what fills enemyCircles for this lookup.
	/// </summary>
	public void RemoveBottomCircle(WizardController wizard)
	{
		if (beamEnemy.Contains(wizard))
		{
			beamEnemy.Remove(wizard);
			GameObject gameObject = enemyCircles[wizard];
			enemyCircles.Remove(wizard);
			enemyCircle.Remove(gameObject);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// A new target is locked. If the target is the most recently locked one, it is unlocked
	/// instead. Any earlier locked target is ignored. Each call that passes the canPerform gate
	/// clears it.
	/// </summary>
	public void AddEnemyToList(WizardController wizard)
	{
		if (canPerform)
		{
			if (!beamEnemy.Contains(wizard))
			{
				// An opponent with a living summon cannot be locked.
				if (wizard.summonWizard != null && wizard.summonWizard.health > 0)
				{
					return;
				}
				beamEnemy.Add(wizard);
				GameObject gameObject = Instantiate(bottomGreenCircle.gameObject);
				gameObject.SetActive(true);
				gameObject.transform.position = wizard.CurrentBasePosition;
				gameObject.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
				float endOffset;
				endOffset = gameObject.GetComponent<SpriteRenderer>().bounds.size.x / 3f;
				wizard.soundEffect.PlaySound(wizard.soundEffect.targetLock, false);
				enemyCircle.Add(gameObject);
				Vector3 vector = new Vector3(wizard.CurrentBasePosition.x, wizard.CurrentBasePosition.y, wizard.transform.position.z);
				Vector2 normalized = (beamStartPos - new Vector2(vector.x, vector.y)).normalized;
				// normalized points from the target back toward the start. The first segment
				// starts at the wizard, moved toward the target by its bottom circle width / 3.2.
				// Later segments start enemyCircleOffset outside the previous lock circle.
				if (lineRenderers.Count == 1)
				{
					float circleOffset;
					Bounds bounds = transform.Find("WizardUI/BottomPanel/BottomCircle").GetComponent<SpriteRenderer>().bounds;
					Vector3 size = bounds.size;
					circleOffset = size.x / 3.2f;
					beamLineRenderer.SetPosition(0, new Vector2(base.transform.position.x - normalized.x * circleOffset, base.transform.position.y - normalized.y * circleOffset));
				}
				else if (lineRenderers.Count > 1)
				{
					Vector2 v = new Vector2(beamStartPos.x - normalized.x * enemyCircleOffset, beamStartPos.y - normalized.y * enemyCircleOffset);
					beamLineRenderer.SetPosition(0, v);
				}
				// The finished segment ends a third of the lock circle's width short of the
				// target's base, on the side facing the start.
				vector = new Vector2(vector.x + normalized.x * endOffset, vector.y + normalized.y * endOffset);

				if (beamLineRenderer != null)
				{
					beamLineRenderer.SetPosition(1, vector);
				}
				enemyCircleOffset = gameObject.GetComponent<SpriteRenderer>().bounds.size.x / 3f;
				ChangeColor(GestureRecognizer.GestureColor.Green);
				dragCircle.GetComponent<SpriteRenderer>().color = new Color(0.619f, 0.854f, 0.51f);
				// A new live segment starts at the locked target's base and becomes what
				// DrawBeamLine moves.
				CreateLineRenderer();
				beamLineRenderer = GetCurrentLineRenderer();
				if (beamLineRenderer != null)
				{
					beamLineRenderer.SetPosition(0, wizard.CurrentBasePosition);
				}
				beamStartPos = wizard.CurrentBasePosition;
				linePositions.Add(vector);
				ChangeColor(GestureRecognizer.GestureColor.Green);
				dragCircle.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.94f, 0.93f);
				beamCount++;
			}
			else if (beamEnemy.IndexOf(wizard) == beamCount - 2)
			{
				beamEnemy.Remove(wizard);
				GameObject gameObject3 = enemyCircle[beamCount - 2];
				enemyCircle.RemoveAt(beamCount - 2);
				Destroy(gameObject3);
				LineRenderer currentLineRenderer2 = GetCurrentLineRenderer();
				lineRenderers.RemoveAt(lineRenderers.Count - 1);
				Destroy(currentLineRenderer2);
				beamCount--;
				// With nothing locked, the beam goes back to blue.
				if (beamEnemy.Count < 1)
				{
					ChangeColor(GestureColor.Blue);
					dragCircle.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.94f, 0.93f);
				}
				linePositions.RemoveAt(linePositions.Count - 1);
				// The start reverts to the last recorded point: the end point stored for the
				// previous lock, or the first anchor.
				beamStartPos = linePositions[linePositions.Count - 1];
			}
			canPerform = false;
		}
	}

	public void DestroyEnemyCircles()
	{
		if(enemyCircle != null)
        {
			foreach (GameObject item in enemyCircle)
			{
				Destroy(item);
			}
			enemyCircle.Clear();
		}
		// Also clears the dictionary, whose circles are the same objects destroyed above.
		enemyCircles.Clear();
	}

	/// <summary>
	/// Passes the first opponent within 1 world unit of the pointer (squared distance below 1) to
	/// AddEnemyToList. canPerform stays false while the pointer rests on any opponent, so each
	/// visit locks or unlocks only once.
	/// </summary>
	public void IsAnyWizardInArea()
	{
		WizardController[] all = WizardController.FindAll(WizardController.Team.Both);
		WizardController[] opponents = Array.FindAll(all, (WizardController w) => w.team != wizard.team);
		Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 pointer = new Vector2(position.x, position.y);
		float maxSqrDistance = 1f;
		int missedCount = 0;
		foreach (WizardController wizardController in opponents)
		{
			float sqrDistance = (wizardController.CurrentBasePosition - pointer).sqrMagnitude;
			missedCount++;
			if (sqrDistance < maxSqrDistance)
			{
				missedCount--;
				AddEnemyToList(wizardController);
				break;
			}
		}
		// missedCount equals the opponent count only when the loop found no hit. With three
		// opponents and a hit on the second, it ends at 1, so canPerform is false.
		if (missedCount < opponents.Length)
		{
			canPerform = false;
		}
		else
		{
			canPerform = true;
		}
	}

	public void CreateLineRenderer()
	{
		// New segments start disabled until DrawBeamLine enables them. Appending makes each one
		// the current segment.
		LineRenderer lineRenderer = new GameObject("BeamTrail", typeof(LineRenderer)).GetComponent<LineRenderer>();
		lineRenderer.material = lineMaterial;
		lineRenderer.enabled = false;
		lineRenderer.sortingLayerName = "Characters";
		lineRenderer.sortingOrder = -3;
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetWidth(0.4f, 0.4f);
		lineRenderer.useWorldSpace = false;
		lineRenderers.Add(lineRenderer);
	}

	/// <summary>
	/// Requires at least one segment. An empty list throws.
	/// </summary>
	public LineRenderer GetCurrentLineRenderer()
	{
		return lineRenderers[lineRenderers.Count - 1];
	}

	private void TriggerAnalyticEvent(WizardController wizard)
	{
		// Only Left-team wizards outside DirectCombat get here.
		if (!(wizard != null) || GameManager.Instance.CombatType == CombatGamePlayType.DirectCombat || wizard.team != WizardController.Team.Left)
		{
			return;
		}
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
		string battleCode = RewardsHandler.Instance.battleCode;
		// An empty or null battle code is recorded as -1.
		if (string.IsNullOrEmpty(battleCode))
		{
			dictionary.Add("currentNode", -1);
		}
		else
		{
			dictionary.Add("currentNode", RewardsHandler.Instance.battleCode);
		}
		dictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
		dictionary.Add("heroName", wizard.id);
		dictionary.Add("heroLevel", wizard.level);
		dictionary.Add("waveNumber", arenaManager.currentWaveID + 1);
		dictionary.Add("abilityName", attack.name);
		dictionary.Add("isManualMode", arenaManager.IsAutoPlayEnabled ? 1 : 0);
		dictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
		dictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
		// Non-gesture abilities also bump the arena's active-ability counter, using the first
		// damage entry's type.
		if (IsNonGestureAbility)
		{
			IAttack iAttack = attack as IAttack;
			arenaManager.AddActiveAbilityCounter(iAttack.Damages[0].damageType);
		}
	}

	/// <summary>
	/// True only for a non-empty array whose wizards are all InBase. An empty array gives false.
	/// </summary>
	private bool IsInsideArea(WizardController[] opponents)
	{
		bool result = false;
		if (opponents.Length > 0)
		{
			foreach (WizardController wizardController in opponents)
			{
				if (!wizardController.InBase)
				{
					result = false;
					break;
				}
				result = true;
			}
		}
		return result;
	}
}

/*
 * Turns raw mouse or touch input into gesture events for a wizard battle arena. Each frame, Update
 * watches the primary button to start and end a gesture, and while one is in progress a coroutine
 * calls RecognizeGesture, which samples the pointer path and classifies it as circle, click,
 * touch-and-hold, drag start or slash. FireGestureEvent raises OnGesture with the wizards
 * collected under the pointer, upgrades a quick repeated click into a double tap, and sets the
 * feedback colour. EndGesture resets the shared per-gesture state, and every caller must check
 * gestureInProgress after firing because a handler can end the gesture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class GestureRecognizer : MonoBehaviour
{
  public enum GestureColor
  {
    None = 0,
    Red = 1,
    Orange = 2,
    Green = 3,
    Blue = 4,
    Count = 5
  }

  public enum GestureType
  {
    None,
    Click,
    Slash,
    DoubleTap,
    DragStart,
    PointerUp,
    Circle,
    TouchHoldDrag,
    TouchAndHold
  }

  public class GestureEvent
  {
    public WizardController[] wizards;

    public GestureRecognizer.GestureType type;

    public bool handled;

    public GestureEvent(WizardController[] wizards, GestureRecognizer.GestureType type)
    {
      this.wizards = wizards;
      this.type = type;
    }
  }

  /// <summary>
  /// Set by OnPointerDown and cleared by EndGesture; HoldTimerCoroutine loops and RecognizeGesture
  /// runs only while it is true.
  /// </summary>
  private bool gestureInProgress;

  private Vector3 initialPointerPosition;

  private float gestureStartTime;

  /// <summary>
  /// Feedback colour for the current gesture: reset to None on pointer down, set to Green by a
  /// handled event and Orange by a click, and turned Red on release if an attack-ready left-team
  /// wizard got no gesture.
  /// </summary>
  public GestureRecognizer.GestureColor gestureColor;

  private bool isTrailEnabled;

  private bool isGestureSystemEnabled;

  private float gestureTextCoolDown;

  /// <summary>
  /// Counts releases that produced no gesture while an attack was ready, and wraps back to 0 when
  /// it reaches the master-value threshold.
  /// </summary>
  public int wrongGestureCount;

  /// <summary>
  /// Latches true once the pointer moves more than 0.4 world units from the press point and stays
  /// true until the next press, even if the pointer comes back.
  /// </summary>
  private bool isTouchAndHoldCanceled;

  private bool touchandholdStarted;

  /// <summary>
  /// Wizards of the last click, kept for 0.25 seconds so that a second click on the same set
  /// becomes a DoubleTap.
  /// </summary>
  private WizardController[] prevClickWizards;

  /// <summary>
  /// Right-team wizards the pointer has passed over during this gesture, plus the wizard under the
  /// press point; a set, so each wizard appears once.
  /// </summary>
  private HashSet<WizardController> wizardsInCurrentGesture;

  private WizardController wizardAtGestureStart;

  /// <summary>
  /// Gesture types already fired in this gesture, so each type fires at most once until EndGesture
  /// clears it.
  /// </summary>
  private HashSet<GestureRecognizer.GestureType> firedGestures;

  /// <summary>
  /// One world-space pointer sample per RecognizeGesture call, used for the circle statistics.
  /// </summary>
  private List<Vector2> gesturePositionList;

  [SerializeField]
  private Material trailMaterial;

  private HoldTimer holdTimer;

  private TouchAndHold touchAndHold;

  private TrailRenderer trailRenderer;

  private ArenaManager arenaMananger;

  private ParticleSystem system;

  private GameObject trail;

  /// <summary>
  /// Time of the last "wait a bit" prompt; NoOneIsReady shows one at most every 3 seconds.
  /// </summary>
  private float waitABitDudeWaitTime;

  private bool isMouseDown;

  /// <summary>
  /// Connecting lines drawn between targeted wizards; ClearLines destroys them.
  /// </summary>
  private List<LineRenderer> lineRenderers;

  private Material lineMaterial;

  public event Action<GestureRecognizer.GestureEvent> OnGesture;

  public event Action<WizardController> OnWizardAddedToGesture;

  public event Action OnGestureEndAbruptly;

  /// <summary>
  /// Creates the collections here so they exist before Awake or any input handler runs.
  /// </summary>
  public GestureRecognizer()
  {
    isTrailEnabled = true;
    isGestureSystemEnabled = true;
    wizardsInCurrentGesture = new HashSet<WizardController>();
    gesturePositionList = new List<Vector2>();
    firedGestures = new HashSet<GestureRecognizer.GestureType>();
    lineRenderers = new List<LineRenderer>();
  }

  public bool IsGestureInProgress
  {
    get
    {
      return gestureInProgress;
    }
  }

  public bool IsGestureSystemEnabled
  {
    get
    {
      return isGestureSystemEnabled;
    }
    set
    {
      isGestureSystemEnabled = value;
    }
  }

  private void Awake()
  {
    arenaMananger = FindObjectOfType<ArenaManager>();
    if (arenaMananger != null)
    {
      // A game over is treated like a pause, so the trail is hidden in both cases.
      arenaMananger.OnGamePaused += OnGamePaused;

      arenaMananger.OnGameOver += OnGameOver;

    }
    holdTimer = FindObjectOfType<HoldTimer>();
    touchAndHold = FindObjectOfType<TouchAndHold>();
  }

  private void OnDestroy()
  {
    if (arenaMananger != null)
    {
      arenaMananger.OnGamePaused -= OnGamePaused;

    }
  }

  private void OnGameOver(WizardController.Team obj)
  {
    OnGamePaused(true);
  }

  /// <summary>
  /// A pause turns the trail off and a resume turns it back on; DestroyTrail only hides the
  /// particle object and does not destroy it.
  /// </summary>
  public void OnGamePaused(bool isPaused)
  {
    isTrailEnabled = !isPaused;
    DestroyTrail();
  }

  /// <summary>
  /// Starts a new gesture: clears the hold-cancel latch, resets the colour, records the press
  /// position and time, seeds the wizard set with the wizard under the pointer (ignoring the base
  /// check), and starts the per-frame recognition coroutine.
  /// </summary>
  public void OnPointerDown(PointerEventData eventData)
  {
    isTouchAndHoldCanceled = false;
    if (!arenaMananger.isGestureTutorial)
    {
      arenaMananger.ResetTutorial(false);
    }
    isTrailEnabled = true;
    ChangeColor(GestureRecognizer.GestureColor.None);
    if (trailRenderer != null)
    {
      Destroy(trailRenderer.gameObject);
      trailRenderer = null;
    }
    initialPointerPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    gestureInProgress = true;
    gestureStartTime = Time.realtimeSinceStartup;
    wizardAtGestureStart = GetWizardAtCurrentPointer(false, default(Vector3));
    if (wizardAtGestureStart != null)
    {
      wizardsInCurrentGesture.Add(wizardAtGestureStart);
    }
    StartCoroutine(HoldTimerCoroutine());
  }

  /// <summary>
  /// RecognizeGesture(true) must run before EndGesture, because EndGesture clears the samples and
  /// wizard set that Click and Slash read. PointerUp is fired afterwards, so it always carries an
  /// empty wizard array.
  /// </summary>
  public void OnPointerUp(PointerEventData eventData)
  {
    RecognizeGesture(true);
    holdTimer.StopHoldTimer();
    touchAndHold.StopTimer();
    touchandholdStarted = false;
    EndGesture();

    FireGestureEvent(GestureRecognizer.GestureType.PointerUp, null);

    if (arenaMananger.TurnHadler.selectedWizard != null && arenaMananger.TurnHadler.selectedWizard.team == WizardController.Team.Left && arenaMananger.TurnHadler.selectedWizard.AttackReady)
    {
      // The colour is still None only if no fired event was handled and no click happened, which
      // is counted as a wrong gesture with a 1 second cooldown unless the tutorial is waiting.
      if (gestureColor == GestureRecognizer.GestureColor.None)
      {
        if (Time.time - gestureTextCoolDown > 1f)
        {
          if (arenaMananger.tutorialManager != null && arenaMananger.tutorialManager.isWaiting)
          {
            arenaMananger.tutorialManager.ResetCoroutineTime();
          }
          else
          {
            wrongGestureCount++;
            if (wrongGestureCount == GameDb.DB.masterValues.wrongGestureCounter)
            {
              wrongGestureCount = 0;
            }
          }
          gestureTextCoolDown = Time.time;
        }
        gestureColor = GestureRecognizer.GestureColor.Red;
      }
      else
      {
        if (gestureColor == GestureRecognizer.GestureColor.Green)
        {
          if (arenaMananger.isGestureTutorial)
          {
            if (arenaMananger.currentTutorialType == TutorialSession.TutorialType.Characters || arenaMananger.currentTutorialType == TutorialSession.TutorialType.Chest)
            {
              arenaMananger.StartCoroutine(arenaMananger.GenerateGameText(LocalizationManager.Instance.GetText("good"), Camera.main.ScreenToWorldPoint(Input.mousePosition), Color.green, 0.05f, false, WizardController.CharacterType.None, true));
            }
          }
        }
      }
    }
    ChangeColor(gestureColor);
  }

  /// <summary>
  /// Shows a hint for one randomly chosen gesture attack of the wizard's character, using base
  /// attacks in direct combat and rank-based attacks otherwise; the character needs at least one
  /// attack with isNonGestureAbility equal to 0.
  /// </summary>
  public void GenerateGestureTextForWizard(WizardController wizard)
  {
    AttackInfo[] attackInfo = null;
    if (GameManager.Instance.CombatType == CombatGamePlayType.DirectCombat)
    {
      attackInfo = GameDb.DB.GetCharacterById(wizard.id).baseAttackInfo;
    }
    else
    {
      attackInfo = GameDb.DB.GetCharacterById(wizard.id).GetAttackInfo(wizard.rank);
    }
    attackInfo = Array.FindAll<AttackInfo>(attackInfo, (AttackInfo i) => i.isNonGestureAbility == 0);
    AttackInfo info = attackInfo[UnityEngine.Random.Range(0, attackInfo.Length)];
    GenerateText(info.gestureType, info.triggerType);
  }

  /// <summary>
  /// Maps the numeric gesture code to a localized hint shown in red at the origin; codes not listed
  /// in the switch show nothing.
  /// </summary>
  private void GenerateText(int gesture, AttackTrigger.TriggerType triggerType)
  {
    switch (gesture)
    {
      case 2:
      case 6:
      case 10:
        {
          arenaMananger.StartCoroutine(arenaMananger.GenerateGameText(LocalizationManager.Instance.GetText("slash"), Vector3.zero, Color.red, 0.15f, false, WizardController.CharacterType.None, true));
          break;
        }
      case 8:
        {
          if (triggerType == AttackTrigger.TriggerType.AOE)
          {
            arenaMananger.StartCoroutine(arenaMananger.GenerateGameText(LocalizationManager.Instance.GetText("touchDragAOE"), Vector3.zero, Color.red, 0.15f, false, WizardController.CharacterType.None, true));
          }
          else
          {
            arenaMananger.StartCoroutine(arenaMananger.GenerateGameText(LocalizationManager.Instance.GetText("touchDrag"), Vector3.zero, Color.red, 0.15f, false, WizardController.CharacterType.None, true));
          }
          break;
        }
      case 1:
      case 9:
      case 11:
      case 15:
        {
          arenaMananger.StartCoroutine(arenaMananger.GenerateGameText(LocalizationManager.Instance.GetText("touchHold"), Vector3.zero, Color.red, 0.15f, false, WizardController.CharacterType.None, true));
          break;
        }
    }
  }

  /// <summary>
  /// During active, unpaused, manual play, when no left-team wizard is attack-ready or attacking,
  /// prompts the living non-summon wizard with the highest TurnTimerProgress. Sorting ascending
  /// puts that wizard last.
  /// </summary>
  public void NoOneIsReady()
  {
    bool waitABitCheck = arenaMananger.isBattleStarted && !arenaMananger.isPaused && !arenaMananger.isWaveAnimationShowing && !arenaMananger.isGameOver && !arenaMananger.IsAutoPlayEnabled;
    if (waitABitCheck)
    {
      WizardController[] wizards = WizardController.FindAll(WizardController.Team.Left);
      if (wizards != null)
      {
        WizardController[] readyToAttack = Array.FindAll<WizardController>(wizards, (WizardController w) => w != null && (w.AttackReady || w.attacking));
        if (readyToAttack.Length == 0)
        {
          wizards = Array.FindAll<WizardController>(wizards, (WizardController w) => !w.IsSummon && !w.IsDead);
          if (wizards != null && wizards.Length > 0)
          {
            Array.Sort<WizardController>(wizards, (WizardController x, WizardController y) => x.TurnTimerProgress.CompareTo(y.TurnTimerProgress));
            WizardController player = wizards[wizards.Length - 1];
            if (Time.time - waitABitDudeWaitTime >= 3f)
            {
              arenaMananger.WaitABitDude(player, "WaitABitDude");
              waitABitDudeWaitTime = Time.time;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Re-runs recognition once per frame while the gesture lasts. After 5 seconds of accumulated
  /// frame time it ends the gesture and raises OnGestureEndAbruptly, which stops the loop on its
  /// next check.
  /// </summary>
  private IEnumerator HoldTimerCoroutine()
  {
    float time = 0f;
    while (gestureInProgress)
    {
      RecognizeGesture(false);
      time += Time.deltaTime;
      if (time > 5f)
      {
        EndGesture();
        if (OnGestureEndAbruptly != null)
        {
          OnGestureEndAbruptly();
        }
      }
      yield return null;
    }
  }

  /// <summary>
  /// Classifies the pointer path with these steps in order: circle, then near-press (hold or
  /// click), then moved (drag start or slash). pointerUp is true only for the final call from
  /// OnPointerUp.
  /// </summary>
  private void RecognizeGesture(bool pointerUp)
  {
    if (!gestureInProgress)
    {
      return;
    }
    Vector3 pointerPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    float pointerDistance = (pointerPosition - initialPointerPosition).magnitude;
    if (pointerDistance > 0.4f)
    {
      isTouchAndHoldCanceled = true;
    }
    float elapsedTime = Time.realtimeSinceStartup - gestureStartTime;
    GestureRecognizer.GestureType gestureType = GestureRecognizer.GestureType.None;
    // Each call appends one sample, so the circle test needs more than 15 calls and only becomes
    // possible after that many frames.
    gesturePositionList.Add(new Vector2(pointerPosition.x, pointerPosition.y));
    Vector2 meanPositon = default(Vector2);
    foreach (Vector2 current in gesturePositionList)
    {
      meanPositon += current;
    }
    meanPositon /= (float)gesturePositionList.Count;
    float meanDistance = 0f;
    foreach (Vector2 current2 in gesturePositionList)
    {
      meanDistance += (current2 - meanPositon).magnitude;
    }
    meanDistance /= (float)gesturePositionList.Count;
    // Variance of each sample's distance from the centroid; a round path keeps these distances
    // close to meanDistance, so the value stays small.
    float radiusVariance = 0f;
    foreach (Vector2 current3 in gesturePositionList)
    {
      float magnitude = (current3 - meanPositon).magnitude;
      radiusVariance += Mathf.Pow(magnitude - meanDistance, 2f);
    }
    radiusVariance /= (float)gesturePositionList.Count;
    float pathLength = 0f;
    // Index 0 pairs with the last sample, so the length includes the segment that closes the path
    // from the last point back to the first.
    for (int i = 0; i < gesturePositionList.Count; i++)
    {
      int index = i;
      int previousIndex = i - 1;
      if (previousIndex == -1)
      {
        previousIndex += gesturePositionList.Count;
      }
      pathLength += (gesturePositionList[index] - gesturePositionList[previousIndex]).magnitude;
    }
    float totalAngle = 0f;
    // Adds the angle, as seen from the centroid, between each sample and the one before it; for j
    // = 0 the sample is compared with itself and adds 0.
    for (int j = 0; j < gesturePositionList.Count; j++)
    {
      int index2 = j;
      int previousIndex2 = j - 1;
      if (previousIndex2 == -1)
      {
        previousIndex2 = 0;
      }

      Vector2 normalized = (gesturePositionList[index2] - meanPositon).normalized;
      Vector2 normalized2 = (gesturePositionList[previousIndex2] - meanPositon).normalized;
      float dot = Mathf.Clamp(Vector2.Dot(normalized, normalized2), -1f, 1f);
      totalAngle += Mathf.Acos(dot);
    }
    totalAngle = Mathf.Abs(totalAngle);
    // All five conditions must hold: path longer than 5 units, radius variance below 0.35, more
    // than 15 samples, no circle yet in this gesture, and swept angle at least 4.396 radians.
    if (pathLength > 5f && radiusVariance < 0.35f && gesturePositionList.Count > 15 && !firedGestures.Contains(GestureRecognizer.GestureType.Circle) && totalAngle >= 4.396f)
    {
      gestureType = GestureRecognizer.GestureType.Circle;
      // Targets are colliders inside the fitted circle. The delegate rejects a wizard that is
      // dead, outside its base, disabled, or too far off-centre. For example, with meanDistance 1
      // and bounds 0.6 by 0.4, radius is 0.5 and the limit is 0.8 × 1.5 = 1.2, so a centre 1.0
      // away is kept and one 1.3 away is rejected.
      WizardController[] wizards = Functional.Select<WizardController, Collider2D>(Physics2D.OverlapCircleAll(meanPositon, meanDistance), delegate (Collider2D c)
      {
        WizardController component = c.GetComponent<WizardController>();
        if (component == null)
        {
          return null;
        }
        Bounds bounds = component.GetComponent<Collider2D>().bounds;
        float centerDistance = (meanPositon - new Vector2(bounds.center.x, bounds.center.y)).magnitude;
        float radius = (bounds.size.x + bounds.size.y) / 2f;
        if (component.IsDead || !component.InBase || !component.enabled || centerDistance > 0.8f * (meanDistance + radius))
        {
          return null;
        }
        return component;
      });
      FireGestureEvent(gestureType, wizards);
      // A handled event calls EndGesture, so recognition stops here instead of firing more types
      // in this frame.
      if (!gestureInProgress)
      {
        return;
      }
    }
    // A distance of exactly 0.4 fails both this test and the drag test below, so neither branch
    // runs.
    if (pointerDistance < 0.4f)
    {
      // A hold meter is offered only after 0.15 seconds on a wizard when the selected character
      // belongs to the other team and has a ready enemy-targeted touch-and-hold trigger; the meter
      // appears 0.8 units above the pointer.
      if (!holdTimer.Running && elapsedTime > 0.15f && wizardAtGestureStart != null)
      {
        SelectionTrigger selectionTrigger = Array.Find<SelectionTrigger>(UnityEngine.Object.FindObjectsOfType<SelectionTrigger>(), (SelectionTrigger t) => t.selected);

        if (selectionTrigger != null && selectionTrigger.GetComponent<WizardController>().team != wizardAtGestureStart.team)
        {
          AttackTrigger[] selectedCharAttackTriggers = Array.FindAll(selectionTrigger.GetComponents<AttackTrigger>(), delegate (AttackTrigger t)
          {
            return t.gestureType == GestureRecognizer.GestureType.TouchAndHold && t.triggerType == AttackTrigger.TriggerType.Enemy && t.wizard.AttackReady;
          });
          if (selectedCharAttackTriggers.Length > 0)
          {
            holdTimer.StartHoldTimer(0.6f, new Vector2(pointerPosition.x, pointerPosition.y + 0.8f), true);
            // The touch-and-hold timer and the abrupt-end notice run once per gesture; the flag is
            // cleared in OnPointerUp.
            if (!touchandholdStarted)
            {
              touchandholdStarted = true;
              touchAndHold.StartTimer();
              if (OnGestureEndAbruptly != null)
              {
                OnGestureEndAbruptly();
              }
            }

          }
        }
      }

      if (pointerUp)
      {
        if (!firedGestures.Contains(GestureRecognizer.GestureType.Click))
        {
          gestureType = GestureRecognizer.GestureType.Click;
          FireGestureEvent(gestureType, null);
          if (!gestureInProgress)
          {
            return;
          }
        }
      }
      else
      {
        // TouchAndHold fires after half a second pressed, provided the pointer never strayed more
        // than 0.4 units since the press.
        if (elapsedTime >= 0.5f && !isTouchAndHoldCanceled && !firedGestures.Contains(GestureRecognizer.GestureType.TouchAndHold))
        {
          gestureType = GestureRecognizer.GestureType.TouchAndHold;
          FireGestureEvent(gestureType, null);
          if (!gestureInProgress)
          {
            return;
          }
        }
      }
    }
    if (pointerDistance > 0.4f)
    {
      holdTimer.StopHoldTimer();
      touchAndHold.StopTimer();
      // DragStart fires only when the press began on a wizard; clearing wizardAtGestureStart stops
      // it from firing again.
      if (wizardAtGestureStart != null && !firedGestures.Contains(GestureRecognizer.GestureType.DragStart))
      {
        wizardAtGestureStart = null;
        gestureType = GestureRecognizer.GestureType.DragStart;
        FireGestureEvent(gestureType, null);
        if (!gestureInProgress)
        {
          return;
        }
      }
      if (pointerUp && !firedGestures.Contains(GestureRecognizer.GestureType.Slash))
      {
        gestureType = GestureRecognizer.GestureType.Slash;
        FireGestureEvent(gestureType, null);
      }
    }
  }

  /// <summary>
  /// True when the previous click's wizards and the current set have the same count and every
  /// previous wizard is in the current set; prevClickWizards must be non-null.
  /// </summary>
  private bool CompareOldGestureWizards()
  {
    bool flag = prevClickWizards.Length == wizardsInCurrentGesture.Count;
    if (!flag)
    {
      return flag;
    }
    for (int i = 0; i < prevClickWizards.Length; i++)
    {
      if (!wizardsInCurrentGesture.Contains(prevClickWizards[i]))
      {
        return false;
      }
    }
    return flag;
  }

  private void ClearPrevClickWizards()
  {
    prevClickWizards = null;
  }

  /// <summary>
  /// A null wizards argument means the current gesture set. Slash keeps only right-team wizards and
  /// may hand them to auto targeting; PointerUp clears targets and lines and ends the gesture.
  /// </summary>
  private void FireGestureEvent(GestureRecognizer.GestureType gestureType, WizardController[] wizards = null)
  {
    if (wizards == null)
    {
      wizards = new WizardController[wizardsInCurrentGesture.Count];
      wizardsInCurrentGesture.CopyTo(wizards);
    }
    if (gestureType == GestureRecognizer.GestureType.Slash)
    {
      wizards = Array.FindAll(wizards, (WizardController w) => w.team == WizardController.Team.Right);
      if (wizards != null && wizards.Length > 0 && arenaMananger.gestureTargets.IsAutoGestureTargetEnabled())
      {
        arenaMananger.gestureTargets.Add(wizards);
        arenaMananger.gestureTargets.teamRightBool = true;
        if (arenaMananger != null && arenaMananger.TurnHadler != null)
        {
          if (arenaMananger.turnbasedSystem)
          {
            arenaMananger.TurnHadler.turnBasedGestureCheck = true;
          }
        }
        ClearLines();
      }
    }
    else
    {
      if (gestureType == GestureRecognizer.GestureType.PointerUp)
      {
        arenaMananger.gestureTargets.Clear();
        ClearLines();
        EndGesture();
      }
    }
    if (gestureType == GestureRecognizer.GestureType.Click)
    {
      // A second click while the 0.25 second window is open becomes a DoubleTap only if it hits
      // the same wizards; either way the window closes.
      if (prevClickWizards != null)
      {
        if (CompareOldGestureWizards())
        {
          gestureType = GestureRecognizer.GestureType.DoubleTap;
        }
        ClearPrevClickWizards();
      }
      else
      {
        prevClickWizards = wizards;
        Invoke("ClearPrevClickWizards", 0.25f);
      }
    }
    // The possibly upgraded type is recorded and sent, so a DoubleTap is stored under DoubleTap
    // rather than Click.
    firedGestures.Add(gestureType);
    GestureRecognizer.GestureEvent gestureEvent = new GestureRecognizer.GestureEvent(wizards, gestureType);
    if (OnGesture != null)
    {
      OnGesture(gestureEvent);
    }
    arenaMananger.GestureRecognised(gestureType);
    // Handlers set handled to claim the gesture, which ends it and turns the colour green; a click
    // or double tap then overrides that with Orange.
    if (gestureEvent.handled)
    {
      EndGesture();
      gestureColor = GestureRecognizer.GestureColor.Green;
    }
    if (gestureType == GestureRecognizer.GestureType.Click || gestureType == GestureRecognizer.GestureType.DoubleTap)
    {
      gestureColor = GestureRecognizer.GestureColor.Orange;
    }
  }

  /// <summary>
  /// Resets all per-gesture state. prevClickWizards is kept so that a double tap can span two
  /// gestures.
  /// </summary>
  private void EndGesture()
  {
    gestureInProgress = false;
    wizardsInCurrentGesture.Clear();
    gesturePositionList.Clear();
    firedGestures.Clear();
    wizardAtGestureStart = null;
  }

  /// <summary>
  /// Casts a ray from z = -3 along +z through the 2D colliders. If the hit has no WizardController,
  /// it falls back to the wizard of a CharacterBase, but only for a living right-team wizard. Dead
  /// or disabled wizards are rejected, and so are wizards outside their base when baseCheck is set.
  /// </summary>
  public static WizardController GetWizardAtPosition(Vector2 position, bool baseCheck = true)
  {
    Ray ray = new Ray
    {
      origin = new Vector3(position.x, position.y, -3f),
      direction = new Vector3(0f, 0f, 1f)
    };
    RaycastHit2D rayIntersection = Physics2D.GetRayIntersection(ray);
    if (rayIntersection.collider == null)
    {
      return null;
    }
    WizardController wizardController = rayIntersection.collider.GetComponent<WizardController>();
    if (wizardController == null)
    {
      CharacterBase component = rayIntersection.collider.GetComponent<CharacterBase>();
      if (component != null)
      {
        WizardController wizard = component.Wizard;
        if (wizard.team == WizardController.Team.Right && !wizard.IsDead)
        {
          wizardController = wizard;
        }
      }
    }
    if (wizardController == null || wizardController.IsDead || !wizardController.enabled)
    {
      return null;
    }
    if (baseCheck && !wizardController.InBase)
    {
      return null;
    }
    return wizardController;
  }

  public static WizardController GetWizardAtCurrentPointer(bool baseCheck = true, Vector3 position = default(Vector3))
  {
    Vector3 vector;
    // Vector3.zero means "use the mouse", so a real screen position of exactly (0, 0, 0) is read
    // from the mouse instead.
    if (position == Vector3.zero)
    {
      vector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
    else
    {
      vector = Camera.main.ScreenToWorldPoint(position);
    }
    return GestureRecognizer.GetWizardAtPosition(new Vector2(vector.x, vector.y), baseCheck);
  }

  /// <summary>
  /// Creates the ParticleTrail prefab on first use, keeps it under the pointer at z = 1 while the
  /// button is held, and stops and hides it on release.
  /// </summary>
  private void DrawTrail()
  {
    if (Input.GetMouseButton(0))
    {
      if (trail == null)
      {
        trail = Instantiate(Resources.Load("ParticleTrail")) as GameObject;
      }
      Vector3 vector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
      trail.transform.position = new Vector3(vector.x, vector.y, 1f);
      if (!trail.activeSelf)
      {
        trail.SetActive(true);
        Array.ForEach<ParticleSystem>(trail.GetComponentsInChildren<ParticleSystem>(), (ParticleSystem a) => a.Play());
      }
    }
    else
    {
      if (trail != null && trail.activeSelf)
      {
        Array.ForEach<ParticleSystem>(trail.GetComponentsInChildren<ParticleSystem>(), (ParticleSystem a) => a.Stop());
        trail.SetActive(false);
      }
    }
  }

  private void DestroyTrail()
  {
    if (trail != null)
    {
      trail.SetActive(false);
    }
  }

  /// <summary>
  /// Turns button state into press and release edges with isMouseDown, so OnPointerDown and
  /// OnPointerUp run once per press even though they receive no event data.
  /// </summary>
  private void Update()
  {
    if (arenaMananger.isGameOver || !isGestureSystemEnabled)
    {
      return;
    }
    // The trail is drawn only while no UI element is selected in the event system.
    GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
    if (isTrailEnabled && currentSelectedGameObject == null)
    {
      DrawTrail();
    }
    if (Input.GetMouseButton(0))
    {
      if (!arenaMananger.isGestureTutorial)
      {
        arenaMananger.ResetTutorial(false);
      }
      if (!isMouseDown)
      {
        isMouseDown = true;
        OnPointerDown(null);
      }
    }
    else
    {
      if (isMouseDown)
      {
        isMouseDown = false;
        OnPointerUp(null);
      }
    }
    if (!gestureInProgress)
    {
      return;
    }
    WizardController wizardAtCurrentPointer = GetWizardAtCurrentPointer(false, default(Vector3));
    if (wizardAtCurrentPointer == null)
    {
      return;
    }
    // Only right-team wizards join the set, but the add notification fires for any wizard under
    // the pointer unless the gesture started on a left-team wizard.
    if (wizardAtCurrentPointer.team == WizardController.Team.Right)
    {
      wizardsInCurrentGesture.Add(wizardAtCurrentPointer);
    }
    if ((wizardAtGestureStart == null || (wizardAtGestureStart != null && wizardAtGestureStart.team != WizardController.Team.Left)) && OnWizardAddedToGesture != null)
    {
      OnWizardAddedToGesture(wizardAtCurrentPointer);
    }
    // While the turn-based gesture check is set, the set is emptied every frame, so no targets or
    // lines build up.
    if (arenaMananger != null && arenaMananger.turnbasedSystem && arenaMananger.TurnHadler != null && arenaMananger.TurnHadler.turnBasedGestureCheck)
    {
      wizardsInCurrentGesture.Clear();
    }
    if (wizardsInCurrentGesture.Count > 0)
    {
      List<WizardController> list = wizardsInCurrentGesture.ToList<WizardController>();
      list = list.FindAll(delegate (WizardController w)
      {
        return w.team == WizardController.Team.Right;
      });
      if (list != null && list.Count > 0 && arenaMananger.gestureTargets.IsAutoGestureTargetEnabled())
      {
        arenaMananger.gestureTargets.UpdateTargets(list);
      }

      // Connects the last two right-team wizards in the set's enumeration order when more than one
      // is collected and autoplay is off.
      if (list.Count > 1 && !arenaMananger.IsAutoPlayEnabled)
      {
        DrawLines(list[list.Count - 2].CurrentBasePosition, list[list.Count - 1].CurrentBasePosition);
      }
    }
  }

  /// <summary>
  /// Stores the colour and tints the trail renderer, if one exists; None keeps the default blue
  /// tint, and any colour without a case also stays blue.
  /// </summary>
  public void ChangeColor(GestureRecognizer.GestureColor gestureColor)
  {
    this.gestureColor = gestureColor;

    Color color = new Color(0.11372549f, 0.23137255f, 0.80784315f, 1f);
    switch (gestureColor)
    {
      case GestureRecognizer.GestureColor.None:
        {
          break;
        }
      case GestureRecognizer.GestureColor.Red:
        {
          color = new Color(1f, 0f, 0f, 1f);
          break;
        }
      case GestureRecognizer.GestureColor.Orange:
        {
          color = new Color(1f, 1f, 0f, 1f);
          break;
        }
      case GestureRecognizer.GestureColor.Green:
        {
          color = new Color(0f, 1f, 0f, 1f);
          break;
        }
    }
    if (trailRenderer != null)
    {
      trailRenderer.material.SetColor("_TintColor", color);
    }
  }

  private void Start()
  {
    if (lineMaterial == null)
    {
      lineMaterial = Resources.Load<Material>("Materials/BeamLineMaterial");
    }
  }

  /// <summary>
  /// Draws a line between two base positions, shortened at each end by the offset along the line:
  /// 0.5 when the angle falls in the listed bands and 0.25 otherwise. For example, from (0,0) to
  /// (2,0) with offset 0.5, the drawn line runs from (0.5,0) to (1.5,0).
  /// </summary>
  private void DrawLines(Vector2 startPos, Vector2 endPos)
  {
    Vector2 normalized = (startPos - endPos).normalized;
    float angle = Utility.GetAngle(startPos, endPos);

    bool xAxis;
    if (((angle >= -45f && angle <= 45f) || (angle >= 135f && angle <= 225f) || (angle >= 315f && angle <= 405f)))
    {
      xAxis = true;
    }
    else
    {
      xAxis = false;
    }

    float offset = (!xAxis) ? 0.25f : 0.5f;
    LineRenderer lineRenderer = new LineRenderer();
    lineRenderer = new GameObject("Connecting-Line", new Type[]
    {
            typeof(LineRenderer)
    }).GetComponent<LineRenderer>();
    lineRenderer.enabled = true;
    lineRenderer.material = lineMaterial;
    lineRenderer.sortingLayerName = "Characters";
    lineRenderer.sortingOrder = -5;
    lineRenderer.SetVertexCount(2);
    lineRenderer.SetWidth(0.4f, 0.4f);
    lineRenderer.useWorldSpace = false;
    lineRenderer.SetPosition(0, startPos - normalized * offset);
    lineRenderer.SetPosition(1, endPos + normalized * offset);
    lineRenderers.Add(lineRenderer);
  }

  /// <summary>
  /// Destroys every line object still alive and empties the list; entries already destroyed
  /// elsewhere are skipped.
  /// </summary>
  public void ClearLines()
  {
    foreach (LineRenderer current in lineRenderers)
    {
      if (current != null)
      {
        Destroy(current.gameObject);
      }
    }
    lineRenderers.Clear();
  }
}

/*
 * Drives an on-screen tutorial hand that demonstrates gestures during battle. It picks targets,
 * moves the hand to a start point, then plays a looping drag, area, swipe or tap demonstration,
 * drawing helper circles and beam lines as it goes. Each Init method fills the shared target
 * arrays and tutorial type, then starts MoveHandPos, which sets the help text and hint popup,
 * slides the hand and calls PlayAnimation. GetEndPos must run before any demonstration because it
 * writes the startPos1, endPos and endPos1 points the coroutines read, and it may also filter or
 * replace the enemy array. The drag, area and swipe coroutines restart themselves after each
 * cycle, with a longer pause after every fourth, and raise OnAnimationCycleFinished at the end of
 * each cycle; a separate canvas hand can point at trick buttons or character bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;

public partial class TutorialManager : MonoBehaviour
{
    #region PrivateMemnbers
    //Current gesture number and repeat count
    int currentGesture = 0;
    /// <summary>
    /// Counts the cycles since the last long pause. The looping coroutines increment it until it
    /// reaches MAX_REPEAT_COUNT, then wait two seconds and set it back to 0. The two trick Init
    /// methods also set it to 0.
    /// </summary>
    int repeatCount = 0;
    //gameobjects
    GameObject circle; //circle on which mouse dragged
    /// <summary>
    /// Follows the hand during a beam drag for the default and Chest tutorial types; Reset hides it
    /// again.
    /// </summary>
    GameObject dragCircle; //circle near characters when drgging
    /// <summary>
    /// Never shown itself; AddEnemyCircle clones it under each targeted character, and those clones
    /// are what enemyCircles holds and destroys.
    /// </summary>
    GameObject bottomCircle; //small circle on characters when dragging
    //coroutines
    Coroutine dragCoroutine;
    /// <summary>
    /// Handles for the live instance of each demonstration loop. Each loop stores its successor
    /// here before ending, so ResetCoroutineTime and OnTapHelpScreen stop the running copy rather
    /// than a finished one.
    /// </summary>
    Coroutine aoeCoroutine;
    Coroutine slashCoroutine;
    //wizard controller info
    [SerializeField]WizardController TouchAndHoldEnemyWizard;
    WizardController currentSelectedWizard; // Current wizard info reference
    /// <summary>
    /// Set by most Init methods and later filtered or re-sorted by GetEndPos and SortAICharacters.
    /// Index 0 is treated as the main target, and indices 1 and 2 as optional follow-up targets for
    /// chained beams and swipes.
    /// </summary>
    WizardController[] enemyWizards; //enemy wizards info
    WizardController[] friendsWizards;//friends wizards info
    Animator gestureAnimatior; //Gesture Animator
    //beam and line refrences
    Material lineMaterial; //Laser lineRenderer material for beam attack
    /// <summary>
    /// Always the most recently created line; GetCurrentLineRenderer supplies it and DrawBeamLine
    /// moves its second point to the hand.
    /// </summary>
    LineRenderer beamLineRenderer; //Laser attack line Renderer
	Sprite greenCircle; //green circle shows when beam starts
    /// <summary>
    /// Spine bone looked up by name on the targeted skeleton; when found and the character is in
    /// base, its position shifts where the hand is placed.
    /// </summary>
    Spine.Bone startBone; //Rig Chest Bone Refrence
    TrickItemUI trickItem; // trick ui item used for dragging
    HelpScreenUI helpUI; //Help screen ui reference

    //to Destroy
    List<LineRenderer> lineRenderers;//all line renderer list from beam attack
    /// <summary>
    /// Hand positions recorded at the start of each beam segment; cleared at the start of every
    /// drag and area cycle.
    /// </summary>
    List<Vector3> linePositions;
    List<GameObject> enemyCircles;//enemy circul objects
    #endregion

    //Variables
    public TutorialSession.TutorialType tutorialType;
    /// <summary>
    /// Only Init creates this list, through GetGestures; OnTapHelpScreen reads it and does nothing
    /// while it is null.
    /// </summary>
    List<KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>> gestureList; // Gesture List for
    /// <summary>
    /// The gesture the looping coroutines pass to GetEndPos before each restart, so their points
    /// follow the current living targets.
    /// </summary>
    KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> Tutorialgesture; //Current Gesture rigific with gesture and attack types
    public AnimationCurve mycurve; //hand animation curve
    public Image gestureImage; //hand image in ui
    public Text GestureText; //text value at the bottom
    /// <summary>
    /// True between two demonstration cycles: from the cleanup after one cycle until just before
    /// the points for the next cycle are refreshed.
    /// </summary>
    public bool isWaiting;
    public ParticleSystem trailRenderer; //particel line that moves with hand
    /// <summary>
    /// Ability id used to look up descriptions in the character's tricks or base attack list; it
    /// comes from the trick data or from the randomly chosen attack trigger.
    /// </summary>
    public string AttackCode;
	GameObject draggableObject;//draggable object in the scene

    Coroutine gestureCoroutine;
    public ArenaManager arenaManager;
    Vector3 startPos; //where the hand starts its move
    /// <summary>
    /// Vector2.zero in endPos or endPos1 stands for "no further target" and makes the coroutines
    /// play a shorter single-leg move.
    /// </summary>
    Vector2 startPos1, endPos, endPos1; //gesture points set by GetEndPos
    Vector2 handOffset; //hand drawn above the point it indicates
    Vector2 beamStartPos; //first point of the beam line

    /// <summary>
    /// Raised at the end of each drag, area or swipe cycle, half a second after a click
    /// demonstration starts its animation, and once more from OnDestroy.
    /// </summary>
    public Action OnAnimationCycleFinished;
    /// <summary>
    /// After this many short repeats, the next cycle is preceded by a two-second pause; starting
    /// from 0, that is after every fourth cycle.
    /// </summary>
    int MAX_REPEAT_COUNT = 3;

    #region UnityFunctions
    /// <summary>
    /// Caches the gesture animator and help screen, loads shared assets and creates three hidden
    /// helper sprites. The sprites use sorting order -2 on the Characters layer, so they draw above
    /// the beam lines at -3; OnDestroy destroys them.
    /// </summary>
    void Awake()
    {
        handOffset = new Vector2(0f, 0.8f);
        // A child named handgestures1 carrying an Animator must exist, or Awake throws here.
        gestureAnimatior = transform.Find("handgestures1").GetComponent<Animator>();
         helpUI = FindObjectOfType<HelpScreenUI>();
        lineRenderers = new List<LineRenderer>();
        linePositions = new List<Vector3>();
        enemyCircles = new List<GameObject>();

        // When Utility.GetFont returns null, the text keeps its default font.
        if(Utility.GetFont()!=null)
        {
            GestureText.font = Utility.GetFont ();
        }

        if(lineMaterial == null)
        {
            lineMaterial = Resources.Load<Material>("Materials/TutorialLineMaterial");
        }
        if (greenCircle == null) {
			greenCircle = Resources.Load<Sprite>("UI/GamePlay/green");
		}
        if(circle ==null)
        {
            // Instantiated copies without a parent, so they can be moved and toggled freely;
            // because they are not children of this object, OnDestroy destroys them explicitly.
            circle = Instantiate(Resources.Load<GameObject>("Prefabs/GamePlay/GestureCircle"));
            circle.name = "GestureCircleTutorial";
            circle.GetComponent<SpriteRenderer>().sortingLayerName = "Characters";
            circle.GetComponent<SpriteRenderer>().sortingOrder = -2;
			circle.GetComponent<SpriteRenderer>().sprite = greenCircle;
            circle.SetActive(false);
        }
        if(dragCircle ==null)
        {
            dragCircle = Instantiate(Resources.Load<GameObject>("Prefabs/GamePlay/Circle"));
            dragCircle.name = "DragCircleTutorial";
            dragCircle.GetComponent<SpriteRenderer>().sortingLayerName = "Characters";
            dragCircle.GetComponent<SpriteRenderer>().sortingOrder = -2;
            dragCircle.SetActive(false);
        }
        if(bottomCircle == null)
        {
            bottomCircle = Instantiate(Resources.Load<GameObject>("Prefabs/GamePlay/TutorialBlueCircle"));
            bottomCircle.name = "TutorailSelectionCircle";
            bottomCircle.GetComponent<SpriteRenderer>().sortingLayerName = "Characters";
            bottomCircle.GetComponent<SpriteRenderer>().sortingOrder = -2;
            bottomCircle.SetActive(false);
        }
    }

    /// <summary>
    /// Block demonstration. The opponent becomes the selected wizard, so descriptions and hints
    /// come from it, and each side array holds exactly one character.
    /// </summary>
    public void InitBlockTutorial(WizardController wizard, WizardController opponent, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture, TutorialSession.TutorialType type = TutorialSession.TutorialType.Block)
    {
        currentSelectedWizard = opponent;
        tutorialType = type;
        // startPos is assigned twice; only the second value, the raised start, is what MoveHandPos
        // slides from.
        startPos = this.transform.position;
        trailRenderer.gameObject.SetActive(false);
        friendsWizards = new WizardController[] { wizard};
        enemyWizards = new WizardController[] { opponent};
        // GetEndPos also fills startPos1, endPos and endPos1 for PlayAnimation. Subtracting
        // (0,-15,0) adds 15 to y, so a target at (2,-3) puts the hand at (2,12), and MoveHandPos
        // slides it down from there.
        transform.position = GetEndPos(thisgesture) - new Vector3(0,-15,0);
        startPos = this.transform.position;
        trailRenderer.gameObject.SetActive(false);
        gestureImage.transform.parent.gameObject.SetActive(false);
        gestureCoroutine= StartCoroutine(MoveHandPos( GetEndPos(thisgesture),thisgesture));
    }
    /// <summary>
    /// Same setup as the block tutorial, but the hand starts 15 units above the block button; the
    /// slide target comes from GetEndPos, which is the combo button for a Click gesture.
    /// </summary>
    public void InitComboTutorial(WizardController wizard, WizardController opponent, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture)
    {
        currentSelectedWizard = opponent;
        tutorialType = TutorialSession.TutorialType.Combo;
        startPos = this.transform.position;
        trailRenderer.gameObject.SetActive(false);
        friendsWizards = new WizardController[] { wizard };
        enemyWizards = new WizardController[] { opponent };
        transform.position = arenaManager.ArenaGameUI.blockButton.transform.position- new Vector3(0, -15, 0);
        startPos = this.transform.position;
        trailRenderer.gameObject.SetActive(false);
        gestureImage.transform.parent.gameObject.SetActive(false);
        gestureCoroutine = StartCoroutine(MoveHandPos(GetEndPos(thisgesture), thisgesture));
    }

    /// <summary>
    /// Shows the hand on the newest collectable and plays the gesture at once, without the
    /// MoveHandPos slide. The hint popup is optional through showBanner and uses whatever wizard is
    /// currently selected.
    /// </summary>
    public void InitCollectablesTutorial(TutorialSession.TutorialType type, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture, bool showBanner)
    {
        tutorialType = type;
        transform.position = arenaManager.inGameRewardHandler.latestCollectable.transform.position;
        startPos = this.transform.position;
        gestureImage.transform.parent.gameObject.SetActive(false);
        helpUI.SetUI(thisgesture, string.Empty, tutorialType, AttackDamage.DamageType.Damage);
        if (showBanner)
        {
            helpUI.OnShowHintPopUp(currentSelectedWizard, tutorialType);
        }
        this.transform.position = this.transform.position;
        trailRenderer.gameObject.SetActive(false);
        // PlayAnimation reads startPos1, endPos and endPos1, which this method does not refresh
        // through GetEndPos.
        PlayAnimation(thisgesture);

    }
    /// <summary>
    /// startPos equals endPos, so MoveHandPos skips the slide (the distance is under 0.25) and
    /// plays the gesture in place, after stopping any earlier hand move. The bottom text is
    /// replaced with the localized string for the given key.
    /// </summary>
    public void PlayComboTypeHandMovement(string text,Vector3 endPos, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture)
    {
        startPos = endPos;
        if (gestureCoroutine != null)
            StopCoroutine(gestureCoroutine);
        gestureCoroutine = StartCoroutine(MoveHandPos(endPos, thisgesture));
        GestureText.text = LocalizationManager.Instance.GetText(text);
    }

    /// <summary>
    /// As with the combo movement, start and end are the same point, so the hand appears at
    /// playPosition and plays immediately.
    /// </summary>
    public void InitAutoPlayTutorial(Vector3 playPosition,KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture)
    {
        tutorialType = TutorialSession.TutorialType.AutoPlay;
        this.transform.position = playPosition;
        startPos = playPosition;
        trailRenderer.gameObject.SetActive(false);
        Tutorialgesture = thisgesture;
        gestureImage.transform.parent.gameObject.SetActive(false);
        gestureCoroutine = StartCoroutine(MoveHandPos(playPosition, thisgesture));
    }
    /// <summary>
    /// Starts a tutorial for one of the wizard's own gesture attacks. Nulls are stripped from the
    /// arrays, GetGestures picks a gesture at random, and the hand jumps straight to its start
    /// point, since the slide's start and end are the same. A null friends array keeps the previous
    /// friends.
    /// </summary>
    public void Init(WizardController wizard, WizardController[] enemies, WizardController[] friends)
    {
        gestureList = new List<KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>>();
        currentSelectedWizard = wizard;

        // Array.FindAll throws on a null array, so enemies must be passed as an array (possibly
        // empty), while friends may be null.
        enemyWizards  = Array.FindAll(enemies, e => e != null);
        if(friends != null)
             friendsWizards = Array.FindAll(friends, f => f != null);
        GetGestures();
        if (gestureList != null && gestureList.Count > 0)
        {
            // currentGesture was just chosen at random by GetGestures, so it indexes a valid
            // entry.
            KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gesture = gestureList[currentGesture];
            startPos = GetEndPos(gesture);
            trailRenderer.gameObject.SetActive(false);
            Tutorialgesture = gesture;
            gestureCoroutine = StartCoroutine(MoveHandPos(startPos, gesture));
        }
    }
	/// <summary>
	/// Like Init, but for a gesture chosen by the caller. It does not set tutorialType, which keeps
	/// its previous value.
	/// </summary>
	public void InitCharacterTutorial(WizardController wizard, WizardController[] enemies, WizardController[] friends, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture)
	{
        
		currentSelectedWizard = wizard;
		enemyWizards = Array.FindAll(enemies, e => e != null);
		if(friends != null)
            friendsWizards = Array.FindAll(friends, f => f != null);
		startPos = GetEndPos(thisgesture);
		trailRenderer.gameObject.SetActive(false);
		Tutorialgesture = thisgesture;
        gestureCoroutine = StartCoroutine(MoveHandPos(startPos, thisgesture));
	}
	/// <summary>
	/// Sets up a drag-and-drop ability demonstration. Only one enemy is kept: the first non-null
	/// one that is in base and not a treasure chest. For a healing ability, friends are sorted by
	/// ascending health so the weakest becomes the single friend kept. If nothing qualifies,
	/// Array.Find returns null and the FindAll calls below reduce the array to empty.
	/// </summary>
	public void InitNonGestureAbilityTutorial(TrickItemUI trickItem, WizardController wizard, WizardController[] enemies, WizardController[] friends, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture, 
                                                TutorialSession.TutorialType type = TutorialSession.TutorialType.CharacterTricks)
	{
        if (trickItem != null && trickItem.trickData != null)
            AttackCode = trickItem.trickData.id;

        currentSelectedWizard = wizard;
        tutorialType = type;
        this.trickItem = trickItem;
        enemyWizards = new WizardController[] { Array.Find(enemies, e => e != null && e.InBase && !e.IsTreasureChest) };

        if (friends != null)
        {
            // Array.Sort works in place, so the caller's friends array is reordered too.
            if (trickItem.trickData.Damages.Length > 0  && trickItem.trickData.Damages[0].damageType == AttackDamage.DamageType.Heal)
                Array.Sort(friends, (a, b) => (a.HealthPercentage.CompareTo(b.HealthPercentage)));
             friendsWizards = new WizardController[] { Array.Find(friends, f => f != null) };
        }
        enemyWizards = Array.FindAll(enemyWizards, e => e != null);
        friendsWizards = friendsWizards != null ? Array.FindAll(friendsWizards, f => f != null) : new WizardController[0];

        // For drag gestures GetEndPos both returns and stores startPos1, so the hand position and
        // startPos agree.
        transform.position = GetEndPos(thisgesture);
        startPos = startPos1;
        trailRenderer.gameObject.SetActive(false);

        // Builds the floating card that follows the hand during the drag, copying the trick's
        // icon, frame and localized damage-type label. It stays hidden until the drag loop first
        // positions it.
        draggableObject = Instantiate(Resources.Load("DragDropAbilityV2")) as GameObject;
        if (Utility.GetFont() != null)
        {
            (draggableObject.transform.Find("Box/box/Text").GetComponent<Text>()).font = Utility.GetFont();
        }
        (draggableObject.transform.Find("Box/box/Text").GetComponent<Text>()).text = Utility.GetLocalizedDamageType(trickItem.trickData.Damages[0].damageType);
        (draggableObject.transform.Find("Box/box").GetComponent<Image>()).sprite = trickItem.trickImage.sprite;
        (draggableObject.transform.Find("Box/box-line").GetComponent<Image>()).sprite = trickItem.maskBg.sprite;
        // With worldPositionStays false the card keeps its local layout from the prefab under the
        // canvas root.
        draggableObject.transform.SetParent(trickItem.transform.root,false);
        // After SetParent the card is the root's last child; childCount - 2 moves it one place
        // back, just beneath the previous last child. With five children before parenting there
        // are six after, and the card moves to index 4.
        draggableObject.transform.SetSiblingIndex(trickItem.transform.root.childCount-2);
        draggableObject.SetActive(false);
        gestureImage.transform.parent.gameObject.SetActive(false);
        gestureCoroutine = StartCoroutine(MoveHandPos(GetEndPos(thisgesture), thisgesture));
        repeatCount = 0;
        // Marks in the turn handler that a trick or ability tutorial has been shown, but only in a
        // turn-based arena whose handler exists.
        if (arenaManager != null && arenaManager.turnbasedSystem && arenaManager.TurnHadler != null)
            arenaManager.TurnHadler.isTrickOrAbilityTutorialshown = true;
	}

	/// <summary>
	/// Same target selection and card setup as the non-gesture ability tutorial, except the type is
	/// always Tricks. currentSelectedWizard and AttackCode are not assigned, so they keep earlier
	/// values.
	/// </summary>
	public void InitTrickTutorial(TrickItemUI trickItem, WizardController[] enemies, WizardController[] friends, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture)
	{
		tutorialType = TutorialSession.TutorialType.Tricks;
        this.trickItem = trickItem;
        enemyWizards = new WizardController[] { Array.Find(enemies, e => e != null && e.InBase && !e.IsTreasureChest)};
        if (friends != null)
        {
            if (trickItem.trickData.Damages.Length > 0 && trickItem.trickData.Damages[0].damageType == AttackDamage.DamageType.Heal)
                Array.Sort(friends, (a, b) => (a.HealthPercentage.CompareTo(b.HealthPercentage)));
            friendsWizards = new WizardController[] { Array.Find(friends, f => f != null) };
        }
        enemyWizards = Array.FindAll(enemyWizards, e => e != null);
        friendsWizards = friendsWizards != null ? Array.FindAll(friendsWizards, f => f != null) : new WizardController[0];
        // Subtracting (0,15,0) lowers y by 15, so here the hand slides up onto the start point,
        // the opposite of the block setup.
        transform.position = GetEndPos(thisgesture) - new Vector3(0, 15, 0);
        startPos = this.transform.position;
		trailRenderer.gameObject.SetActive(false);
		Tutorialgesture = thisgesture;
		draggableObject = Instantiate(Resources.Load("DragDropAbilityV2")) as GameObject;
        if (Utility.GetFont() != null)
        {
            (draggableObject.transform.Find("Box/box/Text").GetComponent<Text>()).font = Utility.GetFont();
        }

        (draggableObject.transform.Find("Box/box/Text").GetComponent<Text>()).text = Utility.GetLocalizedDamageType(trickItem.trickData.Damages[0].damageType);
        (draggableObject.transform.Find("Box/box").GetComponent<Image>()).sprite = trickItem.trickImage.sprite;
        (draggableObject.transform.Find("Box/box-line").GetComponent<Image>()).sprite = trickItem.maskBg.sprite;
        draggableObject.transform.SetParent(trickItem.transform.root, false);
        draggableObject.transform.SetSiblingIndex(trickItem.transform.root.childCount - 2);
        draggableObject.SetActive(false);
        gestureImage.transform.parent.gameObject.SetActive(false);
        gestureCoroutine = StartCoroutine(MoveHandPos(GetEndPos(thisgesture), thisgesture));
        repeatCount = 0;
        if (arenaManager != null && arenaManager.turnbasedSystem && arenaManager.TurnHadler != null)
            arenaManager.TurnHadler.isTrickOrAbilityTutorialshown = true;
    }

    /// <summary>
    /// Chest demonstration. For a swipe, GetEndPos later narrows the enemy list to the treasure
    /// chest.
    /// </summary>
    public void InitChestTutorial(WizardController wizard, WizardController[] enemies, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture)
    {
        tutorialType = TutorialSession.TutorialType.Chest;
        currentSelectedWizard = wizard;
        enemyWizards = Array.FindAll(enemies, e => e != null);
        startPos = GetEndPos(thisgesture);
        trailRenderer.gameObject.SetActive(false);
        Tutorialgesture = thisgesture;
        gestureCoroutine = StartCoroutine(MoveHandPos(startPos, thisgesture));
    }

	/// <summary>
	/// Only fills the help screen with a description: the in-world hand animator is hidden and
	/// nothing moves.
	/// </summary>
	public void InitStrategyTutorial(KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> thisgesture, string description)
	{
		
		gestureAnimatior.gameObject.SetActive(false);
		helpUI.SetUI(thisgesture, description, TutorialSession.TutorialType.Characters, AttackDamage.DamageType.Damage);
	}

	#endregion
	#region TutorialfunctionMethods
	/// <summary>
	/// Adds one entry per enabled attack trigger on the selected wizard that is not on the Right
	/// team and is not a non-gesture ability. The list and attackInfo share the same order, so the
	/// random index picks both the gesture and its attack code. This holds because Init creates an
	/// empty list right before the call. With no matching triggers, currentGesture and AttackCode
	/// stay unchanged.
	/// </summary>
	public void GetGestures()
	{
		if (currentSelectedWizard != null)
		{
			var  attackInfo = currentSelectedWizard.GetComponents<AttackTrigger>();
			attackInfo = Array.FindAll(attackInfo, trigger => trigger.enabled && trigger.team != WizardController.Team.Right && !trigger.IsNonGestureAbility);
			for (int b = 0; b < attackInfo.Length; b++)
			{
				gestureList.Add(new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(attackInfo[b].gestureType, attackInfo[b].triggerType));

			}
			if (gestureList != null && gestureList.Count > 0)
			{
                // Integer Random.Range excludes the upper bound, so the index is always valid:
                // with three gestures it is 0, 1 or 2.
                currentGesture = UnityEngine.Random.Range(0, gestureList.Count);
				AttackCode = (attackInfo[currentGesture].attack as IAttack).AttackCode;
			}
		}
	}

	/// <summary>
	/// Routes a gesture to its demonstration: area drags, targeted drags and swipes start the
	/// looping coroutines, and everything else fires the Animator trigger named after the gesture
	/// type. The coroutines read startPos1, endPos and endPos1, so GetEndPos must have run for this
	/// gesture beforehand.
	/// </summary>
	public void PlayAnimation(KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gesture)
    {
        if (gesture.Key == GestureRecognizer.GestureType.DragStart && gesture.Value == AttackTrigger.TriggerType.AOE)
        {
           aoeCoroutine= StartCoroutine(AOEDragStart(startPos1, endPos));
        }
        else if (gesture.Key == GestureRecognizer.GestureType.DragStart && (gesture.Value == AttackTrigger.TriggerType.Self || gesture.Value == AttackTrigger.TriggerType.Friend || gesture.Value == AttackTrigger.TriggerType.Enemy))
        {
          dragCoroutine =  StartCoroutine(DragStart(startPos1, endPos, endPos1));

        }
        else if (gesture.Key == GestureRecognizer.GestureType.Circle && (gesture.Value == AttackTrigger.TriggerType.Self || gesture.Value == AttackTrigger.TriggerType.Friend || gesture.Value == AttackTrigger.TriggerType.Enemy))
        {
            // The Circle, TouchAndHold, DoubleTap and fallback branches behave the same way, so
            // the animator needs a trigger whose name matches each enum member used.
            gestureAnimatior.SetTrigger(gesture.Key.ToString());
        }
        else if (gesture.Key == GestureRecognizer.GestureType.Slash)
        {
            slashCoroutine = StartCoroutine(Slash(startPos1, endPos, endPos1));
        }
        else if (gesture.Key == GestureRecognizer.GestureType.TouchAndHold || gesture.Key == GestureRecognizer.GestureType.DoubleTap)
        {
            gestureAnimatior.SetTrigger(gesture.Key.ToString());
        }
        else
        {
			gestureAnimatior.SetTrigger(gesture.Key.ToString());
		}
    }
	#endregion
	#region PublicMethods
	/// <summary>
	/// Fills the help screen and hint popup, slides the hand from startPos to endPos, then plays
	/// the gesture. The description comes from the character's ability matching AttackCode, looked
	/// up in tricks for CharacterTricks and in base attacks otherwise; swipe gestures override it
	/// with generic swipe texts.
	/// </summary>
	IEnumerator MoveHandPos(Vector3 endPos, KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gesture)
    {
        string description = string.Empty;
        if (currentSelectedWizard != null)
        {
            var characterInfo = GameDb.DB.GetCharacterById(currentSelectedWizard.id);
            bool shouldShowHint = true;
            if (characterInfo != null)
            {
                AbilitiesModel attackInfo;
                if (tutorialType == TutorialSession.TutorialType.CharacterTricks)
                    attackInfo = Array.Find(characterInfo.tricks, a => a != null && a.id == AttackCode);
                else
                    attackInfo = Array.Find(characterInfo.baseAttackInfo, a => a != null && a.id == AttackCode);
                if (attackInfo != null)
                {
                    description = attackInfo.description;
                    // For a swipe against several enemies the multi-target text is used. Against
                    // one enemy, the hint is suppressed once the player has already performed this
                    // gesture, unless the arena's current tutorial type is Chest, which always
                    // forces its own text and shows the hint.
                    if ((gesture.Key == GestureRecognizer.GestureType.Slash))
                    {
                        if (enemyWizards.Length > 1)
                            description = LocalizationManager.Instance.GetText("multiSwipe");
                        else
                        {
                            var count = TutorialController.Instance.sessionInfo.GestureCount(gesture.Key, gesture.Value, tutorialType);
                            if (count > 0)
                            {
                                shouldShowHint = false;
                            }
                            else
                            {
                                description = LocalizationManager.Instance.GetText("singleSwipe");

                            }
                            if(arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
                            {
                                description = LocalizationManager.Instance.GetText("firstChestTutorial");
                                shouldShowHint = true;
                            }
                        }
                    }
                    // GetActiveAbilityText only changes the text for the ActiveAbilites type; the
                    // first damage entry must exist for the help screen call.
                    description = GetActiveAbilityText(description, attackInfo);
                    helpUI.SetUI(gesture, description, tutorialType, attackInfo.Damages[0].damageType);
                }
                else
                {
                    // The same swipe text rules apply when the character has no ability matching
                    // AttackCode; the damage type then defaults to Damage.
                    if ((gesture.Key == GestureRecognizer.GestureType.Slash))
                    {
                        if (enemyWizards.Length > 1)
                            description = LocalizationManager.Instance.GetText("multiSwipe");
                        else
                        {
                            var count = TutorialController.Instance.sessionInfo.GestureCount(gesture.Key, gesture.Value, tutorialType);
                            if (count > 0)
                            {
                                shouldShowHint = false;
                            }
                            else
                            {
                                description = LocalizationManager.Instance.GetText("singleSwipe");

                            }
                            if (arenaManager.currentTutorialType == TutorialSession.TutorialType.Chest)
                            {
                                description = LocalizationManager.Instance.GetText("firstChestTutorial");
                                shouldShowHint = true;
                            }
                        }
                    }
                    helpUI.SetUI(gesture, description, tutorialType, AttackDamage.DamageType.Damage);
                }
            }
            else
            {
                helpUI.SetUI(gesture, description, tutorialType, AttackDamage.DamageType.Damage);
            }
            if (shouldShowHint)
            {
                helpUI.OnShowHintPopUp(currentSelectedWizard, tutorialType, gesture.Key);
            }

        }
        else
        {
            // Without a selected wizard there is no character lookup. Combo uses the wizard form
            // of the hint popup, and every other type uses the form keyed by the trick item.
            helpUI.SetUI(gesture, description, tutorialType, AttackDamage.DamageType.Damage);
			if (tutorialType == TutorialSession.TutorialType.Combo)
			{
                helpUI.OnShowHintPopUp(currentSelectedWizard, tutorialType, gesture.Key);
			}
			else
			{
                helpUI.OnShowHintPopUp(trickItem, tutorialType, gesture.Key);
            }
		}
		
        float timer = 0;
        // The duration in timer units grows with distance at 15 units per timer unit, measured
        // from the hand's current position. The timer advances 0.02 per frame regardless of frame
        // time, so a 6-unit move gives lerpTime 0.4 and takes about 20 frames.
        float lerpTime = Vector3.Distance(endPos, transform.position) / 15; //   Constant is base time to get to final position
        gestureAnimatior.SetTrigger("Idle");
        if (Vector3.Distance(startPos, endPos) > 0.25f) //Moves the hand only if it is more than 0.25 units away from the destination
        {
            while (timer < lerpTime)
            {
                timer += 0.02F;

                // timer/lerpTime runs from 0 to 1 and mycurve maps it to the lerp fraction, so the
                // curve's shape sets the easing of the slide.
                transform.position = Vector3.Lerp(startPos, endPos, mycurve.Evaluate(timer/lerpTime));
                yield return null;
            }
        }
        // Snapping guarantees the exact end point, since the last lerp step may stop short or the
        // slide may have been skipped.
        transform.position = endPos;
        trailRenderer.gameObject.SetActive(false);
        PlayAnimation(gesture);
        // A click has no coroutine to report the end of its cycle, so the notification is
        // scheduled half a second later through Invoke by method name.
        if (gesture.Key == GestureRecognizer.GestureType.Click)
        {
            Invoke("AnimationCycleFinished", 0.5f);
        }
    }

    /// <summary>
    /// Restarts the hand move for the gesture chosen by Init after the help screen is tapped. It
    /// first stops a running drag or area loop and clears its circles and lines.
    /// </summary>
    public void OnTapHelpScreen()
    {
        if (dragCoroutine != null)
        {
            StopCoroutine(dragCoroutine);
            Reset();
        }
        if (aoeCoroutine != null)
        {
            StopCoroutine(aoeCoroutine);
            ResetAOE();
        }

        if (gestureList != null)
        {
            KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gesture = gestureList[currentGesture];
            startPos = transform.position;
            trailRenderer.gameObject.SetActive(false);
            StartCoroutine(MoveHandPos(GetEndPos(gesture), gesture));
        }
    }

    /// <summary>
    /// Computes where the hand goes for a gesture. As side effects it stores the demonstration
    /// points, sets the gesture icon and bottom text, and may shrink or replace enemyWizards. Drag
    /// gestures return startPos1, circle gestures a point above a character, swipes the top enemy,
    /// and holds and taps a point derived from a chest bone, while Block and Combo taps return
    /// their button. With no enemies or friends it returns the combo button for Combo and the fixed
    /// point (-100,-100,0) otherwise.
    /// </summary>
    public Vector3 GetEndPos(KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gesture)
    {
        //sort characters based on type
        SortAICharacters();

        //first item always has to be the most important target
        bool enemiesPresent = enemyWizards.Length > 0;
        bool friendsPresent = friendsWizards != null && friendsWizards.Length > 0;
        if (enemiesPresent || friendsPresent)
        {
            // Dead and null enemies are dropped after sorting, so index 0 is the best living
            // target; the filtered array replaces the field for later calls too.
            enemyWizards = Array.FindAll(enemyWizards, e => e != null && !e.IsDead);
            if (gesture.Key == GestureRecognizer.GestureType.DragStart && gesture.Value == AttackTrigger.TriggerType.AOE)
            {
                if (tutorialType == TutorialSession.TutorialType.CharacterTricks || tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.Tricks)
                {
                    // For trick and ability tutorials the drag starts at the trick button,
                    // converted into the main camera's local space and lowered by handOffset,
                    // which is 0.8 in y.
                    var pos = Camera.main.transform.InverseTransformPoint(trickItem.transform.position) - new Vector3(handOffset.x, handOffset.y, 0);

                    startPos1 = new Vector2(pos.x, pos.y);
                }
                else
                {
                    startPos1 = currentSelectedWizard.transform.position;
                    gestureImage.sprite = helpUI.gameUIInstacnce.aoeGestureIcon;
                    GestureText.text = LocalizationManager.Instance.GetText("drag_aoe_circle");
                }

                // Area drags end half a unit left of the first enemy's base position; with no
                // living enemy, endPos keeps its previous value.
                if (enemyWizards.Length > 0)
                    endPos = enemyWizards[0].CurrentBasePosition - new Vector2(0.5f, 0.0f);
                return startPos1;
            }

            else if (gesture.Key == GestureRecognizer.GestureType.DragStart && (gesture.Value == AttackTrigger.TriggerType.Self || gesture.Value == AttackTrigger.TriggerType.Enemy))
            {
                // A Self drag from a trick or ability button ends on the selected wizard; every
                // other case targets the first living enemy.
                bool selfBeam = false;
                if (tutorialType == TutorialSession.TutorialType.CharacterTricks  || tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.Tricks)
                {
                    if (gesture.Value == AttackTrigger.TriggerType.Self)
                    {
                        selfBeam = true;
                    }
                }
                if(selfBeam)
                {
                    var pos = Camera.main.transform.InverseTransformPoint(trickItem.transform.position) - new Vector3(handOffset.x, handOffset.y, 0);

                    startPos1 = new Vector2(pos.x, pos.y);
                   
                    endPos = currentSelectedWizard.transform.position;
                }
                else
                {
                    if (enemyWizards.Length > 0)
                    {
                        endPos = enemyWizards[0].CurrentBasePosition;
                    }
                    if (tutorialType == TutorialSession.TutorialType.CharacterTricks || tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.Tricks)
                    {
                        var pos = Camera.main.transform.InverseTransformPoint(trickItem.transform.position) - new Vector3(handOffset.x, handOffset.y, 0);

                        startPos1 = new Vector2(pos.x, pos.y);
                    }
                    else
                    {
                        startPos1 = currentSelectedWizard.transform.position;
                        // A second living enemy becomes the second leg of a chained beam; zero
                        // marks a single leg.
                        if (enemyWizards.Length > 1)
                        {
                            endPos1 = enemyWizards[1].CurrentBasePosition;
                        }
                        else
                        {
                            endPos1 = Vector3.zero;
                        }
                        gestureImage.sprite = helpUI.gameUIInstacnce.beamGestureIcon;
                    }
                }
                return startPos1;
            }
            else if (gesture.Key == GestureRecognizer.GestureType.DragStart && gesture.Value == AttackTrigger.TriggerType.Friend)
            {
                // Friend drags target the first friend only when its activeAbilites reference is
                // set; otherwise the selected wizard is the target.
                if (friendsWizards.Length > 0 && friendsWizards[0] != null && friendsWizards[0].activeAbilites != null)
                    endPos = friendsWizards[0].CurrentBasePosition;
                else
                    endPos = currentSelectedWizard.CurrentBasePosition;
                if (tutorialType == TutorialSession.TutorialType.CharacterTricks || tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.Tricks)
                {
                    var pos = Camera.main.transform.InverseTransformPoint(trickItem.transform.position) - new Vector3(handOffset.x, handOffset.y, 0);
                    startPos1 = new Vector2(pos.x, pos.y);

                }
                else
                {
                    startPos1 = currentSelectedWizard.transform.position;
                    gestureImage.sprite = helpUI.gameUIInstacnce.beamGestureIcon;
                }
                if (friendsWizards.Length > 1)
                {
                    endPos1 = friendsWizards[1].CurrentBasePosition;

                }
                else
                {
                    endPos1 = Vector3.zero;
                }


                return startPos1;
            }
            else if (gesture.Key == GestureRecognizer.GestureType.Circle && gesture.Value == AttackTrigger.TriggerType.Self)
            {
                gestureImage.sprite = helpUI.gameUIInstacnce.defenceGestureIcon;
                // Circle gestures are shown around a character: its position raised by handOffset.
                // Self uses the selected wizard; Friend and Enemy pick a random member of their
                // array and fall back to the selected wizard when it is empty.
                return currentSelectedWizard.transform.position + new Vector3(handOffset.x, handOffset.y, 0);
            }
            else if (gesture.Key == GestureRecognizer.GestureType.Circle && gesture.Value == AttackTrigger.TriggerType.Friend)
            {
                gestureImage.sprite = helpUI.gameUIInstacnce.defenceGestureIcon;
                if (friendsWizards.Length == 0)
                {
                    return currentSelectedWizard.transform.position + new Vector3(handOffset.x, handOffset.y, 0);
                }
                return friendsWizards[UnityEngine.Random.Range(0, friendsWizards.Length)].transform.position + new Vector3(handOffset.x, handOffset.y, 0);

            }
            else if (gesture.Key == GestureRecognizer.GestureType.Circle && gesture.Value == AttackTrigger.TriggerType.Enemy)
            {
                gestureImage.sprite = helpUI.gameUIInstacnce.defenceGestureIcon;
                if (enemyWizards.Length == 0)
                {
                    return currentSelectedWizard.transform.position + new Vector3(handOffset.x, handOffset.y, 0);
                }
                return enemyWizards[UnityEngine.Random.Range(0, enemyWizards.Length)].transform.position + new Vector3(handOffset.x, handOffset.y, 0);

            }
            else if (gesture.Key == GestureRecognizer.GestureType.Slash)
            {
                gestureImage.sprite = helpUI.gameUIInstacnce.meleeGestureIcon;
                GestureText.text = LocalizationManager.Instance.GetText("swipe");
                if (enemyWizards.Length > 0)
                {
                    // Finds the first ability whose gesture is a swipe or a drag. It is used only
                    // to let the character AI choose the swipe targets; Chest tutorials ignore it
                    // and keep just the treasure chest.
                    var attackInfo = Array.Find(currentSelectedWizard.abilitesInfo, a => { AttackTrigger.TriggerType t; GestureRecognizer.GestureType g; a.GetGestureTypeBasedOnInfo(out t, out g); return g == GestureRecognizer.GestureType.Slash || g == GestureRecognizer.GestureType.DragStart; });
                    if(tutorialType == TutorialSession.TutorialType.Chest)
                    {
                        enemyWizards = new WizardController[] { Array.Find(enemyWizards, e => e.IsTreasureChest) };
                    }
                    else
                    {
                         enemyWizards = currentSelectedWizard.characterAI.GetTargets(attackInfo, enemyWizards, true).ToArray();
                    }
                    // Targets are ordered from highest to lowest y, so the swipe runs from top to
                    // bottom.
                    Array.Sort(enemyWizards, (x, y) => (y.CurrentBasePosition.y.CompareTo(x.CurrentBasePosition.y)));
                    startPos1 = enemyWizards[0].CurrentBasePosition;
                    // The swipe starts before the first enemy, pushed back 40% of the way to the
                    // second. Example: first enemy at (0,4), second at (0,0): the offset is
                    // (0,-4)*0.4 = (0,-1.6), so startPos1 becomes (0,5.6).
                    if (enemyWizards.Length > 1)
                    {
                        endPos = enemyWizards[1].CurrentBasePosition;
                        Vector2 tempStartPos = endPos - startPos1;
                        tempStartPos *= 0.4f;
                        startPos1 = startPos1 - tempStartPos;
                    }
                    else
                    {
                        endPos = Vector3.zero;
                    }
                    // The end likewise overshoots the third enemy: with endPos (0,0) and a third
                    // enemy at (0,-3), endPos minus the third is (0,3), scaled to (0,1.2), giving
                    // endPos1 (0,-4.2). The method still returns the first enemy's own position,
                    // not the pushed-back start.
                    if (enemyWizards.Length > 2)
                    {
                        endPos1 = enemyWizards[2].CurrentBasePosition;
                        Vector2 tempEndPos = endPos - endPos1;
                        tempEndPos *= 0.4f;
                        endPos1 = endPos1 - tempEndPos;
                    }
                    else
                    {
                        endPos1 = Vector3.zero;
                    }
                    return enemyWizards[0].CurrentBasePosition;
                }
                return startPos1;

            }
            else if (gesture.Key == GestureRecognizer.GestureType.TouchAndHold|| gesture.Key == GestureRecognizer.GestureType.DoubleTap)
            {
                // A hold or tap on an enemy targets a random living enemy and remembers it for
                // ResetForTouchAndHold. The hand point is the base position plus handOffset plus
                // (base minus chest-bone point), which mirrors the bone below the base. Example:
                // base (2,0), bone at (2,1.5): the difference is (0,-1.5), so the hand goes to
                // (2,-0.7).
                if (gesture.Value == AttackTrigger.TriggerType.Enemy && enemyWizards.Length > 0)
                {
                    gestureImage.sprite = helpUI.gameUIInstacnce.projectileGestureIcon;
                    GestureText.text = LocalizationManager.Instance.GetText("hold");
					if (gesture.Key == GestureRecognizer.GestureType.DoubleTap)
					{
						GestureText.text = LocalizationManager.Instance.GetText("tap_tap");
					}
					var wizardindex = enemyWizards[UnityEngine.Random.Range(0, enemyWizards.Length)];
                    TouchAndHoldEnemyWizard = wizardindex;
                    // The character must carry a SkeletonAnimator; when the skeleton has no bone
                    // of that name, FindBone gives null and the base position is used instead.
                    startBone = wizardindex.transform.GetComponent<SkeletonAnimator>().skeleton.FindBone("ImpactChestFx");
                    Vector2 attackPos;
                    if(startBone != null && wizardindex.InBase)
                    {
                        attackPos = wizardindex.transform.TransformPoint(new Vector2(startBone.x, startBone.y));
                    }
                    else
                    {
                        attackPos = wizardindex.CurrentBasePosition;
                    }
                    var position = wizardindex.CurrentBasePosition - attackPos;
                   
                    var endPos =  wizardindex.CurrentBasePosition + handOffset + position;
                    return new Vector3(endPos.x, endPos.y, 0);
                }
            }
            // All remaining gestures, including holds without an enemy target, use the same
            // bone-mirrored point around the selected wizard. The exceptions are Block,
            // ReplayBlock and Combo, which point at their buttons.
            gestureImage.sprite = helpUI.gameUIInstacnce.projectileGestureIcon;
            if (currentSelectedWizard != null)
            {
                startBone = currentSelectedWizard.transform.GetComponent<SkeletonAnimator>().skeleton.FindBone("ImpactChestFx");
            }
            Vector2 atckPos;
            Vector2 handEndPos = Vector2.zero;
            // For clicks only the bottom text differs by tutorial type; the target is chosen
            // further down.
            if (gesture.Key == GestureRecognizer.GestureType.Click)
            {
				if (tutorialType == TutorialSession.TutorialType.Block)
				{
                    GestureText.text = LocalizationManager.Instance.GetText("tapToBlock");
                    var count = TutorialController.Instance.sessionInfo.GestureCount(gesture.Key,gesture.Value,tutorialType);
                    if(count>0)
                    {
                        GestureText.text = LocalizationManager.Instance.GetText("tapToBlock");
                    }
                }
				else if (tutorialType == TutorialSession.TutorialType.ReplayBlock)
				{
					GestureText.text = LocalizationManager.Instance.GetText("tapToBlock");
				}
                else if (tutorialType == TutorialSession.TutorialType.Combo)
                {
                    GestureText.text = LocalizationManager.Instance.GetText("tapToCombo");
                }
                else
                {
					GestureText.text = LocalizationManager.Instance.GetText("tap");
				}
            }
            
            if (currentSelectedWizard != null)
            {
                if (startBone != null && currentSelectedWizard.InBase)
                {
                    atckPos = currentSelectedWizard.transform.TransformPoint(new Vector2(startBone.x, startBone.y));
                }
                else
                {
                    atckPos = currentSelectedWizard.CurrentBasePosition;
                }
                var position = currentSelectedWizard.CurrentBasePosition - atckPos;
                handEndPos = currentSelectedWizard.CurrentBasePosition + handOffset + position;
            }
            if (tutorialType == TutorialSession.TutorialType.Block || tutorialType == TutorialSession.TutorialType.ReplayBlock)
            {
                return arenaManager.ArenaGameUI.blockButton.transform.position;
            }
            else if (tutorialType == TutorialSession.TutorialType.Combo)
            {
                return arenaManager.ArenaGameUI.comboButton.transform.position;

            }
            else
                return new Vector3(handEndPos.x, handEndPos.y, 0);
        }
        else if (tutorialType == TutorialSession.TutorialType.Combo)
        {
            return arenaManager.ArenaGameUI.comboButton.transform.position;
        }
        else
            return new Vector3(-100, -100, 0);
    }

    /// <summary>
    /// One cycle of a beam drag. For the default type and Chest, a beam is drawn from the selected
    /// wizard's bottom circle to the hand; for trick and ability types the floating card follows
    /// the hand instead. With a second target (tempEndPos2 not zero) the move has two legs over 1.4
    /// timer units, otherwise one leg over 0.74. Afterwards it waits, cleans up and starts a fresh
    /// copy of itself with refreshed points.
    /// </summary>
    IEnumerator DragStart(Vector3 tempStartPos, Vector3 tempEndPos1, Vector3 tempEndPos2)
    {
        gestureAnimatior.transform.gameObject.SetActive(true);
        trailRenderer.gameObject.SetActive(false);
        float timer = 0;
        gestureAnimatior.SetTrigger("PressBegin");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tutorial_Swipe);
        //line rendere
        CreateLineRenderer();
        beamLineRenderer = GetCurrentLineRenderer();
        //Line Positions
        linePositions.Clear();
        // dir points from the first target back to the start, so subtracting imageSize times dir
        // moves the beam's first point toward the target, onto the edge of the bottom circle.
        Vector3 dir = tempStartPos - tempEndPos1;
        dir.Normalize();
        float imageSize = 1f;
        float beamStartZPos = 0f;

        if (tutorialType == default(TutorialSession.TutorialType) || tutorialType == TutorialSession.TutorialType.Chest)
        {
            var bottomPanel = this.currentSelectedWizard.transform.Find("WizardUI/BottomPanel/BottomCircle").GetComponent<SpriteRenderer>();
             // The bottom circle's width divided by 3.25 is how far beam ends are pushed off the
             // character center; a 6.5-unit-wide sprite gives 2.
             imageSize = bottomPanel.bounds.size.x / 3.25f;
            beamStartZPos = this.currentSelectedWizard.transform.position.z;
            beamLineRenderer.SetPosition(0, new Vector3(tempStartPos.x - imageSize * dir.x, tempStartPos.y - imageSize * dir.y, beamStartZPos));
            beamStartPos = new Vector2(tempStartPos.x + imageSize, tempStartPos.y);
            linePositions.Add(beamStartPos);
            dragCircle.SetActive(true);
        }
        // The timer grows by 0.02 per frame, so a two-leg drag lasts about 70 frames and a single
        // leg about 37, independent of frame rate.
        float value = (tempEndPos2 != Vector3.zero) ? 1.4f : 0.74f;
        while (timer < value)
        {
            timer += 0.02F;
            if (tutorialType == default(TutorialSession.TutorialType) || tutorialType == TutorialSession.TutorialType.Chest)
            {
                DrawBeamLine(imageSize);
            }
            if (tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.CharacterTricks || tutorialType == TutorialSession.TutorialType.Tricks)
            {
                Vector3 pos;
                // Projects the hand's world position to screen coordinates, then onto the trick's
                // root canvas using that canvas's camera, so the card sits under the hand.
                var v_diff = (Camera.main.WorldToScreenPoint(transform.position));

                RectTransformUtility.ScreenPointToWorldPointInRectangle(trickItem.transform.root as RectTransform, new Vector2(v_diff.x, v_diff.y), trickItem.transform.root.GetComponent<Canvas>().worldCamera, out pos);
                draggableObject.transform.localScale = (new Vector3(1.4f, 1.4f, 1.4f));
                (draggableObject.transform.Find("Box/box").GetComponent<Image>()).color = new Color(1f, 1f, 1f, 0.65f);
                draggableObject.transform.position = pos;
                if (!draggableObject.activeSelf)
                    draggableObject.SetActive(true);
                
            }
            if (tempEndPos2 != Vector3.zero)
            {
                // First leg. When the timer is within one step of the halfway mark, the first
                // enemy gets a circle and a new beam segment starts at the first target. The timer
                // is then snapped to value/2, so the next step moves on to the second leg.
                if (timer < value / 2)
                {
                    transform.position = Vector3.Lerp(tempStartPos, tempEndPos1, mycurve.Evaluate(timer / (value / 2)));
                    if (timer > value / 2 - 0.02f)
                    {
                        if (enemyWizards.Length > 0)
                        {
                            AddEnemyCircle(enemyWizards[0]);
                        }

                        CreateLineRenderer();
                        beamLineRenderer = GetCurrentLineRenderer();
                        dir = tempEndPos1 - tempEndPos2;
                        dir.Normalize();
                        beamLineRenderer.SetPosition(0, new Vector3(tempEndPos1.x - imageSize * dir.x, tempEndPos1.y - imageSize * dir.y, 0f));
                        beamStartPos = new Vector2(tempEndPos1.x, tempEndPos1.y);
                        linePositions.Add(tempEndPos1);
                        timer = value / 2;
                    }
                }
                else
                {
                    transform.position = Vector3.Lerp(tempEndPos1, tempEndPos2, mycurve.Evaluate((timer - value / 2) / (value / 2)));
                    // End of the second leg: the second enemy is circled and the timer is set to
                    // value, which ends the loop.
                    if (timer - value / 2 > value / 2 - 0.02f)
                    {
                        if (enemyWizards.Length > 1)
                        {

                            AddEnemyCircle(enemyWizards[1]);
                        }
                        timer = value;
                    }
                }
            }
            else
            {
                transform.position = Vector3.Lerp(tempStartPos, tempEndPos1, mycurve.Evaluate(timer / value));
                // Single-leg ending: the timer is snapped to value, so the while loop exits after
                // this frame.
                if (timer > value - 0.02f)
                {
                    timer = value;
                    if (enemyWizards.Length > 0)
                    {
                        AddEnemyCircle(enemyWizards[0]);
                    }


                }
            }
            yield return null;
        }
        // The cycle finish is reported before the half-second hold, during which lines and circles
        // stay visible.
        gestureAnimatior.SetTrigger("PressEnd");
        AnimationCycleFinished();
        float timer1 = 0f;

        // At 0.02 per frame, the hold lasts about 25 frames.
        while (timer1 <= 0.5f)
        {
            timer1 += 0.02f;
            yield return null;
        }

        Reset();
        gestureAnimatior.transform.gameObject.SetActive(false);
        isWaiting = true;
        // The first three repeats follow after one frame each. When repeatCount has reached 3, the
        // card is hidden and a two-second pause runs before the count returns to 0, so every
        // fourth cycle is followed by the long pause.
        if (repeatCount < MAX_REPEAT_COUNT)
        {
            repeatCount++;
            yield return null;
        }
        else
        {
            if (draggableObject != null)
                draggableObject.SetActive(false);
            yield return new WaitForSeconds(2);
            repeatCount = 0;
        }
        isWaiting = false;
        // Called for its side effects: it refreshes startPos1, endPos and endPos1 from the current
        // living targets. The handle is then replaced, so stopping it stops the live loop.
        GetEndPos(Tutorialgesture);
        dragCoroutine = StartCoroutine(DragStart(startPos1, endPos, endPos1));
        
    }


    /// <summary>
    /// One cycle of an area drag. The green circle follows the hand from the start to the target
    /// area; on arrival, opponents within radius 2 of the pointer's world position get circles. It
    /// repeats with the same pacing as the beam drag.
    /// </summary>
    IEnumerator AOEDragStart(Vector3 tempStartPos, Vector3 tempEndPos1)
    {
        gestureAnimatior.transform.gameObject.SetActive(true);
        trailRenderer.gameObject.SetActive(false);
        float timer = 0;
        gestureAnimatior.SetTrigger("PressBegin");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tutorial_Swipe);
        //line rendere
        CreateLineRenderer();
        beamLineRenderer = GetCurrentLineRenderer();
        //Line Positions
        linePositions.Clear();
        float value = 0;

        float imageSize = 0f;

        if (tutorialType == default(TutorialSession.TutorialType) || tutorialType == TutorialSession.TutorialType.Chest)
        {
            var bottomPanel = this.currentSelectedWizard.transform.Find("WizardUI/BottomPanel/BottomCircle").GetComponent<SpriteRenderer>();
            imageSize = bottomPanel.bounds.size.x / 3.25f;
			beamLineRenderer.SetPosition(0, new Vector3(currentSelectedWizard.transform.position.x + imageSize, currentSelectedWizard.transform.position.y, currentSelectedWizard.transform.position.z));

			beamStartPos = new Vector2(tempStartPos.x + imageSize, tempStartPos.y);
            linePositions.Add(beamStartPos);
        }
        if (circle != null)
        {
            circle.SetActive(true);
            // Dividing 4 by the sprite's width in units makes the circle 4 units wide, so a 2-unit
            // sprite gets scale 2. The radius 2 used in the hit test below matches that width.
            float scale = 4 / circle.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
            circle.transform.localScale = new Vector3(scale, scale, scale);
            circle.transform.GetComponent<SpriteRenderer>().sprite = greenCircle;
        }
        value = 0.74f;
        // The condition ends the loop one step early, and in the last step the timer is snapped to
        // value, so the final lerp fraction is 1.
        while (timer <= value - 0.02f)
        {
            timer += 0.02F;
            if (tutorialType == default(TutorialSession.TutorialType) || tutorialType == TutorialSession.TutorialType.Chest)
            {
                DrawBeamLine();
            }
            if (tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.CharacterTricks || tutorialType == TutorialSession.TutorialType.Tricks)
            {
                var v_diff = (Camera.main.WorldToScreenPoint(transform.position));
                Vector3 pos;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(trickItem.transform.root as RectTransform, new Vector2(v_diff.x, v_diff.y), trickItem.transform.root.GetComponent<Canvas>().worldCamera, out pos);
                draggableObject.transform.localScale = (new Vector3(1.4f, 1.4f, 1.4f));
                (draggableObject.transform.Find("Box/box").GetComponent<Image>()).color = new Color(1f, 1f, 1f, 0.65f);
                draggableObject.transform.position = pos;
                if (!draggableObject.activeSelf)
                    draggableObject.SetActive(true);

            }
            transform.position = Vector3.Lerp(tempStartPos, tempEndPos1, mycurve.Evaluate(timer / value));
            if(timer>value-0.02f)
            {
                timer = value;
            }
            yield return null;
        }
        // The hit test is centred on Input.mousePosition converted to world space. The default and
        // Chest types test against the selected wizard's team, and trick types against the trick's
        // team.
        var circlePos = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
        var hits= new WizardController[0] ;
        if (tutorialType == default(TutorialSession.TutorialType) || tutorialType == TutorialSession.TutorialType.Chest)
        {
            hits=  WizardController.OpponentsInRadius(2, currentSelectedWizard.team, circlePos, currentSelectedWizard);
        }
        else if (tutorialType == TutorialSession.TutorialType.CharacterTricks || tutorialType == TutorialSession.TutorialType.ActiveAbilites || tutorialType == TutorialSession.TutorialType.Tricks)
        {
            hits = WizardController.OpponentsInRadius(2, trickItem.trickData.team, circlePos, currentSelectedWizard);
        }

        foreach (var item in hits)
        {
            AddEnemyCircle(item);
        }
        float timer1 = 0f;
        AnimationCycleFinished();
        // Unlike the beam drag, the beam keeps updating during the half-second hold.
        while (timer1 <= 0.5f)
        {
            if (tutorialType == default(TutorialSession.TutorialType) || tutorialType == TutorialSession.TutorialType.Chest)
            {
                DrawBeamLine();
            }
            timer1 += 0.02f;
            yield return null;
        }

        ResetAOE();
        gestureAnimatior.transform.gameObject.SetActive(false);
        isWaiting = true;
        if (repeatCount < MAX_REPEAT_COUNT)
        {
            repeatCount++;
            yield return null;
        }
        else
        {
            if (draggableObject != null)
                draggableObject.SetActive(false);
            yield return new WaitForSeconds(2);
            repeatCount = 0;
        }
        isWaiting = false;
        GetEndPos(Tutorialgesture);
        aoeCoroutine = StartCoroutine(AOEDragStart(startPos1, endPos));

    }

    /// <summary>
    /// One cycle of a swipe demonstration with the trail particles on. It has two legs over 1.4
    /// timer units when a third point exists, otherwise one leg over 0.74. The timer step is 0.023,
    /// so a cycle lasts roughly 61 or 33 frames. Circles and connecting lines mark enemies as the
    /// hand passes them.
    /// </summary>
    IEnumerator Slash(Vector3 tempStartPos, Vector3 tempEndPos1, Vector3 tempEndPos2)
    {
        gestureAnimatior.transform.gameObject.SetActive(true);
        trailRenderer.gameObject.SetActive(true);
        float timer = 0;
        gestureAnimatior.SetTrigger("PressBegin");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tutorial_Swipe);
        // Without a second point the swipe is a fixed diagonal through the target. For a target at
        // (3,2), the end becomes (2,1), temp is (-0.5,-0.5), and the start moves to (4,3), so the
        // hand crosses the target.
        if (tempEndPos1 == Vector3.zero)
        {
            tempEndPos1 = tempStartPos - new Vector3(1, 1);
            Vector3 temp = tempEndPos1 - tempStartPos;
            temp = temp * 0.5f;
            tempStartPos = tempStartPos - temp * 2;
        }
        float value = (tempEndPos2 != Vector3.zero) ? 1.4f : 0.74f;
        enemyCircles.Clear();
        while (timer < value)
        {
            timer += 0.023F;
            if (tempEndPos2 != Vector3.zero)
            {
                if (timer < value / 2)
                {
                    transform.position = Vector3.Lerp(tempStartPos, tempEndPos1, mycurve.Evaluate(timer / (value / 2)));
                    // The first circle is added while the timer lies between value/4 and
                    // value/3.8, a window narrower than one 0.023 step; with 1.4 that is 0.35 to
                    // about 0.368.
                    if (timer >= value / 4 && timer <= value / 3.8f)
                    {
                        AddEnemyCircle(enemyWizards[0]);
                    }
                    if (timer > value / 2 - 0.02f)
                    {
                        timer = value / 2;
                        // Two-leg swipes index enemyWizards 0 to 2 directly, so three targets must
                        // exist whenever tempEndPos2 is not zero.
                        AddEnemyCircle(enemyWizards[1]);
                        // DrawLines with 1 reads the circles at indices 0 and 1, so both must have
                        // been added by this point in the cycle.
                        DrawLines(enemyWizards[0].CurrentBasePosition, enemyWizards[1].CurrentBasePosition, 1);
                    }
                }
                else
                {
                    transform.position = Vector3.Lerp(tempEndPos1, tempEndPos2, mycurve.Evaluate((timer - (value / 2)) / (value / 2)));
                    if (timer - (value / 2) > (value / 2) - 0.02f)
                    {
                        // Setting the timer past value ends the loop.
                        timer = value + 0.01f;
                        AddEnemyCircle(enemyWizards[2]);
                        DrawLines(enemyWizards[1].CurrentBasePosition, enemyWizards[2].CurrentBasePosition, 2);
                    }
                }
            }
            else
            {
                transform.position = Vector3.Lerp(tempStartPos, tempEndPos1, mycurve.Evaluate(timer / value));
                // Single-leg window: with 0.74 it runs from 0.185 to about 0.218.
                if (timer >= value / 4 && timer <= value / 3.4f && enemyWizards.Length > 0)
                {
                    AddEnemyCircle(enemyWizards[0]);
                }
                if (timer > value - 0.02f)
                {
                    timer = value;
                    // endPos holds the second target from GetEndPos; when it is non-zero, a second
                    // circle and a line between the first two enemies are added.
                    if (endPos != Vector2.zero && enemyWizards.Length > 0)
                    {
                        AddEnemyCircle(enemyWizards[1]);
                        DrawLines(enemyWizards[0].CurrentBasePosition, enemyWizards[1].CurrentBasePosition, 1);
                    }
                }
            }
            yield return null;
        }
        gestureAnimatior.SetTrigger("PressEnd");
        AnimationCycleFinished();
        float timer1 = 0f;

        // The swipe hold lasts 1 timer unit, twice as long as the drag hold.
        while (timer1 <= 1f)
        {
            timer1 += 0.02f;
            yield return null;
        }

        Reset();
        gestureAnimatior.transform.gameObject.SetActive(false);
        isWaiting = true;
        // Same pacing as the drags, but the card is not hidden.
        if (repeatCount < MAX_REPEAT_COUNT)
        {
            repeatCount++;
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(2);
            repeatCount = 0;
        }
        isWaiting = false;
        GetEndPos(Tutorialgesture);
        slashCoroutine = StartCoroutine(Slash(startPos1, endPos, endPos1));
        
    }
    #endregion

    #region LineRenderer
    /// <summary>
    /// Restarts every running demonstration loop from its first frame with the stored points,
    /// clearing its lines and circles first. The points are not recomputed here.
    /// </summary>
    public void ResetCoroutineTime() //Stops coroutine and plays from the begining
    {
        if (dragCoroutine != null)
        {
            StopCoroutine(dragCoroutine);
            Reset();
            dragCoroutine = StartCoroutine(DragStart(startPos1, endPos, endPos1));
        }
        if (aoeCoroutine != null)
        {
            StopCoroutine(aoeCoroutine);
            ResetAOE();
            aoeCoroutine = StartCoroutine(AOEDragStart(startPos1, endPos));
        }
        if (slashCoroutine != null)
        {
            StopCoroutine(slashCoroutine);
            Reset();
            slashCoroutine = StartCoroutine(Slash(startPos1, endPos, endPos1));
        }

    }

    /// <summary>
    /// Stretches the current beam from its fixed first point to the hand and keeps the drag and
    /// area circles under the hand. With an offset, the end is pulled back toward the beam start by
    /// that many units. Texture tiling follows length at four per unit, so a 2.5-unit beam gets x
    /// scale 10. Renderer.material gives this renderer its own material instance, so other lines
    /// keep their tiling.
    /// </summary>
    public void DrawBeamLine(float offset = 0) //Beam Start
    {
        if (beamLineRenderer == null)
            return;
        var currentPos = transform.position; //hand point
        float distanceDiff =  0;
        distanceDiff = Vector2.Distance(beamStartPos, new Vector2(currentPos.x, currentPos.y)); //distance
        Vector2 dir = (beamStartPos - new Vector2(currentPos.x, currentPos.y)); //direction
        dir.Normalize();
        dir = offset * dir;
        dragCircle.transform.position = new Vector2(currentPos.x, currentPos.y);
        circle.transform.position = new Vector2(currentPos.x, currentPos.y);
        // Positions are local to the line's GameObject because useWorldSpace is off; that
        // GameObject is created at the world origin.
        beamLineRenderer.SetPosition(1, new Vector3(currentPos.x + dir.x, currentPos.y + dir.y, 10)); //Sets the end pos
        beamLineRenderer.enabled = true;
        
        if(distanceDiff<1)
            beamLineRenderer.material.mainTextureScale = new Vector2(distanceDiff * 4, 1);
        else
            beamLineRenderer.material.mainTextureScale = new Vector2(distanceDiff * 4, 1);

    }

	/// <summary>
	/// Called from the swipe demonstration to add a finished beam segment between two targets. Both
	/// ends are moved inward by each circle's width divided by 3.25, using the circles at
	/// enemyCircleno-1 and enemyCircleno, so those indices must exist.
	/// </summary>
	public void DrawLines(Vector2 startPos, Vector2 endPos, int enemyCircleno) //Second beam attack which shows smaller and bigger beam attacks
	{
		// A component created with new has no native object, so Unity's overloaded == reports it
		// as null, and the block below builds a real LineRenderer on a new GameObject.
		LineRenderer line = new LineRenderer();  //Line holders
		if (line == null)
		{
			line = new GameObject("BeamTrail", new Type[] { typeof(LineRenderer) }).GetComponent<LineRenderer>();
			line.material = lineMaterial;
			line.sortingLayerName = "Characters";
			line.sortingOrder = -3;
			line.SetVertexCount(2);
			line.SetWidth(0.4f, 0.4f);
			line.useWorldSpace = false;
			SpriteRenderer s1 = enemyCircles[enemyCircleno - 1].GetComponent<SpriteRenderer>();
			SpriteRenderer s2 = enemyCircles[enemyCircleno].GetComponent<SpriteRenderer>();

			Vector2 direction = (startPos - endPos);
			direction.Normalize();
			float shift1 = s1.bounds.size.x / 3.25f;
			float shift2 = s2.bounds.size.x / 3.25f;
			line.SetPosition(0, new Vector3(startPos.x - direction.x * shift1, startPos.y - direction.y * shift1, 0));          //Sets the startpos for beam
			line.SetPosition(1, new Vector3(endPos.x + direction.x * shift2, endPos.y + direction.y * shift2, 0));          //sets the endpos for beam
			var distance = Vector2.Distance(startPos, endPos);            //Distance between two points
			// A negative y tiling flips the texture vertically; it is used when the segment runs
			// from right to left, that is, when direction.x is positive.
			int value = (direction.x > 0) ? -1 : 1;

			// The x tiling is four per unit of distance, matching DrawBeamLine.
			line.material.mainTextureScale = new Vector2(distance * 4, value);
		}
		line.enabled = true; //enables is the beam and sets the line holders to the list
		// Registered in lineRenderers so DestroyBeamTrail removes it.
		lineRenderers.Add(line);
	}

    /// <summary>
    /// Destroys the GameObject of every tracked line, skipping entries Unity has already destroyed,
    /// then empties the list.
    /// </summary>
    void DestroyBeamTrail()
    {
        foreach (LineRenderer line in lineRenderers)
        {
            if (line != null)
                Destroy(line.gameObject);
        }

        lineRenderers.Clear();
    }

    /// <summary>
    /// Destroys the cloned target circles; the bottomCircle template itself is never in this list.
    /// </summary>
    public void DestroyEnemyCircles()
    {
        if (enemyCircles != null)
        {
            foreach (var item in enemyCircles)
            {
                Destroy(item);
            }
            enemyCircles.Clear();
        }
    }

    /// <summary>
    /// Cleanup after a beam drag or swipe. ResetAOE does the same but hides the area circle instead
    /// of the drag circle.
    /// </summary>
    public void Reset()
    {
        DestroyBeamTrail();
        DestroyEnemyCircles();
        if (dragCircle != null)
            dragCircle.SetActive(false);
    }
    public void ResetAOE()
    {
        DestroyBeamTrail();
        DestroyEnemyCircles();
        if (circle != null)
            circle.SetActive(false);
    }
    /// <summary>
    /// Clones the hidden template, activates it, places it on the wizard's base position at 1.25
    /// scale, and records it for later destruction; null wizards are ignored.
    /// </summary>
    public void AddEnemyCircle(WizardController wizard)
    {
        if (wizard != null)
        {
            GameObject enemyCircle = Instantiate(bottomCircle);
            enemyCircle.SetActive(true);
            enemyCircle.transform.position = wizard.CurrentBasePosition;
            enemyCircle.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
            enemyCircles.Add(enemyCircle);
        }
    }

    /// <summary>
    /// Each call makes a new, disabled two-point line of width 0.4 with the shared material;
    /// DrawBeamLine enables it once positioned.
    /// </summary>
    public void CreateLineRenderer() {
        LineRenderer line = new GameObject("BeamTrail", new Type[] { typeof(LineRenderer) }).GetComponent<LineRenderer>();
        line.material = lineMaterial;
        line.sortingLayerName = "Characters";
        line.sortingOrder = -3;
        line.SetVertexCount(2);
        line.SetWidth(0.4f, 0.4f);
        line.useWorldSpace = false;
        line.enabled = false;
        lineRenderers.Add(line);
    }

    /// <summary>
    /// Requires CreateLineRenderer to have run since the last DestroyBeamTrail; on an empty list
    /// the index is -1 and this throws.
    /// </summary>
    public LineRenderer GetCurrentLineRenderer() {
        return lineRenderers[lineRenderers.Count - 1];
    }
    #endregion

    /// <summary>
    /// Fires the cycle notification one last time, removes lines and circles, then destroys the
    /// helper sprites and the drag card this object created.
    /// </summary>
    void OnDestroy()
    {
        AnimationCycleFinished();
        Reset();
        ResetAOE();
        if(circle != null)
        Destroy(circle);
       if (dragCircle != null) Destroy(dragCircle);
       if(bottomCircle!=null) Destroy(bottomCircle);
       if(draggableObject != null ) Destroy(draggableObject);
    }

    /// <summary>
    /// Retargets a hold or double-tap demonstration when its enemy is gone. Dead and null enemies
    /// are filtered out; if the remembered target is no longer among them, GetEndPos picks a new
    /// random enemy and the hand moves there. The gesture becomes TouchAndHold against Enemy, even
    /// when it was a double tap.
    /// </summary>
    public void ResetForTouchAndHold()
    {
		if (Tutorialgesture.Key == GestureRecognizer.GestureType.TouchAndHold || Tutorialgesture.Key == GestureRecognizer.GestureType.DoubleTap)
		{
			enemyWizards = Array.FindAll(enemyWizards, e => e != null && !e.IsDead);
			if(friendsWizards != null)
			friendsWizards = Array.FindAll(friendsWizards, f => f != null);
            // FindIndex returns -1 when the remembered enemy is not in the filtered array, meaning
            // it is dead or destroyed.
            if(TouchAndHoldEnemyWizard!=null && Array.FindIndex(enemyWizards,a=>a== TouchAndHoldEnemyWizard)==-1)
            {

                KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType> gesture= new KeyValuePair<GestureRecognizer.GestureType, AttackTrigger.TriggerType>(GestureRecognizer.GestureType.TouchAndHold, AttackTrigger.TriggerType.Enemy);
                startPos = GetEndPos(gesture);
                trailRenderer.gameObject.SetActive(false);
                Tutorialgesture = gesture;
                StartCoroutine(MoveHandPos(startPos, gesture));
            }
		}
	}
    #region

    /// <summary>
    /// The null check skips the call when nobody has subscribed.
    /// </summary>
    void AnimationCycleFinished()
    {
        if (OnAnimationCycleFinished != null)
            OnAnimationCycleFinished();
    }

    #endregion
    #region

    /// <summary>
    /// Changes the text only for ActiveAbilites, based on the first damage entry's type. Damage
    /// changes it only for area abilities, and any unlisted type keeps the incoming text.
    /// </summary>
    string GetActiveAbilityText(string description, AbilitiesModel attackInfo)
    {
        if (tutorialType == TutorialSession.TutorialType.ActiveAbilites)
        {
            switch (attackInfo.Damages[0].damageType)
            {
                case AttackDamage.DamageType.Heal:
                    description = LocalizationManager.Instance.GetText("healTutorial");
                    break;

                case AttackDamage.DamageType.Stun:
                    description = LocalizationManager.Instance.GetText("mojo_tutorial_special_ability");
                    break;
                    
                case AttackDamage.DamageType.Shield:
                    description = LocalizationManager.Instance.GetText("shieldTutorial");
                    break;

                case AttackDamage.DamageType.Taunt:
                    description = LocalizationManager.Instance.GetText("tauntTutorial");
                    break;

                case AttackDamage.DamageType.Cooldown:
					description = LocalizationManager.Instance.GetText("turnPass");
					break;

				case AttackDamage.DamageType.AttackBuffs:
                    description = LocalizationManager.Instance.GetText("attackBuffTutorial");
                    break;
                    
                case AttackDamage.DamageType.Damage:
                    if(attackInfo.AOEEnabled)
                    {
                        description = LocalizationManager.Instance.GetText("AOETutorial");
                    }
                    break;

            }
        }
       return description;
    }
    #endregion
    #region 

    /// <summary>
    /// For ActiveAbilites, orders the targets so index 0 is the one the ability would pick. Heal,
    /// Shield and Damage put the lowest health first, Stun the lowest turn timer progress, and
    /// Taunt keeps the order. It runs before GetEndPos removes dead or null enemies.
    /// </summary>
    void SortAICharacters()
    {
        //If enemy is going to use an active ability, the ability target type should deccide which ally will get the active ability
        if (tutorialType == TutorialSession.TutorialType.ActiveAbilites)
        {
            // Needs a selected wizard with a character record; AttackCode selects the ability
            // within its base attacks.
            CharacterInfo characterInfo = GameDb.DB.GetCharacterById(currentSelectedWizard.id);
            var attackInfo = Array.Find(characterInfo.baseAttackInfo, a => a != null && a.id == AttackCode);
            if (attackInfo != null)
            {
                switch (attackInfo.Damages[0].damageType)
                {
                    case AttackDamage.DamageType.Heal:
                        Array.Sort(friendsWizards, (a, b) => (a.HealthPercentage.CompareTo(b.HealthPercentage)));
                        break;
                    case AttackDamage.DamageType.Stun:
                        Array.Sort(enemyWizards, (a, b) => (a.TurnTimerProgress.CompareTo(b.TurnTimerProgress)));
                        break;
					case AttackDamage.DamageType.Shield:
                        Array.Sort(friendsWizards, (a, b) => (a.HealthPercentage.CompareTo(b.HealthPercentage)));
                        break;
					case AttackDamage.DamageType.Taunt:
                        break;
					case AttackDamage.DamageType.Cooldown:
                        // Cooldown and AttackBuffs order friends by ascending GetTotalDamage of
                        // the ability's first damage value, so index 0 has the lowest total.
                        Array.Sort(friendsWizards, (a, b) => (a.damageHandler.GetTotalDamage(attackInfo.Damages[0].damage).CompareTo(b.damageHandler.GetTotalDamage(attackInfo.Damages[0].damage))));
                        break;
				    case AttackDamage.DamageType.AttackBuffs:
                        Array.Sort(friendsWizards, (a, b) => (a.damageHandler.GetTotalDamage(attackInfo.Damages[0].damage).CompareTo(b.damageHandler.GetTotalDamage(attackInfo.Damages[0].damage))));
						break;
				    case AttackDamage.DamageType.Damage:
                        Array.Sort(enemyWizards, (a, b) => (a.HealthPercentage.CompareTo(b.HealthPercentage)));
                        break;
                }

            }
        }
    }
    #endregion

    #region NativeActions
    /// <summary>
    /// Puts the canvas hand on a trick button with a Tap animation and no text. startPos is set
    /// here, but ShowUIHand replaces the position with a fixed offset once a trick item is given.
    /// </summary>
    public void InitActiveAbilityHandPointer(TrickItemUI trickItem, WizardController wizard)
    {
        if (trickItem != null)
        {
            currentSelectedWizard = wizard;
            var fromPosition = trickItem.transform.position;

            startPos1 = (Vector2)(fromPosition);
            startPos = startPos1;

            ShowUIHand(trickItem, startPos, HandAnimatorTrigger.Tap, null, false);

        }
    }

    /// <summary>
    /// Puts the canvas hand on the given enemy's bar UI. It also passes the trickItem field; if
    /// that field is set, the hand is first parented to the trick and then re-parented to the
    /// character.
    /// </summary>
    public void InitCharacterSelectionHandPointer(WizardController enemyWizard, WizardController wizard)
    {
        if (enemyWizard != null)
        {
            currentSelectedWizard = wizard;
            var end = (enemyWizard.CurrentBasePosition);
            startPos = end;
            ShowUIHand(trickItem, startPos, HandAnimatorTrigger.Tap, enemyWizard, false);
        }
    }

    /// <summary>
    /// Shows one canvas hand at a time: the tagged hand is removed first, then the shared instance
    /// from Globals is reused or the prefab is loaded. A trick item places it beside the trick at
    /// (75,-50). A character places it on the bar UI at (100,-250), or at (-100,-250) with a
    /// mirrored negative x scale for the Right team. moveHand tweens the hand to its position over
    /// 1.5 seconds before triggering; otherwise it snaps and triggers at once.
    /// </summary>
    public GameObject ShowUIHand(TrickItemUI trickItem, Vector2 position, HandAnimatorTrigger triggerType, WizardController characterWizard = null, bool showText = true, bool moveHand=false)
    {
        RemoveUIHand();
        Vector3 scale = Vector3.one;
        var hand = Globals.Instance.tutorialHandObject;
        if (hand == null)
        {
            hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        }
        hand.SetActive(true);
        if (trickItem != null)
        {
            var rectTransform = GameObject.Find("Canvas/GameplayUI").GetComponent<RectTransform>();
            
            hand.transform.SetParent(trickItem.transform.parent, false);
            position = new Vector2(75, -50);
            hand.transform.SetAsLastSibling();
            scale = new Vector3(0.9f, 0.9f, 1f);
        }
        if (characterWizard != null)
        {
            hand.transform.SetParent(characterWizard.gui.wizardBarsUI.transform, false);
            if (characterWizard.team == WizardController.Team.Right)
            {
                position = new Vector2(-100, -250);
                scale = new Vector3(-0.9f, 0.9f, 1f);
            }
            else
            {
                position = new Vector2(100, -250);
                scale = new Vector3(0.9f, 0.9f, 1f);
            }
            hand.transform.SetAsLastSibling();
        }
        if (!showText)
        {
            // Hides the label children of both the Tap and the Drag parts of the hand.
            hand.transform.Find("Parent/Tap/Text").gameObject.SetActive(false);
            hand.transform.Find("Parent/Drag/Text").gameObject.SetActive(false);
        }
        if (moveHand)
        {
            DG.Tweening.Sequence sequence = DOTween.Sequence();
            sequence.Append(hand.transform.DOLocalMove(position, 1.5f, false).SetDelay(0).SetEase(Ease.Linear).OnStart(() => { }));


            // OnCompleteHandMove runs when the tween ends, so the animation trigger waits until
            // the move is done.
            sequence.OnComplete(() => OnCompleteHandMove(hand, triggerType));

            sequence.Play();
        }
        else
        {
            hand.transform.GetComponent<RectTransform>().anchoredPosition = position;
            hand.transform.GetComponent<RectTransform>().localScale = scale;
            OnCompleteHandMove(hand, triggerType);
        }
        return hand;

    }
    /// <summary>
    /// Maps the enum value to the animator trigger of the same name on the hand's Parent child; a
    /// value without a case fires no trigger.
    /// </summary>
    void OnCompleteHandMove(GameObject hand, HandAnimatorTrigger triggerType)
    {
        int tap = Animator.StringToHash("Tap");
        int moving = Animator.StringToHash("Moving");
        int movingNextSlot = Animator.StringToHash("MovingNextSlot");
        Animator animator = hand.transform.Find("Parent").GetComponent<Animator>();

        switch (triggerType)
        {
            case HandAnimatorTrigger.Tap:
                animator.SetTrigger(tap);
                break;

            case HandAnimatorTrigger.Moving:
                animator.SetTrigger(moving);
                break;
            case HandAnimatorTrigger.MovingNextSlot:
                animator.SetTrigger(movingNextSlot);
                break;
        }
    }
    /// <summary>
    /// Finds the hand by tag, so any object tagged TutorialHand is the one destroyed.
    /// </summary>
    public void RemoveUIHand()
    {
        if (GameObject.FindGameObjectWithTag("TutorialHand") != null)
        {
            Destroy(GameObject.FindGameObjectWithTag("TutorialHand"));
        }
    }
    #endregion
}

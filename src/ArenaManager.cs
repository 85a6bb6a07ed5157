/*
 * Holds the battle scene's shared state: database, UI, tutorial, tap-to-block, mojo and mana
 * references, plus the hero and enemy wizard lists. Awake finds the scene's collaborators, makes
 * sure a TurnBasedHandler and an InGameRewardHandler exist, and picks a spawn-point container by
 * screen aspect ratio. It then fills heroSpawnPoints from that container's children and subscribes
 * once to the door-opened event. OnDestroy restores the global time scale and screen sleep setting
 * that battle code may change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ArenaManager : MonoBehaviour
{
	public GameDb gameDb;

	public SessionDb sessionDb;

	public CombatInfo combatInfo;

	public AutoGamePlayType autoGamePlayType;

	public GameObject grassPatchPrefab;

	public GameObject wizardBottomParticle;

	private List<WizardController> wizardsWithIntroVOs;

	private int TUTORIAL_RESET_TIME = 8;

	private GameObject pauseScreen;

	private HintPopUp hintPopUp;

	public int currentWaveID;

	private bool isJumpCompleted;

	private WizardController[] allWizards;

	public int heroDeadCount;

	public int enemyDeadCountForWaveCompletion;

	public int enemyDeadCountForChestDestruction;

	public float averageHealthPercentage;

	private GameObject characterNameCache;

	private GameObject attackMiss;

	public GameObject gameText;

	public GameObject bonusText;

	public GameObject readyText;

	public GameObject notReady;

	public GameObject blockEffectPrefab;

	public GameObject chestEffectPrefab;

	public GameObject chestDissepearEffectPrefab;

	public GameObject waitABitDudePrefab;

	public Sprite greenPatch;

	public Sprite whitePatch;

	public GameObject readyprefab;

	[HideInInspector]
	public bool isWaveAnimationShowing;

	/// <summary>
	/// Created in Awake together with enemyWizards and wizardsWithIntroVOs, so all three are null
	/// until Awake has run.
	/// </summary>
	public List<WizardController> heroWizards;

	public List<KeyValuePair<int, List<WizardController>>> enemyWizards;

	public List<WizardController> chestWizs;

	private GameUI gameUI;

	public HelpScreenUI helpScreenUI;

	public GameObject tutorialBlackScreen;

	public GameObject tutorialEmptyScreen;

	public bool isBattleStarted;

	[HideInInspector]
	public bool turnbasedSystem = true;

	public InGameRewardHandler inGameRewardHandler;

	private const float OFFSET = 8f;

	public bool isParallax;

	public Sprite[] preloadSprites;

	public GameObject[] preloadGameObjects;

	private Canvas canvas;

	private TurnBasedHandler turnBasedHandler;

	public Animator selectedHeroFX;

	public bool isGameOver;

	public Animator autoPlayAnimator;

	public StrategyHintHandler strategyHintHandler;

	public TrickManager tricksManager;

	public GestureRecognizer gestureRecognizer;

	private CharacterInfoPanel characterInfoPanel;

	public TouchController touchController;

	public List<int> chestIndexs;

	public GameObject chestGlowPrefab;

	public AudioClip blockeffect;

	public AudioClip chestappearEffect;

	public AudioClip chestcollectionEffect;

	public int damageCounter;

	[HideInInspector]
	public IAttack lastAttack;

	public GestureTargets gestureTargets;

	private bool canShowBlockTutorial;

	public GameObject blocker;

	public GameObject ScreenDarkening;

	public GameObject abilityBars;

	public GameObject manaBar;

	private Transform baseGroundPoint;

	private Transform baseTopPoint;

	private bool doorsOpened;

	private int missCount;

	private float time;

	/// <summary>
	/// Initialised at declaration, unlike the wizard lists, so it is never null, even before Awake.
	/// </summary>
	private List<GameObject> selectionCircleList = new List<GameObject>();

	public WizardController.Team winningTeam;

	public bool isPaused;

	public bool isGameMovedBackground;

	public bool isDialougVisible;

	public TutorialManager tutorialManager;

	public GameObject tutorial;

	public bool isHelpVisible;

	public bool isGestureTutorial;

	public GestureRecognizer.GestureType currentTutorialGesture;

	public AttackTrigger.TriggerType currentTrigger;

	public TutorialSession.TutorialType currentTutorialType;

	private GameObject tutorialCache;

	public bool isTapToBlockTutorial;

	private bool isAutoPlayEnabled;

	private float totalTime;

	private Coroutine tutorialTimerCoroutine;

	private Dictionary<GestureRecognizer.GestureType, int> gestureCounter = new Dictionary<GestureRecognizer.GestureType, int>();

	private Dictionary<AttackDamage.DamageType, int> activeAbilityCounter = new Dictionary<AttackDamage.DamageType, int>();

	private Dictionary<string, int> tricksCouner = new Dictionary<string, int>();

	private int tapToBlockConuter;

	[Header("Tap to Block")]
	public float tapToBlockCoolDown = 3f;

	[SerializeField]
	public int heroMojoCounter;

	[SerializeField]
	public int enemyoMojoCounter;

	public Image coolDownFiller;

	public Image comboFiller;

	public Image comboButtonImage;

	public Button tapToBlockButton;

	public Button tapToComboButton;

	private Timer tapToBlockTimer;

	public Text tapToBlockText;

	public Text tapToComboText;

	public TapToBlockType tapToBlockType;

	/// <summary>
	/// A public delegate field rather than an event, so outside code can replace or invoke it
	/// directly; the same holds for OnActivateRing.
	/// </summary>
	public Action<TapToBlockType> OnActivateTapToBlock;

	private bool isTapToBlockEnabled;

	public bool isBlockSucessFul;

	private GameObject BlizardImpact;

	private GameObject rainAttackObj;

	private GameObject rainImpactObj;

	private TapToBlockComboType comboType;

	public Button comboButton1;

	public Button comboButton2;

	public Button comboButton3;

	public Animator comboUIAnimator;

	private bool isComboUIOpened;

	public bool openComboAnim;

	public Image[] comboFillers;

	public Animator comboAnimator;

	[Header("Mojo")]
	public Text heroMojoCounterText;

	public Image mojoFillerImage;

	public Animator mojoBottleAnimator;

	public int enemyMojoTime;

	public int heroMojoTime;

	public float heromojoTimer;

	public float enemyMojoTimer;

	[Header("Mana Bar")]
	public Image manaBarWhiteFillerImage;

	public Image manaBarBlueFillerImage;

	public Text maxManaText;

	public Transform separatorsTransform;

	public GameObject separatorPrefab;

	private bool blockTutorialAnalytics;

	public bool forceDisablingBlockBtn;

	private int x1Blocks;

	private Dictionary<WizardController, string> guids = new Dictionary<WizardController, string>();

	public int timeScalecount = 1;

	public Button animSpeedUpButton;

	public Text animSpeedUpText;

	public Image animSpeedNumberImage;

	public bool firstTime;

	private bool isWatchRunning;

	/// <summary>
	/// Allocates five slots for the arrays; Awake fills a slot from each spawn child's name, so
	/// those names must parse to a number from 1 to 5.
	/// </summary>
	public ArenaManager()
	{
		heroSpawnPoints = new List<Vector2>[5];
	}

	public event Action<int> OnNewWaveCreated;

	public event Action<int> OnWaveCompleted;

	public event Action OnWizardStartMoving;

	public event Action<WizardController.Team> OnGameOver;

	public event Action OnGameStart;

	public event Action<bool> OnGamePaused;

	public event Action OnWizardEndsMoving;

	public event Action<GestureRecognizer.GestureType, int> OnShowHelp;

	public event Action<GestureRecognizer.GestureType> OnRemoveHelp;

	public event Action OnGameQuit;

	public List<Vector2>[] heroSpawnPoints;

	public Action<GestureRecognizer.GestureType> OnActivateRing;

	public GameUI ArenaGameUI => gameUI;

	/// <summary>
	/// Returns the cached handler. Otherwise it searches the scene, and if none is found it adds
	/// one to this GameObject. Init runs only when the handler is first resolved, not on later
	/// cached reads.
	/// </summary>
	public TurnBasedHandler TurnHadler
	{
		get
		{
			if (turnBasedHandler != null)
			{
				return turnBasedHandler;
			}
			if (turnBasedHandler == null)
			{
				turnBasedHandler = UnityEngine.Object.FindObjectOfType<TurnBasedHandler>();
			}
			if (turnBasedHandler == null)
			{
				turnBasedHandler = base.gameObject.AddComponent<TurnBasedHandler>();
			}
			turnBasedHandler.Init();
			return turnBasedHandler;
		}
	}

	private void Awake()
	{
		// Resets a static counter, which would otherwise keep its value from the previous battle
		// because statics outlive scene loads.
		CalculateWinStars.ATTACK_MOVES = 0;
		gameDb = UnityEngine.Object.FindObjectOfType<GameDb>();
		sessionDb = UnityEngine.Object.FindObjectOfType<SessionDb>();
		gestureRecognizer = UnityEngine.Object.FindObjectOfType<GestureRecognizer>();
		chestWizs = new List<WizardController>();
		chestIndexs = new List<int>();
		hintPopUp = UnityEngine.Object.FindObjectOfType<HintPopUp>();
		strategyHintHandler = new StrategyHintHandler(this);
		// The property assigns the field itself. This line guarantees the handler is found or
		// created, and initialised, before the rest of Awake.
		turnBasedHandler = TurnHadler;
		inGameRewardHandler = GetComponent<InGameRewardHandler>();
		if (inGameRewardHandler == null)
		{
			inGameRewardHandler = base.gameObject.AddComponent<InGameRewardHandler>();
		}
		Transform transform = null;
		// IPhone5, Android and any unlisted ratio use EnemySpawnPoints, iPad uses HeroSpawnPoints,
		// and the three tall formats use IphoneXSpawnPoints. The chosen child must exist, because
		// the loop below reads its childCount.
		if (Utility.AspectRatio == EAspectRatio.IPhone5)
		{
			transform = base.transform.Find("EnemySpawnPoints");
		}
		else if (Utility.AspectRatio == EAspectRatio.Android)
		{
			transform = base.transform.Find("EnemySpawnPoints");
		}
		else if (Utility.AspectRatio == EAspectRatio.IPhoneX || Utility.AspectRatio == EAspectRatio.OnePlus6 || Utility.AspectRatio == EAspectRatio.MiNote5Pro)
		{
			transform = base.transform.Find("IphoneXSpawnPoints");
		}
		else if (Utility.AspectRatio == EAspectRatio.IPad)
		{
			transform = base.transform.Find("HeroSpawnPoints");
		}
		else
		{
			transform = base.transform.Find("EnemySpawnPoints");
		}
		gestureTargets = new GestureTargets(this);
		// Requires an active object named "Canvas" with a "PauseScreen" child; otherwise Awake
		// stops with an exception here.
		canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		pauseScreen = canvas.transform.Find("PauseScreen").gameObject;
		characterNameCache = Resources.Load("Prefabs/GamePlay/CharacterName") as GameObject;
		gameUI = UnityEngine.Object.FindObjectOfType<GameUI>();
		Transform x = null;
		for (int i = 0; i < transform.childCount; i++)
		{
			x = transform.GetChild(i);
			// The two reference-point children are kept aside and skipped, so they never become
			// spawn lists.
			if (x.name.Equals("baseGroundRefPoint"))
			{
				baseGroundPoint = x;
				continue;
			}
			if (x.name.Equals("baseTopRefPoint"))
			{
				baseTopPoint = x;
				continue;
			}
			// Gathers renderers on the child and all its descendants. Each one's world x and y
			// become a spawn position, and z is dropped.
			SpriteRenderer[] componentsInChildren = x.GetComponentsInChildren<SpriteRenderer>();
			List<Vector2> spawnlist = new List<Vector2>();
			Array.ForEach(componentsInChildren, delegate(SpriteRenderer pt)
			{
				spawnlist.Add(new Vector2(pt.transform.position.x, pt.transform.position.y));
			});
			// The text before the first 'v' is a 1-based slot number. For example, "2v5" goes to
			// slot 1, and a name with no 'v' such as "4" goes to slot 3. A non-numeric prefix
			// makes int.Parse throw.
			heroSpawnPoints[int.Parse(x.name.Split('v')[0]) - 1] = spawnlist;
		}
		heroWizards = new List<WizardController>();
		enemyWizards = new List<KeyValuePair<int, List<WizardController>>>();
		wizardsWithIntroVOs = new List<WizardController>();
		if (UIManager.Instance != null)
		{
			// DoorAnimationFinished unsubscribes itself, so doorsOpened is set by the first full
			// door opening only.
			UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += DoorAnimationFinished;
		}
		// The block tutorial is allowed only while zero or one level of episode 0 is finished.
		int finishedLevelsInEpisode = SessionDb.DB.GetFinishedLevelsInEpisode(0);
		if (finishedLevelsInEpisode == 0 || finishedLevelsInEpisode == 1)
		{
			canShowBlockTutorial = true;
		}
	}

	/// <summary>
	/// Blocks only on a double tap that hit at least one wizard, and only when the first hit wizard
	/// is not on the Right team. The length check prevents an out-of-range read on an empty hit
	/// list.
	/// </summary>
	private void OnTapToBlock(GestureRecognizer.GestureEvent gestureEvent)
	{
		if (gestureEvent.type == GestureRecognizer.GestureType.DoubleTap && gestureEvent.wizards.Length > 0 && gestureEvent.wizards[0].team != WizardController.Team.Right)
		{
			gestureEvent.wizards[0].Block();
		}
	}

	/// <summary>
	/// The scene id is ignored; any full door opening counts.
	/// </summary>
	private void DoorAnimationFinished(Scenes sceneId)
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= DoorAnimationFinished;
		}
		doorsOpened = true;
	}

	private void OnDestroy()
	{
		// Returns to normal speed, since pausing or the animation speed-up may have changed the
		// global time scale, and -2 restores the system screen-sleep setting.
		Time.timeScale = 1f;
		Screen.sleepTimeout = -2;
		strategyHintHandler = null;
		// Of the events, only OnRemoveHelp has its subscribers dropped here.
		OnRemoveHelp = null;
	}
}

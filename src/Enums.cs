using System;

/// <summary>
/// Battle status.
/// </summary>
public enum BattleStatus{
	/// <summary>
	/// Lost is member 0, so an unassigned BattleStatus field reads as a loss, not as a missing
	/// result.
	/// </summary>
	Lost,
	Win,
	Draw
}

/// <summary>
/// Hint pop up type.
/// </summary>
public enum HintPopUpType{
	None,
	TopLeft,
	TopCenter,
	TopRight,
	BottomCenter,
	BottomLeft,
	BottomRight,
	BottomCentreAboveAbility,
	Left
}

/// <summary>
/// Defines the locations of the HUD buttons.
/// </summary>
public enum HudButtons{
	/// <summary>
	/// Values are explicit, so reordering these lines keeps each button's number; None is 0 and is
	/// the default.
	/// </summary>
	None=0,
	BtnBack=1,
	BtnHome=2,
	BtnSetting=3
}
	
/// <summary>
/// Defines the HUD to use.
/// </summary>
public enum HudType{
	tokenHud, 		//A hud that has the avatar, name and token widgets
	normalHud 	//A hud that has the hearts, stars and dilithium widgets
}

/// <summary>
/// Currency type.
/// </summary>
public enum CurrencyType
{
	Coins,
	Lives,
	Gems,
	IAP
}

/// <summary>
/// Alert type.
/// </summary>
public enum AlertType {
	NormalOkAlert,
	OnlyMessageAlert,
	TryAgainAlert,
	UpdateAlert,
	GemsPurchaseConformation,
	CoinsPurchaseConformation,
	DeleteSession,
	ShowInventory,
	NormalOkCancelAlert,
	NotEnough,
	SpentCurrency,
	NameUpdate,
	ResetGame
}

/// <summary>
/// API status.
/// </summary>
public enum APIStatus{
	/// <summary>
	/// Values are implicit, in declaration order from NONE = 0. Inserting a member renumbers every
	/// later status, which matters if these are stored or compared as integers.
	/// </summary>
	NONE,
	NO_INTERNET,
	USER_DETAILS_SUCCESS,USER_DETAILS_FAILED,
	DOWNLOAD_GAMEINFO_SUCCESS,DOWNLOAD_GAMEINFO_FAILED,
	ADD_USER_SUCCESS,ADD_USER_FAILED,
	UPLOAD_SESSION_SUCCESS,UPLOAD_SESSION_FAILED,
	DOWNLOAD_SESSION_SUCESS,DOWNLOAD_SESSION_FAILED,
	READYTO_LAUNCH_GAME,
	IMAGE_VERSIONS_DOWNLOAD_SUCCESS,IMAGE_VERSIONS_DOWNLOAD_FAILED,
	SEND_SUPPORT_MAIL_SUCCESS,SEND_SUPPORT_MAIL_FAILED,
	PVP_USER_NAMES_LIST_SUCCESS,PVP_USER_NAMES_LIST_FAILED,
	PVP_NAME_INDEX_SUCCESS,PVP_NAME_INDEX_FAILED,
	PVP_SAVE_NAME_SUCCESS,PVP_SAVE_NAME_FAILED,
}
	
/// <summary>
/// Game saving states.
/// </summary>
public enum GameSavingStates{
	/// <summary>
	/// Values fall into three bands: 1 to 5, 101 to 104 and 1001 to 1003. No member is 0, so
	/// default(GameSavingStates) names no state. New entries need explicit values that avoid the
	/// existing ones.
	/// </summary>
	CharacterUpgrades=1,
	BattleFinish=2,
	RankUp=3,
	DiceClaim=4,
	CurrencyConversion=5,
	QuitGame=101,
	PauseGame=102,
	CharacterUnlock = 103,
	EpisodeFinish = 104,
	IAPSuccess = 1001,
	LevelUp = 1002,
	LanguageChange = 1003
}

/// <summary>
/// Game loading bar type.
/// </summary>
public enum GameLoadingBarType{
	Analytics,
	GameManagerStart,
	GameManagerInitialize,
	StartGame,
	BrandVideoFinished,
	IntroVideoFinished,
	SKOperationsInitialized,
	SKOperationsFinished,
	LoadMainGameScene
}

/// <summary>
/// Bundle status.
/// </summary>
public enum BundleStatus{
	NONE,
	NO_INTERNET,
	GETTING_BUNDLE_DETAILS_SUCESS,GETTING_BUNDLE_DETAILS_FAILED,
	BUNDLE_DOWNLOAD_SUCCESS,
	ALL_ASSETS_DOWNLOAD_COMPLETED,LAUNCH_ASSETS_DOWNLOAD_COMPLETED,
	BUNDLE_DOWNLOAD_FAILED
}

/// <summary>
/// Local bundles.
/// </summary>
public enum LocalBundles{
	/// <summary>
	/// NONE is -1, so the next members count from 0: GAME_INFO = 0, SOUNDS = 1, INITIAL_ASSETS = 2.
	/// An unassigned field is therefore GAME_INFO, not NONE.
	/// </summary>
	NONE = -1,
	GAME_INFO,
	SOUNDS,
	INITIAL_ASSETS
}

/// <summary>
/// Achievements_ type.
/// </summary>
public enum Achievements_Type{
	/// <summary>
	/// Numbering starts at 1 and runs to 19 with no gaps. The default value 0 matches no
	/// achievement type.
	/// </summary>
	SPBattle = 1,
	PvPBattle = 2,
	LiveEvents = 3,
	Episode = 4,
	HeroDice = 5,
	TreasureDice = 6,
	AddFriends = 7,
	DailyRewards = 8,
	Player = 9,
	AnyCharacter = 10,
	MightCharacter = 11,
	MagicCharacter = 12,
	ScienceCharacter = 13,
	DarkCharacter = 14,
	FireCharacter = 15,
	FBShare = 16,
   	Stars = 17,
    Trophies = 18,
    Arenacoins = 19
}

/// <summary>
/// Achievements subtype.
/// </summary>
public enum Achievements_SubType{
	/// <summary>
	/// Starts at 1 like Achievements_Type, so 0 is not a valid subtype.
	/// </summary>
	LevelUp = 1,
	RankUp = 2,
	Win = 3,
	Unlock = 4,
	Purchase = 5,
	ThreeStarWin = 6,
	Equip = 7,
	Use = 8,
	Complete = 9,
	Collect = 10
}

/// <summary>
/// Character gallery tab.
/// </summary>
public enum CharacterGalleryTab
{
	All,
	Might,
	Magic,
	Science,
	Fire,
	Dark,
	Unlock,
	Lock,
	Level,
	Rank
}

/// <summary>
/// Show how a character was unlocked/leveled/ranked etc. in character info module
/// </summary>
public enum CharacterInfoTutorialType
{
	None,
	LevelUp,
	RankUp,
	UnlockedCharacter,
	Artifact,
	Trick
}

/// <summary>
/// Game play type.
/// </summary>
public enum CombatGamePlayType{
	None,
	NormalCombat,
	DirectCombat,
	PVPCombat,
	AsynchronousPVP,
	LiveEventCombat
}

/// <summary>
/// Combat mode.
/// </summary>
public enum CombatMode
{
	NormalMode,
	RealMode
}

public enum DiceState
{
	/// <summary>
	/// Claim_State is 0, so an unassigned DiceState reads as claimable rather than Unknown_State.
	/// </summary>
	Claim_State,  
	Timer_State,
	Unknown_State
}

/// <summary>
/// Combat difficulty.
/// </summary>
public enum CombatDifficulty
{
	Normal,
	Hard		
}

/// <summary>
/// Inventory type.
/// </summary>
public enum InventoryType
{
	None,
	Tricks,
	Artifacts,
	Tokens,
	/// <summary>
	/// Count is 4, the number of members above it including None. It stays correct only while it
	/// remains last.
	/// </summary>
	Count
}

/// <summary>
/// Button types.
/// </summary>
public enum ButtonTypes
{
	NotDefined,
	Previous,
	Next
}

/// <summary>
/// Hand animator trigger.
/// </summary>
public enum HandAnimatorTrigger
{
	Tap,
	Moving,
	MovingNextSlot
}

/// <summary>
/// Event ID.
/// </summary>
public enum EEventID
{
	//------------------------
	//Application events
	//------------------------
	EVENT_FIRST=0,
	/// <summary>
	/// EVENT_FIRST and EVENT_APPLICATION_START share the value 0. A switch cannot have case labels
	/// for both, and turning 0 back into a name may give either one.
	/// </summary>
	EVENT_APPLICATION_START=0,
	EVENT_APPLICATION_BACKGROUND,
	EVENT_SWITCH_SCENE,	    // goTo scene
	EVENT_APPLIACTION_QUIT, // Application is killed

	//------------------------
	//Touch events
	//------------------------
	EVENT_TOUCH_TAP,
	EVENT_TOUCH_SWIPE,
	EVENT_TOUCH_PINCH,
	EVENT_TOUCH_DRAG,
	EVENT_TOUCH_DOUBLE_TAP,
	EVENT_TOUCH_START,
	EVENT_TOUCH_TWO_FINGER_START,
	EVENT_TOUCH_TWO_FINGER_MOVING,
	EVENT_TOUCH_MOVING,
	EVENT_TOUCH_STATIONARY, 
	EVENT_TOUCH_END,
	EVENT_POINTER_DRAG,			
	EVENT_TOUCH_COUNT_CHANGE,  // no. of fingers

	EVENT_MOUSE_LEFT,
	EVENT_MOUSE_RIGHT,
	EVENT_MOUSE_SCROLL,

	//------------------------
	//Game events
	//------------------------
	EVENT_START_SCENE,
	EVENT_DOOR,
	EVENT_ENEMY_STATE,
	EVENT_BALLOON_STATE,
	EVENT_GAME_OVER,
	EVENT_DOOR_OPEN,
	EVENT_DOOR_CLOSE,
	EVENT_OBJECT_DESTROY,
	EVENT_SWITCH_ON,
	EVENT_SWITCH_OFF,
	EVENT_CHEST_OPEN,
	EVENT_CHEST_CLOSE,
	EVENT_MP_STOP,
	EVENT_MP_MOVE,
	EVENT_MP_PLAYERFALL,
	EVENT_GB_STOP,
	EVENT_GB_MOVE,
	EVENT_INTERACT_COMPLETE,
	EVENT_INTERACT_PLAYER,
	EVENT_BREAK_OBJECT,
	EVENT_HAZARD_IN,
	EVENT_HAZARD_OUT,
	EVENT_ROPE_ATTACH,
	EVENT_ROPE_DETACH,
	EVENT_ENEMY_STOP,
	EVENT_ENEMY_MOVE,
	EVENT_MANSE_NO_BUTTONACTION,
	EVENT_DISABLE_PLAYER_BASIC_TOUCHES_BOOL,

	EVENT_FIGMENT_COINS_COUNT,
	EVENT_FIGMENT_UI_DRAG,
	EVENT_PROJECTILE_ANGLE,
	EVENT_GESTURE_NONE,
	EVENT_GESTURE_CIRCLE,
	EVENT_GESTURE_TRIANGLE,
	EVENT_DOUBLEJUMP_START,
	EVENT_MANSE_SUPERJUMP_PAUSE,
	EVENT_GAME_STARTED,
	EVENT_WAVE_STARTED,
	EVENT_ATTACK_END,
	EVENT_ENEMY_DEAD,
	EVENT_HERO_DEAD,
	EVENT_COMBAT_TRIGGER_ENABLE,
	EVENT_ATTACK_POSITION_REACHED,
	EVENT_COMBAT_OVER,
	EVENT_ENEMY_ADDED,
	EVENT_PLAYER_SELECTED,
	EVENT_FX_DONE,
	EVENT_COMBAT_LEVEL_RESTART,
	EVENT_POTION_CONSUMED,
	EVENT_DREAMSTUFF_BUY,
	EVENT_COIN_BUY,
	EVENT_AOE_ATTACK,
	EVENT_GESTURE_TRIGGERED,
	EVENT_BLOCKSTATE_END,
	EVENT_END_INITIAL_BOOST,
	EVENT_TARGET_REACHED,
	EVENT_CHECK_RESULT_ALLIES,
	EVENT_FIGMENT_IN,
	EVENT_FIGMENT_ACTIVATE,
	EVENT_MENTAL_IN,
	EVENT_ATTACHED_BUBBLE,
	EVENT_DETTACHED_BUBBLE,
	EVENT_DESTROY_LOADER,
	EVENT_INCREASE_PROCESS_LOADER,
	EVENT_AVATAR_LOADED,
	EVENT_MAP_LOADED,
	EVENT_ADD_GALLERY_IMAGE,
	EVENT_GALLERY_FULL_IMAGE_SCREEN,
	EVENT_SCREENSHOT_CLICKED,
	EVENT_GALLERY_CLICK,
	EVENT_FB_SHARE_IMAGE,
	EVENT_DOWNLOAD_ANNOUNCEMENT_DATA,
	EVENT_DELETE_GALLERY_IMAGE,
	EVENT_GAME_RESET,
	EVENT_EXPLORATION_LANDAUMAPCLICK,
	EVENT_MINIGAME_EXITCLICK,
	EVENT_MINIGAME_START,
	EVENT_SHOW_MAINMENU,
	EVENT_ENABLE_LOADER,

	EVENT_SEND_EMAIL,
	EVENT_CONTACTUS,

	EVENT_TWITTER_LOGIN,
	EVENT_TWITTER_LOGOUT,
	EVENT_TWITTER_POST_MESSAGE,

	EVENT_TWITTER_CONNECTED,
	EVENT_TWITTER_DISCONNECTED,

	EVENT_TAKE_SCREENSHOT,

	EVENT_FACEBOOK_LOGIN,
	EVENT_FACEBOOK_CONNECTED,
	EVENT_FACEBOOK_LOGOUT,
	EVENT_FACEBOOK_DISCONNECTED,
	EVENT_FB_POST_IMAGE,
	EVENT_FB_FRIEND_REQUEST,
	EVENT_FB_POST_MESSAGE,

	EVENT_TWITTER_POST_IMAGE,
	EVENT_DILITHIUM_BUY_CLICKED,

	EVENT_FB_LIKE,
	EVENT_OPEN_FB_PAGE,

	EVENT_SOUND_SFX_TOGGLE,
	EVENT_DOOR_SOUND_TOGGLE,
	EVENT_MUSIC_TOGGLE,

    EVENT_ADD_FIGMENT,
    EVENT_REMOVE_FIGMENT,
    EVENT_DRAG_FIGMENT,

    EVENT_DILITHIUM_USAGE_TOGGLE,
    EVENT_EXPLORATION_MISSION_NOTIFICATION_TOGGLE,
    EVENT_TASK_COMPLETED_NOTIFICATION_TOGGLE,
    EVENT_HEAL_NOTIFICATION_TOGGLE,
    EVENT_MULTIPLE_DEVICES_LOGIN,

    EVENT_ADD_USER_RALNONIX,
    EVENT_UPLOAD_SESSION,
    EVENT_DOWNLOAD_SESSION,
    EVENT_READ_USER_INFO_SK,

	EVENT_ENABLE_AWAYMISSIONS_SCROLL,
	EVENT_ENABLE_EPISODES_SCROLL,
	EVENT_ENABLE_REDALERTS_SCROLL,

	EVENT_VIP_SELECT_CLICKED,
	EVENT_VIP_PURCHASED,
	EVENT_VIP_HIRE,
	EVENT_OFFICER_RECRUIT,
	EVENT_OFFICER_RECRUIT_POPUP,
	EVENT_OFFICER_TRAIN,

	EVENT_INCREASE_JUMP_LENGTH,

	EVENT_CANDYSHARDS_IN,
	EVENT_CANDYSHARDS_OUT,
	EVENT_CANDYSHARDS_DODAMAGE,

	EVENT_GB_IN,
	EVENT_GB_OUT,
	EVENT_GB_ATTACKING,

	EVENT_SZ_ICON_DETECTION_ENABLE,
	EVENT_SZ_ICON_DETECTION_DISABLE,

	EVENT_LOAD_LINEAR_LEVEL,
	EVENT_LOAD_SAFEZONE_LEVEL,
	EVENT_LOAD_COMBAT_LEVEL,

	EVENT_UNLOCK_WEAPON,

	EVENT_OPPONENT_CHARACTERSELECTIONUI,
	EVENT_RECEIVED_ATTACKDATA,
	EVENT_OPPONENT_DEAD,

	EVENT_UPDATE_COLLECTIBLE_INFO_PANEL,
	EVENT_UPDATE_COLLECTIBLE_COUNT,
	EVENT_UPDATE_BUTTONS,
	EVENT_BOOK_PAGE_SLIDE_FINISH,
	EVENT_BOOK_PAGE_TURN_FINISH,
	EVENT_LEFT_WAVE_UPDATE,
	EVENT_RIGHT_WAVE_UPDATE,
	/// <summary>
	/// EVENT_COUNT is defined from EVENT_RIGHT_WAVE_UPDATE, not from its position. A member added
	/// after that one would take the same value as EVENT_COUNT. New events go above it, or this
	/// expression must name the new last member.
	/// </summary>
	EVENT_COUNT = EVENT_RIGHT_WAVE_UPDATE + 1

}

/// <summary>
/// Artifact cell states.
/// </summary>
public enum ArtifactCellStates{
	/// <summary>
	/// disable is -1, so normal is 0 and is the default, and enable is 1.
	/// </summary>
	disable = -1,
	normal,
	enable
}

public enum EAspectRatio
{
	/// <summary>
	/// None is -1, so IPhone5 is 0 and is the default, and Count equals 7, the number of real
	/// layouts.
	/// </summary>
	None = -1,
	IPhone5,
	IPad,
	IPhone4,
	Android,
	IPhoneX,
	OnePlus6,
	MiNote5Pro,

	/// <summary>
	/// Count must stay last to keep equal to the number of layouts; adding one above it raises it
	/// by one.
	/// </summary>
	Count
}

public enum EParallaxLayer
{
	BackGround,
	MiddleGround1,
	MiddleGround2,
	ForeGround,
}

public enum Destination // Do not change this enum
{
	/// <summary>
	/// Values are implicit, from None = 0 to LivesCenter = 11, so any insert or reorder renumbers
	/// the members after it.
	/// </summary>
	None,
	Coins,
	Gems,
	Xp,
	Lives,
	Inventory,
	Characters,
	Rewards,
	CoinsCenter,
	GemsCenter,
	XpCenter,
	LivesCenter
};

/// <summary>
/// GC status.
/// </summary>
public enum GCStatus{
	/// <summary>
	/// Numbering starts at 1, so default(GCStatus) is 0 and names no status, not even NONE.
	/// </summary>
	NONE=1,
	AUTH_SUCCESS=2,
	AUTH_FAILED=3
}

public enum ERewardType
{
	/// <summary>
	/// None is -1, so an unassigned ERewardType reads as SpinWheel.
	/// </summary>
	None = -1,
	SpinWheel,
	Battle,
	Reward,
	
};

public enum AttackType{
	/// <summary>
	/// Values are explicit, so they hold if the lines are reordered.
	/// </summary>
	Single=0,
	Multi=1,
	Self=2,
	AOE=3,
};

public enum AutoGamePlayType
{
	SemiAutoPlayWithGesture,
	SemiAutoPlayWithoutGesture,
	/// <summary>
	/// None is last, with value 2, so an unassigned AutoGamePlayType reads as
	/// SemiAutoPlayWithGesture, not None.
	/// </summary>
	None
};

public enum GoDuplicatePropertyRuleType
{
	None,
	RemoveRunningProperty,
	DontAddCurrentProperty
}
/// <summary>
/// Defines what part of a tween should be logged.
/// </summary>
public enum GoLogLevel
{
	None,
	Info,
	Warn,
	Error	
}

/// <summary>
/// Type of the tween "look at".
/// </summary>
public enum GoLookAtType
{
	/// <summary>
	/// Type to look at referenced on the target transform.
	/// </summary>
	None,
	/// <summary>
	/// Type to look at the next path node in a path tween. If the tweened object is not a path
	/// tween an exception will be thrown.
	/// </summary>
	NextPathNode,
	/// <summary>
	/// Type to look at referenced on the target transform.
	/// </summary>
	TargetTransform
}

/// <summary>
/// This enum defines what happens when a tween reaches the end of a single loop cycle.
/// </summary>
public enum GoLoopType
{
	/// <summary>
	/// The tween restarts from the beginning of the tween and completes another loop. At the end of each loop all
	/// tweened values are exactly as they were created.
	/// </summary>
	RestartFromBeginning,
	/// <summary>
	/// The tween plays backward from its end toward its beginning, which resets all tweened values to their
	/// starting values and completes a loop cycle. From this point, the next loop cycle will play forwards
	/// again, and so forth.
	/// </summary>
	PingPong
}

/// <summary>
/// Defines the type of shaking to apply to each object. This is a flag enum so multiple shaking types can be combined.
/// </summary>
[Flags]
public enum GoShakeType
{
	/// <summary>
	/// Position shaking.
	/// </summary>
	Position = 1,
	/// <summary>
	/// Local scale shake.
	/// </summary>
	Scale = 2,
	/// <summary>
	/// Eulers shaking.
	/// </summary>
	Eulers = 4
}

/// <summary>
/// Defines the type of smoothing to use with <see cref="GoSplineType.CubicBezier"/> and
/// <see cref="GoSplineType.CatmullRom"/> spline types for interpolation while tweening.
/// </summary>
public enum GoSmoothingType
{
	/// <summary>
	/// Lerp is faster at the expense of movement that is not constant. This is the best fit for most typical
	/// cases where you arent doing anything tricky with the tween values inbetween waypoints.
	/// </summary>
	Lerp,
	/// <summary>
	/// Slerp does more calculations than Lerp but generally creates a much smoother tween than Lerp does when you
	/// are changing the object's path. Slerp also makes the easing done at the waypoints significantly smoother than
	/// Lerp as well so if you are doing Hermite splines it is a good idea to go with Slerp.
	/// </summary>
	Slerp
}

/// <summary>
/// Helper enum that can be used to quickly get a spline object of a certain type.
/// </summary>
public enum GoSplineType
{
	/// <summary>
	/// No path type.
	/// </summary>
	StraightLine,
	/// <summary>
	/// Quadratic hermite.
	/// </summary>
	QuadraticBezier,
	/// <summary>
	/// Cudbic hermite.
	/// </summary>
	CubicBezier,
	/// <summary>
	/// Catmull Rom spline.
	/// </summary>
	CatmullRom
} 

/// <summary>
/// State of a tween.
/// </summary>
public enum GoTweenState
{
	/// <summary>
	/// The actively running.
	/// </summary>
	Running,
	/// <summary>
	/// The paused.
	/// </summary>
	Paused,
	/// <summary>
	/// The complete.
	/// </summary>
	Complete,
	/// <summary>
	/// The destroyed.
	/// </summary>
	Destroyed
}

/// <summary>
/// Defines for which point in the game loop a tween will update.
/// </summary>
public enum GoUpdateType
{
	/// <summary>
	/// Update tweens in the Update step (<see cref="UnityEngine.MonoBehaviour.Update"/>).
	/// </summary>
	Update,
	/// <summary>
	/// Update tweens in the LateUpdate step(<see cref="UnityEngine.MonoBehaviour.LateUpdate"/>).
	/// </summary>
	LateUpdate,
	/// <summary>
	/// Update tweens in the FixedUpdate step (<see cref="UnityEngine.MonoBehaviour.FixedUpdate"/>).
	/// </summary>
	FixedUpdate,
	/// <summary>
	/// Update tweens in the Update step, ignoring Time.timeScale.
	/// </summary>
	TimeScaleIndependentUpdate,
}

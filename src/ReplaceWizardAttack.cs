/*
 * For a while, replaces the casting wizard with another wizard built from replacePrefab. Start
 * builds the replacement ahead of time and leaves it inactive and far off to the side. StartAttack
 * and AttackAtPosition only fire the animator trigger. ExecuteAttack hides and disables the
 * caster, places the replacement at the caster's base with the caster's team, selection and AI
 * state, and subscribes to its death and miss events. When the replacement dies, EndAttack starts
 * the caster's death reaction and cooldown; once the death animation finishes, the caster is
 * turned back on and the replacement is destroyed.
 */
using UnityEngine;

public class ReplaceWizardAttack : MonoBehaviour, IAttack {
	[SerializeField]
	private string attackId;
	[SerializeField]
	private string attackCode;
	[SerializeField]
	private float cooldownTime;
	private WizardController.Team triggerTeam;
	private int noOfTurns;

	private AttackType attackType;
	[SerializeField]
	AttackDamage[] damages;
	public string triggerName;
	public GameObject replacePrefab;
	private WizardController replaceWizard;
	private bool attackActive;
	private Animator animator;
	private WizardController parentWizard;
	/// <summary>
	/// The prefab's own scale, read before any instance is flipped, so the facing sign is always
	/// applied to a known x value.
	/// </summary>
	private Vector3 summonInitScale;
	/// <summary>
	/// ExecuteAttack sets this to -1 for the Right team to mirror the replacement's x scale.
	/// </summary>
	private int teamSign = 1;
	private string reactTriggerName;
	public bool gestureTrigger;
	[SerializeField]
	private float effectRadius;
	public WizardController.IdleState.State introIdle;
	private GameObject replaceGo;
	public string deathReactTrigger;
	public SpriteEffect replaceEffect;
	private Vector2 attackTarget;
	public string targetBoneName;
	public string replaceWizardID;
	private ArenaManager arena;

	public int GestureType {get;set;}
	

	public string AttackId {
		get {return attackId;}
		set {attackId = value;}
	}

	public string AttackCode {get{return attackCode;}set{attackCode = value;}}

	public float CooldownTime {
		get {
			return cooldownTime;
		}
		set {
			cooldownTime = value;
		}
	}
	public WizardController.Team TriggerTeam
	{
		get {return triggerTeam;}
		set {triggerTeam = value;}
	}
	public int AttackCycles {get;set;}

	public int CurrentAttackCycle { get; set; }

	public int TriggerAtHealh { get; set; }

	public int NoOfTurns
	{
		get { return noOfTurns; }
		set { noOfTurns = value; }
	}

	public bool LateExecute {get{return false;} set{}}

	public AttackType AttackType {
		// The getter always reports Self, whatever value is assigned.
		get { return global::AttackType.Self;}
		set {attackType = value;}
	}

	public float AttackDuration { get { return 0; } set { } }

	public AttackDamage[] Damages {
		get { return damages; }
		set { damages = value; }
	}
	public string ReactTriggerName {
		get { return "ReactMajor"; }
		set { reactTriggerName = value; }
	}

	void Awake() {
		parentWizard = GetComponent<WizardController>();
		animator = GetComponent<Animator>();
		summonInitScale = replacePrefab.transform.localScale;
		arena = FindObjectOfType<ArenaManager>();
	}

	void Start() {
		replaceGo = Instantiate(replacePrefab) as GameObject;
		// The replacement's attacks are loaded from the character record with id replaceWizardID
		// before the instance is hidden.
		arena.LoadIAttack(replaceGo.GetComponent<WizardController>(), GameDb.DB.GetCharacterById(this.replaceWizardID));
		// The replacement is moved far off to the side and switched off until ExecuteAttack moves
		// and activates it.
		replaceGo.transform.position = new Vector3(200, 0, 0);
		replaceGo.SetActive(false);
		replaceGo.transform.SetParent(parentWizard.transform.parent, false);

	}

	public void StartAttack(WizardController[] wizards) {
		// Only the animator trigger fires here; the wizards array is not used, and the swap itself
		// waits for ExecuteAttack.
		if(!attackActive && parentWizard.AttackReady) {
			animator.SetTrigger(triggerName);
			attackActive = true;
		}
	}
	public void AttackAtPosition(Vector2 pos) {
		if(!attackActive && parentWizard.AttackReady) {
			animator.SetTrigger(triggerName);
			attackActive = true;
		}
	}
	public void PlayImpactEffect() {
	}

	/// <summary>
	/// Runs from the replacement's OnDeath handler; the selection state is copied back so the
	/// caster ends up selected just as the replacement was.
	/// </summary>
	public void EndAttack() {
		parentWizard.React("Death", false, false);
		attackActive = false;
		parentWizard.StartTurnTimer(cooldownTime, this, true, WizardController.IdleState.State.Waiting);
		// Only the OnDeath handler is removed here; the death-animation and miss handlers stay
		// until SummonWizard_OnDeathAnimationComplete.
		replaceWizard.OnDeath -= SummonWizard_OnDeath;
		SelectionTrigger st = replaceWizard.GetComponent<SelectionTrigger>();
		st.enabled = parentWizard.GetComponent<SelectionTrigger>().enabled;
		parentWizard.GetComponent<SelectionTrigger>().selected = st.selected;
	}

	void CallAttackMiss(WizardController wiz) {
		arena.WizardOnAttackMiss(wiz);
	}

	public void ExecuteAttack() {
		if(!attackActive)
			return;
		// In Unity a destroyed object compares equal to null, so after an earlier swap has ended,
		// a new instance is built here the same way Start builds it.
		if(replaceGo == null) {
			replaceGo = Instantiate(replacePrefab) as GameObject;
			arena.LoadIAttack(replaceGo.GetComponent<WizardController>(), GameDb.DB.GetCharacterById(this.replaceWizardID));
			replaceGo.transform.position = new Vector3(200, 0, 0);
			replaceGo.SetActive(false);
			replaceGo.transform.SetParent(parentWizard.transform.parent, false);
		}
		// Hiding the renderer and turning off the controller and collider takes the caster out of
		// view, out of control and out of hit tests while the replacement fights.
		parentWizard.GetComponent<MeshRenderer>().enabled = false;
		parentWizard.enabled = false;
		parentWizard.GetComponent<BoxCollider2D>().enabled = false;
		replaceWizard = replaceGo.GetComponent<WizardController>();
		replaceWizard.transform.position = parentWizard.CurrentBasePosition;
		replaceWizard.nextBasePosition = parentWizard.CurrentBasePosition;
		replaceWizard.team = parentWizard.team;
		if(replaceWizard.team == WizardController.Team.Right)
		{
			teamSign = -1;
		}
		// Mirrors only the x axis: a prefab x scale of 1.2 becomes -1.2 for the Right team.
		replaceWizard.transform.localScale = new Vector3(summonInitScale.x * teamSign, replaceWizard.transform.localScale.y, replaceWizard.transform.localScale.z);
		replaceWizard.team = parentWizard.team;
		replaceWizard.gameObject.SetActive(true);
		replaceWizard.MoveToNextBase(introIdle);
		// Worked example: a caster with initialHealth 100 at health 0.5 gives the replacement an
		// initialHealth of 200, with its health reset to 1.
		replaceWizard.health = 1f;
		replaceWizard.initialHealth = parentWizard.initialHealth / parentWizard.health;
		replaceWizard.transform.SetParent(transform.parent, false);
		replaceWizard.OnDeath += SummonWizard_OnDeath;
		replaceWizard.OnDeathAnimationComplete += SummonWizard_OnDeathAnimationComplete;
		// The replacement copies whether the caster's CombatAI component is enabled.
		replaceWizard.GetComponent<CombatAI>().enabled = parentWizard.GetComponent<CombatAI>().enabled;
		// A hero's AI plays only once auto play has enabled it (AutoPlay enables the heroes it finds).
		if(replaceWizard.team == WizardController.Team.Left && arena.IsAutoPlayEnabled)
			replaceWizard.characterAI.EnableCombatAI();
		replaceWizard.OnAttackMiss += CallAttackMiss;
		SelectionTrigger st = replaceWizard.GetComponent<SelectionTrigger>();
		st.enabled = parentWizard.GetComponent<SelectionTrigger>().enabled;
		st.selected = parentWizard.GetComponent<SelectionTrigger>().selected;
		AttackTrigger[] trigs = replaceWizard.GetComponents<AttackTrigger>();
		// Gesture-driven attack triggers on the replacement are turned on only when gestureTrigger
		// is set.
		foreach(AttackTrigger at in trigs) {
			at.enabled = gestureTrigger;
		}
		replaceWizard.Init();
		// AttackEnd goes to the caster's animator, not the replacement's.
		animator.SetTrigger("AttackEnd");
		if(replaceEffect != null) {
			GetAttackTarget(parentWizard);
			replaceEffect.StartPos = attackTarget;
			replaceEffect.StartEffect();
		}
		parentWizard.Attack(true);
	}
	public void AttackNext() {

	}
	void SummonWizard_OnDeath(WizardController obj) {
		replaceWizard.SetUIActive(false);
		EndAttack();
	}
	void SummonWizard_OnDeathAnimationComplete (WizardController obj)
	{
		// Runs after the replacement's death animation: the caster is shown and enabled again and
		// plays deathReactTrigger, then the remaining handlers are removed before the replacement
		// is destroyed.
		parentWizard.GetComponent<MeshRenderer>().enabled = true;
		parentWizard.GetComponent<WizardController>().enabled = true;
		parentWizard.GetComponent<BoxCollider2D>().enabled = true;
		animator.SetTrigger(deathReactTrigger);
		replaceWizard.OnDeathAnimationComplete -= SummonWizard_OnDeathAnimationComplete;
		replaceWizard.OnAttackMiss -= CallAttackMiss;
		Destroy(replaceWizard.gameObject);
	}

	public float EffectRadius {
		get {
			return effectRadius;
		}
		set {
			effectRadius = value;
		}
	}

	void GetAttackTarget(WizardController wizard) {
		Spine.Bone bone = wizard.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(targetBoneName);
		// Without the named bone, the effect starts at the wizard's base position.
		if(bone == null) {
			attackTarget = wizard.CurrentBasePosition;
			return;
		}
		Vector3 localPosition = wizard.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
		// Adds the bone's offset from the wizard's transform to CurrentBasePosition: a bone at
		// (3,5) with the transform at (2,1) and the base at (0,0) gives (1,4).
		attackTarget = wizard.CurrentBasePosition + new Vector2(localPosition.x, localPosition.y) - new Vector2(wizard.transform.position.x, wizard.transform.position.y);

	}

	private AttackTrigger.TriggerType triggerType;
	private Constants.Shake shakeType;
	private Constants.CriticalFxType criticalFxType;

	public AttackTrigger.TriggerType TriggerType
	{
		get { return triggerType; }
		set { triggerType = value; }
	}

	public Constants.Shake ShakeType
	{
		get { return shakeType; }
		set { shakeType = value; }
	}

	public Constants.CriticalFxType CriticalFxType
	{
		get { return criticalFxType; }
		set { criticalFxType = value; }
	}

	public void PlayImpactEffect(int showDamageAtEnd = 0)
	{
	}

	public void DefaultSpeedUpAnimation()
	{
	}

	public void DoubleSpeedUpAnimation()
	{
	}

	public void TrippleSpeedUpAnimation()
	{
	}
}

/*
 * Implements a timed buff that the wizard on this GameObject casts on itself. StartAttack first
 * checks that the caster is in the array passed in, that it is attack-ready and that no buff is
 * already running. It then marks the attack active and either fires an animator trigger or calls
 * ExecuteAttack straight away. ExecuteAttack spawns the buff effect through EffectManager and
 * starts a Timer whose timeout calls EndAttack. attackActive blocks a second start while a buff
 * runs, and isExecuted makes the end animation and cooldown start only once, whether
 * LateExecuteAttack or ActuallyEndAttack runs first.
 */
using UnityEngine;
using System;

public class BuffAttack : MonoBehaviour, IAttack {
	// OWN METHODS
	// ***********
	[SerializeField]
	private string attackId;
	[SerializeField]
	private string attackCode;
	[SerializeField]
	private float attackDuration = 10.0f;
	[SerializeField]
	private GameObject buffEffect;
	private IEffect iEffect; 
	private EffectManager effectManager;
	// IATTACK INTERFACE
	// *****************
	[SerializeField]
	private AttackDamage[] damages;
	private string reactTriggerName;
	private int noOfTurns;
	[SerializeField]
	private string attackTrigger;
	[SerializeField]
	private float cooldownTime;
	/// <summary>
	/// Created in Awake rather than serialized, and its timeout is wired to EndAttack, so each run
	/// started by ExecuteAttack ends the buff after attackDuration seconds.
	/// </summary>
	private Timer buffTimer;
	private Animator animator;
	private Spine.Bone startBone;
	public string startBoneName = string.Empty;
	WizardController wizard;
	/// <summary>
	/// Set by StartAttack and cleared by ActuallyEndAttack or when the wizard dies; other code
	/// reads it through IsActive.
	/// </summary>
	[HideInInspector]
	public bool attackActive;
	public float attackRadius;
	private SoundEffect soundEffect;
	public AudioClip effectStart;
	public AudioClip effectLoop;
	public AudioClip effectEnd;
	public AudioClip[] voEffects;
	private WizardController.Team triggerTeam;
	private AttackType attackType;
	/// <summary>
	/// Reset to false by StartAttack and set once the end animation and cooldown have been started,
	/// so LateExecuteAttack and ActuallyEndAttack never both start them.
	/// </summary>
	private bool isExecuted;

	#region IAttack implementation

	public int GestureType {get;set;}

	public string ReactTriggerName
	{
		// The getter always returns the fixed trigger name; the value given to the setter is
		// stored but not read here.
		get { return "ReactMajor"; }
		set { reactTriggerName = value; }
	}

	public int AttackCycles { get; set; }

	public int CurrentAttackCycle { get; set; }

	public int TriggerAtHealh { get; set; }

	public int NoOfTurns
	{
		get { return noOfTurns; }
		set { noOfTurns = value; }
	}

	public float buffTimerProgress { get { return buffTimer.NormalizedTime; } }
	public bool IsActive { get { return attackActive; } }
	public WizardController.Team TriggerTeam {
		get {return triggerTeam;}
		set {triggerTeam = value;}
	}

	public bool LateExecute { get { return false; } set { } }

	#endregion

	void Update() {
		// Checked every frame, so a buff on a dead wizard ends at once instead of waiting for the
		// timer.
		if(wizard.IsDead && attackActive) {
			EndAttack();
			attackActive = false;
		}
		if(iEffect != null) {
			// Only sprite effects are re-sorted, and every frame, so the effect stays five sorting
			// steps above the wizard's renderer even if that renderer's order changes.
			SpriteEffect spriteEffect = iEffect as SpriteEffect;
			if(spriteEffect != null) {
				spriteEffect.layerName = "Characters";
				spriteEffect.sortingOrder = (GetComponent<Renderer>().sortingOrder + 5);
			}
		}
	}

  
	void Awake() {
		wizard = GetComponent<WizardController>();
		buffTimer = gameObject.AddComponent<Timer>();
		buffTimer.OnTimeout += EndAttack;
		animator = GetComponent<Animator>();
		soundEffect = GetComponent<SoundEffect>();
		effectManager = GetComponent<EffectManager>();
		// The bone is looked up once; if no bone has that name, startBone stays null and
		// ExecuteAttack falls back to the wizard's position.
		if(!string.IsNullOrEmpty(startBoneName)) {
			startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);
		}
	}
	
	#region IAttack implementation
	public AttackType AttackType {
		get { return AttackType.Self;}
		set {attackType = value;}
	}

	public float EffectRadius { get { return 0; } set { } }

	public string AttackId {
		get { return attackId; }
		set { attackId = value; }
	}
	public string AttackCode { get { return attackCode; } }
	public void StartAttack(WizardController[] opponents) {
		WizardController teammate = Array.Find(opponents, delegate(WizardController o) {
			return o.team == wizard.team;
		}	);
		// The attack goes ahead only when this wizard itself appears in the array passed in.
		WizardController target = Array.Find(opponents, delegate(WizardController o) {
			return o == wizard;
		});
		if(attackActive)
			return;

		if(!wizard.AttackReady) {
			return;
		}
		if(target != null) {
			isExecuted = false;
			// The attack with id GenericShield skips the wizard's own Attack call here, and it
			// also skips the cooldown in ActuallyEndAttack.
			if(attackId != "GenericShield")
				wizard.Attack();
			attackActive = true;
			// With no trigger configured, ExecuteAttack runs right away; otherwise this call only
			// fires the trigger.
			if(!string.IsNullOrEmpty(attackTrigger)) {
				animator.SetTrigger(attackTrigger);
			}
			else {
				ExecuteAttack();
			}
			soundEffect.PlaySound(effectStart);
			// A roll below 0.4 plays one random voice clip (0.25 plays one, 0.7 does not); an
			// empty voEffects array never plays one.
			float playChoice = UnityEngine.Random.Range(0f, 1f);
			if(playChoice < 0.4f && voEffects.Length > 0) {
				soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
			}
		}
	}
	/// <summary>
	/// Called by EndAttack, which is both the timer's timeout handler and the death check in
	/// Update; once the attack is inactive, further calls do nothing.
	/// </summary>
	private void ActuallyEndAttack(bool breakShield) {
		if(!attackActive)
			return;
		// Falls back to Waiting when the wizard's attack is not ready yet.
		WizardController.IdleState.State idleState = wizard.AttackReady ? WizardController.IdleState.State.AttackReady : WizardController.IdleState.State.Waiting;
		wizard.SetIdleState(idleState, true, 0.005f);
		attackActive = false;
		// The end trigger and cooldown run here only when LateExecuteAttack has not already
		// started them.
		if(!isExecuted) {
			if(!string.IsNullOrEmpty(attackTrigger)) {
				animator.SetTrigger("AttackEnd");
			}
			if(attackId != "GenericShield")
				wizard.StartTurnTimer(cooldownTime, this, true, WizardController.IdleState.State.Waiting);
			isExecuted = true;
		}
		soundEffect.PlaySound(effectEnd);
	}
	public void EndAttack() {
		ActuallyEndAttack(false);
	}
	/// <summary>
	/// Does nothing unless StartAttack has already activated the attack.
	/// </summary>
	public void ExecuteAttack() {
		if(!attackActive)
			return;
		if(effectManager != null && buffEffect != null) {
			if (effectManager != null && buffEffect != null) {
				iEffect = effectManager.AddEffect(buffEffect);
			}
			// The effect starts at the wizard's position when no bone name is set or the bone was
			// not found; otherwise it starts at the bone's skeleton coordinates converted to world
			// space.
			if(string.IsNullOrEmpty(startBoneName)) {
				iEffect.StartPos = transform.position;
			} else if(startBone != null) {
                iEffect.StartPos = transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));
            } else {
				iEffect.StartPos = transform.position;
			}
			iEffect.Wizard = wizard;
			iEffect.Duration = attackDuration;
			iEffect.StartEffect();
		}
		// The timer starts even when no effect was spawned, so the buff still ends through
		// EndAttack after attackDuration seconds.
		buffTimer.StartTimer(attackDuration);
	}
	public void LateExecuteAttack() {
		if(!attackActive)
			return;
		if(!isExecuted) {
			isExecuted = true;
			if(!string.IsNullOrEmpty(attackTrigger)) {
				animator.SetTrigger("AttackEnd");
			}
			// Unlike ActuallyEndAttack, this path returns the wizard to ShieldIdle and also
			// registers a cooldown damage and a turn entry that last attackDuration.
			wizard.StartTurnTimer(cooldownTime, this, true, WizardController.IdleState.State.ShieldIdle);
			wizard.damageHandler.StartDamage(AttackDamage.DamageType.Cooldown, attackDuration, wizard, this, false);
			wizard.AddTurn(wizard, AttackDamage.DamageType.Cooldown, attackDuration, noOfTurns);
		}
	}
	public void AttackNext() {	}

	public void AttackAtPosition(Vector2 position) {
	}

	public void PlayImpactEffect() {
	}

	public float AttackDuration {
		get {
			return attackDuration;
		}
		set {
			attackDuration = value;
		}
	}

	public AttackDamage[] Damages {
		get {
			return damages;
		}
		set {
			damages = value;
		}
	}

	public float CooldownTime {
		get {
			return cooldownTime;
		}
		set {
			cooldownTime = value;
            Debug.Log("shield cool down = " + attackCode + " = " + cooldownTime);
		}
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

	#endregion
}

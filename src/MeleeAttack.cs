/*
 * Runs one character's melee attack from start to return. StartAttack filters the targets, stores
 * them as a queue and calls AttackNext. AttackNext takes the next living opponent, works out the
 * hit point, and starts StartAttackCoroutine to move next to it, using BezierMovement in the old
 * system or a DOTween sequence in the new one; ExecuteAttack then fires the execute animation.
 * PlayImpactEffect and DoDamage apply hits and damage. When the queue is empty, EndAttack moves
 * the character back and OnAttackEnd tidies up and applies buffs. The attackActive flag is shared
 * by all of these: every sequence kills itself once it turns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;

public partial class MeleeAttack : MonoBehaviour, IAttack {

	#region IAttack implementation
	public int GestureType { get; set; }
	[SerializeField]
	private string attackId;
	[SerializeField]
	private string attackCode;

	public string AttackId
	{
        get { return attackId; }
        set { attackId = value; }
	}

	public string AttackCode
	{
		get { return attackCode; }
	}

	/// <summary>
	/// Animator triggers: startTriggerName is set when StartAttack begins, and executeTriggerName
	/// is set in ExecuteAttack once the character reaches its target.
	/// </summary>
	public string startTriggerName;
	public string executeTriggerName;
	/// <summary>
	/// Travel speeds are in units per second. The new system computes each dash duration as
	/// distance / velocity. The speed-up methods overwrite these values, starting from the defaults
	/// Awake captures.
	/// </summary>
	public float velocity;
	public float jumpHeight;
	public float returnVelocity;
	public float returnHeight;
	/// <summary>
	/// When enabled, EndAttack mirrors the x scale so the character faces its base while returning.
	/// </summary>
	public bool isReturnRotationEnabled = true;
	/// <summary>
	/// In the new system this skips all travel, so the character only waits through fixed intervals
	/// before executing and returning.
	/// </summary>
	public bool isJakeCharacter;
	/// <summary>
	/// startMovementDelay is waited only before the first target is approached. endMovementDelay is
	/// waited after ReturnBase and before EndAttack.
	/// </summary>
	public float startMovementDelay;
	public float endMovementDelay;
	public float cooldownTime;
	/// <summary>
	/// Spine bone on the opponent that AttackNext uses to place attackTarget, and so the impact
	/// effect.
	/// </summary>
	public string targetBoneName;
	public string reactTriggerName;
	public string ReactTriggerName {
		get {
			return reactTriggerName;
		}
		set {
			reactTriggerName = value;
		}
	}
	/// <summary>
	/// Distance short of the opponent's base where the attacker stops. Example: attacker at (0,0),
	/// opponent at (5,0), so dir is (1,0) and the stop x is 5 - 1 * 1.2 = 3.8; with a back attack
	/// the sign flips and the stop x is 6.2, behind the opponent.
	/// </summary>
	public float meleeOffset = 1.2f;
	public int totalWizardCount;
	private int noOfTurns;
	public GameObject impactEffectPrefab;
	private GameObject tapToBlockEffectPrefab;
	private EffectManager effectManager = null;
	/// <summary>
	/// Target count fixed in StartAttack. Damage and artifact bonuses are divided by it, and
	/// AttackNext compares the remaining queue against it.
	/// </summary>
	private int noOfOpponents;
	public int AttackCycles {
		get;
		set;
	}
	public int CurrentAttackCycle {
		get;
		set;
	}
	/// <summary>
	/// Set by DoDamage when matching damage types appear, then consumed and cleared by OnAttackEnd
	/// through ComboAttacksOnDamageEnd.
	/// </summary>
	private bool isSapHealth;
	private bool isAttackBuff;
	private bool isResistance;
	public AttackDamage[] damages;
	public int TriggerAtHealh {
		get;
		set;
	}
	public int NoOfTurns {
		get {
			return noOfTurns;
		}
		set {
			noOfTurns = value;
		}
	}
	private Animator animator;
	/// <summary>
	/// True from StartAttack until OnAttackEnd or the wizard's death. Most entry points return
	/// early without it, and running sequences kill themselves when it goes false.
	/// </summary>
	private bool attackActive;
	/// <summary>
	/// True only while the first target is being approached. It selects the initial delay, the full
	/// arc or dash with effects, and the tap-to-block prompt.
	/// </summary>
	private bool isFirstEnemy;
	private WizardController wizard;
	private WizardController opponent = null;
	/// <summary>
	/// opponents is the queue of targets not yet attacked, shrunk by AttackNext. wizardsBehaviour
	/// keeps the full list chosen in StartAttack, for debuffs and for finding tap-to-block prompts.
	/// </summary>
	private WizardController[] opponents = new WizardController[0];
	private WizardController[] wizardsBehaviour = new WizardController[0];
	/// <summary>
	/// World point where PlayImpactEffect spawns its hit effect, set by AttackNext for each target.
	/// </summary>
	private Vector2 attackTarget;
	[SerializeField] private AttackType attackType;
	[SerializeField] private bool isTeleportEnabled;
	[SerializeField] private bool isBackAttackEnabled;
	public GameObject teleportEffectPrefab;
	public Vector2 teleportEffectOffset = Vector2.zero;
	private List<LineRenderer>lineRenderers;
	private List<GameObject> enemyCircles;
	private WizardController.Team triggerTeam;
	public WizardController.Team TriggerTeam
	{
		get 
		{ 
			return triggerTeam; 
		}
		set 
		{ 
			triggerTeam = value; 
		}
	}
	
	/// <summary>
	/// Always reports false, and assignments are ignored.
	/// </summary>
	public bool LateExecute
	{
		get 
		{ 
			return false; 
		}
		set { }
	}
	
	private AttackTrigger.TriggerType triggerType;
	private SoundEffect soundEffect;
	public AudioClip effectStart;
	public AudioClip effectLoop;
	public AudioClip effectEnd;
	public AudioClip effectMeleeStart;
	public AudioClip[] voEffects;
	/// <summary>
	/// Set by each PlayImpactEffect call. When true, damage is held back until AttackNext moves to
	/// the next target or ends the attack.
	/// </summary>
	private bool showDamageOnEnd = false;
	/// <summary>
	/// Drives old-system movement. Update mirrors attackActive into its isRunning flag, and
	/// EndAttack replaces it for the return trip.
	/// </summary>
	private BezierMovement bezierMovement = new BezierMovement();
	/// <summary>
	/// Base scale copied from wizard.startScale in StartAttack; facing is rebuilt from it and
	/// OnAttackEnd restores it.
	/// </summary>
	private Vector3 wizardScale;
	/// <summary>
	/// Always reports 5, and assignments are ignored.
	/// </summary>
	public float AttackDuration
	{
		get 
		{ 
			return 5; 
		}
		set { }
	}
	
	public AttackType AttackType
	{
		get 
		{ 
			return attackType; 
		}
		set 
		{ 
			attackType = value; 
		}
	}
	
	public  AttackDamage[] Damages
	{
		get 
		{ 
			return damages; 
		}
		set 
		{ 
			damages = value; 
		}
	}
	public float CooldownTime
	{
		get 
		{ 
			return cooldownTime; 
		}
		set 
		{ 
			cooldownTime = value; 
		}
	}
	public AttackTrigger.TriggerType TriggerType
	{
		get 
		{ 
			return triggerType; 
		}
		set 
		{ 
			triggerType = value; 
		}
	}
	

	#endregion

	#region Melee system
	[Header ("Melee System")]
	public bool isNewMeleeSystem;
	/// <summary>
	/// With a non-zero jumpHeight on the first target, the character leaps straight up, snaps
	/// across and drops onto the target, instead of following an arc.
	/// </summary>
	public bool isOutOfScreenAttack;
	/// <summary>
	/// Times in seconds for the new system's sequences. movementStartTime is waited before the
	/// first move, movementTime is the travel time of jumps and arcs, movementEndTime is waited
	/// after MovementEnd, and dashStartTime is waited before the return.
	/// </summary>
	public float movementStartTime;
	public float movementTime;
	public float movementEndTime;
	public float dashStartTime;
	/// <summary>
	/// Also shapes the return: Linear gives two legs totalling one base time, and any other ease
	/// gives a stretched dash plus an OutBack landing.
	/// </summary>
	public Ease dashEase = Ease.InQuart;

	#endregion
	#region Shake

	[Header ("Shake System")]
	private Constants.Shake shakeType;
	public Constants.Shake ShakeType
	{
		get
		{
			return shakeType;
		}
		set
		{
			shakeType = value;
		}
	}
	#endregion
	#region VFX
	private TrailRenderer trailRenderer;
	[Header ("VFX")]
	public GameObject[] hitEffects;
	public GameObject landingDustEffect;
	public Vector2 landingDustEffectOffset = Vector2.zero;
	public GameObject slashStartEffect;
	public Vector2 slashStartEffectOffset = Vector2.zero;
	public GameObject slashTrailEffect;
	public Vector2 slashTrailEffectOffset = Vector2.zero;
	public GameObject slashDustEffect;
	public GameObject dashStartDustEffect;
	public GameObject dashLoopDustEffect;
	public GameObject[] dashMoveDustEffects;
	public GameObject dashEndDustEffect;
	public GameObject otherEffectOnBone;
	public string otherEffectBoneName = string.Empty;
	public AudioClip criticalFxTypeAudio;
	public Constants.CriticalFxType criticalFxType = Constants.CriticalFxType.None;
	public Constants.CriticalFxType CriticalFxType
	{
		get
		{
			return criticalFxType;
		}
		set
		{
			criticalFxType = value;
		}
	}
	#endregion
	/// <summary>
	/// Inspector values saved in Awake, so each speed-up method scales from these and repeated
	/// calls do not compound.
	/// </summary>
	private float defaultVelocity;
	private float defaultReturnVelocity;
	private float defaultJumpHeight;
	/// <summary>
	/// Next entry of hitEffects to use; it wraps to 0 after the last entry.
	/// </summary>
	private int hitEffectsIndex;
	private Material lineMaterial = null;
	/// <summary>
	/// Caches the sibling components, loads shared resources and pre-registers effects; every later
	/// method relies on these fields.
	/// </summary>
	private void Awake()
	{
		animator = GetComponent<Animator>();
		wizard = GetComponent<WizardController>();
		soundEffect = GetComponent<SoundEffect> ();
		effectManager = GetComponent<EffectManager>();
		lineRenderers = new List<LineRenderer> ();
		enemyCircles = new List<GameObject> ();
		if(lineMaterial == null)
		{
			lineMaterial = Resources.Load<Material>("Materials/BeamLineMaterial");
		}
		
		if(tapToBlockEffectPrefab == null)
		{
			tapToBlockEffectPrefab = Resources.Load("Prefabs/GamePlay/TapToBlock") as GameObject;
		}

		// Needs effectManager, which is assigned above.
		RegisterEffects ();

		defaultVelocity = velocity;
		defaultReturnVelocity = returnVelocity;
		defaultJumpHeight = jumpHeight;
	}

	#region IAttack implementation
	public void AttackAtPosition (Vector2 position)
	{
		
	}
	#endregion

	/// <summary>
	/// Moves the attacker to the current opponent, then calls ExecuteAttack when the movement
	/// completes. Only the first target waits the delay; later targets start at once.
	/// </summary>
	private IEnumerator StartAttackCoroutine(float delay)
	{
		if(isFirstEnemy)
		{
			yield return new WaitForSeconds(delay);
		}

		Vector2 dir = opponent.CurrentBasePosition - wizard.CurrentBasePosition;
		dir.Normalize();
		// attackDir is -1 for back attacks, so the stop point lands on the far side of the
		// opponent.
		int attackDir = !isBackAttackEnabled ? 1 : -1;
		Vector3 attackPosition = new Vector2(opponent.CurrentBasePosition.x - dir.x * meleeOffset * attackDir, opponent.CurrentBasePosition.y);
		Shield shield = opponent.GetComponent<Shield>();
		// An active shield keeps the attacker at its radius, shifted 0.8 further back. Example:
		// opponent at (5,0), attacker at (0,0), radius 2 gives (-1,0) * 2 + (5,0) - (0.8,0) =
		// (2.2,0).
		if (shield != null && shield.attackActive && !isBackAttackEnabled)
		{
			Vector2 attackDirNormalized = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
			attackPosition = attackDirNormalized * shield.attackRadius 
				+ opponent.CurrentBasePosition - new Vector2 (0.8f * Mathf.Sign(dir.x), 0);
		}
		// Old system: a projectile arc with ExecuteAttack as its completion callback, stepped by a
		// coroutine every 0.01 s.
		if (!isNewMeleeSystem)
		{
			bezierMovement.MoveObjectInProjectileMotion(wizard.transform, string.Empty, attackPosition, ExecuteAttack, 
					velocity, jumpHeight);
			StartCoroutine(bezierMovement.UpdateWithFrameRate(0.01f));
            // Tap to block for first enemy
            if (Utility.IsTapToBlockEnabled() && isFirstEnemy && wizard != null && wizard.team == WizardController.Team.Right)
            {
                // HalfMovementDoneCallBack removes itself after its first call, so the prompt
                // appears only once per approach.
                bezierMovement.halfDoneCallBack += HalfMovementDoneCallBack;
            }
		}
		else if (jumpHeight != 0 && isFirstEnemy)
		{
			// New-system jump, used only for the first target when jumpHeight is non-zero.
			Sequence mySequence = DOTween.Sequence();
			mySequence.OnStart(() =>
				{
				});
			// DOTween's Kill does not run OnComplete, so a cancelled attack never reaches
			// ExecuteAttack.
			mySequence.OnUpdate(() =>
					{
						if (attackActive == false && mySequence.IsActive())
							mySequence.Kill();
					});
			mySequence.OnKill(() =>
					{
						mySequence = null;
					});
			mySequence.OnComplete(() =>
				{
					ExecuteAttack();
				});
			mySequence.AppendInterval(movementStartTime);
			if (isOutOfScreenAttack)
			{
				// The stretch lasts two half-length loops, so the next Append starts only after
				// the full movementTime; the rise ends halfway, and the character holds at the top
				// for the second half.
				mySequence.Append(wizard.transform.DOScaleY(wizard.transform.localScale.y * 1.25f, movementTime * 0.5f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
				mySequence.Join(wizard.transform.DOLocalMoveY(wizard.transform.position.y + jumpHeight, movementTime * 0.5f).SetEase(Ease.Linear).OnStart(() =>
				{
					soundEffect.PlaySound(effectMeleeStart);
					// The tap-to-block check runs when the travel starts.
					StartCoroutine(CheckForTapToBlockEnumerator(movementTime));
					if (trailRenderer != null)
					{
						trailRenderer.Clear();
						trailRenderer.enabled = true;
					}
				}).OnComplete(() =>
				{
					if (trailRenderer != null)
					{
						trailRenderer.Clear();
						trailRenderer.enabled = false;
					}
				}));
				// A zero-length tween, so the character snaps horizontally before dropping.
				mySequence.Append(wizard.transform.DOLocalMoveX(attackPosition.x, 0));
				mySequence.Append(wizard.transform.DOLocalMoveY(attackPosition.y, movementTime * 0.5f).SetEase(Ease.Linear).OnStart(() =>
				{
					if (trailRenderer != null)
					{
						trailRenderer.Clear();
						trailRenderer.enabled = true;
					}
				}).OnComplete(() =>
				{
					if (trailRenderer != null)
					{
						trailRenderer.Clear();
						trailRenderer.enabled = false;
					}
				}));
			}
			else
			{
				// Arc-shaped travel over movementTime, joined with a horizontal stretch that yoyos
				// back to the original width.
				mySequence.Append(new Bezier(wizard.transform, attackPosition, jumpHeight, movementTime, wizard.team).Start().OnStart(() =>
				{
					soundEffect.PlaySound(effectMeleeStart);
					StartCoroutine(CheckForTapToBlockEnumerator(movementTime));
				}).OnComplete(() => 
				{
				}));
				mySequence.Join(wizard.transform.DOScaleX(wizard.transform.localScale.x * 1.25f, movementTime * 0.5f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
			}

			// MovementEnd fires once travel ends, and movementEndTime is then waited before
			// OnComplete calls ExecuteAttack.
			mySequence.AppendCallback (() => {
				animator.SetTrigger("MovementEnd");
			});
			mySequence.AppendInterval(movementEndTime);
			mySequence.Play();
		}
		else
		{
			// Dash path, used for every target after the first, and for the first target when
			// jumpHeight is 0.
			Sequence mySequence = DOTween.Sequence();
			mySequence.OnStart(() =>
				{
				});
			mySequence.OnUpdate(() =>
					{
						if (attackActive == false && mySequence.IsActive()) 
						{
							mySequence.Kill ();
						}
					});
			mySequence.OnKill(() =>
					{
						mySequence = null;
					});

			mySequence.OnComplete(() =>
				{
					ExecuteAttack();
				});
			// Jake characters do not move. The first target waits movementStartTime +
			// movementTime, a later target waits 1.333 s only when it is in its base, and
			// otherwise no interval is appended.
			if (isJakeCharacter)
			{
				if (isFirstEnemy)
				{
					mySequence.AppendInterval(movementStartTime + movementTime);
				}
				else
				{
					if (opponent.InBase)
					{
						mySequence.AppendInterval(1.333f);
					}
				}
			}
			else
			{
				// Dash duration from distance. Example: 6 units at velocity 12 takes 0.5 s.
				float time = Vector3.Distance(wizard.transform.localPosition, (Vector2)attackPosition) / velocity;
				// Angle along which the dust effects are oriented.
				float angle = Utility.GetAngle(wizard.CurrentBasePosition, attackPosition);
				if (isFirstEnemy)
				{
					mySequence.AppendInterval(movementStartTime);
					mySequence.Append(wizard.transform.DOLocalMove(attackPosition, time * 1).SetDelay(0)
						.SetEase(dashEase)
						.OnStart(()=>
							{
								soundEffect.PlaySound(effectMeleeStart);
								StartCoroutine(CheckForTapToBlockEnumerator(time));
								if (trailRenderer != null)
								{
									trailRenderer.Clear();
									trailRenderer.enabled = true;
								}
								if (dashStartDustEffect != null)
								{
									IEffect dustEffect = effectManager.AddEffect(dashStartDustEffect);
									dustEffect.StartPos = wizard.CurrentBasePosition;
									dustEffect.StartAngle = angle;
									dustEffect.Wizard = wizard;
									dustEffect.StartEffect();
								}
								if (dashLoopDustEffect != null)
								{
									IEffect dustEffect = effectManager.AddEffect(dashLoopDustEffect);
									dustEffect.StartPos = wizard.CurrentBasePosition;
									dustEffect.StartAngle = angle;
									dustEffect.Wizard = wizard;
									dustEffect.Duration = time * 1;
									dustEffect.StartEffect();
									// The loop dust must be an AnimatorEffect or a ParticleEffect
									// for this cast to yield a transform. Reparenting it makes it
									// follow the dashing character.
									Transform effectTransform = dustEffect is AnimatorEffect ? (dustEffect as AnimatorEffect).transform : (dustEffect as ParticleEffect).transform;
									effectTransform.SetParent(transform, true);
								}
								PlayTeleportEffect(true);
							})
						.OnComplete(()=>
							{
								if (trailRenderer != null)
								{
									trailRenderer.Clear();
									trailRenderer.enabled = false;
								}
								if (dashEndDustEffect != null)
								{
									IEffect dustEffect = effectManager.AddEffect(dashEndDustEffect);
									dustEffect.StartPos = wizard.transform.localPosition;
									dustEffect.StartAngle = angle;
									dustEffect.Wizard = wizard;
									dustEffect.StartEffect();
								}
							}));
					// Eased dashes stretch the width to 1.5x over the first 75% and back over the
					// last 25%. Example: time 0.4 gives 0.3 s out, then 0.1 s back starting at 0.3
					// s.
					if (dashEase != Ease.Linear)
					{
						mySequence.Join(wizard.transform.DOScaleX(wizard.transform.localScale.x * 1.5f, time * 0.75f).SetDelay(0).SetEase(dashEase));
						mySequence.Join(wizard.transform.DOScaleX(wizard.transform.localScale.x * 1.0f, time * 0.25f)
							.SetDelay(time * 0.75f).SetEase(dashEase));
					}
					mySequence.AppendCallback (() => {
						animator.SetTrigger("MovementEnd");
					});
					mySequence.AppendInterval(movementEndTime);
				}
				else
				{
					// Later targets get a bare dash with the teleport effect, with no MovementEnd
					// trigger and no end interval.
					mySequence.Append(wizard.transform.DOLocalMove(attackPosition, time * 1).SetDelay(0)
						.SetEase(dashEase)
						.OnStart(()=>
							{
								PlayTeleportEffect(true);
							}));
				}
			}
			mySequence.Play();
		}

		// Cleared as soon as the sequence is built, not when it finishes, so the next AttackNext
		// already treats its target as a later one.
		if (isFirstEnemy)
		{
			isFirstEnemy = false;
		}
	}

	/// <summary>
	/// Shows a tap-to-block prompt over the opponent's ImpactHeadFx bone if the opponent is in its
	/// base, marks its block as available and records the prompt on the opponent. It then schedules
	/// removal after 2 s. blockOpponent is captured so the delayed cleanup still targets this
	/// opponent after a multi attack moves on.
	/// </summary>
	private void HalfMovementDoneCallBack()
	{
        GameObject varObject = null;
        WizardController blockOpponent = opponent;
		// Remains (0,0) when the opponent has no SkeletonAnimator or no such bone.
		Vector2 screenPos = Vector2.zero;
		if (opponent != null && opponent.InBase)
		{
            opponent.damageHandler.isBlockAvailable = true;	
			if (opponent.GetComponent<SkeletonAnimator> () != null) 
			{
				Bone bone = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone ("ImpactHeadFx");
				if (bone != null) 
				{
					Vector3 pos = opponent.transform.TransformPoint (new Vector3 (bone.WorldX, bone.WorldY, 0));
					screenPos = new Vector2(pos.x, pos.y);
				}
			}
			varObject = GameObject.Instantiate (tapToBlockEffectPrefab);
            wizard.arenaManager.BlockReady();
			varObject.transform.position = screenPos;
			opponent.tapToBlockGos.Add (varObject);
			var tapToBlock = varObject.transform.GetComponent<TapToBlock> ();
			tapToBlock.StartCoroutine (tapToBlock.ShowTutorial(wizard, opponent));
			tapToBlock.OnRemove += RemoveTapToBlock;
		}
        bezierMovement.halfDoneCallBack -= HalfMovementDoneCallBack;
        StartCoroutine(DestroyTapToBlock(() =>
        {
            // Skipped when RemoveTapToBlock has already taken the prompt off the list.
            if (blockOpponent.tapToBlockGos.Contains(varObject))
            {
                wizard.arenaManager.StopTapToBlockTutorial();
                blockOpponent.tapToBlockGos.Remove(varObject);
                Destroy(varObject);
                varObject = null;
            }
        }));
	}

	/// <summary>
	/// Handler for a prompt's OnRemove event. It unsubscribes first so the same prompt cannot run
	/// this twice.
	/// </summary>
	public void RemoveTapToBlock(GameObject varObject)
    {
		varObject.transform.GetComponent<TapToBlock>().OnRemove -= RemoveTapToBlock;
        // The tap may come after a multi attack has moved on, so the target holding this prompt
        // is looked up among the attack's targets rather than taken from opponent.
        WizardController blockOpponent = Array.Find(wizardsBehaviour, w => w != null && w.tapToBlockGos.Contains(varObject));
        if (blockOpponent != null) 
        {
            wizard.arenaManager.StopTapToBlockTutorial();
            blockOpponent.tapToBlockGos.Remove (varObject);
			Destroy (varObject);
			varObject = null;
		}
	}

	/// <summary>
	/// Waits a fixed 2 s, then runs the callback if one was given.
	/// </summary>
	private IEnumerator DestroyTapToBlock(Action callBack)
	{
		yield return new WaitForSeconds(2.0f);
		if(callBack != null)
		{
			callBack ();
		}
	}

	/// <summary>
	/// Final step after the return movement. It restores the base scale, reveals a teleported
	/// character, ends reactions and the attack, and starts the favourite-attack cooldown.
	/// </summary>
	private void OnAttackEnd()
	{
        transform.localScale = wizardScale;
		PlayTeleportEffect (false);
		if (!isNewMeleeSystem)
		{
			animator.SetTrigger ("AttackEnd");
		}
		wizard.ReactEnd();
		attackActive = false;
		// Hitting more than one opponent shows the maximum-effect hint.
		if (noOfOpponents > 1)
		{
			wizard.arenaManager.strategyHintHandler.ShowStrategyHelp (wizard, StrategyHintHandler.StrategyHintType.MaximumEffect);
		}
		wizard.EndAttack ();
		wizard.GetComponent<DamageHandler> ().EndFavoriteAttack (cooldownTime);
		totalWizardCount = 0;
		// Heals and buffs are applied once per attack, after every hit, and the flags are cleared
		// so the next attack starts fresh.
		if (isSapHealth || isAttackBuff || isResistance) 
		{
			ComboAttacksOnDamageEnd ();
			isSapHealth = false;
			isAttackBuff = false;
			isResistance = false;
		}
		// Applies the wizard's first Heal turn for this turn, but only while currentTurn is below
		// a positive maxTurns.
		if (wizard != null && wizard.doHealthIncreaseEveryTurn && wizard.turns != null) 
		{
			TurnObject attack = Array.Find<TurnObject>(wizard.turns.ToArray (), t => t.damageType == AttackDamage.DamageType.Heal);
			if (attack != null && attack.maxTurns > 0 && attack.currentTurn < attack.maxTurns) 
			{
				string turnId = wizard.GetComponent<DamageHandler> ().StartDamage (attack.damageType, attack.damageValue, wizard, this, false, false);
				wizard.GetComponent<DamageHandler> ().EndDamage (turnId);
			}
		}
	}

	private IEnumerator EndAttackCoroutine()
	{
		yield return new WaitForSeconds (endMovementDelay);
		EndAttack ();
	}

	#region IAttack Implementation
	/// <summary>
	/// Starts the trip back to base. The attackActive guard makes extra calls harmless, and
	/// OnAttackEnd later clears it.
	/// </summary>
	public void EndAttack()
	{
		if (!attackActive) 
		{
			return;
		}
        // Paired with the subscription at the end of StartAttack.
        wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
        if (isReturnRotationEnabled)
		{
			// Mirrors the base scale so the character faces home during the return.
			transform.localScale = new Vector3(-wizardScale.x, wizardScale.y, wizardScale.z);
		}
		if(!isNewMeleeSystem)
		{
			// A new instance runs the return with OnAttackEnd as its completion callback.
			bezierMovement = new BezierMovement();
			bezierMovement.MoveObjectInProjectileMotion(wizard.transform, 
				string.Empty, 
				wizard.CurrentBasePosition, 
				OnAttackEnd, 
				returnVelocity, 
				returnHeight);
			StartCoroutine(bezierMovement.UpdateWithFrameRate(0.01f));

		}
		else
		{
			Sequence mySequence = DOTween.Sequence();
			mySequence.OnStart(() =>
				{
					wizard.SetIdleState(WizardController.IdleState.State.Waiting, true, 0.25f);
				});
			mySequence.OnUpdate(() =>
					{
						if (attackActive == false && mySequence.IsActive()) 
						{
							mySequence.Kill ();
						}
					});
			mySequence.OnKill(() =>
					{
						mySequence = null;
					});
			mySequence.OnComplete(() =>
				{
					OnAttackEnd ();
				});
			// Jake characters do not move back. They wait dashStartTime and play AttackEnd before
			// OnAttackEnd runs.
			if (isJakeCharacter)
			{
				mySequence.AppendInterval(dashStartTime);
				mySequence.AppendCallback (() => {
					animator.SetTrigger("AttackEnd");
				});
			}
			else
			{
				// Needs a current opponent for the dust angle; the duration is distance /
				// returnVelocity.
				float time = Vector3.Distance(wizard.transform.localPosition, wizard.CurrentBasePosition) / returnVelocity;
				float angle = Utility.GetAngle(opponent.CurrentBasePosition, wizard.CurrentBasePosition);
				// The first leg stops 75% of the way home. Example: position x 4 and base x 0 give
				// a dashPos x of 1.
				Vector2 dashPos = (Vector2)wizard.transform.position * 0.25f + wizard.CurrentBasePosition * 0.75f;
				mySequence.AppendInterval(dashStartTime);
				// A Linear first leg takes 0.75 of the base time, and an eased one takes the full
				// time.
				mySequence.Append(wizard.transform.DOLocalMove(dashPos, time * (dashEase == Ease.Linear ? 0.75f : 1.0f)).SetDelay(0)
				                              		.SetEase(dashEase)
													.OnStart(()=>
														{
															if (trailRenderer != null)
															{
																trailRenderer.Clear();
																trailRenderer.enabled = true;
															}
															if (dashStartDustEffect != null)
															{
																IEffect dustEffect = effectManager.AddEffect(dashStartDustEffect);
																dustEffect.StartPos = (Vector2)wizard.transform.localPosition;
																dustEffect.StartAngle = angle;
																dustEffect.Wizard = wizard;
																dustEffect.StartEffect();
																// Dust is mirrored to match the character now facing
																// home; this cast requires an AnimatorEffect.
																Transform effectTransform = (dustEffect as AnimatorEffect).transform;
																Vector3 scale = effectTransform.localScale;
																scale.x *= -1;
																effectTransform.localScale = scale;
															}
															PlayTeleportEffect(true);
														})
													.OnComplete(()=>
														{
															if (trailRenderer != null)
															{
																trailRenderer.Clear();
																trailRenderer.enabled = false;
															}
															// Picks one of the move dust effects at random when
															// the first leg ends.
															if (dashMoveDustEffects.Length > 0)
															{
																int index = UnityEngine.Random.Range(0, dashMoveDustEffects.Length);
																IEffect dustEffect = effectManager.AddEffect(dashMoveDustEffects[index]);
																dustEffect.StartPos = (Vector2)wizard.transform.localPosition;
																dustEffect.StartAngle = angle;
																dustEffect.Wizard = wizard;
																dustEffect.StartEffect();
																Transform effectTransform = (dustEffect as AnimatorEffect).transform;
																Vector3 scale = effectTransform.localScale;
																scale.x *= -1;
																effectTransform.localScale = scale;
															}
														}));
				if (dashEase != Ease.Linear)
				{
					mySequence.Join(wizard.transform.DOScaleX(wizard.transform.localScale.x * 1.5f, time * 0.75f).SetDelay(0).SetEase(dashEase));
					mySequence.Join(wizard.transform.DOScaleX(wizard.transform.localScale.x * 1.0f, time * 0.25f).SetDelay(time * 0.75f).SetEase(dashEase));
				}
				// Landing leg: Linear takes 0.25 of the base time, and eased takes 2x with an
				// OutBack overshoot. Example: a base time of 0.8 gives 0.6 s + 0.2 s legs when
				// Linear, and 0.8 s + 1.6 s when eased. AttackEnd fires at the landing's start for
				// eased dashes and at its end for Linear ones.
				mySequence.Append(wizard.transform.DOLocalMove(wizard.CurrentBasePosition, time * (dashEase == Ease.Linear ? 0.25f : 2.0f)).SetDelay(0)
					.SetEase(dashEase == Ease.Linear ? Ease.Linear : Ease.OutBack)
					.OnStart(()=>
						{
							if (dashEase != Ease.Linear)
							{
								animator.SetTrigger ("AttackEnd");
							}
						})
					.OnComplete(()=>
						{
							if (dashEase == Ease.Linear)
							{
								animator.SetTrigger ("AttackEnd");
							}
						}));
				// The squash punch starts 37.5% into the landing leg and lasts 62.5% of it, so
				// both end together; a 0.2 s leg gives a 0.075 s delay and a 0.125 s punch. It
				// runs regardless of time scale.
				mySequence.Join(wizard.transform.DOPunchScale(new Vector2(-0.05f, 0.05f), time * (dashEase == Ease.Linear ? 0.25f : 2.0f) * 0.625f
					, 1, 1.0f).SetUpdate(true).SetDelay (time * (dashEase == Ease.Linear ? 0.25f : 2.0f) * 0.375f).OnStart(()=>
						{
							if ((dashEase != Ease.Linear) && dashEndDustEffect != null)
							{
								IEffect dustEffect = effectManager.AddEffect(dashEndDustEffect);
								dustEffect.StartPos = (Vector2)wizard.transform.localPosition;
								dustEffect.StartAngle = angle;
								dustEffect.Wizard = wizard;
								dustEffect.StartEffect();
								Transform effectTransform = (dustEffect as AnimatorEffect).transform;
								Vector3 scale = effectTransform.localScale;
								scale.x *= -1;
								effectTransform.localScale = scale;
							}
						})
					.OnComplete(()=>
						{
							if ((dashEase == Ease.Linear) && dashEndDustEffect != null)
							{
								IEffect dustEffect = effectManager.AddEffect(dashEndDustEffect);
								dustEffect.StartPos = (Vector2)wizard.transform.localPosition;
								dustEffect.StartAngle = angle;
								dustEffect.Wizard = wizard;
								dustEffect.StartEffect();
								Transform effectTransform = (dustEffect as AnimatorEffect).transform;
								Vector3 scale = effectTransform.localScale;
								scale.x *= -1;
								effectTransform.localScale = scale;
							}
						}));
			}
			mySequence.Play();
		}
	}
	#endregion

	#region IAttack implementation
	/// <summary>
	/// Called when the approach completes. It faces the character toward the target, draws it above
	/// the opponent, plays sounds and fires the execute animation.
	/// </summary>
	public void ExecuteAttack ()
	{
		if (!attackActive) 
		{
			return;
		}
		// Left-team attacks remove their oldest beam line on each hit.
		if (wizard.team == WizardController.Team.Left && lineRenderers.Count > 0)
		{
			LineRenderer lineRenderer = lineRenderers[0];
			Destroy(lineRenderer.gameObject);
			lineRenderers.RemoveAt(0);
		}
		PlayTeleportEffect (false);
		int attackDir = !isBackAttackEnabled ? 1 : -1;
		transform.localScale = new Vector3 (wizardScale.x * attackDir, wizardScale.y, wizardScale.z);
		if (opponent != null)
		{
			wizard.GetComponent<Renderer>().sortingOrder = opponent.GetComponent<Renderer>().sortingOrder + 1;
		}
		soundEffect.PlaySound (effectStart);
		// About a 40% chance to add a random voice line.
		float rand = UnityEngine.Random.Range (0.0f, 1.0f);
		if (rand < 0.4f) {
			if (voEffects.Length > 0) {
				soundEffect.PlaySound (voEffects [UnityEngine.Random.Range (0, voEffects.Length)]);
			}
		}
		animator.SetTrigger (executeTriggerName);
	}

	/// <summary>
	/// Applies one hit's effects to the current opponent. Direct damage and stuns land now; heal
	/// and buff entries only set flags for OnAttackEnd.
	/// </summary>
	private void DoDamage()
	{
		if (opponent == null)
		{
			return;
		}
		DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
		DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
		attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);

		Array.ForEach<AttackDamage>(damages, damage => 
			{
				float damageValue = damage.damage;
				if (damage.damageType == AttackDamage.DamageType.Damage)
				{
					// Damage is split across the original targets. Example: 90 damage against 3
					// opponents is 30 each, before the attacker's modifiers.
					damageValue = damageValue/(float)noOfOpponents;
					damageValue = attackerDamageHandler.GetTotalDamage(damageValue, opponent);
					string turnId = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, this);
					opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
					opponentDamageHandler.EndDamage(turnId);
				}
	            else if (damage.damageType == (AttackDamage.DamageType.Heal))
	            {
	                isSapHealth = true;
	            }
	            else if(damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster)
	            {
	                isAttackBuff = true;
	            }
	            else if(damage.damageType == AttackDamage.DamageType.Resistance)
	            {
	                isResistance = true;
	            }
				else if(damage.damageType == AttackDamage.DamageType.Stun && opponent != null)
				{
					if (!opponent.IsTreasureChest) 
					{
						string turnId = null;
						if (opponent.GetComponent<Shield>() == null) 
						{
							// No shield available simply apply stun
							turnId = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, false);
						}
						else 
						{
							// Shield is not in defence mode, apply stun
							if (opponent.GetComponent<Shield>().attackActive == false) 
							{
								turnId = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, false);
							}
						}

						// Only a stun the shield did not block records the stun turn and ends
						// the damage turn.
						if (turnId != null)
						{
							opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
							opponentDamageHandler.EndDamage(turnId);  
						}
					}
				}
			});

		// The on-hit artifact bonus is split the same way.
		float artifactDamage = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
		if (artifactDamage > 0)
		{
			artifactDamage = artifactDamage /(float)noOfOpponents;
			string turnId = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamage, wizard);
			opponentDamageHandler.EndDamage(turnId);

		}
		if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack 
			&& criticalFxTypeAudio != null)
		{
			soundEffect.PlaySound(criticalFxTypeAudio);
		}
		else if (effectEnd != null)
		{
			soundEffect.PlaySound (effectEnd);
		}
		// Only a living opponent still in its base reacts; one that has moved away triggers a
		// strategy hint.
		if (!opponent.IsDead && opponent.InBase)
		{
			opponent.React(reactTriggerName);
		}
		if (!opponent.InBase)
		{
			wizard.arenaManager.strategyHintHandler.ShowStrategyHelp (wizard, StrategyHintHandler.StrategyHintType.DontWasteOnMovedOpponent);
		}
	}
	/// <summary>
	/// Applies the heal and buff entries after all hits. Heals go to the attacker. Buffs with turns
	/// go to every original target when negative and to the attacker when positive; a value of
	/// zero, or no turns, is skipped.
	/// </summary>
	private void ComboAttacksOnDamageEnd()
	{
		DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
		Array.ForEach<AttackDamage>(damages, damage => 
			{
				float damageValue = damage.damage;
				if (damage.damageType == (AttackDamage.DamageType.Heal)) 
				{		
					attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, this);
				} 
				else if(damage.damageType == AttackDamage.DamageType.AttackBuffs 
					|| damage.damageType == AttackDamage.DamageType.DamageBooster
					|| damage.damageType == AttackDamage.DamageType.Resistance)
				{
					if (damage.noOfTurns > 0) 
					{
						if (damage.damage < 0)
						{
							foreach (WizardController targetWizard in wizardsBehaviour)
							{
							    DamageHandler opponentDamageHandler = targetWizard.GetComponent<DamageHandler> ();
							    targetWizard.AddTurn(targetWizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
							    string turnId = opponentDamageHandler.StartDamage (damage.damageType, damageValue, targetWizard, this, false, false);
							    opponentDamageHandler.EndDamage (turnId);								
							}
						}
						else if (damage.damage > 0)
						{
							this.wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
							string turnId = attackerDamageHandler.StartDamage (damage.damageType, damageValue, wizard, this, false, false);
							attackerDamageHandler.EndDamage (turnId);
						}
					}
				}
			});
	}
	/// <summary>
	/// Spawns the next hit effect at attackTarget. A showDamageAtEnd of 0 deals damage now, and any
	/// other value defers it to AttackNext.
	/// </summary>
	public void PlayImpactEffect(int showDamageAtEnd = 0)
	{
		if (!attackActive) 
		{
			return;
		}
		if (opponent != null && !opponent.IsDead && opponent.InBase)
		{
			IEffect impactEffect = null;
			if (hitEffects.Length > 0)
			{
				// Cycles through the effects across hits. With 3 entries the order is 0, 1, 2, 0.
				if (hitEffectsIndex < hitEffects.Length)
				{
						impactEffect = effectManager.AddEffect(hitEffects[hitEffectsIndex], shakeType);
						hitEffectsIndex++;
						if (hitEffectsIndex >= hitEffects.Length)
						{
							hitEffectsIndex = 0;
						}
				}
			}
			else if (impactEffectPrefab != null)
			{
					impactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
			}
			soundEffect.PlaySound (effectEnd);
			if (impactEffect != null)
			{
				impactEffect.StartPos = attackTarget;
				impactEffect.Wizard = wizard;
				impactEffect.StartEffect();
			}
		}
		showDamageOnEnd = showDamageAtEnd == 0 ? false : true;
		if (!showDamageOnEnd)
		{
			DoDamage();
		}
	}
	/// <summary>
	/// Advances to the next target, first dropping dead or destroyed opponents from the queue.
	/// </summary>
	public void AttackNext()
	{
		soundEffect.audioSource.Stop ();
		opponents = Array.FindAll<WizardController>(opponents, opp=>opp != null && !opp.IsDead);
		float delay = 0;
		if (opponents.Length == 0) 
		{
			// No targets left: after 1.333 s for Jake characters or at once otherwise, trigger
			// ReturnBase, apply any deferred damage to the last opponent, and schedule EndAttack.
			GameManager.Instance.GetDelayed(isJakeCharacter ? 1.333f : 0, () => 
				{
					animator.SetTrigger ("ReturnBase");
					if (showDamageOnEnd)
					{
						DoDamage();
					}
					StartCoroutine (EndAttackCoroutine());
				});
			return;
		} 
		else if (opponents.Length < noOfOpponents)
		{
			// After the first target is taken off the queue, every later call lands here, so
			// deferred damage goes to the previous opponent before opponent is replaced.
			if (showDamageOnEnd)
			{
				DoDamage();
			}
			animator.SetTrigger("AttackNext");
			delay = 0;
		}
		else
		{
			// Only the first call, with the queue still full, waits startMovementDelay.
			delay = startMovementDelay;
		}
		// Takes the front target and rebuilds the queue without it.
		opponent = opponents [0];	
		opponents = Array.FindAll<WizardController>(opponents, opp=>opp != opponent);
		// The opponent must have a SkeletonAnimator.
		Bone bone = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);
		Shield shield = opponent.GetComponent<Shield>();
		Vector2 dirNormalized = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
		// attackTarget is the bone's offset from the opponent's transform, added to its base
		// position. With no bone it is the base itself, and an active shield moves it toward the
		// attacker by the shield radius.
		if (bone == null)
		{
			if (shield != null && shield.attackActive)
			{
				attackTarget = dirNormalized * shield.attackRadius + opponent.CurrentBasePosition;
			}
			else
			{
				attackTarget = opponent.CurrentBasePosition;
			}
		}
		else
		{
			Vector3 pos = opponent.transform.TransformPoint (new Vector3 (bone.WorldX, bone.WorldY, 0));
			if (shield != null && shield.attackActive)
			{
				attackTarget = opponent.CurrentBasePosition + new Vector2 (pos.x, pos.y) 
				- new Vector2 (opponent.transform.position.x, opponent.transform.position.y) + dirNormalized * shield.attackRadius;
            }
			else
			{
				attackTarget = opponent.CurrentBasePosition + new Vector2 (pos.x, pos.y) - new Vector2 (opponent.transform.position.x, opponent.transform.position.y);
            }
		}
		StartCoroutine(StartAttackCoroutine(delay));
	}
	/// <summary>
	/// Refuses to start with no taunt-filtered targets, while an attack is running, or before the
	/// wizard is ready.
	/// </summary>
	public void StartAttack(WizardController[] opponents)
	{
		opponents = ArenaManager.GetTauntWizards(opponents, wizard);
		if (opponents.Length == 0)
		{
			return;
		}
		if (attackActive)
		{
			return;
		}
		if(!wizard.AttackReady)
		{
			return;
		}
		// Single attacks keep only the first filtered target.
		this.opponents = attackType == global::AttackType.Multi ? opponents : new WizardController[]{opponents [0]};
		wizardScale = wizard.startScale;
        // AttackNext replaces this.opponents with new filtered arrays, so this reference keeps the
        // full target list.
        wizardsBehaviour = this.opponents;
        noOfOpponents = this.opponents.Length;
		// Must be set before AttackNext, since the sequences and ExecuteAttack check it.
		attackActive = true;
		wizard.gui.wizardBarsUI.gameObject.SetActive (false);
		wizard.Attack (true);
		animator.SetTrigger(startTriggerName);
		isFirstEnemy = true;
		AttackNext();
        wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
    }

    /// <summary>
    /// Only the ShieldAndTapToBlock type makes the current opponent block.
    /// </summary>
    private void OnActivateTapToBlock(TapToBlockType type)
    {
        if (type == TapToBlockType.ShieldAndTapToBlock)
        {
            int count = opponents.Length;
            if (opponent != null)
            {
                opponent.Block();
            }
        }
    }

	public void DrawLines(Vector2 startPos, Vector2 endPos, int enemyCircleno)
	{
		LineRenderer lineRenderer = new LineRenderer();
		if (lineRenderer == null)
		{
			lineRenderer = new GameObject("BeamTrail", typeof(LineRenderer)).GetComponent<LineRenderer>();
			lineRenderer.enabled = false;
			lineRenderer.material = lineMaterial;
			lineRenderer.sortingLayerName = "Characters";
			lineRenderer.sortingOrder = -3;
			lineRenderer.SetVertexCount(2);
			lineRenderer.SetWidth(0.4f, 0.4f);
			lineRenderer.useWorldSpace = false;
			SpriteRenderer enemyCircle1Renderer = enemyCircles[enemyCircleno - 1].GetComponent<SpriteRenderer>();
			SpriteRenderer enemyCircle2Renderer = enemyCircles[enemyCircleno].GetComponent<SpriteRenderer>();
			Vector2 dir = startPos - endPos;
			dir.Normalize();
			// Each end is trimmed by a third of its circle's width, so a circle 1.5 wide trims
			// 0.5.
			float offset1 = enemyCircle1Renderer.bounds.size.x / 3;
			float offset2 = enemyCircle2Renderer.bounds.size.x / 3;
			lineRenderer.SetPosition(0, new Vector3(startPos.x - dir.x * offset1, startPos.y - dir.y * offset1, 0));
			lineRenderer.SetPosition(1, new Vector3(endPos.x + dir.x * offset2, endPos.y + dir.y * offset2, 0));
			float distance = Vector2.Distance(startPos, endPos);
			int xy = dir.x > 0 ? -1 : 1;
			lineRenderer.material.mainTextureScale = new Vector2(distance * 4, xy);
		}
		lineRenderer.enabled = true;
		// Kept so ExecuteAttack and DestroyBeamTrail can remove it later.
		lineRenderers.Add (lineRenderer);
	}
	#endregion

	/// <summary>
	/// Pauses old-system movement whenever the attack is inactive. A dead attacker ends the attack,
	/// which also makes running sequences kill themselves.
	/// </summary>
	private void Update()
	{
		if (bezierMovement != null) 
		{
			bezierMovement.isRunning = attackActive;
		}
		if (wizard.IsDead && attackActive)
		{
			animator.SetTrigger ("AttackEnd");
			attackActive = false;
		}
	}

	#region IAttack Implementation
	public float EffectRadius
	{
		get { return 0; }
		set {}
	}
	#endregion
	/// <summary>
	/// Removes the oldest selection circle; an empty list is ignored.
	/// </summary>
	public void RemoveBottomSelectionCircle()
	{
		if (enemyCircles.Count > 0)
		{
			GameObject enemycircle = enemyCircles[0];
			enemyCircles.RemoveAt(0);
			Destroy(enemycircle);
		}
	}
	/// <summary>
	/// Places a green circle at the given wizard's base. The parameter hides the wizard field.
	/// </summary>
	public void AddBottomSelectionCircle(WizardController wizard)
	{
		GameObject go = Instantiate(AttackTrigger.bottomGreenCircle.gameObject);
		go.SetActive(true);
		go.transform.position = wizard.CurrentBasePosition;
		go.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		enemyCircles.Add(go);
	}
	public void DestroyEnemyCircles()
	{
		if (enemyCircles != null)
		{
			foreach(GameObject enemyCircle in enemyCircles)
			{
				Destroy(enemyCircle);
			}
			enemyCircles.Clear();
		}
		enemyCircles.Clear();
	}
	private void DestroyBeamTrail()
	{
		foreach (LineRenderer lineRenderer in lineRenderers)
		{
			if (lineRenderer != null)
			{
				Destroy(lineRenderer.gameObject);
			}
		}
		lineRenderers.Clear();
	}
	public void ResetBeamLines()
	{
		DestroyEnemyCircles();
		DestroyBeamTrail();
	}
	private void OnDestroy()
	{
		DestroyEnemyCircles();
		DestroyBeamTrail();
	}
	/// <summary>
	/// Pre-registers each assigned prefab with the effect manager; hitEffects and
	/// dashMoveDustEffects must be non-null arrays. The trail stays off except during dashes.
	/// </summary>
	private void RegisterEffects()
	{
		if (impactEffectPrefab != null)
		{
			effectManager.RegisterEffect(impactEffectPrefab);
		}
		trailRenderer = GetComponentInChildren<TrailRenderer>();
		if (trailRenderer != null)
		{
			trailRenderer.enabled = false;
		}
		foreach(GameObject hitEffect in hitEffects)
		{
			if (hitEffect != null)
			{
				effectManager.RegisterEffect(hitEffect);
			}
		}
		if (landingDustEffect != null)
		{
			effectManager.RegisterEffect(landingDustEffect);
		}
		if (slashStartEffect != null)
		{
			effectManager.RegisterEffect(slashStartEffect);
		}
		if (slashTrailEffect != null)
		{
			effectManager.RegisterEffect(slashTrailEffect);
		}
		if (slashDustEffect != null)
		{
			effectManager.RegisterEffect(slashDustEffect);
		}
		if (dashStartDustEffect != null)
		{
			effectManager.RegisterEffect(dashStartDustEffect);
		}
		if (dashLoopDustEffect != null)
		{
			effectManager.RegisterEffect(dashLoopDustEffect);
		}
		foreach(GameObject dashMoveDustEffect in dashMoveDustEffects)
		{
			if (dashMoveDustEffect != null)
			{
				effectManager.RegisterEffect(dashMoveDustEffect);
			}
		}
		if (dashEndDustEffect != null)
		{
			effectManager.RegisterEffect(dashEndDustEffect);
		}
		if (otherEffectOnBone != null)
		{
			effectManager.RegisterEffect(otherEffectOnBone);
		}
	}

	/// <summary>
	/// The x offset is mirrored for the Right team. Example: an offset of (0.5, 0) gives +0.5 for
	/// Left and -0.5 for Right.
	/// </summary>
	public void PlayDustEffect()
	{
		if (landingDustEffect != null)
		{
			IEffect effect = effectManager.AddEffect(landingDustEffect);
			effect.StartPos = (Vector2)(transform.position + new Vector3(landingDustEffectOffset.x * (wizard.team == WizardController.Team.Left ? 1 : -1), landingDustEffectOffset.y));
			effect.Wizard = wizard;
			effect.StartEffect();
		}

	}
	public void PlaySlashEffect()
	{
		if (slashStartEffect != null)
		{
			IEffect effect = effectManager.AddEffect(slashStartEffect);
			effect.StartPos = (Vector2)(transform.position + new Vector3(slashStartEffectOffset.x * (wizard.team == WizardController.Team.Left ? 1 : -1), slashStartEffectOffset.y));
			effect.Wizard = wizard;
			effect.StartEffect();
		}
	}
	public void PlaySlashTrailEffect()
	{
		if (slashTrailEffect != null)
		{
			IEffect effect = effectManager.AddEffect(slashTrailEffect);
			effect.StartPos = (Vector2)(transform.position + new Vector3(slashTrailEffectOffset.x * (wizard.team == WizardController.Team.Left ? 1 : -1), slashTrailEffectOffset.y));
			effect.Wizard = wizard;
			effect.StartEffect();
			// Back attacks mirror the slash trail; this requires an AnimatorEffect.
			if (isBackAttackEnabled)
			{
				Transform effectTransform = (effect as AnimatorEffect).transform;
				Vector3 scale = effectTransform.localScale;
				scale.x *= -1;
				effectTransform.localScale = scale;
			}
		}
		if (slashDustEffect != null)
		{
			IEffect dustEffect = effectManager.AddEffect(slashDustEffect);
			// Slash dust appears at the current opponent's base, so an opponent must be set.
			dustEffect.StartPos = opponent.CurrentBasePosition;
			dustEffect.Wizard = wizard;
			dustEffect.StartEffect();
		}
	}
	/// <summary>
	/// Runs the check on the first step, then yields once.
	/// </summary>
	private IEnumerator CheckForTapToBlockEnumerator(float delay)
	{
		CheckForTapToBlock ();
		yield return new WaitForSeconds (0);
	}
    /// <summary>
    /// Called only from movements toward the first target. It shows the prompt for Right-team
    /// attackers when tap-to-block is enabled.
    /// </summary>
    private void CheckForTapToBlock() 
	{
        if (Utility.IsTapToBlockEnabled() && wizard != null && wizard.team == WizardController.Team.Right)
        {
			HalfMovementDoneCallBack ();
        }

	}
	/// <summary>
	/// The offset sign is positive for any team other than Right. It hides or shows the skeleton,
	/// and each call with back attack enabled raises the character by 0.05.
	/// </summary>
	private void PlayTeleportEffect(bool hideCharacter)
	{
		if (isTeleportEnabled)
		{
			Vector2 effectStartPosition;
			effectStartPosition = new Vector2(transform.position.x + ((wizard.team != WizardController.Team.Right) ? 1 : -1) * teleportEffectOffset.x, 
			                                  transform.position.y + teleportEffectOffset.y);
			if (teleportEffectPrefab != null)
			{
				IEffect effect = effectManager.AddEffect(teleportEffectPrefab);
				effect.StartPos = effectStartPosition;
				effect.Wizard = wizard;
				effect.StartEffect();
			}
			wizard.HideSkeleton(hideCharacter);
			transform.position = transform.position + new Vector3(0, !isBackAttackEnabled ? 0 : 0.05f, 0);
		}
	}
	public void PlayOtherEffectOnBone()
	{
		// Does nothing without a bone name or if the bone is not found.
		if (!string.IsNullOrEmpty(otherEffectBoneName))
		{
			Skeleton skeleton = GetComponent<SkeletonAnimator>().skeleton;
			Bone bone = skeleton.FindBone(otherEffectBoneName);
			if (bone != null)
			{
				Vector3 boneWorldPos = transform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0));
				if (otherEffectOnBone != null)
				{
					IEffect effect = effectManager.AddEffect(otherEffectOnBone);
					effect.StartPos = boneWorldPos;
					effect.Wizard = wizard;
					effect.StartEffect();
				}
			}
		}
	}


	/// <summary>
	/// Speed-up variants scale from the Awake defaults. For example, a defaultVelocity of 10
	/// becomes 25 or 60, and a jumpHeight of 0 sends the new system down its dash branch instead of
	/// the jump.
	/// </summary>
	public void DefaultSpeedUpAnimation()
	{
		velocity = defaultVelocity;
		returnVelocity = defaultReturnVelocity;
		jumpHeight = defaultJumpHeight;
	}
	public void DoubleSpeedUpAnimation()
	{
		velocity = defaultVelocity * 2.5f;
		returnVelocity = defaultReturnVelocity * 2.5f;
		jumpHeight = 0;
	}
	public void TrippleSpeedUpAnimation()
	{
		velocity = defaultVelocity * 6f;
		returnVelocity = defaultReturnVelocity * 6f;
		jumpHeight = 0;
	}
}

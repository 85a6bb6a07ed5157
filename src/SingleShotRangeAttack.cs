/*
 * Runs one ranged attack for a wizard: it picks targets, aims at a bone on each opponent, fires
 * the attack effect one or more times, and applies damage when the effect reports a hit.
 * StartAttack picks the opponents and either starts the animation (Multi) or moves to the next
 * target through AttackNext and ActuallyAttackNext. ExecuteAttack starts the StartShot coroutine,
 * which launches the shots, and the effect's hit callback spawns impact effects, deals damage and
 * ends the attack. EndAttack resets the shared state (attackActive, currentShot, opponent lists)
 * and applies buffs, heals and resistances that DoDamage only flagged.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine;
using System.Collections.Generic;
using System.Linq;

public partial class SingleShotRangeAttack : MonoBehaviour, IAttack
{
	[SerializeField]
	private string attackId = null;
	[SerializeField]
	private string attackCode;
	public int GestureType { get; set; }
	public string AttackId { get { return this.attackId; } set { this.attackId = value; } }
	public string AttackCode { get { return this.attackCode; } }
	public string ReactTriggerName { get { return this.reactTriggerName; } set { this.reactTriggerName = value; } }

	public int AttackCycles { get; set; }
	public int CurrentAttackCycle { get; set; }
	public int TriggerAtHealh { get; set; }
	/// <summary>
	/// Turn count passed to AddTurn with each damage applied to the opponent.
	/// </summary>
	private int noOfTurns;
	public int NoOfTurns { get { return this.noOfTurns; } set { this.noOfTurns = value; } }
	public float EffectRadius { get{ return 0f; } set{} }

	public string startBoneName;
	public string targetBoneName;
	public string triggerName;
	public string reactTriggerName;

	/// <summary>
	/// When greater than zero, the attack is timed: the effect is ended on each hit and AttackNext
	/// is scheduled this many seconds after the effect loop begins, instead of counting shots.
	/// </summary>
	public float attackDuration;
	public float cooldownTime;
	/// <summary>
	/// Shots fired per ExecuteAttack. For attacks without a duration, damage per hit is divided by
	/// this number, so the full damage is spread over all shots.
	/// </summary>
	public int noOfShots = 1;
	/// <summary>
	/// Seconds between shots in StartShot. A wait also follows the last shot.
	/// </summary>
	public float delayInShots = 1;

	/// <summary>
	/// When set, damage is dealt once in EndAttack at rate 1 instead of on each hit, and the
	/// opponent's OnDamageEnded finishes the attack.
	/// </summary>
	public bool damageAtEnd;
	/// <summary>
	/// When set, one impact effect is reused across hits and ended only when no launched shots
	/// remain in flight (totalShots reaches zero).
	/// </summary>
	public bool isLoopImpactEffect;

	public MonoBehaviour attackEffect;
	public AttackDamage[] damages;
	private Bone startBone;
	private Animator animator;
	/// <summary>
	/// This flag and the next two are set by DoDamage and consumed by EndAttack, which applies them
	/// through ComboAttacksOnDamageEnd and then clears them.
	/// </summary>
	private bool isSapHealth;
    private bool isAttackBuff;
    private bool isResistance;
    /// <summary>
    /// True from the start of the animation until EndAttack. It blocks a new StartAttack, and
    /// ExecuteAttack and EndAttack do nothing without it.
    /// </summary>
    private bool attackActive;
	private bool resetTimer;
	/// <summary>
	/// Hits counted for attacks without a duration. ExecuteAttack sets it to -1 for timed attacks,
	/// and it is not incremented for them.
	/// </summary>
	private int currentShot;
	/// <summary>
	/// Shots launched by StartShot minus hits reported, so it is the number of shots still in
	/// flight.
	/// </summary>
	private int totalShots;
	/// <summary>
	/// Delay used by AttackNext before retargeting: 0 on a fresh start, 0.5 seconds when a running
	/// attack is ended first.
	/// </summary>
	private float actualAttackDelay;

	public GameObject impactEffectPrefab;
	public GameObject startEffectPrefab;

	private EffectManager effectManager;

	private IEffect iImpactEffect;

	private WizardController wizard;
	private WizardController opponent;
	/// <summary>
	/// Opponents still waiting to be targeted. ActuallyAttackNext removes each one as it becomes
	/// the current opponent.
	/// </summary>
	private WizardController[] opponents = new WizardController[0];
	/// <summary>
	/// All targets of a Multi attack as given to StartAttack. ExecuteAttack refills the queue from
	/// here, and the artifact bonus is split by its length.
	/// </summary>
	private WizardController[] noOfOpponents = new WizardController[0];
	private Vector2 attackTarget;
	/// <summary>
	/// Impact positions of Multi shots, in launch order. OnEffectHitsTarget takes them from the
	/// front, so each impact appears where its shot was aimed.
	/// </summary>
	private List<Vector2> attackEffectList = new List<Vector2>();
	public Vector2 startOffset;
	[SerializeField]
	private AttackType attackType;

	public AttackType AttackType { get { return attackType; } set { this.attackType = value; } }
	
	private WizardController.Team triggerTeam;
	public WizardController.Team TriggerTeam { get { return triggerTeam; } set { triggerTeam = value; } }

	public bool LateExecute { get { return false; } set{} }
	private AttackTrigger.TriggerType triggerType;
	public float AttackDuration { get { return attackDuration; } set { this.attackDuration = value; } }
	public AttackDamage[] Damages { get { return damages; } set { this.damages = value; } }
	public float CooldownTime { get { return cooldownTime; } set { this.cooldownTime = value; } }
	public AttackTrigger.TriggerType TriggerType { get { return triggerType; } set { this.triggerType = value; } }
	private SoundEffect soundEffect;

	public AudioClip effectStart;
	public AudioClip effectLoop;
	public AudioClip effectEnd;
	public AudioClip[] voEffects;

	/// <summary>
	/// The targets of the current attack. Negative buffs from ComboAttacksOnDamageEnd are applied
	/// to each of them.
	/// </summary>
	WizardController[] wizardsBehaviour = new WizardController[0];

	/// <summary>
	/// Opponents that have already received favorite damage during this attack, so that
	/// ApplyFavoriteDamage runs once per opponent.
	/// </summary>
	private List<WizardController> favoriteOpponents;

	[Header("Shake System")]
	public Constants.Shake shakeType;
	public AudioClip criticalFxTypeAudio;
	public Constants.CriticalFxType criticalFxType;
	public Constants.Shake ShakeType { get { return shakeType; }
		set {shakeType = value;}
	}
	public Constants.CriticalFxType CriticalFxType {
		get { return criticalFxType; }
		set { criticalFxType = value; }
	}

	/// <summary>
	/// Caches sibling components and finds the start bone. Subscribes to the attack effect's
	/// loop-begin and hit events, which drive the rest of the attack. Registers the impact and
	/// start prefabs so that the EffectManager can spawn them later.
	/// </summary>
	void Awake ()
	{
		wizard = GetComponent<WizardController>();
		soundEffect = GetComponent<SoundEffect>();

		this.effectManager = GetComponent<EffectManager>();
		this.animator = GetComponent<Animator>();

		if (GetComponent<Spine.Unity.SkeletonAnimator>() != null) {
			startBone = GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.FindBone (startBoneName);
		}


		IEffect iAttackEffect = this.attackEffect as IEffect;
		if (iAttackEffect != null) {
			iAttackEffect.OnEffectLoopBegin += this.OnEffectLoopBegin;
			iAttackEffect.OnEffectHitsTarget += this.OnEffectHitsTarget;
		}

		if (this.impactEffectPrefab != null) {
			this.effectManager.RegisterEffect(this.impactEffectPrefab);
		}

		if (this.startEffectPrefab != null) {
			this.effectManager.RegisterEffect(this.startEffectPrefab);
		}
	}

	void OnEffectLoopBegin() {
		// The IsInvoking check stops repeated loop-begin events from queuing more than one pending
		// AttackNext.
		if (!this.IsInvoking("AttackNext") && this.attackDuration > 0) {
			this.Invoke("AttackNext", this.attackDuration);
		}
	}

	void OnEffectHitsTarget(IEffect e) {
		// The length of the attacker's current animation clip on layer 0 scales timed damage. It
		// stays 1 when no clip is playing.
		var clips = animator.GetCurrentAnimatorClipInfo(0);

		float animLength = 1f;
		if(clips.Length > 0)
			animLength = clips[0].clip.length;
        
        // Timed attacks stop the effect on each hit. Shot-based attacks count the hit toward
        // noOfShots instead.
        if (this.attackDuration > 0) {
            (this.attackEffect as IEffect).EndEffect();
        } else {
			this.currentShot++;
		}
        this.totalShots--;
		if (this.opponent != null) {
			// Reactions and impact effects happen only while the opponent stands in its base
			// position. Damage below is still applied when it is away.
			if (this.opponent.InBase) {
				this.resetTimer = true;
				// The reaction plays once per attack. StartAttack and AttackAtPosition reset
				// reacted.
				if (!this.reacted) {
					this.reacted = true;
					// A "Stun" reaction is replaced by "ReactMajor" on hits. The stun reaction
					// itself is played where damage at start or at end is dealt.
					if (this.reactTriggerName != "Stun")
						this.opponent.React(this.reactTriggerName, false);
					else
						this.opponent.React("ReactMajor", false);
				}

				// A non-looping impact spawns a new effect on each hit. A looping impact is
				// created once and kept in iImpactEffect.
				if (this.iImpactEffect == null || !this.isLoopImpactEffect) {
					this.iImpactEffect = this.effectManager.AddEffect(this.impactEffectPrefab, this.shakeType);
					if (this.iImpactEffect != null) {
						this.iImpactEffect.Wizard = this.wizard;
						if (this.AttackType == AttackType.Multi)
						{
							// For a Multi attack on more than one opponent, the impact uses the
							// oldest recorded shot position and falls back to the live target when
							// the list is empty.
							if (this.noOfOpponents != null && this.noOfOpponents.Length > 1)
							{
								if(this.attackEffectList != null && this.attackEffectList.Count != 0)
								{
									this.iImpactEffect.StartPos = this.attackEffectList.First();
									this.attackEffectList.RemoveAt(0);
								} else {
									this.iImpactEffect.StartPos = this.attackTarget;
								}
							} else {
								this.iImpactEffect.StartPos = this.attackTarget;
							}
						} else {
							this.iImpactEffect.StartPos = this.attackTarget;
						}
						this.iImpactEffect.StartEffect();
					}
				}
			}

			if (!this.damageAtEnd && !this.damageAtStart) {
				// Per-hit damage divisor. For a timed attack of duration 2 and a clip of 1.5
				// seconds the rate is 3. A shot attack with noOfShots 3 also uses 3, so a damage
				// of 30 becomes 10 per hit.
				this.DoDamage(this.attackDuration > 0 ? this.attackDuration * animLength : this.noOfShots );
			}
		}

		// For timed attacks currentShot stays at -1, so this ends the attack only when the
		// opponent dies. Otherwise OnEffectLoopBegin's scheduled AttackNext ends it.
		if (this.currentShot >= this.noOfShots || (this.opponent != null && this.opponent.IsDead)) {
			EndAttack();        	
        }        

        // The looping impact is closed only after every launched shot has landed.
        if (this.isLoopImpactEffect && this.iImpactEffect != null && this.totalShots == 0) {
            this.iImpactEffect.EndEffect();
            this.iImpactEffect = null;
        }
    }

	/// <summary>
	/// Applies all of this attack's damage entries to the current opponent, dividing plain damage
	/// by rate. Heal, buff and resistance entries are only flagged here, and EndAttack applies
	/// them.
	/// </summary>
	void DoDamage (float rate)
	{
		DamageHandler opponentDamageHandler = this.opponent.GetComponent<DamageHandler>();
		DamageHandler attackerDamageHandler = this.wizard.GetComponent<DamageHandler>();

		if (this.favoriteOpponents == null) {
			this.favoriteOpponents = new List<WizardController>();
		}

		// Favorite damage is applied the first time an opponent is damaged during this attack.
		if (this.favoriteOpponents != null && !this.favoriteOpponents.Contains(this.opponent)){
			this.favoriteOpponents.Add(this.opponent);
			attackerDamageHandler.ApplyFavoriteDamage(this.wizard,this.opponent,this.cooldownTime);
		}
		
		// With damageAtEnd, the opponent's handler calls back when its damage finishes, and that
		// callback ends the attack.
		if (damageAtEnd) {
			opponentDamageHandler.OnDamageEnded += this.OpponentDamageHandler_OnDamageEnded;
		}        
        
		
		Array.ForEach(this.damages, delegate (AttackDamage damage) {
			float damageValue = damage.damage;
			if(damage.damageType == AttackDamage.DamageType.Heal)
			{
				this.isSapHealth = true;
			} else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster ) {
				this.isAttackBuff = true;
            } else if (damage.damageType == AttackDamage.DamageType.Resistance) {
                this.isResistance = true;
            } else if (damage.damageType == AttackDamage.DamageType.Stun && this.opponent!=null && !this.opponent.IsTreasureChest) {
				string guid = null;
				// An opponent whose shield is active gets no stun. A null guid means no stun
				// started, so no turn is added.
				if (this.opponent.GetComponent<Shield>() == null || !this.opponent.GetComponent<Shield> ().attackActive) {
					guid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false);
				}
				// Stun is started and registered as a turn only when no active shield stops it.
				if (guid != null) {
					this.opponent.AddTurn(wizard,damage.damageType, damageValue, noOfTurns, this.AttackCode);
					opponentDamageHandler.EndDamage(guid);
				}
			} else {
				// Only Damage entries are scaled by the attacker's total damage against this
				// opponent. Other types use the raw value before the rate division.
				if (damage.damageType == AttackDamage.DamageType.Damage)
					damageValue = attackerDamageHandler.GetTotalDamage(damage.damage, this.opponent);
				
				damageValue /= rate;
				string guid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false);
				this.opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, this.AttackCode);
				opponentDamageHandler.EndDamage(guid);
			}
		});
        
		// Extra on-hit damage from artifacts, dealt separately from the damage entries.
		float additionalDamage = attackerDamageHandler.GetAttackAtifactBonus(this.wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
		if(additionalDamage > 0)
		{
			// The on-hit artifact bonus is split evenly across the attack's targets, so a bonus
			// of 30 against 3 opponents adds 10 per hit.
			int targetCount = (this.AttackType == AttackType.Multi && this.noOfOpponents != null) ? this.noOfOpponents.Length : 1;
			if(targetCount > 0)
			{
				additionalDamage /= targetCount;
			}
			string attackSkillDamageId = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage,additionalDamage,this.wizard,damageOverTime: false);
			opponentDamageHandler.EndDamage(attackSkillDamageId);
		}

		// The critical sound replaces the end sound when the last damage was critical and a
		// critical clip is set.
		if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio!=null)
			soundEffect.PlaySound(criticalFxTypeAudio);
		else if (effectEnd != null)
			soundEffect.PlaySound(effectEnd);
	}

	// Here attack ends
	void OpponentDamageHandler_OnDamageEnded ()
	{
		// Finishes the wizard's attack when no queued opponents remain or currentShot does not
		// exceed noOfShots. It also ends the favorite attack and clears per-attack targeting
		// state.
		if (this.opponents.Length == 0 ||  this.noOfShots >= this.currentShot)
		{
			this.wizard.EndAttack();
			this.wizard.GetComponent<DamageHandler>().EndFavoriteAttack(this.cooldownTime);
			this.resetTimer = false;
		}

		// Unsubscribes the handler added in DoDamage, so a later damage end does not call it
		// again.
		if (this.damageAtEnd) {
			this.opponent.GetComponent<DamageHandler>().OnDamageEnded -= this.OpponentDamageHandler_OnDamageEnded;
		}

		this.favoriteOpponents = null;
		this.opponent = null;
	}
	
	/// <summary>
	/// Entry point for a targeted attack. The opponents are first filtered by taunt rules. Multi
	/// attacks record all targets even when the attack then returns early because it is already
	/// active or the wizard is not ready.
	/// </summary>
	public void StartAttack (WizardController[] opponents)
	{
		this.favoriteOpponents = new List<WizardController>();
		opponents = ArenaManager.GetTauntWizards(opponents, this.wizard);
        // noOfOpponents and the position list are reset before the early-return checks.
        if(this.AttackType == AttackType.Multi)
		{
			if(this.noOfOpponents == null)
			{
				this.noOfOpponents = new WizardController[0];
			}
			this.noOfOpponents = opponents;
			this.attackEffectList.Clear();
		}
        if (opponents.Length == 0) {
            return;
        }

        this.reacted = false;
		if (this.attackActive || !this.wizard.AttackReady) {
			return;
		}

		// Single attacks queue only the first opponent. Multi attacks queue them all.
		this.opponents = this.AttackType != AttackType.Multi ? new WizardController[] { opponents[0] } : opponents;
		
		this.actualAttackDelay = 0;

		wizardsBehaviour = this.opponents;
		// A Multi attack waits for the animation to call ExecuteAttack, which picks the first
		// target. Other attacks pick their target now.
		if (this.AttackType == AttackType.Multi) {

			this.attackActive = true;
			this.animator.SetTrigger(this.triggerName);
		} else {
            this.AttackNext();
			
		}
        
        this.soundEffect.PlaySound(this.effectStart);

        // Lets the arena ask this attack's targets to block during tap-to-block.
        this.wizard.arenaManager.OnActivateTapToBlock += this.OnActivateTapToBlock;
    }

    private void OnActivateTapToBlock(TapToBlockType type) {
		if (type == TapToBlockType.ShieldAndTapToBlock) {
            // Dead and destroyed opponents are dropped. Because of the break, only the first
            // remaining opponent blocks.
            this.opponents = Array.FindAll(this.opponents, opp => opp != null && !opp.IsDead);
            int length = this.opponents.Length;

            for (int i = 0; i < length; i++) {
                this.opponents[i].Block();
                break;
            }
        }
    }

	/// <summary>
	/// Moves to the next target. A running attack is ended first and retargeting is delayed 0.5
	/// seconds. A fresh start uses the delay of 0 set by StartAttack.
	/// </summary>
	public void AttackNext ()
	{
		if (this.attackActive) {

			this.EndAttack();

			this.actualAttackDelay = .5f;
			this.resetTimer = true;
		}
        
		
		this.Invoke("ActuallyAttackNext",this.actualAttackDelay);
	}

	/// <summary>
	/// Takes the next opponent off the queue, aims at it, and starts the attack animation if it is
	/// not already running. An empty queue after removing nulls returns without starting anything.
	/// </summary>
	private void ActuallyAttackNext() {
		if(this.attackId == "FireAttack") {
            Debug.LogError("START: " + Logging.ComponentArrToString(this.opponents));
        }
        this.opponents = Array.FindAll(this.opponents, opp => opp != null);

        if (this.opponents.Length == 0) return;

        this.opponent = this.opponents[0];

        // Multi removes every queued copy of the chosen opponent. Single drops the front entry.
        if (this.AttackType == AttackType.Multi) {
			this.opponents = Array.FindAll(this.opponents, opp => opp != this.opponent);
		}

		if(this.AttackType == AttackType.Single) {
			var list = this.opponents.ToList();
			list.RemoveAt(0);
			this.opponents = list.ToArray();
		}

        if (this.opponent != null) {
			Bone targetBone = this.opponent.GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.FindBone (this.targetBoneName);

			Shield opponentShield = opponent.GetComponent<Shield>();

			// Unit vector from the opponent toward the attacker. Against an active shield the
			// target is pushed this far out by attackRadius, onto the side of the shield that
			// faces the attacker.
			Vector2 centerR = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
            // Without a target bone the opponent's base position is the aim point.
            if (targetBone == null) {
				if (opponentShield != null && opponentShield.attackActive) {
					this.attackTarget = centerR * opponentShield.attackRadius + opponent.CurrentBasePosition;
				} else { 
					this.attackTarget = this.opponent.CurrentBasePosition;
                }
			} else {
				// Bone world point minus the opponent's transform position gives the bone's
				// offset. Adding it to CurrentBasePosition aims at the bone relative to the base
				// position.
				Vector3 r = this.opponent.transform.TransformPoint (new Vector3 (targetBone.WorldX, targetBone.WorldY, 0));
				if (opponentShield != null && opponentShield.attackActive) {
					this.attackTarget = this.opponent.CurrentBasePosition + new Vector2(r.x,r.y) - new Vector2(opponent.transform.position.x,opponent.transform.position.y) + centerR * opponentShield.attackRadius;
				} else {
					this.attackTarget = this.opponent.CurrentBasePosition + new Vector2(r.x,r.y) - new Vector2(opponent.transform.position.x,opponent.transform.position.y);
				}
			}
		}

		// The trigger fires only on a fresh start, so a Multi attack whose animation is already
		// running is not retriggered.
		if (!this.attackActive)
			this.animator.SetTrigger(this.triggerName);

        this.attackActive = true;
		this.wizard.Attack();

		// With damageAtStart, one full-strength hit (rate 1) lands as soon as the target is
		// chosen. OnEffectHitsTarget then skips per-hit damage.
		if (this.damageAtStart) {
			if (this.reactTriggerName == "Stun")
				this.opponent.React(this.reactTriggerName, false);
			this.resetTimer = true;
			this.DoDamage(1);
		}

		this.wizard.SetIdleState(WizardController.IdleState.State.Waiting,false);
	}

	/// <summary>
	/// Gesture-driven attack at a screen position. The first call starts the animation. Each call
	/// while the attack is active retargets to the position and to the wizard under the pointer,
	/// ignoring wizards on the attacker's own team.
	/// </summary>
	public void AttackAtPosition (Vector2 position)
	{
		if (!this.attackActive && this.wizard.AttackReady) {
			this.wizard.Attack();
			this.animator.SetTrigger(this.triggerName);
			this.soundEffect.PlaySound(this.effectStart);

			this.attackActive = true;
			this.reacted = false;
		}

		if (attackActive) {
			this.attackTarget = position;
            this.opponent = GestureRecognizer.GetWizardAtCurrentPointer(false);
            if (this.opponent != null) {
                Debug.Log(this.opponent.name);
            }
			if (this.opponent != null && this.opponent.team == this.wizard.team) {
				this.opponent = null;
			}
		}
	}
	private bool reacted;
	// For effect update
	void Update()
	{
		// While an impact effect exists and the opponent is alive in its base, the reaction is
		// replayed every frame.
		if (iImpactEffect != null && this.opponent != null) { 
			if (this.opponent.InBase && !this.opponent.IsDead)
			{
				this.opponent.React(this.reactTriggerName, false);
			}
		}
	}

	public bool damageAtStart;

	/// <summary>
	/// Re-aims each frame with the same rules as ActuallyAttackNext, so the target follows the
	/// opponent's bone and shield while shots are in flight.
	/// </summary>
	void LateUpdate ()
	{
		if (opponent != null) { 
			Bone targetBone = opponent.GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.FindBone (this.targetBoneName);

			Shield opponentShield = opponent.GetComponent<Shield>();

			Vector2 centerR = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
			if (targetBone == null) {
				if (opponentShield != null && opponentShield.attackActive) {
					this.attackTarget = centerR * opponentShield.attackRadius + opponent.CurrentBasePosition;
				} else {
					this.attackTarget = this.opponent.CurrentBasePosition;
				}
			} else {

				Vector3 r = this.opponent.transform.TransformPoint (new Vector3 (targetBone.WorldX, targetBone.WorldY, 0));
				if (opponentShield != null && opponentShield.attackActive) {
					this.attackTarget = this.opponent.CurrentBasePosition + new Vector2(r.x,r.y) - new Vector2(opponent.transform.position.x,opponent.transform.position.y) + centerR * opponentShield.attackRadius;
				} else {
					this.attackTarget = this.opponent.CurrentBasePosition + new Vector2(r.x,r.y) - new Vector2(opponent.transform.position.x,opponent.transform.position.y);
				}
			}
		}
	}

	/// <summary>
	/// Stops the running attack. It deals the damage reserved for the end, resets counters, ends
	/// the effect and animation, and applies flagged self-effects. It does nothing when no attack
	/// is active.
	/// </summary>
	public void EndAttack ()
	{
        if (!this.attackActive) {
			return;
		}

		if (this.damageAtEnd && this.opponent != null) {
			if (this.reactTriggerName == "Stun" && !this.damageAtStart)
				this.opponent.React(this.reactTriggerName, false);

			this.DoDamage (1);
		}
				
		// Resetting the counter lets the next target or attack count shots from zero.
		this.currentShot = 0;
		this.animator.SetTrigger ("AttackEnd");

		(this.attackEffect as IEffect).EndEffect ();

		this.attackActive = false;
		// Multi attacks drop all targets here, so the next ExecuteAttack cannot refill from old
		// opponents.
		if (this.AttackType == AttackType.Multi)
		{
			noOfOpponents = null;
			opponents = new WizardController[0];
			this.attackEffectList.Clear();
		}
		// we do the thing only if damage is at the end
		if (!this.damageAtEnd) {
			// With damageAtEnd this call waits for the opponent's OnDamageEnded event. Otherwise
			// the attack finishes now.
			this.OpponentDamageHandler_OnDamageEnded();
		}

		// Applies the heal, buff and resistance entries that DoDamage flagged, then clears the
		// flags so they apply once per attack.
		if (this.isSapHealth || this.isAttackBuff || this.isResistance) {
	        
            ComboAttacksOnDamageEnd();

            this.isSapHealth = this.isAttackBuff = this.isResistance = false;

        }

		if (this.wizard != null && this.wizard.doHealthIncreaseEveryTurn) {
			if (this.wizard.turns != null) {
				// For wizards that heal every turn, an unfinished Heal turn heals the attacker
				// again at the end of each attack.
				TurnObject healTurn = Array.Find(this.wizard.turns.ToArray(), t => t.damageType == AttackDamage.DamageType.Heal);
				if (healTurn != null) {
					if (healTurn.maxTurns > 0 && healTurn.currentTurn < healTurn.maxTurns) {
						string guid = this.wizard.GetComponent<DamageHandler>().StartDamage(healTurn.damageType, healTurn.damageValue, this.wizard , this);
						this.wizard.GetComponent<DamageHandler>().EndDamage(guid);
					}
				}
			}
		}
	}

    /// <summary>
    /// Applies the attack's self-directed entries. Heals go to the attacker. Buffs, boosters and
    /// resistances with a turn count go to every current target when negative, and to the attacker
    /// when positive. Zero values and entries without turns are skipped.
    /// </summary>
    void ComboAttacksOnDamageEnd() {
        DamageHandler attackerDamageHandler = this.wizard.GetComponent<DamageHandler>();

        Array.ForEach(this.damages, delegate (AttackDamage damage) {
            float damageValue = damage.damage;
            if (damage.damageType == AttackDamage.DamageType.Heal) {
                attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, this != false);
            } else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster || damage.damageType == AttackDamage.DamageType.Resistance) {
                if (damage.noOfTurns > 0) {
                    if (damage.damage < 0) {

                        //Apply the effect to each wizard onthe field
                        foreach (WizardController wizard in wizardsBehaviour) {
                            DamageHandler wizardDamageHandler = wizard.GetComponent<DamageHandler>();
                            int turns = damage.noOfTurns;
                            wizard.AddTurn(wizard, damage.damageType, damage.damage, turns, this.AttackCode);
                            string guid = wizardDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false);
                            wizardDamageHandler.EndDamage(guid);
                        }

                    } else if (damage.damage > 0) {
                        int turns = damage.noOfTurns;
                        this.wizard.AddTurn(this.wizard, damage.damageType, damage.damage, turns, this.AttackCode);
                        string guid = attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false);
                        attackerDamageHandler.EndDamage(guid);               
                        
                    }
                }
            }
        });
    }

	/// <summary>
	/// Called while the attack animation plays. It readies the shot state, picks a Multi target,
	/// and starts firing. It does nothing unless an attack is active.
	/// </summary>
	public void ExecuteAttack ()
	{
		if (!this.attackActive) {
			return;
		}

		// -1 keeps timed attacks from reaching the shot limit in OnEffectHitsTarget.
		if (attackDuration > 0) {
			this.currentShot = -1;
		}

		if (this.AttackType == AttackType.Multi){
			// Once every Multi target has been used, the queue is refilled from the full target
			// list, so later shots cycle through the targets again.
			if(this.noOfOpponents != null && this.noOfOpponents.Length > 1 && opponents.Length == 0)
			{
				opponents = noOfOpponents;
			}
			this.ActuallyAttackNext();
		}

		this.StartCoroutine( StartShot(this.delayInShots));
	}

	/// <summary>
	/// Fires noOfShots shots from the start bone toward the current target, waiting delay seconds
	/// after each one. LateUpdate keeps the target current, so each shot uses the latest aim point.
	/// </summary>
	IEnumerator StartShot(float delay)
	{	
		// About 40 percent of volleys play a random voice clip, when any are set.
		float sound = UnityEngine.Random.Range (0, 1f);
		if (sound < 0.4f) {
			if (voEffects.Length > 0)
				soundEffect.PlaySound (voEffects [UnityEngine.Random.Range (0, voEffects.Length)]);
		}

		if (this.GetComponent<Spine.Unity.SkeletonAnimator>() != null) {
			this.startBone = this.GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.FindBone (this.startBoneName);
		}
		Vector3 startSpot = startBone == null ? this.transform.position : this.transform.TransformPoint (new Vector3 (startBone.worldX, startBone.worldY, 0));

		// Right-team wizards face left, so the x offset of the start point is mirrored.
		int dir = this.wizard.team != WizardController.Team.Right ? 1 : -1;
		Vector2 start = new Vector2 (startSpot.x + dir * this.startOffset.x, startSpot.y + this.startOffset.y);

		// spawn effect at start bone
		if (this.startEffectPrefab != null) {
            // The start effect spawns once per volley and is rotated to face the target.
            IEffect iStartEffect = this.effectManager.AddEffect (this.startEffectPrefab);
			if (iStartEffect != null) {
				iStartEffect.StartPos = start;
				iStartEffect.StartAngle = Utility.GetAngle(iStartEffect.StartPos, this.attackTarget);
				iStartEffect.Wizard = this.wizard;
				iStartEffect.StartEffect ();
			}
		}
		// A reused attack effect is restarted for every shot, with fresh start and end positions.
		int shots = 0;
		while (true) {
			IEffect iAttackEffect = this.attackEffect as IEffect;
			iAttackEffect.StartPos = start;
			iAttackEffect.EndPos = this.attackTarget;
			if (this.AttackType == AttackType.Multi)
			{
				if (this.noOfOpponents != null && this.noOfOpponents.Length > 1)
				{
					if (this.attackEffectList != null)
					{

						// Find returns Vector2.zero when no entry matches, so a Multi target
						// position is recorded once even when several shots aim at it.
						Vector2 existingPos = this.attackEffectList
								.Find(pos => iAttackEffect.EndPos == pos);
						if (existingPos == Vector2.zero)
						{
							this.attackEffectList.Add(iAttackEffect.EndPos);
						}
					}
				} else {
					iAttackEffect.EndPos = this.attackTarget;
				}
			} else {
				iAttackEffect.EndPos = this.attackTarget;
			}

			(this.attackEffect as IEffect).StartEffect ();

			// Counted before the hit arrives, and decremented in OnEffectHitsTarget.
			this.totalShots++;
			if (!this.GetComponent<AudioSource>().isPlaying)
				this.soundEffect.PlaySound (this.effectLoop);

			shots++;

			yield return new WaitForSeconds (delay);

			// With noOfShots at 1 or below, the loop ends after the first shot and its wait.
			if (shots != -1 && shots >= this.noOfShots)
				break;
		}
	}

	public void PlayImpactEffect (int showDamageAtEnd = 0)
	{
	}

    public void DefaultSpeedUpAnimation() {
    }

    public void DoubleSpeedUpAnimation() {
    }

    public void TrippleSpeedUpAnimation() {
    }
}

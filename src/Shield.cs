/*
 * Gives a wizard a temporary shield; while attackActive is true, ResistanceDamage scales incoming
 * damage. StartAttack raises the caster's own shield when the caster is among the targets;
 * otherwise it puts a "GenericShield" copy of this component on the first ally and starts that
 * instead. ExecuteAttack shows the shield and arms either a Timer that ends it after
 * attackDuration or per-turn entries. LateExecuteAttack releases the caster's turn and starts the
 * loop audio while the shield stays up. EndAttack, BreakShield and the caster's death in Update
 * all finish through ActuallyEndAttack, where isExecuted keeps the end animation and
 * wizard.EndAttack from running twice.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Spine;

// Shield represents the ability to take no damage for a duration.
public class Shield : MonoBehaviour, IAttack {
	public enum ShieldType {	
		SpriteEffect,
		Invisible,
		SpriteWithAlpha
	}

	[SerializeField] string attackId;
	/// <summary>
	/// The getter always yields ReactMajor; a value that is set is stored but never read by it.
	/// </summary>
	public string ReactTriggerName {
		get {
			return "ReactMajor";
		}

		set {
			reactTriggerName = value;
		}
	}

	[SerializeField] string attackCode;

	[SerializeField] public GameObject shieldEffect;

	IEffect iEffect;
	EffectManager effectManager;
	[SerializeField] AttackDamage[] damages;
	string reactTriggerName;
	int noOfTurns;
	[SerializeField] string attackTrigger;
	[SerializeField] string breakShieldTrigger;
	// The duration for which the shield remains active.
	[SerializeField] public float attackDuration = 10f;
	[SerializeField] float cooldownTime;

	// Keeep track of how long the shield has been active.
	Timer shieldTimer;
	Animator animator;
	public ShieldType shieldType;
	public int GestureType { get; set; }
	public int NoOfTurns { get { return noOfTurns; } set { noOfTurns = value; } }
	public string AttackTrigger { set { attackTrigger = value; } }
	public Timer ShieldTimer { get { return shieldTimer; } }
	public float ShieldTimerProgress { get { return shieldTimer.NormalizedTime; } }
	public bool IsActive { get { return attackActive; } }
	public int AttackCycles { get; set; }
	public int CurrentAttackCycle { get; set; }
	public int TriggerAtHealh { get; set; }

	// This is the bone to which we want to attach the shield.
	public string startBoneName = String.Empty;
	Spine.Bone startBone;

	WizardController wizard;
	[HideInInspector] public bool attackActive;
	public float attackRadius;

	// Attack/VO(Voice Over) Sound Effects
	SoundEffect soundEffect;
	public AudioClip effectStart;
	public AudioClip effectLoop;
	public AudioClip effectEnd;
	public AudioClip[] voEffects;
	AudioSource loopAudioSource;
	WizardController.Team triggerTeam;
	AttackTrigger.TriggerType triggerType;

	[Header("Shake System")]
	Constants.Shake shakeType = Constants.Shake.None;
	public Constants.CriticalFxType criticalFxType = Constants.CriticalFxType.None;
	/// <summary>
	/// Fixed values: no effect radius, and AttackType always reports Self whatever is set.
	/// </summary>
	public float EffectRadius { get { return 0; } set {} }
	public string AttackId { get { return attackId; } set { attackId = value; } }
	public string AttackCode { get { return attackCode; } set { attackCode = value; } }
	AttackType attackType;
	public AttackType AttackType { get { return AttackType.Self; } set { attackType = value; } }
	public WizardController.Team TriggerTeam { get { return triggerTeam; } set { triggerTeam = value; } }
	public bool LateExecute {get { return false; } set {} }
	public AttackTrigger.TriggerType TriggerType { get { return triggerType; } set { triggerType = value; } }
	public Constants.Shake ShakeType { get { return shakeType; } set { shakeType = value; } }
	public Constants.CriticalFxType CriticalFxType { get { return criticalFxType; } set { criticalFxType = value; } }

    /// <summary>
    /// Ends the shield when its wizard dies. Each frame it also keeps a sprite shield drawn five
    /// sorting steps above the wizard's renderer.
    /// </summary>
    void Update()
    {
		if (wizard.IsDead && attackActive) {
			EndAttack();
			attackActive = false;
		}
		if (iEffect != null) {
			var sprite = (iEffect as SpriteEffect);
			if (sprite != null) {
				sprite.layerName = "Characters";
				sprite.sortingOrder = GetComponent<Renderer>().sortingOrder + 5;
			}
		}
    }

    void Awake() {
		wizard = GetComponent<WizardController>();
		animator = GetComponent<Animator>();
		soundEffect = GetComponent<SoundEffect>();
		effectManager = GetComponent<EffectManager>();
		// The bone is looked up only when a name is given; ExecuteAttack falls back to the
		// transform position if the lookup found nothing.
		if (!String.IsNullOrEmpty(startBoneName)) {
			startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
		}

	}

	/// <summary>
	/// Uses the first Shield or Resistance entry as a percentage of the incoming damage: 60 against
	/// 50 damage returns 30. Returns 0 while inactive, when there is no such entry, or for
	/// AttackBuffs damage.
	/// </summary>
	public float ResistanceDamage(float damage, AttackDamage.DamageType damageType) {
		var resistanceDamage = Array.Find(damages, d => { return d.damageType == AttackDamage.DamageType.Shield || d.damageType == AttackDamage.DamageType.Resistance; } );
		if (resistanceDamage != null && damageType != AttackDamage.DamageType.AttackBuffs) {
			return !attackActive ? 0 : damage * (resistanceDamage.damage/100);
		} 
		return 0;
	}
	
	public void StartAttack(WizardController[] opponents) {
		wizard.arenaManager.DisableTargetSelectedObject();
		// The caster's presence in the list takes priority; an ally is used only when the caster
		// isn't listed.
		var ally = Array.Find(opponents, o => { return o.team == wizard.team; });
		var opponent = Array.Find(opponents, o => { return o == wizard; });
		// A shield that is already up ignores new starts, and only non-generic shields need the
		// caster to be ready.
		if (attackActive) {
			return;
		}
		if (attackId != "GenericShield" && !wizard.AttackReady) {
			return;
		}
		if (opponent != null) {
			// Reset so that whichever runs first, LateExecuteAttack or ActuallyEndAttack, ends the
			// animation and the caster's turn.
			isExecuted = false;
			if (attackId != "GenericShield") {
				wizard.Attack();
			}
			attackActive = true;
			// With no attack trigger set, the shield is executed at once instead of through the
			// animator.
			if (!String.IsNullOrEmpty(attackTrigger)) {
				animator.SetTrigger(attackTrigger);
			} else {
				ExecuteAttack();
			}
			soundEffect.PlaySound(effectStart);
			float vo = UnityEngine.Random.Range(0f, 1f);
			if (voEffects != null && vo < 0.4f && voEffects.Length > 0) {
				soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
			}
		} else if (ally != null) {
			// Reuses the ally's existing GenericShield component or adds one. It then copies this
			// shield's damage array reference, duration and turn count into it, with cooldown 0
			// and radius 1 fixed. A newly added component keeps the default SpriteEffect shield
			// type.
			var genericShield = Array.Find(ally.GetComponents<Shield>(), s => { return ((IAttack)s).AttackId == "GenericShield"; });
			if (genericShield == null) {
				genericShield = ally.gameObject.AddComponent<Shield>();
			}
			genericShield.attackId = "GenericShield";
			genericShield.damages = damages;
			genericShield.cooldownTime = 0;
			genericShield.attackDuration = attackDuration;
			genericShield.noOfTurns = noOfTurns;
			genericShield.shieldEffect = Resources.Load<GameObject>("Effects/CommonShield/CommonShield");
			genericShield.attackRadius = 1f;
			genericShield.StartAttack(new WizardController[] { ally });
			soundEffect.PlaySound(effectStart);
			// The caster's attack starts and ends at once, since the caster shows no shield
			// itself.
			wizard.Attack();
			wizard.EndAttack();
		}
	}

	/// <summary>
	/// Shared end path. It reverts the visuals and restores the caster's idle state. It plays the
	/// end animation and releases the caster's turn only if LateExecuteAttack hasn't already done
	/// so.
	/// </summary>
	void ActuallyEndAttack(bool breakShield) {
		if (!attackActive) {
			return;
		}
		// A turn count of -1 marks a timer-driven shield, whose status icon was added in
		// ExecuteAttack.
		if (noOfTurns == -1) {
			wizard.RemoveStatusIcon(damages[0].damageType);
		}
		switch (shieldType) {
			case ShieldType.SpriteEffect:
				if (iEffect != null) {
					iEffect.EndEffect();
				} 
				break;
			case ShieldType.Invisible:
				var mat = GetComponent<SpineFader>();
				mat.Alpha = 1;
				break;
			case ShieldType.SpriteWithAlpha:
				if (iEffect != null) {
					iEffect.EndEffect();
				}
				var mat2 = GetComponent<SpineFader>();
				mat2.Alpha = 1;
				break;
		}
		if (attackId != "GenericShield") {
			wizard.SetIdleState(wizard.AttackReady ? WizardController.IdleState.State.AttackReady : WizardController.IdleState.State.Waiting, true, 0.005f);
		}
		attackActive = false;
		if (!isExecuted) {
			// A broken shield plays breakShieldTrigger when one is set; otherwise it falls back to
			// AttackEnd if an attack trigger exists.
			if (breakShield && !String.IsNullOrEmpty(breakShieldTrigger)) {
				animator.SetTrigger(breakShieldTrigger);
			} else if (!String.IsNullOrEmpty(attackTrigger)) {
				animator.SetTrigger("AttackEnd");
			}
			if (attackId != "GenericShield") {
				wizard.EndAttack();
			}
			isExecuted = true;
		}
		soundEffect.PlaySound(effectEnd);
	}

	public void EndAttack() {
		if (loopAudioSource != null) {
			// The looping sound from LateExecuteAttack is stopped by destroying its AudioSource.
			Destroy(loopAudioSource);
		}
		ActuallyEndAttack(false);
	}

	public void BreakShield() {
		// Setting -1 makes ActuallyEndAttack remove the status icon. The value stays -1, so later
		// activations of this component take the timer path.
		noOfTurns = -1;
		ActuallyEndAttack(true);
	}

	public void ExecuteAttack() {
		

		if (!attackActive) {
			return;
		}
		switch (shieldType) {
			case ShieldType.SpriteEffect:
				if (effectManager != null && shieldEffect != null) {
					iEffect = effectManager.AddEffect(shieldEffect, Constants.Shake.None);
					// Placed at the transform unless a bone name is set and the bone was found, in
					// which case the bone's world point is used.
					if (String.IsNullOrEmpty(startBoneName)) {
						iEffect.StartPos = this.transform.position;
					} else if (startBone != null){
						iEffect.StartPos = this.transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));
					} else {
						iEffect.StartPos = this.transform.position;
					}
					iEffect.Wizard = wizard;
					iEffect.StartEffect();
				}
				break;
			case ShieldType.Invisible:
				var mat = GetComponent<SpineFader>();
				// Invisible shields only fade the wizard to half alpha, and ActuallyEndAttack
				// restores it to 1.
				mat.Alpha = 0.5f;
				break;
			case ShieldType.SpriteWithAlpha:
				if (effectManager != null && shieldEffect != null) {
					iEffect = effectManager.AddEffect(shieldEffect, Constants.Shake.None);
					if (String.IsNullOrEmpty(startBoneName)) {
						iEffect.StartPos = this.transform.position;
					} else if (startBone != null){
						iEffect.StartPos = this.transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));
					} else {
						iEffect.StartPos = this.transform.position;
					}
					iEffect.Wizard = wizard;
					iEffect.StartEffect();
				}
				var mat2 = GetComponent<SpineFader>();
				mat2.Alpha = 0.5f;
				break;
		}
		
		// -1 means a timed shield. Any previous Timer is unsubscribed and destroyed first so its
		// timeout can't end the new shield, and EndAttack runs when the new timer expires. A
		// positive count records turns instead, and 0 does neither.
		if (noOfTurns == -1) {
			if (shieldTimer != null) {
				shieldTimer.OnTimeout -= EndAttack;
				Destroy(shieldTimer);
			}
			shieldTimer = (gameObject.AddComponent(typeof(Timer)) as Timer);
			shieldTimer.OnTimeout += EndAttack;
			shieldTimer.StartTimer(attackDuration);
			wizard.RemoveStatusIcon(damages[0].damageType);
			wizard.AddStatusIcon(damages[0].damageType);
		} else if (noOfTurns > 0){
			Array.ForEach(damages, damage => {
				float damageValue = damage.damage;
				if(damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.Resistance || damage.damageType == AttackDamage.DamageType.DamageBooster) {
					return;
				}
				// Each entry that isn't a buff, resistance or booster adds a turn built from
				// damages[0]. For left-team wizards, each such entry also counts one quest
				// activity.
				wizard.AddTurn(wizard, damages[0].damageType, damages[0].damage, noOfTurns, AttackCode);
				if (wizard.team == WizardController.Team.Left && QuestController.Instance.CheckQuestActivity(QuestActivity.Shield, "oc24", string.Empty)) {
					QuestController.Instance.AddCountForType(QuestActivity.Shield, 1, "oc24", string.Empty);
				}
			});
		}
	}

	bool isExecuted;
	/// <summary>
	/// Called while the shield stays active: ends the cast animation, releases the caster's turn
	/// and starts the loop sound once, so later ends skip those steps.
	/// </summary>
	public void LateExecuteAttack() {
		if (!attackActive) {
			return;
		}
		if (!isExecuted) {
			isExecuted = true;
			if (!String.IsNullOrEmpty(attackTrigger)) {
				animator.SetTrigger("AttackEnd");
			}
			if (attackId != "GenericShield") {
				wizard.EndAttack();
				if (loopAudioSource == null) {
					loopAudioSource = soundEffect.PlaySound(effectLoop, true);
				}
			}
		}
	}

	public void AttackNext() {

	}

	public void AttackAtPosition(Vector2 position) {

	}

	public void PlayImpactEffect(int showDamageAtEnd = 0) {

	}

	public float AttackDuration { get { return attackDuration; } set { attackDuration = value; } }
	public AttackDamage[] Damages { get { return damages; } set { damages = value; } }
	public float CooldownTime { get { return cooldownTime; } set { cooldownTime = value; } }

	#region Animations
	public void DefaultSpeedUpAnimation() {
	}

	public void DoubleSpeedUpAnimation() {
	}

	public void TrippleSpeedUpAnimation() {
	}

	#endregion
}

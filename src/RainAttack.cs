/*
 * Drops a rain of falling projectiles on a target area and applies the configured damages to the
 * wizards there. StartAttack picks the target and activates through AttackAtPosition, then
 * ExecuteAttack runs the DoProjectileRain coroutine, which applies damage once via StartDamage,
 * spawns falling sprites for attackDuration seconds and finally calls EndAttack. Ongoing damages
 * started on opponents are tracked in guids so EndAttack can stop them. Heal, buff and resistance
 * entries only set flags, which EndAttack turns into ComboAttacksOnDamageEnd. The attackActive
 * flag gates activation, execution and ending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// RainAttack represents the attack of getting ice hail falling from the sky
public partial class RainAttack : MonoBehaviour, IAttack {
	[SerializeField] string attackId;
	[SerializeField] string attackCode;
	public string triggerName;
	public string reactTriggerName;
	int noOfTurns;
	public float cooldownTime;
	public float attackDuration;
	public float effectRadius;
	public AttackDamage[] damages;
	public GameObject spriteEffectPrefab, impactEffectPrefab;

	EffectManager effectManager;
	Animator animator;

	/// <summary>
	/// True from AttackAtPosition until EndAttack; StartAttack compares it before and after to tell
	/// whether its own call began the attack.
	/// </summary>
	bool attackActive;
	WizardController wizard;
	WizardController[] opponents;
	Vector2 attackTarget;
	public Vector2 ballDelayRange;

    /// <summary>
    /// Set in StartDamage when damages hold heal, buff, booster or resistance entries; EndAttack
    /// reads them to run ComboAttacksOnDamageEnd once and then clears them.
    /// </summary>
    bool isSapHealth = false;
    bool isAttackBuff = false;
	bool isResistance = false;

	// Attack/VO(Voice Over) Sound Effects
	SoundEffect soundEffect;
	public AudioClip effectStart;
	public AudioClip effectLoop;
	public AudioClip effectEnd;
	public AudioClip[] voEffects;
	/// <summary>
	/// Captured in Awake before any speed-up, so the speed-up methods always scale the configured
	/// value rather than an already shortened one.
	/// </summary>
	float defaultAttackDuration;
	AttackTrigger.TriggerType triggerType;
	[SerializeField] AttackType attackType;
	WizardController.Team triggerTeam;
	public int GestureType { get; set; }
	public string AttackId { get { return attackId; } }
 	public string AttackCode { get { return attackCode; } }
	public string ReactTriggerName  { get { return reactTriggerName; } set { reactTriggerName = value; } }
	public int AttackCycles { get; set; }
	public int CurrentAttackCycle { get; set; }
	public int TriggerAtHealh { get; set; }
	public int NoOfTurns { get { return noOfTurns; } set { noOfTurns = value; } }
	public float EffectRadius {get { return effectRadius; } set { effectRadius = value; } }
	public AttackType AttackType { get { return attackType; } set { attackType = value; } }
	// Shake System
	[Header("Shake System")]
	public Constants.Shake shakeType = Constants.Shake.None;
	public float AttackDuration { get { return attackDuration; } set { attackDuration = value; } }
	public AttackDamage[] Damages { get { return damages; } set { damages = value; } }
	public float CooldownTime { get { return cooldownTime; } set { cooldownTime = value; } }
	public WizardController.Team TriggerTeam { get { return triggerTeam; } set { triggerTeam = value; } }
	public bool LateExecute {get { return false; } set {} }
	public AttackTrigger.TriggerType TriggerType { get { return triggerType; } set { triggerType = value; } }
	public void AttackNext() {

	}

	public AudioClip criticalFxTypeAudio;
	public Constants.Shake ShakeType { get { return shakeType; } set{ shakeType = value; } }
	public Constants.CriticalFxType criticalFxType = Constants.CriticalFxType.None;
	public Constants.CriticalFxType CriticalFxType { get { return criticalFxType; } set { criticalFxType = value; } }

	/// <summary>
	/// Registers both prefabs that DoProjectileRain and OnImpact later spawn through the same
	/// EffectManager.
	/// </summary>
	void Awake() {
		wizard = GetComponent<WizardController>();
		soundEffect = GetComponent<SoundEffect>();
		effectManager = GetComponent<EffectManager>();
		animator = GetComponent<Animator>();
		effectManager.RegisterEffect(impactEffectPrefab);
		effectManager.RegisterEffect(spriteEffectPrefab);
		defaultAttackDuration = attackDuration;
	}

	/// <summary>
	/// Maps each guid returned by an opponent's DamageHandler.StartDamage to that opponent, for
	/// damages left running until EndDamage stops them.
	/// </summary>
	Dictionary<string, WizardController> guids = new Dictionary<string, WizardController>();
	/// <summary>
	/// Opponents of the latest attack; ComboAttacksOnDamageEnd applies negative buff entries to
	/// each of them.
	/// </summary>
	WizardController[] wizardsBehaviour = new WizardController[] { };

	/// <summary>
	/// Stops every tracked damage on its opponent, skipping entries whose opponent is null or
	/// destroyed, since Unity objects compare equal to null once destroyed.
	/// </summary>
	void EndDamage() {
		foreach (var kv in guids) {
			if (kv.Value == null) {
				continue;
			}
			kv.Value.GetComponent<DamageHandler>().EndDamage(kv.Key);
		}
	}

	/// <summary>
	/// Applies each damages entry to every non-null opponent once. Damage entries are divided by
	/// attackDuration and kept running, stuns are started and ended at once and recorded as turns,
	/// and heal, buff and resistance entries only flag a follow-up in EndAttack. Example: a Damage
	/// entry whose GetTotalDamage result is 40, with attackDuration 2, starts at 20.
	/// </summary>
	void StartDamage(WizardController[] opponents) {
		Array.ForEach(opponents, opponent => {
			if (opponent == null) {
				return;
			}
			// Only opponents standing at their base play the react animation.
			if (opponent.InBase) {
				opponent.React(reactTriggerName);
			}
			DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
        	DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
			attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);
			Array.ForEach(damages, damage => {
				float damageValue = damage.damageType == AttackDamage.DamageType.Damage ? attackerDamageHandler.GetTotalDamage(damage.damage, opponent) : damage.damage;
				if(damage.damageType == AttackDamage.DamageType.Heal) {
                    isSapHealth = true;
				} 
				else if(damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster) {
                    isAttackBuff = true;
				}
				else if(damage.damageType == AttackDamage.DamageType.Resistance) {
					isResistance = true;
				}
	            else if (damage.damageType == AttackDamage.DamageType.Stun && opponent != null && !opponent.IsTreasureChest) {
					string damageGuid = null;
					if(opponent.GetComponent<Shield>()!= null) {
                       	if(!opponent.GetComponent<Shield>().attackActive) {
							damageGuid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, true);
                       	}
					} else {
						damageGuid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, true);
					}
					// A null guid means no stun was started, so no turn is recorded.
					if (damageGuid != null) {
						opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
						opponentDamageHandler.EndDamage(damageGuid);
					}
				} else {
					// Guarded so a zero duration leaves the value whole instead of dividing by
					// zero.
					if (attackDuration > 0) {
						damageValue /= attackDuration;
					}
					string damageGuid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, damage.damageType == AttackDamage.DamageType.Damage, false);
					// Left running and stored so EndDamage can stop it when the attack ends.
					guids[damageGuid] = opponent;
					opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
				}
			});	

			// Artifact attack handling
			float artifactDamageValue = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
			if (artifactDamageValue > 0) {
				artifactDamageValue /= opponents.Length;
				string artifactDamageGuid = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamageValue, wizard);
				opponentDamageHandler.EndDamage(artifactDamageGuid);
			}

            // Plays once per opponent: the critical sound if this opponent's handler flagged a
            // critical hit, otherwise effectEnd.
            if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null) {
                soundEffect.PlaySound(criticalFxTypeAudio, false);
            }
            else if(effectEnd != null) {
				soundEffect.PlaySound(effectEnd);
			}
		});
	}

	/// <summary>
	/// Only Single and Self attack types start here, aiming half a unit above the base of the first
	/// opponent left after taunt filtering. An empty list after filtering, or any other attack
	/// type, starts nothing.
	/// </summary>
	public void StartAttack(WizardController[] opponents) {
		opponents = ArenaManager.GetTauntWizards(opponents, wizard);
		Debug.Log("Rain Attack");
		bool wasActive = attackActive;
		if (attackType == AttackType.Single || attackType == AttackType.Self) {
			if (opponents.Length > 0) {
				this.opponents = opponents;
				AttackAtPosition(opponents[0].CurrentBasePosition + new Vector2(0, 0.5f));
			}
		}
		wizardsBehaviour = this.opponents;
		// Subscribed only when this call started the attack, so EndAttack removes it once.
		if (!wasActive && attackActive) {
			wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
		}
	}

	/// <summary>
	/// When the arena activates shield-and-tap blocking, drops null and dead opponents from the
	/// stored list and makes only the first remaining one block; the loop exits after its first
	/// pass.
	/// </summary>
	void OnActivateTapToBlock(TapToBlockType type)
	{
		if (type == TapToBlockType.ShieldAndTapToBlock) {
			opponents = Array.FindAll(opponents, opp => { return (opp != null && !opp.IsDead); });
			int l = opponents.Length;
			for (int i = 0; i < l; i++)
			{
				opponents[i].Block();
				break;
			}
		}
	}

	/// <summary>
	/// Damage is applied once at the start, and the loop afterwards only spawns visuals. Area
	/// attacks collect their targets here, within effectRadius of attackTarget, rather than in
	/// StartAttack.
	/// </summary>
	IEnumerator DoProjectileRain() {
		float attackTime = 0;
		float targetTime = 0;
		float ballTime = 0;

		soundEffect.PlaySound(effectStart);
		// A 40% chance to also play a random voice clip.
		float vo = UnityEngine.Random.Range(0f, 1f);
		if (vo < 0.4f && voEffects.Length > 0) {
			soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
		}
		if (attackType == AttackType.Single || attackType == AttackType.Self) {
			StartDamage(opponents);
		} else {
			this.opponents = WizardController.OpponentsInRadius(effectRadius, wizard.team, attackTarget, wizard);
			wizardsBehaviour = this.opponents;
			StartDamage(this.opponents);
		}

		while (attackTime < attackDuration && !wizard.IsDead) {
			// targetTime counts time since the last ball and ballTime is the random wait before
			// the next one. Both start at 0, so the first ball drops on the second frame, once
			// deltaTime has accumulated.
			if (targetTime > ballTime) {
				targetTime = 0;
				ballTime = UnityEngine.Random.Range(ballDelayRange.x, ballDelayRange.y);
				IEffect effect = effectManager.AddEffect(spriteEffectPrefab, Constants.Shake.None);
				// Balls start near the horizontal centre at height 6.9 and land within half of
				// effectRadius of the target on each axis: with effectRadius 2, the landing point
				// is offset by at most 1 in x and in y.
				effect.StartPos = new Vector2(UnityEngine.Random.Range(-0.4f, 0.4f), 6.9f);
				float x = UnityEngine.Random.Range(-effectRadius, effectRadius);
				float y = UnityEngine.Random.Range(-effectRadius, effectRadius);
				effect.EndPos = attackTarget + 0.5f * new Vector2(x, y);
				effect.OnEffectHitsTarget += OnImpact;
				effect.StartEffect();
			}
			targetTime += Time.deltaTime;
			// The loop also stops early if the caster dies, and EndAttack runs in either case.
			attackTime += Time.deltaTime;
			yield return null;
		}
		EndAttack();
	}

	/// <summary>
	/// Unsubscribes first so each falling sprite triggers one impact. The impact prefab must
	/// produce a SpriteEffect, as the cast result is used unchecked.
	/// </summary>
	void OnImpact(IEffect effect) {
		effect.OnEffectHitsTarget -= OnImpact;
		IEffect impactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
		impactEffect.StartPos = effect.EndPos;
		SpriteEffect spriteEffect = (impactEffect as SpriteEffect);
		spriteEffect.layerName = "Characters";
		// Lower impacts draw in front: y 1.5 gives order 85, and y 3 gives 70.
		spriteEffect.sortingOrder = (int)(100 - impactEffect.StartPos.y * 10);
		impactEffect.StartEffect();
	}

	public void AttackAtPosition(Vector2 position) {
		// Ignored while an attack is running or while the caster isn't ready; ExecuteAttack relies
		// on the attackActive set here.
		if (!attackActive && wizard.AttackReady) {
			wizard.Attack();
			animator.SetTrigger(triggerName);
			attackActive = true;
			attackTarget = position;
		}
	}

	/// <summary>
	/// Repeated calls return at once, so the tap-to-block handler is removed and tracked damages
	/// are ended only once per activation.
	/// </summary>
	public void EndAttack() {
		if (!attackActive) {
			return;
		}
		wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
		EndDamage();
		animator.SetTrigger("AttackEnd");
		attackActive = false;
		wizard.EndAttack();
		wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);
        // Heal and buff entries deferred by StartDamage are applied here, then the flags are reset
        // for the next attack.
        if (isSapHealth || isAttackBuff || isResistance) {
            ComboAttacksOnDamageEnd();
            isSapHealth = false;
            isAttackBuff = false;
			isResistance = false;
        }

		if(wizard!=null)
		if (wizard.doHealthIncreaseEveryTurn && wizard.turns != null) {
			var turnObject = Array.Find(wizard.turns.ToArray(), t => { return t.damageType == AttackDamage.DamageType.Heal; });
			if (turnObject != null && turnObject.maxTurns > 0 && turnObject.currentTurn < turnObject.maxTurns) {
				var gid = wizard.GetComponent<DamageHandler>().StartDamage(turnObject.damageType, turnObject.damageValue, wizard, this);
				wizard.GetComponent<DamageHandler>().EndDamage(gid);
			}
		}
	}

    /// <summary>
    /// Applies the deferred entries. Heals go to the caster. Buff, booster or resistance entries
    /// with a positive turn count go to the opponents in wizardsBehaviour when negative and to the
    /// caster when positive. A zero value or zero turns applies nothing. Example: AttackBuffs of
    /// -10 for 2 turns adds a 2-turn debuff to each of the latest opponents.
    /// </summary>
    void ComboAttacksOnDamageEnd()
    {
        DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
        Array.ForEach(damages, damage =>
        {
            float damageValue = damage.damage;
            if(damage.damageType == AttackDamage.DamageType.Heal) {
                attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, true);
            }
            else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster || damage.damageType == AttackDamage.DamageType.Resistance)
            {
                if (damage.noOfTurns > 0)
                {
					if (damage.damage < 0)
					{
                        // The loop variable hides the field of the same name and iterates that
                        // field's opponents.
                        foreach (var wizardsBehaviour in wizardsBehaviour)
                        {
                            var opponentDamageHandler = wizardsBehaviour.GetComponent<DamageHandler>();
                            wizardsBehaviour.AddTurn(wizardsBehaviour, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
                            string gid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizardsBehaviour, this);
                            opponentDamageHandler.EndDamage(gid);
                        }
                    }
					else if (damage.damage > 0)
					{
						wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
						var gid = attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
                        attackerDamageHandler.EndDamage(gid);
                    }
                }
            }
        });
    }

	/// <summary>
	/// This functions starts the damage from the attack sprite and also plays the start attack sound.
	/// </summary>
	public void ExecuteAttack() {
		// Returns unless AttackAtPosition has activated an attack.
		if (!attackActive) {
			return;
		}
		StartCoroutine(DoProjectileRain());
	}

	public void PlayImpactEffect(int showDamageAtEnd = 0) {
	}

	#region Animations

	public void DefaultSpeedUpAnimation() {
		attackDuration = defaultAttackDuration;
	}

	/// <summary>
	/// Halving the duration also raises the value StartDamage gets by dividing by it: a default of
	/// 3 becomes 1.5, so a Damage entry of 30 starts at 20 instead of 10.
	/// </summary>
	public void DoubleSpeedUpAnimation() {
		attackDuration = defaultAttackDuration / 2;
	}

	/// <summary>
	/// Example: a default of 3 becomes 1, shortening both the ball rain and the damage divisor.
	/// </summary>
	public void TrippleSpeedUpAnimation() {
		attackDuration = defaultAttackDuration / 3;
	}
	#endregion
}

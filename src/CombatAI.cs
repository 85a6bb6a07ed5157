/*
 * Drives attacks for a wizard and enables itself in Start only for the Right team. When the wizard
 * signals it is ready, a timer fires after 0.1 s and HandleAttack picks a random enabled IAttack
 * component and aims it according to its type. Targets are living wizards in base on the attack's
 * trigger team, skipping any whose summon still has health. When no target is found or the attack
 * cannot run, the timer restarts with a random 0.8 to 2.0 s delay, so the attempt repeats.
 */
using UnityEngine;
using System;

public partial class CombatAI: MonoBehaviour {
  private WizardController wizard;
  private Timer attackDelay;
  public Vector2 attackDelayRange;
  
  /// <summary>
  /// Sets the default range; a value serialized on the component replaces it after construction.
  /// </summary>
  public CombatAI() {
    this.attackDelayRange = new Vector2(0.08f, 0.1f);
  }
  
  void Awake() {
    wizard = GetComponent<WizardController>();
    // Each CombatAI adds its own Timer, whose timeout calls HandleAttack once the AI is enabled.
    attackDelay = gameObject.AddComponent<Timer>();
  }
  
	void Start() {
		if (wizard.team == WizardController.Team.Right) {
			EnableCombatAI ();
		} else {
			DisableCombatAI ();
		}
	}

	public virtual void StartTimer () {
		attackDelay.StartTimer (0.1f);
	}

  /// <summary>
  /// Enable and Disable add and remove the same two handlers, so each Enable should be matched by
  /// one Disable to avoid duplicate subscriptions.
  /// </summary>
  public virtual void EnableCombatAI() {
    attackDelay.OnTimeout += HandleAttack;
    wizard.OnAttackReady += StartTimer;
  }
  
  public virtual void DisableCombatAI() {
		attackDelay.OnTimeout -= HandleAttack;
		wizard.OnAttackReady -= StartTimer;
	}

	/// <summary>
	/// Chooses uniformly among this object's enabled components that implement IAttack.
	/// </summary>
	public virtual IAttack GetIAttack(bool doAttack) {
		MonoBehaviour[] attacks = Array.FindAll (GetComponents<MonoBehaviour> (), (MonoBehaviour obj) => {
			bool isEnabled = true;
			return obj is IAttack && obj.enabled == isEnabled;
		});

		return attacks[UnityEngine.Random.Range (0, attacks.Length)] as IAttack;
	}
  
    public virtual WizardController GetRandomOpponent (WizardController.Team triggerTeam)  {
		WizardController[] targets = Array.FindAll (WizardController.FindAll (WizardController.Team.Both), (WizardController opp) => {
			// A wizard is skipped while its summon still has health.
			bool isValid = !opp.IsDead && opp.InBase && opp.team == triggerTeam;
			if (opp.summonWizard != null && opp.summonWizard.health != 0) {
				isValid = false;
			}
			return isValid;
		});
	  
		// With no target, the retry timer is restarted here before null is returned.
		if (targets.Length == 0) {
			attackDelay.StartTimer(0.8f + UnityEngine.Random.value*1.2f);
			return null;
		}
		
		WizardController target = targets[UnityEngine.Random.Range(0, targets.Length)];
		return target;
  }

	public virtual WizardController[] GetAllOpponents (WizardController.Team triggerTeam) {
			WizardController[] targets = Array.FindAll (WizardController.FindAll (WizardController.Team.Both), (WizardController opp) => {
			bool isValid = !opp.IsDead && opp.InBase && opp.team == triggerTeam;
			if (opp.summonWizard != null && opp.summonWizard.health != 0) {
				isValid = false;
			}
			return isValid;
		});

		if (targets.Length == 0) {
			attackDelay.StartTimer(0.8f + UnityEngine.Random.value*1.2f);
			return null;
		}
		return targets;
	}

	public virtual void HandleAttack () {
		var didAttack = ActuallyHandleAttack ();
		if (!didAttack) {
			// A failed attack is retried after a 0.8 to 2.0 s delay via the timer.
			attackDelay.StartTimer(0.8f + UnityEngine.Random.value*1.2f);
		}
	}
	public virtual WizardController[] GetSomeOpponents (WizardController.Team triggerTeam) {
		var allOpponents = GetAllOpponents (triggerTeam);
		if (allOpponents == null || allOpponents.Length == 0)
			return new WizardController[0];
		// Each opponent is kept with a one-in-two chance.
		return Functional.Select (allOpponents, (WizardController o) => UnityEngine.Random.value < .5f ? o : null);
	}
  /// Returns false if we haven't found any opponents and couldn't attack.
	public virtual bool ActuallyHandleAttack () {
		// Summons keep attacking even when IsDead is set; other dead wizards return false, which
		// makes HandleAttack schedule a retry.
		if (!wizard.IsSummon && wizard.IsDead) return false;
		IAttack attack = GetIAttack (true);
		
		if (attack.AttackType == AttackType.Self) {
			attack.StartAttack (new WizardController[] { wizard });
			return true;
		} else if (attack.AttackType == AttackType.Multi) {
			WizardController[] targets = GetAllOpponents (attack.TriggerTeam);
			if (targets == null || targets.Length == 0) return false;
			if (targets != null) {
				// Melee multi-attacks hit a random subset of the valid targets rather than all of
				// them.
				if (attack is MeleeAttack) targets = GetSomeOpponents (attack.TriggerTeam);
				attack.StartAttack (targets);
				return true;
			}
		} else if (attack.AttackType == AttackType.AOE) {
			// AOE aims at a fixed point mirrored for the Right team, so (3.5, -0.5) becomes (-3.5,
			// -0.5).
			Vector2 attackPosition = new Vector2 (3.5f, -0.5f);
			if (wizard.team == WizardController.Team.Right) {
				attackPosition.x = -attackPosition.x;
			}
			attack.AttackAtPosition (attackPosition);
      return true;
    } else if (attack.AttackType == AttackType.Single) {
      var target = GetRandomOpponent (attack.TriggerTeam);
      if (target == null) return false;
      attack.StartAttack (new WizardController[] { target });
      return true;
    }
		return false;
	}
}

using UnityEngine;

/// <summary>
/// The attack component of a non-gesture active ability (isNonGestureAbility 2), added to the character by
/// ArenaManager.LoadIAttack in place of the disabled attack of the prefab. Using it runs the ability through the
/// trick manager, as a card dropped on the targets does: a TrickAttack carries the ability's damages and the turn
/// resumes.
/// </summary>
public class ActiveAbilitesAttack : MonoBehaviour, IAttack
{
	TrickManager tricksManager;
	AttackInfo model;
	WizardController wizard;
	float effectRadius = 2f;

	public string AttackId { get; set; }
	public string AttackCode { get; set; }
	public float AttackDuration { get; set; }
	public float EffectRadius { get { return effectRadius; } set { effectRadius = value; } }
	public AttackDamage[] Damages { get; set; }
	public float CooldownTime { get; set; }
	public bool LateExecute { get; set; }
	public AttackType AttackType { get; set; }
	public int GestureType { get; set; }
	public string ReactTriggerName { get; set; }
	public WizardController.Team TriggerTeam { get; set; }
	public int AttackCycles { get; set; }
	public int CurrentAttackCycle { get; set; }
	public int TriggerAtHealh { get; set; }
	public int NoOfTurns { get; set; }
	public AttackTrigger.TriggerType TriggerType { get; set; }
	public Constants.Shake ShakeType { get; set; }
	public Constants.CriticalFxType CriticalFxType { get; set; }

	public void Init(TrickManager tricksManager, AttackInfo model, WizardController wizard)
	{
		this.tricksManager = tricksManager;
		this.model = model;
		this.wizard = wizard;
	}

	/// <summary>
	/// The ability on the given targets, aimed at the first one.
	/// </summary>
	public void StartAttack(WizardController[] opponents)
	{
		tricksManager.OnActiveAbilityAttack(model, opponents, opponents[0].transform.position, wizard, null);
	}

	/// <summary>
	/// The ability on the opponents within EffectRadius of the position.
	/// </summary>
	public void AttackAtPosition(Vector2 position)
	{
		tricksManager.OnActiveAbilityAttack(model, WizardController.OpponentsInRadius(effectRadius, TriggerTeam, position, wizard), position, wizard, null);
	}

	// The TrickAttack that runs the ability plays its effects and ends it.
	public void PlayImpactEffect(int showDamageAtEnd = 0) { }
	public void EndAttack() { }
	public void ExecuteAttack() { }
	public void AttackNext() { }
	public void DefaultSpeedUpAnimation() { }
	public void DoubleSpeedUpAnimation() { }
	public void TrippleSpeedUpAnimation() { }
}

/*
 * Contract for an attack: its id, code and timing, damage entries, cycle and trigger settings, and
 * calls to start it, aim it at a point, execute it, end it and change its animation speed.
 */
using UnityEngine;

public interface IAttack{
	string AttackId { get;}
	string AttackCode{ get;}
	float AttackDuration { get; set;}

	float EffectRadius{ get; set; }

	AttackDamage[] Damages{get;set;}
	float CooldownTime{get;set;}
	bool LateExecute{get;set;}
	AttackType AttackType{get;set;}
	int GestureType{get;set;}
	string ReactTriggerName{get;set;}
	WizardController.Team TriggerTeam{get;set;}
	int AttackCycles{get;set;}
	/// <summary>
	/// Works alongside AttackCycles; the interface itself puts no bound on either value.
	/// </summary>
	int CurrentAttackCycle{get;set;}
	int TriggerAtHealh{get;set;}
	int NoOfTurns{get;set;}
	AttackTrigger.TriggerType TriggerType{get;set;}
	Constants.Shake ShakeType{get;set;}
	Constants.CriticalFxType CriticalFxType{get;set;}
	void StartAttack(WizardController[] opponents);
	void AttackAtPosition(Vector2 position);
	/// <summary>
	/// When callers leave out the int argument, it defaults to 0.
	/// </summary>
	void PlayImpactEffect(int showDamageAtEnd = 0);

	void EndAttack();
	void ExecuteAttack();
	void AttackNext();
	void DefaultSpeedUpAnimation();
	void DoubleSpeedUpAnimation();
	void TrippleSpeedUpAnimation();
};

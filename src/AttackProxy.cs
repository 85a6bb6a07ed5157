/*
 * Wraps an IAttack so that starting an attack is either sent as a network command or run locally
 * after a delay. When the dispatcher reports the network as active, StartAttack and
 * AttackAtPosition build an AttackCommand and give it to the dispatcher instead of running the
 * wrapped attack. Otherwise they schedule the wrapped attack's own method as a coroutine on the
 * wizard, waiting 1.5 seconds in PVP combat and zero seconds otherwise. Most settings pass through
 * to the wrapped attack, but cycle, turn, trigger, shake and critical-fx values are held on the
 * proxy itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class AttackProxy : IAttack
{
	private WizardController.Team triggerTeam;
	private int noOfTurns;
	private AttackTrigger.TriggerType triggerType;
	[Header("Shake System")]
	private Constants.Shake shakeType;
	public Constants.CriticalFxType criticalFxType;

	private IAttack attack;
    private NetworkEventDispatcher eventDispatcher;
    private WizardController wizard;

    /// <summary>
    /// The wrapped attack is cast to MonoBehaviour to find the WizardController on its GameObject,
    /// so it must sit on a wizard. The dispatcher is looked up once here, so one should already be
    /// in the scene.
    /// </summary>
    public AttackProxy(IAttack attack)
    {
        this.attack = attack;
        this.eventDispatcher = GameObject.FindObjectOfType<NetworkEventDispatcher>();
        this.wizard = (attack as MonoBehaviour).GetComponent<WizardController>();
    }

	public void StartAttack(WizardController[] opponents){
		if(eventDispatcher.NetworkActive){
			var token    = new AttackCommand();
			token.attackCode 	= AttackCode;
			token.attacker		= this.wizard.uniqueId;
			// Map turns each opponent into its uniqueId, so the command carries ids rather than
			// object references.
			token.targets 		= Functional.Map<string, WizardController>(opponents, it => it.uniqueId);


			eventDispatcher.NetworkCmdAttackCommand(token, false);
		}else{
			if (GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat)
			{
				// In PVP combat the local attack starts 1.5 seconds after the call.
				this.DoWithDelay(1.5f, () => {
					this.attack.StartAttack(opponents);
				});
			}
			else
			{
				// A zero delay still goes through the coroutine, so the attack starts after this
				// method returns rather than inside it.
				this.DoWithDelay(0f, () => {
					this.attack.StartAttack(opponents);
				});
			}
		}
	}

	public void AttackAtPosition(Vector2 position){
		if(eventDispatcher.NetworkActive){
			var token    = new AttackCommand();
			token.attackCode 	= AttackCode;
			token.attacker		= this.wizard.uniqueId;
			// A positional attack sends null targets and carries the point in attackPosition
			// instead.
			token.targets 		= null;
			token.attackPosition = position;

			eventDispatcher.NetworkCmdAttackCommand(token, false);
		}else{
			if (GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat)
			{
				this.DoWithDelay(1.5f, () => {
					this.attack.AttackAtPosition(position);
				});
			}
			else
			{
				this.DoWithDelay(0f, () => {
					this.attack.AttackAtPosition(position);
				});
			}
		}
	}

	public void PlayImpactEffect (int showDamageAtEnd = 0)
	{
	}

	public void EndAttack(){
	}

	public void ExecuteAttack(){
	}

	public void AttackNext(){
	}

	#region implemented abstract members of IAttack

	/// <summary>
	/// The cycle and health-trigger values are stored on the proxy and never reach the wrapped
	/// attack.
	/// </summary>
	public int AttackCycles { get; set; }

	public int CurrentAttackCycle { get; set; }

    public int TriggerAtHealh { get; set; }

	public string AttackId {
		get {
			return attack.AttackId;
		}
	}

	/// <summary>
	/// This is the code placed in outgoing AttackCommands, read from the wrapped attack.
	/// </summary>
	public string AttackCode {
		get {
			return attack.AttackCode;
		}
	}

	public float AttackDuration {
		get {
			return attack.AttackDuration;
		}
		set {
			attack.AttackDuration = value;
		}
	}

	public float EffectRadius {
		get {
			return attack.EffectRadius;
		}
		set {
			attack.EffectRadius = value;
		}
	}

	public AttackDamage[] Damages {
		get {
			return attack.Damages;
		}
		set {
			attack.Damages = value;
		}
	}

	public float CooldownTime {
		get {
			return attack.CooldownTime;
		}
		set {
			attack.CooldownTime = value;
		}
	}

	public WizardController.Team TriggerTeam {
		get {
			return attack.TriggerTeam;
		}
		set {
			attack.TriggerTeam = value;
		}
	}

	public bool LateExecute {
		get {
			return attack.LateExecute;
		}
		set {
			attack.LateExecute = value;
		}
	}

	public AttackType AttackType {
		get {
			return attack.AttackType;
		}
		set {
			attack.AttackType = value;
		}
	}

	public int GestureType {
		get {
			return attack.GestureType;
		}
		set {
			attack.GestureType = value;
		}
	}

	public string ReactTriggerName {
		get {
			return attack.ReactTriggerName;
		}
		set {
			attack.ReactTriggerName = value;
		}
	}

	/// <summary>
	/// Setting this changes only the proxy's field, not the wrapped attack.
	/// </summary>
	public int NoOfTurns {
		get {
			return noOfTurns;
		}
		set {
			noOfTurns = value;
		}
	}

	public AttackTrigger.TriggerType TriggerType {
		get {
			return triggerType;
		}
		set {
			triggerType = value;
		}
	}

	public Constants.Shake ShakeType {
		get {
			return shakeType;
		}
		set {
			shakeType = value;
		}
	}

	public Constants.CriticalFxType CriticalFxType {
		get {
			return criticalFxType;
		}
		set {
			criticalFxType = value;
		}
	}

	#endregion

	/// <summary>
	/// A null action is ignored. The coroutine runs on the wizard, so it stops if that wizard's
	/// object is disabled or destroyed.
	/// </summary>
	private void DoWithDelay (float delay, System.Action action)
	{
		if (action == null)
			return;
		wizard.StartCoroutine (DoWithDelayCoroutine (delay, action));
	}

	private IEnumerator DoWithDelayCoroutine (float delay, System.Action action)
	{
		yield return new WaitForSeconds (delay);
		action ();
	}

	public void DefaultSpeedUpAnimation(){
	}

	public void DoubleSpeedUpAnimation(){
	}

	public void TrippleSpeedUpAnimation(){
	}

}

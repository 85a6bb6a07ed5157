/*
 * Runs a channelled beam attack for one wizard. StartAttack filters the targets and starts
 * HandleMultiAttackCoroutine, which sweeps a target point across the opponents in turn and passes
 * it to ActuallyAttackAtPosition every frame. That method starts the animation on its first call
 * and sets the current opponent. When the beam effect reports that its loop has begun,
 * EffectLoopCoroutine applies the hits on each change of opponent, and a timed ForceEndAttack is
 * scheduled. Update and LateUpdate keep the beam's ends on the skeleton bones each frame.
 * EndAttack tears everything down once, guarded by attackActive, and applies the combo effects
 * gathered during the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Passed to OnActivateTapToBlock; only ShieldAndTapToBlock makes opponents block there.
/// </summary>
public enum TapToBlockType
{
    ShieldAndTapToBlock,
    TapToBlockOnly
}

/// <summary>
/// Beam attack.
/// </summary>
public partial class BeamAttack : MonoBehaviour, IAttack
{
	[SerializeField] private string attackId;
	/// <summary>
	/// Turn count passed to AddTurn for stun hits and for damages spread over the duration.
	/// </summary>
	private int noOfTurns;
	[SerializeField] private string attackCode;
	public int GestureType { get; set; }
	public string startBoneName;
	public string targetBoneName;
	public string triggerName;
	public string reactTriggerName;
	public float attackDuration;
	public float cooldownTime;
	private float defaultAttackDuration;

	// Visual effects
	public MonoBehaviour attackEffect;
	public MonoBehaviour attackStartEffect;
	public MonoBehaviour attackEndEffect;
	public AttackDamage[] damages;
	public GameObject ambientEffectPrefab;
	public GameObject impactEffectPrefab;
	/// <summary>
	/// Loaded from Resources in Awake when unset; BlockEffect instantiates it over the opponent.
	/// </summary>
	GameObject tapToBlockEffectPrefab = null;
	/// <summary>
	/// These three flags are set in EffectLoopCoroutine when the damage list holds heal,
	/// buff/booster or resistance entries. EndAttack uses them to run ComboAttacksOnDamageEnd once,
	/// then clears them.
	/// </summary>
	private bool isSapHealth = false;
	private bool isAttackBuff = false;
	private bool isResistance = false;
	// Data
	public int TriggerAtHealh { get; set; }

	public string AttackId
	{
		get
		{
			return attackId;
		}

		set
		{
			attackId = value;
		}
	}

	public string AttackCode
	{
		get
		{
			return attackCode;
		}
	}

	public int NoOfTurns
	{
		get
		{
			return noOfTurns;
		}

		set
		{
			noOfTurns = value;
		}
	}

	public string ReactTriggerName
	{
		get
		{
			return reactTriggerName;
		}

		set
		{
			reactTriggerName = value;
		}
	}

	public int AttackCycles { get; set; }
	public int CurrentAttackCycle { get; set; }

	public float AttackDuration
	{
		get
		{
			return attackDuration;
		}

		set
		{
			attackDuration = value;
		}
	}

	public AttackDamage[] Damages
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

	private Bone startBone;
	private Animator animator;
	private bool attackActive = false;
	private WizardController wizard;
	private WizardController opponent;
	private WizardController[] opponents;
	private Vector2 attackTarget;
	public Vector2 startOffset;
	/// <summary>
	/// Static, so every BeamAttack shares one looping source; the first Awake creates it, and the
	/// end of each effect loop stops it.
	/// </summary>
	private static AudioSource audioSource;
	private SoundEffect soundEffect;
	public AudioClip effectStart;
	public AudioClip effectLoop;
	public AudioClip effectEnd;
	public AudioClip[] voEffects;
	private IEffect iImpactEffect;
	private WizardController.Team triggerTeam;
	private AttackType attackType;
	/// <summary>
	/// Set true on a change of target and on a forced end; cleared when the attack starts and in
	/// EndAttack.
	/// </summary>
	private bool resetTimer;
	private AttackTrigger.TriggerType triggerType;
	private EffectManager effectManager;
	/// <summary>
	/// Reset to 0 in EndAttack.
	/// </summary>
	public int totalWizardCount;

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
	/// Always reports false; assignments are discarded.
	/// </summary>
	public bool LateExecute
	{
		get
		{
			return false;
		}

		set
		{
		}
	}

	/// <summary>
	/// The getter derives the value from the wizard's team (Left gives Multi, otherwise Single) and
	/// does not read the field the setter stores.
	/// </summary>
	public AttackType AttackType
	{
		get
		{
			if ( wizard.team == WizardController.Team.Left )
				return global::AttackType.Multi;
			return global::AttackType.Single;
		}

		set
		{
			attackType = value;
		}
	}

	/// <summary>
	/// Always 0; assignments are discarded.
	/// </summary>
	public float EffectRadius
	{
		get
		{
			return 0.0f;
		}

		set
		{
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

	/// <summary>
	/// Caches sibling components and creates the circle and line lists that the cleanup methods
	/// iterate. It also subscribes OnEffectLoopBegin, so damage starts only once the beam effect's
	/// loop begins.
	/// </summary>
	private void Awake()
	{
		wizard = GetComponent<WizardController>();
		soundEffect = GetComponent<SoundEffect>();
		effectManager = GetComponent<EffectManager>();
		lineRenderers = new List<LineRenderer>();
		enemyCircles = new List<GameObject>();

		if(lineMaterial == null)
		{
			lineMaterial = Resources.Load<Material>("Materials/BeamLineMaterial") as Material;
		}

		animator = GetComponent<Animator>();

		// Looked up only when a name is set; Update looks the bone up again on every active frame.
		if ( !string.IsNullOrEmpty(startBoneName) )
			startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);

		IEffect effect = attackEffect as IEffect;
		if ( effect != null )
		{
			effect.OnEffectLoopBegin += OnEffectLoopBegin;
			effect.Wizard = wizard;
		}
		// Registering the prefabs lets effectManager.AddEffect create the impact effect later in
		// EffectLoopCoroutine.
		if ( ambientEffectPrefab != null )
			effectManager.RegisterEffect(ambientEffectPrefab);
		if ( impactEffectPrefab != null )
			effectManager.RegisterEffect(impactEffectPrefab);

		// Checked against the static field, so only the first instance creates the audio object.
		if ( audioSource == null )
		{
			audioSource = new GameObject("Audio:BeamEffect").AddComponent<AudioSource>();
			audioSource.loop = true;
		}

		if (tapToBlockEffectPrefab == null)
		{
			tapToBlockEffectPrefab =  Resources.Load("Prefabs/GamePlay/TapToBlock") as GameObject;
		}

		// The speed-up methods divide this stored value. Example: an original duration of 6
		// becomes 3 under double speed and 2 under triple speed.
		defaultAttackDuration = attackDuration;
	}

	/// <summary>
	/// Handler for the beam effect's loop-begin event. Tap-to-block appears only when the attacker
	/// is on the Right team. The Invoke caps the attack: with attackDuration 6, ForceEndAttack runs
	/// 6 s later unless EndAttack's CancelInvoke removes it first.
	/// </summary>
	private void OnEffectLoopBegin()
	{
		StartCoroutine(EffectLoopCoroutine());
		if(Utility.IsTapToBlockEnabled())
		{
			if(wizard != null && wizard.team == WizardController.Team.Right)
			{
				BlockEffect();
			}
		}
		
		Invoke("ForceEndAttack", attackDuration);
	}

	/// <summary>
	/// Called by name through Invoke, so renaming it silently stops the timed end.
	/// </summary>
	private void ForceEndAttack()
	{
		resetTimer = true;
		EndAttack();
	}

	/// <summary>
	/// Places a tap-to-block marker at the opponent's ImpactHeadFx bone while the opponent is in
	/// base; blockPosition stays at zero when there is no skeleton or no such bone. The marker
	/// leaves opponent.tapToBlockGos by one of two routes: TapToBlock's OnRemove calling
	/// RemoveTapToBlock, or the 2-second callback below. Each route checks Contains, so whichever
	/// runs second finds nothing to do.
	/// </summary>
	private void BlockEffect()
	{
		GameObject varObject = null;
		// Captured so the delayed callback acts on the opponent as it was now, not on whatever the
		// opponent field holds 2 s later.
		WizardController blockOpponent = opponent;
		Vector2 blockPosition = Vector2.zero;
		
		if(opponent != null && opponent.InBase)
		{
			opponent.damageHandler.isBlockAvailable = true;
			if(opponent.GetComponent<Spine.Unity.SkeletonAnimator>() != null)
			{
				var opponentBone = opponent.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone("ImpactHeadFx");
				if(opponentBone != null)
				{
					var pos = opponent.transform.TransformPoint(new Vector3(opponentBone.WorldX, opponentBone.WorldY, 0.0f));
					blockPosition = new Vector2(pos.x, pos.y);
				}
			}
			
			varObject = Instantiate(tapToBlockEffectPrefab);
			wizard.arenaManager.BlockReady();
			varObject.transform.position = blockPosition;
			opponent.tapToBlockGos.Add(varObject);
			var tapToBlock = varObject.transform.GetComponent<TapToBlock>();
			tapToBlock.StartCoroutine(tapToBlock.ShowTutorial(wizard, opponent));
			tapToBlock.OnRemove += RemoveTapToBlock;
		}
		
		// Started even when no marker was created, in which case varObject is still null.
		StartCoroutine(DestroyTapToBlock(() =>
		{
			if(blockOpponent != null && blockOpponent.tapToBlockGos.Contains(varObject))
			{
				wizard.arenaManager.StopTapToBlockTutorial();
				blockOpponent.tapToBlockGos.Remove(varObject);
				Destroy(varObject);
				varObject = null;
			}
		}));
	}
	
	/// <summary>
	/// Waits a fixed 2 s, then runs the callback if one was given.
	/// </summary>
	IEnumerator DestroyTapToBlock(System.Action callBack)
	{
		yield return new WaitForSeconds(2.0f);
		if(callBack != null)
			callBack();
	}

	/// <summary>
	/// Unsubscribes first, so one marker cannot trigger removal twice. It uses the current opponent
	/// field, unlike the timed callback.
	/// </summary>
	public void RemoveTapToBlock(GameObject varObject)
	{	
		varObject.transform.GetComponent<TapToBlock>().OnRemove -= RemoveTapToBlock;
		if(opponent != null && opponent.tapToBlockGos.Contains(varObject))
		{
			wizard.arenaManager.StopTapToBlockTutorial();
			opponent.tapToBlockGos.Remove(varObject);
			Destroy(varObject);
			varObject = null;
		}	
	}
	
	/// <summary>
	/// Each frame while attackActive, compares opponent with the last handled one. On a change, it
	/// ends the old target's reaction, impact effect, continuous damages and ambient effect, then
	/// hits the new target. Continuous damages are kept by guid until the next switch or the end of
	/// the loop.
	/// </summary>
	IEnumerator EffectLoopCoroutine()
	{
		soundEffect.PlaySound(effectLoop, false);

		List<string> guids = new List<string>();
		List<WizardController> finalOpponents = new List<WizardController>();
		var currentOpponent = (WizardController)null;
		while ( attackActive )
		{
			// Also fires on the first frame with a target, since currentOpponent starts as null.
			if (currentOpponent != opponent)
			{
				ResetBeamLines();
				resetTimer = true;
				if(currentOpponent != null)
				{
					currentOpponent.ReactEnd();
					if ( iImpactEffect != null )
						iImpactEffect.EndEffect();
					if(currentOpponent != null)
					{
					    guids.ForEach(guid =>
						((WizardController) currentOpponent).GetComponent<DamageHandler>().EndDamage(guid));
					    guids.Clear();
					    
					    if ( currentOpponent.ambientEffect != null )
					    {
						    currentOpponent.ambientEffect.EndEffect();
						    Destroy(((MonoBehaviour) currentOpponent.ambientEffect).gameObject);
						    currentOpponent.ambientEffect = null;
					    }
					}

				}
				if ( opponent != null )
				{
					// The hit is skipped while the opponent has a living summon.
					if(opponent.summonWizard == null || opponent.summonWizard.IsDead)
					{
					    var opponentDamageHandler = opponent.GetComponent<DamageHandler>();
					    var attackerDamageHandler = wizard.GetComponent<DamageHandler>();

					    // Only the visuals depend on InBase; an opponent out of base shows a
					    // strategy hint instead, but damage below is still applied.
					    if ( opponent.InBase )
					    {
						    opponent.React(reactTriggerName);
						    // Created once and reused across switches until its OnEffectEnd clears
						    // it.
						    if ( iImpactEffect == null && effectManager != null )
						    {
							    iImpactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
							    iImpactEffect.OnEffectEnd += OnImpactEffectEnd;
						    }
						    iImpactEffect.StartPos = attackTarget;
						    var impactShield = opponent.GetComponent<Shield>();
						    // The impact visual is started only when the opponent has no active
						    // shield.
						    if ( !(impactShield != null && impactShield.attackActive) )
						    {
							    iImpactEffect.Wizard = wizard;
							    iImpactEffect.StartEffect();
						    }
						    if ( ambientEffectPrefab != null )
						    {
						    	if(opponent.ambientEffect != null)
						        {
							        opponent.ambientEffect.EndEffect();
							        Destroy(((MonoBehaviour) opponent.ambientEffect).gameObject);
							        opponent.ambientEffect = null;
						        }

							    opponent.ambientEffect = Instantiate(ambientEffectPrefab).GetComponent<SpriteEffect>();
							    opponent.ambientEffect.StartPos = new Vector2(opponent.transform.position.x,
								    opponent.transform.position.y);
							    opponent.ambientEffect.StartEffect();
						    }
					    }
					    else
					    {
						    wizard.arenaManager.strategyHintHandler.ShowStrategyHelp(wizard,
							    StrategyHintHandler.StrategyHintType.DontWasteOnMovedOpponent);
					    }
				        //Apply Favorite Damage
				        if (!finalOpponents.Contains(opponent))
				        {
				           finalOpponents.Add(opponent);
				           attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, this.cooldownTime);
				        }

				        // Damage entries are scaled by the attacker through GetTotalDamage; other
				        // types use the raw value. Heal, buff/booster and resistance only set
				        // flags here and take effect at EndAttack.
				        Array.ForEach(damages, damage =>
					    {
						    var damageValue = damage.damageType == AttackDamage.DamageType.Damage
							    ? attackerDamageHandler.GetTotalDamage(damage.damage, opponent)
							    : damage.damage;
							
						    if (damage.damageType == AttackDamage.DamageType.Heal)
						    {
							    isSapHealth = true;
						    }
						    else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || 
						             damage.damageType == AttackDamage.DamageType.DamageBooster)
						    {
							    isAttackBuff = true;
						    }
						    else if(damage.damageType == AttackDamage.DamageType.Resistance)
						    {
							    isResistance = true;
						    }
						    else if (damage.damageType == AttackDamage.DamageType.Stun && opponent != null && !opponent.IsTreasureChest)
						    {
							    // Stun is started and ended at once, as a single hit, unless an active
							    // shield stops it. Its duration comes from the turns added through AddTurn.
							    string guid = null;
							    if (opponent.GetComponent<Shield>() == null)
							    {
								    guid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
							    }
							    else if (!opponent.GetComponent<Shield>().attackActive)
							    {
								    guid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
							    }
							    if (guid != null)
							    {
								    opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
								    opponentDamageHandler.EndDamage(guid);
							    }
						    }
						    else
						    {
							    // Continuous damage is divided by the duration: 30 over an
							    // attackDuration of 6 gives 5. A duration of 0 leaves the value
							    // whole.
							    if (attackDuration > 0)
							    {
								    damageValue = damageValue / attackDuration;
							    }
							    totalhitCount++;
							    guids.Add(opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, true, true));
							    opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
						    }
					    });

					    // The on-hit artifact bonus is split evenly over all stored opponents,
					    // applied as one instant start/end: 12 with 3 opponents gives 4 per hit.
					    var extraValue = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
				        if (extraValue > 0)
					    {
						    extraValue = extraValue / opponents.Length;
						    var guid = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, extraValue, wizard);
						    opponentDamageHandler.EndDamage(guid);
					    }

					    // The critical sound takes precedence over effectEnd.
					    if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
					    {
				                soundEffect.PlaySound(criticalFxTypeAudio, false);
					    }
					    else if ( effectEnd != null )
					    {
						    soundEffect.PlaySound(effectEnd, false);
					    }
					}
				}
				// Marks this opponent as handled. When the beam has no target, the last real
				// target is restored, so the next frame counts it as a new switch and hits it
				// again; finalOpponents still blocks a repeat of the favorite damage.
				currentOpponent = opponent;
				if ( opponent == null )
					opponent = previousOpponent;
			}
			// A zero duration runs a single pass instead of looping.
			if(attackDuration == 0)
				break;

			yield return null;
		}
		// On exit, ends any continuous damages still running on the last target and stops the
		// shared audio source.
		finalOpponents = null;
		if(currentOpponent != null)
		{
			guids.ForEach(guid =>
				((WizardController) currentOpponent).GetComponent<DamageHandler>().EndDamage(guid));
			guids = null;
		}
		if(audioSource != null)
		{
		 	audioSource.Stop ();
		}
	}

	/// <summary>
	/// Clearing the reference makes the next switch create a fresh impact effect.
	/// </summary>
	private void OnImpactEffectEnd(IEffect obj)
	{
		iImpactEffect.OnEffectEnd -= OnImpactEffectEnd;
		iImpactEffect = null;
	}

	/// <summary>
	/// Drops null entries, applies taunt filtering, and ignores the call when nothing is left, an
	/// attack is running or the wizard is not ready. The stored array is used later by
	/// DestroyIfDead, EndAttack and the artifact split; EndAttack removes the subscription made
	/// here.
	/// </summary>
	public void StartAttack(WizardController[] opponents)
	{
		opponents = System.Array.FindAll(opponents, it => it != null);
		// Account for the Taunt status
		opponents = ArenaManager.GetTauntWizards(opponents, wizard);
		
		if ( opponents.Length == 0 )
			return;

		if ( attackActive || !wizard.AttackReady )
			return;

		this.opponents = opponents;
		StartCoroutine(HandleMultiAttackCoroutine(opponents));
		wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
	}

	/// <summary>
	/// Narrows the stored opponents to living ones, then blocks with the first of them (the loop
	/// exits after one pass) and with the current target. If this leaves the array empty,
	/// DestroyIfDead ends the attack on the next Update.
	/// </summary>
	private void OnActivateTapToBlock(TapToBlockType type)
	{
		if (type == TapToBlockType.ShieldAndTapToBlock)
		{
			opponents = System.Array.FindAll(opponents, opp => opp != null && !opp.IsDead);
			var length = opponents.Length;
			for (int i = 0; i < length; i++)
			{
				opponents[i].Block();
				break;
			}
			if (opponent != null)
				opponent.Block();
		}
	}

	/// <summary>
	/// Budgets the duration between dwelling and moving. With attackDuration 6 and 2 opponents:
	/// moveWaitTime = 0.25 × 1 × 3 = 0.75, and attackTime = (6 − 0.75) / 6 = 0.875 s per dwell.
	/// While moving, null is passed as the candidate, so the target is looked up from the position.
	/// </summary>
	IEnumerator HandleMultiAttackCoroutine(WizardController[] opponents)
	{
		float moveTime = 0.25f;
		var moveWaitTime = moveTime * (opponents.Length - 1) * 3;
		var attackTime = (attackDuration - moveWaitTime) / (opponents.Length * 3);
		var timer = 0.0f;

		int opponentId = 0;
		totalhitCount = 0;
		multiAttackActive = true;
		// Fallback point on the opposing side, used while the opponent at the current index is
		// missing, dead or out of base.
		var targetPosition = new Vector2(wizard.team == WizardController.Team.Right ? -3.5f : 3.5f, -0.5f);
		var opponentPosition = Vector2.zero;
		float moveSpeed = 0.0f;

		// Moves the target bone's offset onto the opponent's base: bone world position − transform
		// position + CurrentBasePosition. If the bone is missing, the base position itself is
		// used.
		System.Func<int, Vector2> updateInitialPosition = id =>
		{
			var opponentAtId = opponents[id];
			if (opponentAtId == null || opponentAtId.IsDead || !opponentAtId.InBase)
				return targetPosition;
			
			var opponentBone = (Bone)null;
			var targetPos = Vector2.zero;
			opponentBone = opponentAtId.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(targetBoneName);
			if (opponentBone == null)
			{
				targetPos = opponentAtId.CurrentBasePosition;
			}
			else
			{
				var pos = opponentAtId.transform.TransformPoint(new Vector3(opponentBone.WorldX, opponentBone.WorldY, 0.0f));
				targetPos = opponentAtId.CurrentBasePosition + new Vector2(pos.x, pos.y) -
				                   new Vector2(opponentAtId.transform.position.x, opponentAtId.transform.position.y);
			}

			return targetPos;
		};
		targetPosition =  updateInitialPosition(opponentId);
		while ( multiAttackActive )
		{
			if ( moving )
			{
				// Moves linearly at dist / moveTime along a unit vector, so the point nears the
				// next target in about moveTime, then snaps to it exactly.
				targetPosition += opponentPosition * moveSpeed * Time.deltaTime;
				if ( timer > moveTime )
				{
					timer = 0.0f;
					moving = false;
					targetPosition = updateInitialPosition(opponentId);
				}
			}
			else if ( timer > attackTime || opponents[opponentId] == null || opponents[opponentId].IsDead || !opponents[opponentId].InBase )
			{
				opponentId++;
				if (opponentId >= opponents.Length) {
					opponentId = 0;
				}
				moving = true;
				timer = 0.0f;

				var tempPos = updateInitialPosition(opponentId);
				opponentPosition = tempPos - targetPosition;
				var dist = opponentPosition.magnitude;
				moveSpeed = dist / moveTime;
				opponentPosition.Normalize();
			}

			ActuallyAttackAtPosition(targetPosition, moving == true ? null : opponents[opponentId]);

			timer += Time.deltaTime;

			yield return null;
		}
		
		// The loop stops when EndAttack clears multiAttackActive. By then attackActive is false,
		// so this call returns at once.
		EndAttack();
	}

	public void AttackNext()
	{
	}

	/// <summary>
	/// Entry point for a bare position; the opponent is found with GestureRecognizer.
	/// </summary>
	public void AttackAtPosition(Vector2 position)
	{
		ActuallyAttackAtPosition(position);
	}

	/// <summary>
	/// The first call while inactive and ready starts the animation and the wizard's attack; if the
	/// wizard is not ready, nothing happens. Later calls only move the target. A same-team or empty
	/// hit clears opponent, while previousOpponent keeps the last enemy.
	/// </summary>
	void ActuallyAttackAtPosition(Vector2 position, WizardController opponentCandidate = null)
	{
		// Update animations
		if ( !attackActive && wizard.AttackReady )
		{
			resetTimer = false;
			wizard.Attack();
			animator.SetTrigger(triggerName);
			attackActive = true;
		}

		// Update beam
		if ( attackActive )
		{
			attackTarget = position;
			if (opponentCandidate == null)
				opponentCandidate = GestureRecognizer.GetWizardAtPosition(position);

			if ( opponentCandidate != null && opponentCandidate.team == wizard.team )
				opponentCandidate = null; // No attacking your friends

			if ( opponentCandidate != null && previousOpponent != opponentCandidate )
				previousOpponent = opponentCandidate;

			opponent = opponentCandidate;
		}
	}

	private bool moving;
	bool multiAttackActive;
	private WizardController previousOpponent;

	/// <summary>
	/// While stationary, re-aims at the opponent's target bone on each LateUpdate, which Unity runs
	/// after every Update. An active shield pushes the point out toward the attacker by
	/// attackRadius. Example with no bone: attacker base (0,0), opponent base (4,0) and radius 1
	/// give a direction of (−1,0) and a target of (3,0).
	/// </summary>
	private void LateUpdate()
	{
		if ( opponent != null && !moving ) // Keep updating until we are in transit
		{
			// Update our target position
			var opponentBone = opponent.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(targetBoneName);
			var opponentShield = opponent.GetComponent<Shield>();
			var shieldSurface = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
			if ( opponentBone == null )
			{
				if ( opponentShield != null && opponentShield.attackActive )
				{
					attackTarget = shieldSurface * opponentShield.attackRadius + opponent.CurrentBasePosition;
				}
				else
				{
					attackTarget = opponent.CurrentBasePosition;
				}
			}
			else
			{
				var boneGlobalPosition = opponent.transform.TransformPoint(new Vector3(opponentBone.WorldX, opponentBone.WorldY, 0.0f));
				if ( opponentShield != null && opponentShield.attackActive )
				{
					attackTarget = opponent.CurrentBasePosition + new Vector2(boneGlobalPosition.x, boneGlobalPosition.y) -
				             new Vector2(opponent.transform.position.x, opponent.transform.position.y) +
				             shieldSurface * opponentShield.attackRadius;
				}
				else
				{
					attackTarget = opponent.CurrentBasePosition + new Vector2(boneGlobalPosition.x, boneGlobalPosition.y) -
				             new Vector2(opponent.transform.position.x, opponent.transform.position.y);
				             
				}
			}
		}
	}

	/// <summary>
	/// Sets the beam start from the start bone, mirroring startOffset.x for the Right team: an
	/// offset of 0.5 puts the start 0.5 left of the bone.
	/// </summary>
	void Update()
	{
		if ( !attackActive )
			return;
		
		startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);
		IEffect effect = attackEffect as IEffect;

		var pos = startBone == null ? transform.position : transform.TransformPoint(new Vector3(startBone.worldX,
			startBone.worldY, 0.0f));
		var team = wizard.team;
		var offsetMod = team == WizardController.Team.Right ? -1 : 1;
		effect.StartPos = new Vector2(pos.x + offsetMod * startOffset.x, pos.y + startOffset.y);
		effect.EndPos = attackTarget;

		IEffect startEffect = attackStartEffect as IEffect;
		IEffect endEffect = attackEndEffect as IEffect;

		if ( startEffect != null )
		{
			startEffect.StartPos = effect.StartPos;
		}
		// The end sprite sits 0.75 units back from the beam's actual end toward the start, rotated
		// along the beam.
		if ( endEffect != null )
		{
			endEffect.StartPos = (effect as BeamEffect).actualEndPos;
			var vec = endEffect.StartPos - effect.StartPos;
			endEffect.StartPos -= vec.normalized * 0.75f;
			(endEffect as SpriteEffect).angle = Mathf.Atan2(vec.y, vec.x) * 180f / 3.14f;
		}

		// Update impact effect
		if ( iImpactEffect != null && attackActive && opponent != null && opponent.InBase && !opponent.IsDead )
		{
			// Reapplied each frame so the impact follows the moving target and the reaction
			// persists.
			iImpactEffect.StartPos = attackTarget;
			opponent.React(reactTriggerName);
		}

		// Check if valid
		DestroyIfDead();
	}

	/// <summary>
	/// Ends the attack when every stored opponent is dead, when the array is empty, or when the
	/// attacker is dead.
	/// </summary>
	private void DestroyIfDead()
	{
		bool oppositeTeamDead = true;
		// This loop variable hides the wizard field only inside the loop; the check after it reads
		// the attacker.
		foreach(WizardController wizard in opponents)
		{
			if(!wizard.IsDead)
			{
				oppositeTeamDead = false;
				break;
			}
		}
		if ( oppositeTeamDead || wizard.IsDead )
			EndAttack();
	}

	/// <summary>
	/// The attackActive guard makes repeated calls (from the timer, the coroutine and
	/// DestroyIfDead) do the work only once. CancelInvoke removes the pending ForceEndAttack.
	/// Clearing attackActive and multiAttackActive ends both coroutines; EffectLoopCoroutine's exit
	/// then ends the continuous damages.
	/// </summary>
	public void EndAttack()
	{
		if ( !attackActive )
			return;
        wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
		CancelInvoke();
		
		animator.SetTrigger("AttackEnd");
		if ( iImpactEffect != null )
			iImpactEffect.EndEffect();
		(attackEffect as IEffect).EndEffect();

		IEffect startEffect = attackStartEffect as IEffect;
		IEffect endEffect = attackEndEffect as IEffect;

		if ( startEffect != null )
			startEffect.EndEffect();
		if ( endEffect != null )
			endEffect.EndEffect();

		if ( opponent != null )
			opponent.ReactEnd();
		
		foreach(WizardController opponentwizard in opponents)
		{
			if(opponentwizard != null)
			{
				opponentwizard.damageHandler.ResetMiss();
			}
		}

		attackActive = false;
		multiAttackActive = false;
		opponent = null;
		
		wizard.EndAttack();
		resetTimer = false;
		wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);
		totalWizardCount = 0;

		// The combo step runs once per attack, and the flags are cleared for the next one.
		if(isSapHealth || isAttackBuff || isResistance)
		{
			ComboAttacksOnDamageEnd();
			isSapHealth = isAttackBuff = isResistance = false;
		}

		// While a heal turn on the attacker has turns left, each attack end applies one instant
		// heal of that turn's value.
		if (wizard != null && wizard.doHealthIncreaseEveryTurn)
		{
			if (wizard.turns != null)
			{
				var turn = Array.Find(wizard.turns.ToArray(), t => t.damageType == AttackDamage.DamageType.Heal);
				if (turn != null)
				{
					if (turn.maxTurns > 0)
					{
						if (turn.currentTurn < turn.maxTurns)
						{
							var guid = wizard.GetComponent<DamageHandler>().StartDamage(turn.damageType, turn.damageValue, wizard, this);
							wizard.GetComponent<DamageHandler>().EndDamage(guid);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Heal entries heal the attacker. Buff, booster and resistance entries with turns go to every
	/// stored opponent as turns when negative, and to the attacker when positive; a value of zero
	/// or no turns does nothing.
	/// </summary>
	private void ComboAttacksOnDamageEnd()
	{
		var attackerDamageHandler = wizard.GetComponent<DamageHandler>();
		Array.ForEach(damages, damage =>
		{
			var damageValue = damage.damage;
			if (damage.damageType == AttackDamage.DamageType.Heal)
			{
				attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false,
					(bool) this);
			}
			else if (damage.damageType == AttackDamage.DamageType.AttackBuffs ||
			         damage.damageType == AttackDamage.DamageType.DamageBooster ||
			         damage.damageType == AttackDamage.DamageType.Resistance)
			{
				if (damage.noOfTurns > 0)
				{
					if (damage.damage < 0)
					{
						foreach (var opponent in opponents)
						{
							var opponentDamageHandler = opponent.GetComponent<DamageHandler>();
							//Add multiple turns of the damage
							opponent.AddTurn(opponent, damage.damageType, (damage.damage), damage.noOfTurns,
								AttackCode);
							var guid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, opponent, this);
							opponentDamageHandler.EndDamage(guid);
						}
					}
					else if (damage.damage > 0)
					{
						wizard.AddTurn(wizard, damage.damageType, (damage.damage), damage.noOfTurns, AttackCode);
						var guid = attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
						attackerDamageHandler.EndDamage(guid);
					}
				}
			}
		});
	}

	/// <summary>
	/// Does nothing unless the attack is active. Starting the beam effect here is what later raises
	/// its loop-begin event and so OnEffectLoopBegin.
	/// </summary>
	public void ExecuteAttack()
	{
		if ( !attackActive )
			return;
		soundEffect.PlaySound(effectStart, false);
		IEffect e = attackEffect as IEffect;
		e.EndPos = attackTarget;
		// A voice line plays with a 40% chance; Random.Range with int bounds excludes the maximum,
		// so the index stays in range.
		float randomFloat = Random.Range( 0f, 1f);
		if ( randomFloat < 0.4f && voEffects.Length > 0 )
			soundEffect.PlaySound(voEffects[Random.Range(0,voEffects.Length)], false);
		
		(attackEffect as IEffect).StartEffect();
		IEffect startEffect = attackStartEffect as IEffect;
		IEffect endEffect = attackEndEffect as IEffect;
		if ( startEffect != null )
			startEffect.StartEffect();
		if ( endEffect != null )
			endEffect.StartEffect();
	}

	public void PlayImpactEffect(int showDamageAtEnd = 0)
	{
	}

	public void DrawLines(Vector2 startPos, Vector2 endPos, int enemyCircleno)
	{
		var lr = new LineRenderer();
		if(lr == null)
		{
			lr = new GameObject("BeamTrail", typeof(LineRenderer)).GetComponent<LineRenderer>();

			lr.enabled = false;
			lr.material = lineMaterial;
			lr.sortingLayerName = "Characters";
			lr.sortingOrder = -3;

			lr.SetVertexCount(2);
			lr.SetWidth(0.4f, 0.4f);
			lr.useWorldSpace = false;

			//Adjust startpos and endpos offset according to size of object
			SpriteRenderer prevSprite = enemyCircles[enemyCircleno-1].GetComponent<SpriteRenderer>();
			SpriteRenderer opponentSprite = enemyCircles[enemyCircleno].GetComponent<SpriteRenderer>();
			var dir = startPos - endPos; //direction from end to start
			dir.Normalize();
			//Third of size of our sprite circle bottom
			float prevoffset = prevSprite.bounds.size.x / 3;
			float opponentoffset = opponentSprite.bounds.size.x / 3;
			lr.SetPosition(0, new Vector3(startPos.x - dir.x * prevoffset,startPos.y - dir.y * prevoffset,0));
			lr.SetPosition(1, new Vector3(endPos.x + dir.x * opponentoffset, endPos.y + dir.y * opponentoffset, 0));
			
			//Setting up sprite rendering
			var distance = Vector2.Distance(startPos, endPos);
			var yDir = dir.x > 0 ? -1 : 1;
			lr.material.mainTextureScale = new Vector2(distance *4, yDir);
		}
		lr.enabled = true;
		lineRenderers.Add(lr);
	}

	/// <summary>
	/// Removes circles oldest-first.
	/// </summary>
	public void RemoveBottomSelectionCircle()
	{
		if(enemyCircles.Count > 0)
		{
			var go = enemyCircles[0];
			enemyCircles.RemoveAt(0);
			Destroy(go);
		}
	}

	/// <summary>
	/// Clones the shared green circle onto the wizard's base at scale 1.25 and keeps it for later
	/// removal.
	/// </summary>
	public void AddBottomSelectionCircle(WizardController wizard)
	{
		var selectionCircle = Instantiate(AttackTrigger.bottomGreenCircle.gameObject);
		selectionCircle.SetActive(true);
		selectionCircle.transform.position = wizard.CurrentBasePosition;
		selectionCircle.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		enemyCircles.Add(selectionCircle);
	}

	public void DestroyEnemyCircles()
	{
		if(enemyCircles != null)
		{
			foreach (GameObject go in enemyCircles)
			    Destroy(go);
			enemyCircles.Clear();
		}

		enemyCircles.Clear();
	}

	void DestroyBeamTrail()
    {
        foreach(LineRenderer lineRenderer in lineRenderers)
        {
	        if(lineRenderer != null)
	        {
		        Destroy(lineRenderer.gameObject);
	        }
        }
        lineRenderers.Clear();
    }
    
	/// <summary>
	/// Called on each change of target, so no circles or trails from the previous target remain.
	/// </summary>
	public void ResetBeamLines()
	{
		DestroyEnemyCircles();
		DestroyBeamTrail();
	}

	List<LineRenderer> lineRenderers;
	List<GameObject> enemyCircles;

	[Header("Shake System")]
	public Constants.Shake shakeType;

	//Added for removing effect for multiwizard attack on sameposition
	int totalhitCount;
	public Constants.CriticalFxType criticalFxType;
	public AudioClip criticalFxTypeAudio;


	/// <summary>
	/// Destroys the spawned circles and trails so they do not outlive this component.
	/// </summary>
	void OnDestroy()
	{
		DestroyEnemyCircles();
		DestroyBeamTrail();
	}

	Material lineMaterial;

    /// <summary>
    /// Each of these speed methods sets the duration from the stored default, so repeated calls do
    /// not compound.
    /// </summary>
    public void DefaultSpeedUpAnimation()
    {
        attackDuration = defaultAttackDuration;
    }

    public void DoubleSpeedUpAnimation()
    {
        attackDuration = defaultAttackDuration / 2f;
    }

    public void TrippleSpeedUpAnimation()
    {
        attackDuration = defaultAttackDuration / 3f;
    }
}

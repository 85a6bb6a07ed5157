/*
 * Runs a two-stage multi-target attack: a beam from a skeleton bone toward a target point, then a
 * wall effect that sweeps horizontally and damages each opponent it passes. StartAttack stores the
 * opponents and target point and sets the animator trigger, and ExecuteAttack starts the beam.
 * When the beam's loop begins, OnBeamHitsTarget ends the beam and launches AnimateWallCoroutine.
 * The coroutine calls DamageOpponent once for each opponent it crosses, which also records heal,
 * buff and resistance flags. After 0.8 seconds it calls EndAttack, which applies those flags
 * through ComboAttacksOnDamageEnd and resets state, while Update repositions the beam every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class LaserWallAttack : MonoBehaviour, IAttack
{
	#region Public/Inspector field members
	[SerializeField] private string attackId;
	[SerializeField] private string attackCode;

	public string startBoneName;
    public string targetBoneName;
	public string triggerName;
	public string reactTriggerName;
    /// <summary>
    /// Not serialized, so its value comes only through NoOfTurns; it is the turn count passed to
    /// AddTurn for the direct hits in DamageOpponent.
    /// </summary>
    private int noOfTurns;
	public float cooldownTime;
	public MonoBehaviour beamEffect;

	public AttackDamage[] damages;
	#endregion

	#region Private data fields
	private EffectManager effectManager;
	private Spine.Bone startBone;
	private Animator animator;
	/// <summary>
	/// Guards the attack: StartAttack does nothing while it is true, and ExecuteAttack and
	/// EndAttack do nothing while it is false.
	/// </summary>
	private bool attackActive = false;
	private WizardController wizard;
    /// <summary>
    /// Starts empty, so the opponent loop in ComboAttacksOnDamageEnd visits nothing before the
    /// first StartAttack; after that it holds the opponent array stored when the attack started.
    /// </summary>
    private WizardController[] wizardsBehaviour = new WizardController[] { };
    /// <summary>
    /// These three flags are set while opponents are damaged and are read and cleared in EndAttack,
    /// so the deferred effects apply once per attack however many opponents were hit.
    /// </summary>
    private bool isSapHealth = false;
    private bool isAttackBuff = false;
	private bool isResistance = false;
	private WizardController.Team triggerTeam;

	private AttackTrigger.TriggerType triggerType;

    private SoundEffect soundEffect;

    public AudioClip effectStart;
    public AudioClip effectLoop;
    public AudioClip effectEnd;
	public AudioClip[] voEffects;

    private WizardController[] opponents;
    private Vector2 attackTarget;
    /// <summary>
    /// Set in OnBeamHitsTarget to 1 for the left team and -1 for the right; it gives both the
    /// wall's travel direction and the sign used in the hit test.
    /// </summary>
    private int teamsign;
    #endregion

    #region Properties
    // Gesture type
    public int GestureType { get; set; }

	// Unique identifier
	public string AttackId { 
		get { return attackId; }
		set { attackId = value; }
	}

	// Unique code
	public string AttackCode {
		get { return attackCode; }
	}

	// Name of the animator trigger played to react to an attack in base
	public string ReactTriggerName { 
		get { return reactTriggerName; }
		set { reactTriggerName = value; }
	}

	// Number of charging cycles for the attack
	public int AttackCycles { get; set; }

	public int CurrentAttackCycle { get; set; }

    // Health below which this attack trigger is usable
    public int TriggerAtHealh { get; set; }

	public int NoOfTurns {get{return noOfTurns;} set{noOfTurns = value;}}

	// Area of effect
	public float EffectRadius { get { return 3; } set { ; } }

	// Type of attack - Single, Multi or AoE
	public AttackType AttackType { get { return AttackType.Multi; } set { ; } }

	// Total attack duration in seconds
	public float AttackDuration { get { return 0; } set { ; } }

	// Multiple attack damages with timing
	public AttackDamage[] Damages { get { return damages; } set { damages = value; } }
	
	// Cooldown time to next attack
	public float CooldownTime { get { return cooldownTime; } set { cooldownTime = value; } }

	// Team that can trigger this attack
	public WizardController.Team TriggerTeam { get { return triggerTeam; } set { triggerTeam = value; } }

	// Execute attack effect after visuals
	public bool LateExecute
	{
		// Always false, and the setter ignores values; EffectRadius, AttackType and AttackDuration
		// above are fixed in the same way.
		get { return false; }
		set { ; }
	}

	// Type of trigger - Attack or Defence
	public AttackTrigger.TriggerType TriggerType { get { return triggerType; } set { triggerType = value; } }

    // Camera shake type
    [Header("Shake System")]
    public Constants.Shake shakeType;
    public Constants.Shake ShakeType { get { return shakeType; } set { shakeType = value; } }

	#region Critical System
	public AudioClip criticalFxTypeAudio;

	// Critical System
	public Constants.CriticalFxType criticalFxType;
	public Constants.CriticalFxType CriticalFxType { get { return criticalFxType; } set { criticalFxType = value; } }
	#endregion
	#endregion

	#region MonoBehaviour methods
	void Awake()
	{
        wizard = GetComponent<WizardController>();
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();
		animator = GetComponent<Animator>();
		
		if (GetComponent<Spine.Unity.SkeletonAnimator>() != null)
			startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);

		// Ties the wall stage to the beam, so OnBeamHitsTarget runs when the beam's loop begins
		// rather than on a timer.
		var iEffect = beamEffect as IEffect;
		if (iEffect != null)
		{
			iEffect.OnEffectLoopBegin += OnBeamHitsTarget;
		}
		
		// Registers both prefabs that DamageOpponent and AnimateWallCoroutine later pass to
		// AddEffect.
		effectManager.RegisterEffect(impactEffectPrefab);
		effectManager.RegisterEffect(wallEffectPrefab);
	}

    private void OnBeamHitsTarget()
	{
        (beamEffect as IEffect).EndEffect();

		teamsign = GetComponent<WizardController>().team == WizardController.Team.Left ? 1 : -1;

        soundEffect.PlaySound(effectStart);
		// A roll below 0.4 plays one random clip from voEffects, so a voice line plays about 40%
		// of the time and only when clips are assigned.
		float rNum = UnityEngine.Random.Range(0f, 1f);
		if(rNum < 0.4f && voEffects.Length > 0)
		{
			soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
		}

        StartCoroutine(AnimateWallCoroutine());
	}

    public GameObject impactEffectPrefab;
    public GameObject wallEffectPrefab;

    #region Critical System
    /// <summary>
    /// Applies one hit to a single opponent: it spawns an impact effect, makes the opponent react
    /// if it is in base, then handles each damage entry according to its type.
    /// </summary>
    void DamageOpponent(WizardController opponent)
    {
        if (opponent == null)
            return;

        var impactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);

        Spine.Bone targetBone = null;
        if (GetComponent<Spine.Unity.SkeletonAnimator>() != null)
            targetBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(targetBoneName);

        // The target bone comes from this wizard's own skeleton, but its coordinates are
        // transformed by the opponent's transform; without that bone the impact sits at the
        // opponent's origin.
        impactEffect.StartPos = targetBone == null ? (Vector2)opponent.transform.position : (Vector2) opponent.transform.TransformPoint(new Vector3(targetBone.worldX, targetBone.worldY, 0));
        impactEffect.StartEffect();

        // React to attack in base
        if (opponent.InBase)
        {
            opponent.React(reactTriggerName);
        }
		
		var opponentDamageHandler = opponent.GetComponent<DamageHandler>();
		var attackerDamageHandler = wizard.GetComponent<DamageHandler>();
        #region Critical System
        attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);
        #endregion
        // Heal, buff, booster and resistance entries only set flags here and are applied later in
        // ComboAttacksOnDamageEnd; all other types hit the opponent now.
        System.Array.ForEach(damages, (damage) =>
        {
            #region Critical System
            // Only Damage entries pass through GetTotalDamage; every other type keeps its raw
            // value.
            var divide = damage.damageType == AttackDamage.DamageType.Damage ? attackerDamageHandler.GetTotalDamage(damage.damage, opponent) : damage.damage;
            #endregion
            if (damage.damageType == AttackDamage.DamageType.Heal)
            {
                isSapHealth = true;
            }
            else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster)
            {
                isAttackBuff = true;
            }
            else if (damage.damageType == AttackDamage.DamageType.Resistance)
            {
                isResistance = true;
            }
            else
            {
                #region Critical System
                // A stun on an opponent that is not a treasure chest is not split, and it is
                // dropped when the opponent's Shield is active; every other remaining type,
                // including a stun on a treasure chest, goes to the split branch.
                if (damage.damageType == AttackDamage.DamageType.Stun && opponent != null && !opponent.IsTreasureChest)
                #endregion
                {
                    string messageStr = null;
                    if (opponent.GetComponent<Shield>() == null)
                    {
                        #region Critical System
                        messageStr = opponentDamageHandler.StartDamage(damage.damageType, divide, wizard, this, false, false);
                        #endregion
                    }
                    else
                    {
                        #region Critical System
                        if (!opponent.GetComponent<Shield>().attackActive)
                            messageStr = opponentDamageHandler.StartDamage(damage.damageType, divide, wizard, this, false, false);
                        #endregion
                    }
                    // The stun is recorded as a turn only when no active shield stopped it.
                    if (messageStr != null)
                    {
                        opponent.AddTurn(wizard, damage.damageType, divide, noOfTurns, AttackCode);
                        #region Critical System
                        opponentDamageHandler.EndDamage(messageStr);
                        #endregion
                    }
                }
                else
                {
                    #region Critical System
                    // Split evenly across the stored opponents, so with 3 opponents a 90 damage
                    // entry deals 30 to each one the wall reaches.
                    divide /= opponents.Length;
                    string messageStr = opponentDamageHandler.StartDamage(damage.damageType, divide, wizard, this, false, false);
                    #endregion
                    opponent.AddTurn(wizard, damage.damageType, divide, noOfTurns, AttackCode);
                    #region Critical System
                    opponentDamageHandler.EndDamage(messageStr);
                    #endregion
                }
            }
        });
        #region Critical System
        // The on-hit artifact bonus is split the same way, so 30 across 3 opponents gives 10 each;
        // it is skipped when it is zero or less.
        var artifactBonusDamage = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
        if (artifactBonusDamage > 0)
        {
            artifactBonusDamage /= opponents.Length;
            var messageStr = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactBonusDamage, wizard, false);
            opponentDamageHandler.EndDamage(messageStr);
        }
        #endregion
        #region Critical System
        // The critical clip replaces the end sound only when this opponent's handler reports a
        // critical attack and the clip is assigned; otherwise effectEnd plays if it is set.
        if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
        {
            soundEffect.PlaySound(criticalFxTypeAudio);
        }
        else if (effectEnd != null)
        {
            soundEffect.PlaySound(effectEnd);
        }
        #endregion
    }
    #endregion

	// Start the attack from position
	public void StartAttack(WizardController[] opponents)
	{
        // The taunt filter runs on every call, even when the attack then does not start.
        opponents = ArenaManager.GetTauntWizards(opponents, wizard);
        if (!attackActive && wizard.AttackReady)
        {
            wizard.Attack();
            this.animator.SetTrigger(triggerName);

            attackActive = true;

            Vector3 targetPos = Vector3.zero;

            startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);
            // Only a start bone named exactly "Weapon 1" takes the target from the skeleton; any
            // other name uses the fixed point (1, 0.5).
            if (startBoneName == "Weapon 1")
            {
                targetPos = startBone == null ? transform.position : transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));
            }
            else
            {
                targetPos = new Vector2(1f, 0.5f);
            }

            // Mirrors x for the right team in both cases, so (1, 0.5) becomes (-1, 0.5).
            if (wizard.team == WizardController.Team.Right)
            {
                targetPos.x = -targetPos.x;
            }

            attackTarget = targetPos;
            this.opponents = opponents;

            // Runs only when the attack starts, so it copies the opponents just stored and
            // subscribes to tap-to-block once per attack.
            wizardsBehaviour = this.opponents;
            wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
        }
    }

	/// <summary>
	/// Replaces opponents with its living members, so later wall hits skip dead ones, while
	/// wizardsBehaviour keeps the original array; the loop breaks after one pass, so only the first
	/// living opponent blocks.
	/// </summary>
	void OnActivateTapToBlock(TapToBlockType type)
	{
		if(type == TapToBlockType.ShieldAndTapToBlock)
		{
            opponents = System.Array.FindAll(opponents, (opp) => opp != null && opp.IsDead == false);
			var length = opponents.Length;
			for (int i = 0; i < length; i++)
			{
				opponents[i].Block();
				break;
			}
		}
	}


	public void AttackNext()
	{
	}

	public void AttackAtPosition(Vector2 position)
	{
	}

	/// <summary>
	/// Every frame, stretches the beam from the start bone (or from this object's position when the
	/// bone is not found) to attackTarget.
	/// </summary>
	void Update()
	{
        var beam = beamEffect as IEffect;
        startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);
        var src = startBone == null ? transform.position : transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));
        beam.StartPos = new Vector2(src.x, src.y);
        beam.EndPos = attackTarget;
    }

    /// <summary>
    /// Moves the wall from attackTarget at 7 units per second in the teamsign direction for 0.8
    /// seconds of summed frame time, about 5.6 units in all.
    /// </summary>
    IEnumerator AnimateWallCoroutine()
    {
        var impactEffect = effectManager.AddEffect(wallEffectPrefab, Constants.Shake.None);
        impactEffect.StartPos = attackTarget;
        impactEffect.StartEffect();
        
        float ttime = 0f;

        // Holds the opponents already hit, so one sweep damages each of them at most once.
        var hashSet = new HashSet<WizardController>();
        // The wall's scale grows from 0.3 by 1.5 per second and is capped at 2; after 0.8 seconds
        // it is about 1.5.
        float index = 0.3f;
        while (ttime < 0.8f)
        {
            var pos = impactEffect.StartPos;
            pos.x += 7f * Time.deltaTime * teamsign;
            impactEffect.StartPos = pos;

            index += 1.5f * Time.deltaTime;
            index = Mathf.Min(index, 2f);
            (impactEffect as MonoBehaviour).GetComponent<SpriteEffect>().effectScale = index;

            foreach (var opponent in opponents)
            {
                if (hashSet.Contains(opponent))
                {
                    continue;
                }

                // The hit test compares x along the sweep direction given by teamsign, so it
                // matches the sweep of either team.
                if (pos.x * teamsign >= opponent.transform.position.x * teamsign)
                {
                    // For the right team (teamsign -1), a wall at x = -2 hits an opponent at x =
                    // -1.5, because 2 >= 1.5.
                    hashSet.Add(opponent);
                    DamageOpponent(opponent);
                }
            }

            ttime += Time.deltaTime;
            yield return null;
        }

        impactEffect.EndEffect();
        // Cleanup and the deferred effects run only after the full sweep, so they follow every
        // hit.
        EndAttack();
    }

	public void EndAttack()
	{
        // The early return means a repeated call does no cleanup a second time.
        if (!attackActive)
            return;

        // Removes the handler added in StartAttack, so a later attack does not stack handlers.
        wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;

        animator.SetTrigger("AttackEnd");
        (beamEffect as IEffect).EndEffect();
        attackActive = false;
		wizard.EndAttack();
        #region Critical System
        wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);
        #endregion

        if(isSapHealth || isAttackBuff || isResistance)
        {
            ComboAttacksOnDamageEnd();
            isSapHealth = false;
            isAttackBuff = false;
			isResistance = false;
        }

		// For wizards that heal each turn, applies the first Heal turn's value to the wizard
		// itself while that turn has turns left, for example at currentTurn 1 of maxTurns 3.
		if (wizard && wizard.doHealthIncreaseEveryTurn && wizard.turns != null)
		{
			var healTurn = System.Array.Find(wizard.turns.ToArray(), t => t.damageType == AttackDamage.DamageType.Heal);
			if (healTurn != null && healTurn.maxTurns > 0 && healTurn.currentTurn < healTurn.maxTurns)
			{
				var messageStr = wizard.GetComponent<DamageHandler>().StartDamage(healTurn.damageType, healTurn.damageValue, wizard, this);
				wizard.GetComponent<DamageHandler>().EndDamage(messageStr);
			}
		}
    }

	/// <summary>
	/// Applies the effects deferred from DamageOpponent to the attacker or to the stored opponents
	/// as a group, once per attack.
	/// </summary>
	void ComboAttacksOnDamageEnd()
	{
		var attackerDamageHandler = wizard.GetComponent<DamageHandler>();
		System.Array.ForEach(damages, (damage) =>
		{
			#region Critical System
			var divide = damage.damage;
			#endregion
			if (damage.damageType == AttackDamage.DamageType.Heal)
			{
				#region Critical System
				// Heal entries go to the attacker itself with the raw value.
				attackerDamageHandler.StartDamage(damage.damageType, divide, wizard, this, false, this);
				#endregion
			}
			else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster || damage.damageType == AttackDamage.DamageType.Resistance)
			{
				// Buff, booster and resistance entries need a positive turn count. A negative
				// value becomes a turn effect on every opponent stored at attack start, a positive
				// value one on the attacker, and zero does nothing.
				if (damage.noOfTurns > 0)
				{
					if (damage.damage < 0)
					{
						foreach (var opponent in wizardsBehaviour)
						{
							var opponentDamageHandler = opponent.GetComponent<DamageHandler>();
							opponent.AddTurn(opponent, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
							#region Critical System
							string messageStr = opponentDamageHandler.StartDamage(damage.damageType, divide, opponent, this, false, false);
							#endregion
							opponentDamageHandler.EndDamage(messageStr);
						}
					}
					else if (damage.damage > 0)
					{
						wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
						#region Critical System
						var messageStr = attackerDamageHandler.StartDamage(damage.damageType, divide, wizard, this, false, false);
						#endregion
						attackerDamageHandler.EndDamage(messageStr);
					}
				}
			}
		});
	}

	/// <summary>
	/// Starts the beam only during an active attack; the beam's loop event then drives the wall
	/// stage and the end of the attack.
	/// </summary>
	public void ExecuteAttack()
	{
        if (!attackActive)
            return;

        (beamEffect as IEffect).StartEffect();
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

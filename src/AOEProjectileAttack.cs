using UnityEngine;
using System;
using System.Linq;
using Spine;
using Spine.Unity.Modules;

public partial class AOEProjectileAttack : MonoBehaviour, IAttack
{
    /// <summary>
    /// The attack identifier
    /// </summary>
    [SerializeField] private string attackId;

    /// <summary>
    /// The attack code [used while adding turns]
    /// </summary>
    [SerializeField] private string attackCode;

    /// <summary>
    /// The name of the attach start bone that is used to calculate the projectile origin
    /// </summary>
    public string startBoneName;

    /// <summary>
    /// The name of the trigger that activates the attack animation
    /// </summary>
    public string triggerName;

    /// <summary>
    /// The name of the target bone for effect impact
    /// </summary>
    public string targetBoneName;

    /// <summary>
    /// The reaction trigger name when player is hit with this attack
    /// </summary>
    public string reactTriggerName;

    /// <summary>
    /// The attack cooldown time
    /// </summary>
    public float cooldownTime;

    /// <summary>
    /// The radius of the attack
    /// </summary>
    public float effectRadius;

    /// <summary>
    /// The attack type
    /// </summary>
    private AttackType attackType;

    /// <summary>
    /// The attack effect
    /// </summary>
    public MonoBehaviour attackEffect;

    /// <summary>
    /// The damages inflicted by the attack
    /// </summary>
    public AttackDamage[] damages;

    /// <summary>
    /// The prefab of the impact effect
    /// </summary>
    public GameObject impactEffectPrefab;

    /// <summary>
    /// The start effect prefab
    /// </summary>
    public GameObject startEffectPrefab;

    /// <summary>
    /// The effect manager component to manage the created effects
    /// </summary>
    private EffectManager effectManager;

    /// <summary>
    /// Start bone component that is used to calculate the projectile origin
    /// </summary>
    private Bone startBone;

    /// <summary>
    /// The animator
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Flag to identify if the attack is active or not
    /// </summary>
    private bool attackActive;

    /// <summary>
    /// The reference to wizard attacking controller script
    /// </summary>
    private WizardController wizard;

    /// <summary>
    /// The point the attack aims at: the tapped position
    /// </summary>
    private Vector2 attackTarget;

    /// <summary>
    /// Flag to set if this attack has SAP HEALTH component.
    /// </summary>
    private bool isSapHealth = false;

    /// <summary>
    /// Flag to set if this attack has ATTACK BUFF component.
    /// </summary>
    private bool isAttackBuff = false;

    /// <summary>
    /// Flag to set if this attack has RESISTANCE component.
    /// </summary>
    private bool isResistance = false;

    /// <summary>
    /// check if the this effect will impact on enemy
    /// otherwise it will show the hit effect on NOT_HIT_POSITION
    /// </summary>
    public bool impactOnEnemy;

    #region Properties

    public int GestureType { get; set; }

    /// <summary>
    /// Gets the attack identifier.
    /// </summary>
    /// <value>The attack identifier.</value>
    public string AttackId => attackId;

    /// <summary>
    /// Gets the attack code
    /// </summary>
    /// <value></value>
    public string AttackCode => attackCode;

    /// <summary>
    /// Gets or set the hit trigger name
    /// </summary>
    /// <value>the hit trigger</value>
    public string ReactTriggerName
    {
        get => reactTriggerName;
        set => reactTriggerName = value;
    }

    /// <summary>
    /// Gets or set the amount of attack cycles for this attack
    /// </summary>
    /// <value>No of attack cycles</value>
    public int AttackCycles { get; set; }

    /// <summary>
    /// Gets or set the amount of current attack cycles for this attack
    /// </summary>
    /// <value>current no of attack cycles</value>
    public int CurrentAttackCycle { get; set; }

    /// <summary>
    /// Gets or Set Trigger At Health Percentage
    /// </summary>
    public int TriggerAtHealh { get; set; }

    private WizardController.Team triggerTeam;

    /// <summary>
    /// Gets or sets the effect radius
    /// </summary>
    /// <value></value>
    public float EffectRadius
    {
        get => effectRadius;
        set => effectRadius = value;
    }

    /// <summary>
    /// Gets the type of attack
    /// </summary>
    /// <value>The type of attack</value>
    public AttackType AttackType
    {
        // Always reports AOE; the setter only stores a value that the getter ignores.
        get => AttackType.AOE;
        set => attackType = value;
    }

    /// <summary>
    /// Gets the duration of the attack
    /// </summary>
    /// <value>The duration.</value>
    public float AttackDuration
    {
        get => 0;
        set
        {
        }
    }

    /// <summary>
    /// Gets the damages the attack causes on the target
    /// </summary>
    /// <value>The damages.</value>
    public AttackDamage[] Damages
    {
        get => damages;
        set => damages = value;
    }

    /// <summary>
    /// Gets the cooldown time
    /// </summary>
    /// <value>The cooldown time.</value>
    public float CooldownTime
    {
        get => cooldownTime;
        set => cooldownTime = value;
    }

    public WizardController.Team TriggerTeam
    {
        get => triggerTeam;
        set => triggerTeam = value;
    }

    private int noOfTurns = 0;

    public int NoOfTurns
    {
        get => noOfTurns;
        set => noOfTurns = value;
    }

    /// <summary>
    /// Gets or set if attack should execute on late
    /// </summary>
    /// <value>The late execute.</value>
    public bool LateExecute
    {
        get => false;
        set
        {
        }
    }

    /// <summary>
    /// Gets or set the type of the trigger for false attacks
    /// </summary>
    /// <value>The type of trigger</value>
    private AttackTrigger.TriggerType triggerType;

    public AttackTrigger.TriggerType TriggerType
    {
        get { return triggerType; }
        set { triggerType = value; }
    }

    public Constants.Shake ShakeType
    {
        get => shakeType;
        set => shakeType = value;
    }

    public Constants.CriticalFxType CriticalFxType
    {
        get => criticalFxType;
        set => criticalFxType = value;
    }

    #endregion

    /// <summary>
    /// The sound effect component
    /// </summary>
    private SoundEffect soundEffect;

    /// <summary>
    /// The effect start audio clip
    /// </summary>
    public AudioClip effectStart;

    /// <summary>
    /// The Effect Loop clip
    /// </summary>
    public AudioClip effectLoop;

    /// <summary>
    /// The effect end audio clip
    /// </summary>
    public AudioClip effectEnd;
    public AudioClip[] voEffects;

    [Header("Shake System")]
    public Constants.Shake shakeType;

    public AudioClip criticalFxTypeAudio = null;
    public Constants.CriticalFxType criticalFxType;


    private WizardController[] opponents = new WizardController[0];
    private WizardController[] wizardsBehaviour = new WizardController[0];

    void Awake()
    {
        wizard = GetComponent<WizardController>();
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();

        animator = GetComponent<Animator>();

        if (GetComponent<Spine.Unity.SkeletonAnimator>() != null)
            startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);

        // Impact handling is tied to the effect's loop start, so the effect must implement IEffect
        // for hits to happen.
        var effect = attackEffect as IEffect;
        if (effect != null)
            effect.OnEffectLoopBegin += OnEffectHitsTarget;

        // Prefabs are registered with the effect manager up front so they can be spawned at
        // impact.
        if (impactEffectPrefab != null)
            effectManager.RegisterEffect(impactEffectPrefab);

        if (startEffectPrefab != null)
            effectManager.RegisterEffect(startEffectPrefab);
    }

    /// <summary>
    /// Runs when the travelling effect reaches its loop, which is the moment of impact for every
    /// opponent in range.
    /// </summary>
    void OnEffectHitsTarget()
    {
        (attackEffect as IEffect).EndEffect();

        // Without per-enemy impacts, a single impact effect plays at the stored target point.
        if (!impactOnEnemy)
        {
            var effect = effectManager.AddEffect(impactEffectPrefab, shakeType);
            effect.StartPos = attackTarget;
            effect.StartEffect();
        }

        // Opponents are gathered around the point where the effect lands.
        if (criticalFxType == Constants.CriticalFxType.AOEType)
            opponents = WizardController.OpponentsInRadius(effectRadius, wizard
                .team, Globals.Instance.criticalAOEFXPos, wizard);
        else
            opponents = WizardController.OpponentsInRadius(effectRadius, wizard
                .team, attackTarget, wizard);

        // Stays zero when nobody is in range, which is fine because the loop below then never runs
        // a division.
        int totalNoOfOpponents = 0;
        if (opponents.Length > 0)
        {
            // Counts every member of the struck team before taunt filtering, so the later split
            // divides by team size and never by zero while anyone was found.
            totalNoOfOpponents = WizardController.FindAll(opponents[0].team).Length;
        }

        // Taunt may narrow the targets, and the narrowed list is kept for the debuffs applied when
        // the attack ends.
        opponents = ArenaManager.GetTauntWizards(opponents, wizard);
        wizardsBehaviour = opponents;

        foreach (var opponent in opponents)
        {
            if (opponent != null)
            {
                // Only idle opponents in their base play the hit reaction and the per-enemy impact
                // effect; damage is still applied to every opponent.
                if (opponent.InBase && !opponent.attacking)
                {
                    opponent.React(reactTriggerName, false);

                    if (impactOnEnemy)
                    {
                        var effect = effectManager.AddEffect(impactEffectPrefab, shakeType);

                        Bone bone = null;
                        // The bone is looked up on the attacker's own skeleton but placed relative
                        // to each opponent's transform.
                        if (GetComponent<Spine.Unity.SkeletonAnimator>() != null)
                            bone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(targetBoneName);

                        effect.StartPos = bone == null
                            ? opponent.transform.position
                            : opponent.transform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0));

                        effect.StartEffect();
                    }
                }

                var opponentDamageHandler = opponent.GetComponent<DamageHandler>();
                var attackerDamageHandler = wizard.GetComponent<DamageHandler>();
                // Favorite-attack damage is applied once per opponent, before the configured
                // damages.
                attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);

                Array.ForEach(damages, delegate(AttackDamage damage)
                    {
                        // Only plain damage goes through the attacker's bonus calculation; every
                        // other type uses its configured value unchanged.
                        float damageValue = (damage.damageType == AttackDamage.DamageType.Damage) ? attackerDamageHandler.GetTotalDamage(damage.damage, opponent) : damage.damage;

                        if (damage.damageType == AttackDamage.DamageType.Heal)
                        {
                            // Heal, buff and resistance entries are only flagged here and applied
                            // once in EndAttack, rather than once per opponent.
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
                        else if (damage.damageType == AttackDamage.DamageType.Stun &&
                            opponent != null && !opponent.IsTreasureChest)
                        {
                            // Without a shield, or with one that is not active, the stun is
                            // started and recorded as a turn; an active shield stops both.
                            string turnId = null;
                            if (opponent.GetComponent<Shield>() == null)
                            {
                                turnId = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, false);
                            }
                            else if (!opponent.GetComponent<Shield>().attackActive)
                            {
                                turnId = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, false);
                            }
                            if (turnId != null)
                            {
                                // Turn count comes from the attack's own NoOfTurns, not from the
                                // noOfTurns on the damage entry.
                                opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
                                opponentDamageHandler.EndDamage(turnId);
                            }
                        }
                        else
                        {
                            // Area damage is split across the whole opposing team, not just those
                            // hit, so 90 damage against a team of three gives 30 each even if only
                            // one is in range.
                            damageValue = damageValue / totalNoOfOpponents;
                            opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
                            opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
                        }
                    }
                );

                // On-hit artifact bonus is added per opponent and also split by the full team
                // size.
                float artifactDamage = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
                if (artifactDamage > 0)
                {
                    artifactDamage = artifactDamage / totalNoOfOpponents;
                    var turnId = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamage, wizard);
                    opponentDamageHandler.EndDamage(turnId);
                }

                // A critical hit with its own clip plays that sound; otherwise the end clip plays,
                // once per opponent.
                if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack &&
                    criticalFxTypeAudio != null)
                {
                    soundEffect.PlaySound(criticalFxTypeAudio);
                }
                else if (effectEnd != null)
                    soundEffect.PlaySound(effectEnd);
            }
        }

        // Ends the turn after all opponents are processed; EndAttack does nothing if the attack
        // was already ended.
        EndAttack();
    }

    public void StartAttack(WizardController[] opponents)
    {
        return;
    }

    public void AttackNext()
    {
    }

    /// <summary>
    /// Attacks locked enemy
    /// </summary>
    public void AttackAtPosition(Vector2 position)
    {
        // apply this to the animator
        if (!attackActive && wizard.AttackReady)
        {
            wizard.Attack();

            animator.SetTrigger(triggerName);
            attackActive = true;

            // Subscribed once when the attack starts; EndAttack removes it.
            wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
        }

        // target is deferred until real impact time comes
        if (attackActive)
        {
            // While active, later calls move the target, and the position is read only when the
            // effect actually launches or hits.
            attackTarget = position;
        }
    }

/// <summary>
/// called when the cooldown for the tap to block has been completed
/// if anyone of the in range is able to block, then, it will block the attack.
/// </summary>
/// <param name="type"></param>
    private void OnActivateTapToBlock(TapToBlockType type)
    {
        if (type == TapToBlockType.ShieldAndTapToBlock)
        {
            // Dead or null wizards are filtered out so a block is never asked of them.
            var opponents = WizardController.OpponentsInRadius(effectRadius,
                wizard.team, attackTarget, wizard).Where(opp => opp != null && !opp.IsDead).ToArray();

            var length = opponents.Length;

            // Only the first eligible opponent blocks; the loop stops after one.
            for (int i = 0; i < length; i++)
            {
                opponents[i].Block();
                break;
            }
        }
    }

    /// <summary>
    /// Ends the attack on the opponent
    /// </summary>
    public void EndAttack()
    {
        // Guard makes EndAttack safe to call more than once per attack.
        if (!attackActive)
            return;

        wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;

        animator.SetTrigger("AttackEnd");

        (attackEffect as IEffect).EndEffect();

        attackActive = false;

        // Summons get a turn timer with the cooldown instead of the normal end of attack.
        if (!wizard.IsSummon)
            wizard.EndAttack();

        if (wizard.IsSummon)
            wizard.StartTurnTimer(cooldownTime, this, true, WizardController.IdleState.State.Waiting);

        wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);
 
        // Flags are reset after use so combo effects do not carry into the next attack.
        if (isSapHealth || isAttackBuff || isResistance)
        {
            ComboAttacksOnDamageEnd();
            isSapHealth = false;
            isAttackBuff = false;
            isResistance = false;
        }

        // Auto heal feature
        if (wizard != null && wizard.doHealthIncreaseEveryTurn)
        {
            if (wizard.turns != null)
            {
                // Auto heal repeats the first stored heal turn while it still has turns left.
                TurnObject turnObj = Array.Find(wizard.turns.ToArray(), t => t.damageType == AttackDamage.DamageType.Heal);
                if (turnObj != null && turnObj.maxTurns > 0 && turnObj.currentTurn < turnObj.maxTurns)
                {
                    var autoHealingDamageType = string.Empty;
                    autoHealingDamageType = wizard.GetComponent<DamageHandler>().StartDamage(turnObj.damageType, turnObj.damageValue, wizard, this);
                    wizard.GetComponent<DamageHandler>().EndDamage(autoHealingDamageType);
                }
            }
        }
    }

    private void ComboAttacksOnDamageEnd()
    {
        var attackerDamageHandler = wizard.GetComponent<DamageHandler>();
        Array.ForEach(damages, delegate (AttackDamage damage)
        {
            var damageValue = damage.damage;

            // Heal is applied to the attacker only, at its full configured value without the team
            // split.
            if (damage.damageType == AttackDamage.DamageType.Heal)
            {
                attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this, false, this);
            }
            else if (damage.damageType == AttackDamage.DamageType.AttackBuffs ||
                    damage.damageType == AttackDamage.DamageType.DamageBooster ||
                    damage.damageType == AttackDamage.DamageType.Resistance)
                {

                    // Entries with zero turns are never applied here.
                    if (damage.noOfTurns > 0)
                    {
                      // Debuff the opponents
                      if (damage.damage < 0)
                      {
                          // This loop variable hides the attacker field, so each turn is added to
                          // and started on the opponent itself.
                          foreach (var wizard in wizardsBehaviour)
                          {
                              var conSumerDamageHandler = wizard.GetComponent<DamageHandler>();
                              wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
                              var turnId =  conSumerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
                              conSumerDamageHandler.EndDamage(turnId);
                          }
                      }
                      else if (damage.damage > 0) // Buff the attacker
                      {
                          wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
                          var turnId = attackerDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
                          attackerDamageHandler.EndDamage(turnId);
                      }
                  }
            }
            }
        );
    }

    /// <summary>
    /// Execute the effect for AOE
    /// </summary>
    public void ExecuteAttack()
    {
        if (!attackActive)
            return;

        soundEffect.PlaySound(effectStart);

        // About a 40% chance to play one random voice line alongside the start sound.
        float rndValue = UnityEngine.Random.Range(0, 1.0f);
        if (rndValue < 0.4f && voEffects.Length > 0)
        {
            soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
        }

        // The bone is looked up again at launch because the skeleton may have changed since Awake.
        if (GetComponent<Spine.Unity.SkeletonAnimator>() != null)
            startBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(startBoneName);

        Vector3 bonePosition = startBone == null
            ? transform.position
            : transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));

        Vector2 startPosition = new Vector2(bonePosition.x, bonePosition.y);

        if (startEffectPrefab != null)
        {
            var startEffect = effectManager.AddEffect(startEffectPrefab, Constants.Shake.None);
            if (startEffect != null)
            {
                startEffect.StartPos = startPosition;
                startEffect.StartAngle =
                    Utility.GetAngle(startEffect.StartPos, (Vector2) attackTarget);
                startEffect.Wizard = wizard;
                startEffect.StartEffect();
            }
        }

        IEffect effectData = attackEffect as IEffect;

        effectData.StartPos = startPosition;

        // AOE critical effects fly to the shared critical position instead of the tapped target.
        if (criticalFxType == Constants.CriticalFxType.AOEType)
            effectData.EndPos = Globals.Instance.criticalAOEFXPos;
        else
            effectData.EndPos = attackTarget;

        (attackEffect as IEffect).StartEffect();
    }

    public void PlayImpactEffect(int showDamageAtEnd = 0)
    {
    }

    public void DefaultSpeedUpAnimation(){ }
    
    public void DoubleSpeedUpAnimation(){ }
    
    public void TrippleSpeedUpAnimation(){ }
}

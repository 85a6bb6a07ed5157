/*
 * Runs a ranged attack that fires one projectile effect at a time at each chosen target in turn.
 * StartAttack picks the targets and calls AttackNext, which ends any shot in progress and
 * schedules ActuallyAttackNext; that method aims at the next living target, fires the animator
 * trigger and marks the shot active. ExecuteAttack then launches the attack effect toward the
 * computed point. When that effect signals that its loop has begun, OnEffectReachTarget applies
 * damage and, after afterImpactDelay, calls AttackNext again, so the cycle repeats until no living
 * target remains. Heal, buff and resistance entries are only flagged during a hit and are applied
 * later by EndAttack.
 */
using UnityEngine;
using System;
using Spine;
using System.Linq;
using Spine.Unity;


public partial class ProjectileAttack : MonoBehaviour, IAttack
{
    [SerializeField] private string attackId;
    [SerializeField] private string attackCode;

    public int GestureType { get; set; }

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

    public string startBoneName;
    public string targetBoneName;
    public string triggerName;
    public string reactTriggerName;
    public bool isAttackEndTriggerEnabled = true; // some animation might have their own anim controller hence not needed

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

    public int TriggerAtHealh { get; set; }

    /// <summary>
    /// Turn count passed to AddTurn for each Stun and plain damage entry applied in DoDamage.
    /// </summary>
    private int noOfTurns = 0;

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

    /// <summary>
    /// Always reports zero; assigned values are dropped.
    /// </summary>
    public float AttackDuration
    {
        get
        {
            return 0;
        }

        set
        {

        }
    }
    
    /// <summary>
    /// Each entry is applied to the current target in DoDamage, except Heal, AttackBuffs,
    /// DamageBooster and Resistance entries, which ComboAttacksOnDamageEnd applies when the shot
    /// ends.
    /// </summary>
    public AttackDamage[] damages;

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
    
    /// <summary>
    /// Passed to the favorite-damage calls and, for summons, used as the turn timer and waiting
    /// time once every target is done.
    /// </summary>
    public float cooldownTime;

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
    
    /// <summary>
    /// ActuallyAttackNext, EndAttack and ExecuteAttack use this through an IEffect cast, so it is
    /// expected to implement that interface. Awake hooks its loop-begin event, which is what
    /// triggers the hit for each shot.
    /// </summary>
    public MonoBehaviour attackEffect;
    private EffectManager effectManager;
    
    /// <summary>
    /// Set in DoDamage when the attack carries heal, buff or booster, or resistance entries.
    /// EndAttack reads them to run ComboAttacksOnDamageEnd once and then clears them.
    /// </summary>
    private bool isSapHealth;
    private bool isAttackBuff;
    private bool isResistance;

    /// <summary>
    /// Targets still waiting for a shot. ActuallyAttackNext takes the first living one and removes
    /// it.
    /// </summary>
    private WizardController[] opponents = new WizardController[0];
    /// <summary>
    /// Keeps the full target list set in StartAttack, because every FindAll on opponents builds a
    /// new array and leaves this one untouched. DoReactEnd and the debuff branch of
    /// ComboAttacksOnDamageEnd walk it.
    /// </summary>
    private WizardController[] wizardsBehaviour = new WizardController[0];

    public GameObject ambientEffectPrefab;
    public GameObject impactEffectPrefab;
    public GameObject startEffectPrefab;
    /// <summary>
    /// Chooses whether PlayStartEffect or ExecuteAttack plays the start sound, the voice line and
    /// the start effect; the other method skips that part.
    /// </summary>
    public bool playStartEffectFromAnimationEvent;

    private Spine.Bone startBone;
    private Animator animator;
    /// <summary>
    /// True from the moment a shot is aimed until EndAttack. StartAttack refuses to begin while it
    /// is set, and it gates the start-effect branches of PlayStartEffect and ExecuteAttack.
    /// </summary>
    private bool attackActive;
    private WizardController wizard;
    private WizardController opponent;
    /// <summary>
    /// World point the projectile flies to, computed per target in ActuallyAttackNext and reused as
    /// the impact effect's position.
    /// </summary>
    private Vector2 attackTarget;
    /// <summary>
    /// Offset from the start bone, or from the transform when no bone is found; its x is mirrored
    /// for the Right team.
    /// </summary>
    public Vector2 startOffset;
    private SoundEffect soundEffect;

    public AudioClip effectStart;
    public AudioClip effectLoop;
    public AudioClip effectEnd;
    public AudioClip[] voEffects;

    [SerializeField] private AttackType attackType;
    public AttackType AttackType
    {
        get
        {
            return attackType;
        }

        set
        {
            attackType = value;
        }
    }

    private WizardController.Team triggerTeam;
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

    private AttackTrigger.TriggerType triggerType;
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

    /// <summary>
    /// Always false; assignments are ignored.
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
    /// When true, damage is dealt as soon as the shot is aimed, and OnEffectReachTarget then only
    /// schedules the next shot.
    /// </summary>
    public bool damageAtStart;
    /// <summary>
    /// Seconds between the effect arriving and AttackNext moving on to the next target.
    /// </summary>
    public float afterImpactDelay;

    /// <summary>
    /// Always zero; assignments are ignored.
    /// </summary>
    public float EffectRadius
    {
        get
        {
            return 0;
        }

        set
        {

        }
    }

    /// <summary>
    /// shakeType is passed with the impact effect in DoDamage, and criticalFxTypeAudio replaces
    /// effectEnd on critical hits.
    /// </summary>
    [Header("Shake System")]
    public Constants.Shake shakeType;
    public AudioClip criticalFxTypeAudio;
    public Constants.CriticalFxType criticalFxType;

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
    /// Caches sibling components and looks up the start bone when one is named. It also hooks the
    /// attack effect's arrival event and registers the impact and start prefabs with the
    /// EffectManager; those prefabs are later spawned through AddEffect.
    /// </summary>
    private void Awake()
    {
        wizard = GetComponent<WizardController>();
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();
        animator = GetComponent<Animator>();

        if (GetComponent<SkeletonAnimator>() != null && !string.IsNullOrEmpty(startBoneName))
        {
            startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        }

        IEffect effect = attackEffect as IEffect;

        if (effect != null)
        {
            effect.OnEffectLoopBegin += OnEffectReachTarget;
        }

        if (impactEffectPrefab != null)
        {
            effectManager.RegisterEffect(impactEffectPrefab);
        }

        if (startEffectPrefab != null)
        {
            effectManager.RegisterEffect(startEffectPrefab);
        }
    }

    /// <summary>
    /// Handler for the attack effect's loop-begin event. It deals damage unless the hit already
    /// landed at aim time, then after afterImpactDelay calls AttackNext, which ends this shot and
    /// moves on; this is what chains the shots of a Multi attack.
    /// </summary>
    private void OnEffectReachTarget()
    {
        if (!damageAtStart)
        {
            DoDamage();
        }

        GameManager.Instance.GetDelayed(afterImpactDelay, () => AttackNext());
    }

    /// <summary>
    /// Applies the current shot to opponent. The reaction and the impact and ambient effects run
    /// only when the opponent is in its base, while the damage entries, the on-hit artifact bonus
    /// and the closing sound follow whatever its position. Nothing happens when no opponent is set.
    /// </summary>
    private void DoDamage()
    {
        if (opponent != null)
        {
            if (opponent.InBase)
            {
                opponent.React(reactTriggerName);

                IEffect effect = null;

                if (impactEffectPrefab != null)
                {
                    effect = effectManager.AddEffect(impactEffectPrefab, shakeType);
                }

                if (effect != null)
                {
                    effect.StartPos = attackTarget;
                    effect.Wizard = wizard;

                    effect.StartEffect();
                }

                // Only one ambient effect is kept per opponent: an existing one is ended and its
                // object destroyed before the new one is spawned at the opponent's position.
                if (ambientEffectPrefab != null)
                {
                    if (opponent.ambientEffect != null)
                    {
                        opponent.ambientEffect.EndEffect();
                        Destroy((opponent.ambientEffect as MonoBehaviour).gameObject);
                        opponent.ambientEffect = null;
                    }

                    opponent.ambientEffect = Instantiate(ambientEffectPrefab).GetComponent<SpriteEffect>();
                    opponent.ambientEffect.StartPos = new Vector2(opponent.transform.position.x, opponent.transform.position.y);
                    opponent.ambientEffect.StartEffect();
                }
            }

            DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
            DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();

            attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);

            // Heal, buff, booster and resistance entries only raise flags here and are applied
            // when EndAttack runs for this shot. Stun has its own branch, and every other type
            // goes through the final else.
            Array.ForEach(damages, (AttackDamage damage) => {
                float value = damage.damage;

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
                else if(damage.damageType == AttackDamage.DamageType.Stun && opponent != null && !opponent.IsTreasureChest)
                {
                    // Stun is applied, with a turn record, only when the opponent has no shield
                    // or its shield is not active.
                    string idStun = null;
                    if (opponent.GetComponent<Shield>() == null)
                    {
                        idStun = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this);
                    }
                    else
                    {
                        if (!opponent.GetComponent<Shield>().attackActive)
                        {
                            idStun = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this);
                        }
                    }

                    if (idStun != null)
                    {
                        opponent.AddTurn(wizard, damage.damageType, value, noOfTurns, this.AttackCode);
                        opponentDamageHandler.EndDamage(idStun);
                    }
                }
                else
                {
                    // Only the Damage type is scaled by the attacker's GetTotalDamage against this
                    // opponent; other types use the raw entry value. StartDamage, AddTurn and
                    // EndDamage run in that order, with the id from StartDamage closing the same
                    // damage.
                    value = (damage.damageType == AttackDamage.DamageType.Damage) ? attackerDamageHandler.GetTotalDamage(damage.damage, opponent) : damage.damage;
                    string id = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this);
                    opponent.AddTurn(wizard, damage.damageType, value, noOfTurns, this.AttackCode);
                    opponentDamageHandler.EndDamage(id);
                }
            });

            // An on-hit artifact bonus above zero is dealt as an extra Damage-type hit.
            float artifactDamageLevel = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
            if (artifactDamageLevel > 0)
            {
                string id = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamageLevel, wizard);
                opponentDamageHandler.EndDamage(id);
            }

            // The critical clip replaces the end clip only when the target's handler marked this
            // hit critical and a critical clip is set.
            if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
            {
                soundEffect.PlaySound(criticalFxTypeAudio);
            }
            else if (effectEnd != null) soundEffect.PlaySound(effectEnd);
        }
    }

    /// <summary>
    /// Narrows the given targets through the taunt rules and then starts a chain of shots. It is
    /// ignored when no target remains, when a shot is already active or when the wizard is not
    /// AttackReady. Multi attacks queue all targets; any other type queues only the first.
    /// </summary>
    public void StartAttack(WizardController[] opponents)
    {
        opponents = ArenaManager.GetTauntWizards(opponents, wizard);
        if (opponents.Length == 0) return;
        if (attackActive || !wizard.AttackReady)
        {
            return;
        }

        this.opponents = attackType == global::AttackType.Multi ? opponents : new WizardController[] { opponents[0] };

        wizardsBehaviour = this.opponents;

        // The first shot fires without delay. AttackNext raises this to half a second once it has
        // ended a shot, and it stays there until the next StartAttack.
        actualAttackDelay = 0f;

        AttackNext();
    }

    /// <summary>
    /// Subscribed only while a shot is active. For ShieldAndTapToBlock it prunes dead targets from
    /// the queue and makes the current target block; other types are ignored.
    /// </summary>
    private void OnActivateTapToBlock(TapToBlockType type)
    {
        if(type == TapToBlockType.ShieldAndTapToBlock)
        {
            opponents = Array.FindAll(opponents, opp => opp != null && !opp.IsDead);

            if (opponent != null)
            {
                (opponent as WizardController).Block();
            }
        }
    }

    float actualAttackDelay;

    /// <summary>
    /// Ends the active shot, if any, and schedules ActuallyAttackNext. Invoke looks the method up
    /// by name, so ActuallyAttackNext must keep that exact name.
    /// </summary>
    public void AttackNext()
    {
        if (attackActive)
        {   
            EndAttack();
            actualAttackDelay = .5f;
        }

        Invoke("ActuallyAttackNext", actualAttackDelay);
    }

    /// <summary>
    /// Drops destroyed or dead targets. Then it either finishes the whole attack when none remain,
    /// or aims one shot at the first remaining target and removes that target from the queue.
    /// </summary>
    void ActuallyAttackNext()
    {
        opponents = Array.FindAll(opponents, opp => opp != null && !opp.IsDead);
        if (opponents.Length == 0)
        {
            // To finish, a normal wizard ends its attack, while a summon starts its turn timer and
            // waits for cooldownTime. In both cases the favorite attack is then ended.
            if (!wizard.IsSummon)
            {
                wizard.EndAttack();
            }

            if (wizard.IsSummon)
            {
                wizard.StartTurnTimer(cooldownTime, this);

                wizard.SetIdleState(WizardController.IdleState.State.Waiting, time: cooldownTime);
            }

            wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);

            return;
        }

        opponent = opponents[0];

        (attackEffect as IEffect).Opponent = opponent;

        opponents = Array.FindAll(opponents, opp => opp != opponent);

        Spine.Bone opponentBone = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);
        Shield opponentShield = opponent.GetComponent<Shield>();
        // Unit vector from the opponent toward the attacker, used to stop the target point short
        // of an active shield.
        Vector2 direction = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;

        // Without a target bone the point is the opponent's base position, pulled toward the
        // attacker by attackRadius when the shield is active. For example, attacker base (0,0),
        // opponent base (10,0) and radius 2 give direction (-1,0) and target (8,0).
        if (opponentBone == null)
        {
            if (opponentShield != null && opponentShield.attackActive)
            {
                attackTarget = direction * opponentShield.attackRadius + opponent.CurrentBasePosition;
            }
            else
            {
                attackTarget = opponent.CurrentBasePosition;
            }
        }
        else
        {
            // The bone's skeleton position is turned into world space, then re-based from the
            // opponent's current transform to its base position, so only the bone's offset is
            // kept. For example, transform at (10,0), bone at world (10,1.5) and base (10,0) give
            // target (10,1.5), or (8,1.5) with the shield case above.
            Vector3 v = opponent.transform.TransformPoint(new Vector3(opponentBone.WorldX, opponentBone.WorldY, 0));

            if (opponentShield != null && opponentShield.attackActive)
            {
                attackTarget = opponent.CurrentBasePosition
                                        + new Vector2(v.x, v.y)
                                        - new Vector2(opponent.transform.position.x, opponent.transform.position.y)
                                        + direction * opponentShield.attackRadius;
            }
            else
            {
                attackTarget = opponent.CurrentBasePosition
                                            + new Vector2(v.x, v.y)
                                            - new Vector2(opponent.transform.position.x, opponent.transform.position.y);
            }
        }

        // Starts the attack animation; attackActive is set right after, and the start-effect
        // branches of ExecuteAttack and PlayStartEffect require it.
        animator.SetTrigger(triggerName);

        attackActive = true;
        // Subscribed for each shot and removed again in EndAttack, which AttackNext calls between
        // targets, so every target of a Multi attack can block.
        wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;

        wizard.Attack();

        // With damageAtStart the hit lands now, so OnEffectReachTarget skips DoDamage for this
        // shot.
        if (opponent != null && damageAtStart)
        {
            opponent.React(reactTriggerName);
            DoDamage();
        }

        wizard.SetIdleState(WizardController.IdleState.State.Waiting, interpolateAnimation: true, time: .25f);
    }

    public void AttackAtPosition(Vector2 position)
    {

    }

    /// <summary>
    /// Runs 0.25 seconds after each EndAttack through Invoke by name and ends the react state on
    /// every original target still present, not only the one just hit.
    /// </summary>
    private void DoReactEnd()
    {
        foreach (WizardController target in wizardsBehaviour)
        {
            if (target != null)
            {
                target.ReactEnd();
            }
        }
    }

    /// <summary>
    /// Closes the current shot. It unsubscribes the tap-to-block handler, plays AttackEnd when
    /// enabled, ends the projectile effect, schedules DoReactEnd, clears the shot state and applies
    /// deferred combo entries. A call while no shot is active does nothing.
    /// </summary>
    public void EndAttack()
    {
        if (!attackActive)
        {
            return;
        }
        wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;

        if (isAttackEndTriggerEnabled)
        {
            animator.SetTrigger("AttackEnd");
        }

        (attackEffect as IEffect).EndEffect();

        Invoke("DoReactEnd", 0.25f);

        attackActive = false;
        opponent = null;

        // In a Multi attack EndAttack runs after every shot, so the deferred entries are applied
        // once per shot whose hit set the flags.
        if (isSapHealth || isAttackBuff || isResistance)
        {
            ComboAttacksOnDamageEnd();
            isSapHealth = false;
            isAttackBuff = false;
            isResistance = false;
        }

        // Heal over time: when the wizard has this turned on, a Heal turn record that still has
        // turns left heals the attacker again at the end of the shot. Array.Find takes only the
        // first Heal record.
        if (wizard != null && wizard.doHealthIncreaseEveryTurn && wizard.turns != null)
        {
            TurnObject healMeRight = Array.Find(wizard.turns.ToArray(), (TurnObject t) => t.damageType == AttackDamage.DamageType.Heal);
            if (healMeRight != null && healMeRight.maxTurns > 0 && healMeRight.currentTurn < healMeRight.maxTurns)
            {
                string id = wizard.GetComponent<DamageHandler>().StartDamage(healMeRight.damageType, healMeRight.damageValue, wizard, this);
                wizard.GetComponent<DamageHandler>().EndDamage(id);
            }
        }
        
    }

    /// <summary>
    /// Applies the entries DoDamage deferred. Heal entries heal the attacker. Buff, booster and
    /// resistance entries need noOfTurns above zero and then go to the targets or to the attacker
    /// depending on the sign of their value.
    /// </summary>
    void ComboAttacksOnDamageEnd()
    {
        DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
        Array.ForEach(damages, (AttackDamage damage) => {
            float value = damage.damage;

            if (damage.damageType == AttackDamage.DamageType.Heal)
            {
                attackerDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, this ? true : false);
            }
            else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster || damage.damageType == AttackDamage.DamageType.Resistance)
            {
                if (damage.noOfTurns > 0)
                {
                    // A negative value is a debuff placed on every original target not yet
                    // destroyed; a positive value is a buff on the attacker. Zero, or zero turns,
                    // applies nothing.
                    if (damage.damage < 0)
                    {
                        foreach (WizardController wizOpp in Array.FindAll(wizardsBehaviour, opp => opp != null))
                        {
                            DamageHandler oppDamageHandler = wizOpp.GetComponent<DamageHandler>();
                            wizOpp.AddTurn(wizOpp, damage.damageType, damage.damage, damage.noOfTurns, attackCode);
                            string id = oppDamageHandler.StartDamage(damage.damageType, value, wizOpp, this);
                            oppDamageHandler.EndDamage(id);
                        }
                    }
                    else if(damage.damage > 0)
                    {
                        wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, attackCode);
                        string id = attackerDamageHandler.StartDamage(damage.damageType, value, wizard, this);
                        attackerDamageHandler.EndDamage(id);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Start-effect entry point used when playStartEffectFromAnimationEvent is true; with the flag
    /// off it returns after computing the position. It spawns the start effect at the start bone
    /// plus startOffset, angled toward attackTarget.
    /// </summary>
    public void PlayStartEffect()
    {
        if (GetComponent<SkeletonAnimator>() != null && !string.IsNullOrEmpty(startBoneName))
        {
            startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        }

        // The bone is looked up again on each call, and the transform's position is used when none
        // is found. For example, start point (3,0) and startOffset (0.5,1) give (2.5,1) for the
        // Right team and (3.5,1) for any other team.
        Vector3 effectPlayPos = startBone == null ? transform.position : transform.TransformPoint(new Vector3(startBone.WorldX, startBone.WorldY, 0));

        int orientation = wizard.team == WizardController.Team.Right ? -1 : 1;
        Vector2 startPos = new Vector2(effectPlayPos.x + orientation * startOffset.x, effectPlayPos.y + startOffset.y);

        if (playStartEffectFromAnimationEvent)
        {
            if (!attackActive)
            {
                return;
            }

            if(effectStart) soundEffect.PlaySound(effectStart);
            // Gives about a 40 percent chance of a voice line. Random.Range with ints excludes the
            // upper bound, so the index stays within voEffects.
            float voChance = UnityEngine.Random.Range(0f, 1f);
            if (voChance < 0.4f && voEffects.Length > 0)
            {
                soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
            }

            if (startEffectPrefab != null)
            {
                IEffect effect = effectManager.AddEffect(startEffectPrefab);
                if (effect != null)
                {
                    effect.StartPos = startPos;
                    effect.StartAngle = Utility.GetAngle(effect.StartPos, attackTarget);
                    effect.Wizard = wizard;

                    effect.StartEffect();
                }
            }
        }
    }

    /// <summary>
    /// Launches the projectile from the start position to attackTarget. When
    /// playStartEffectFromAnimationEvent is false it also plays the start sound, the voice line and
    /// the start effect, and in that case it returns without launching if no shot is active.
    /// </summary>
    public void ExecuteAttack()
    {
        if (GetComponent<SkeletonAnimator>() != null && !string.IsNullOrEmpty(startBoneName))
        {
            startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        }

        Vector3 effectPlayPos = startBone == null ? transform.position : transform.TransformPoint(new Vector3(startBone.WorldX, startBone.WorldY, 0));

        int orientation = wizard.team == WizardController.Team.Right ? -1 : 1;
        Vector2 startPos = new Vector2(effectPlayPos.x + orientation * startOffset.x, effectPlayPos.y + startOffset.y);

        if (!playStartEffectFromAnimationEvent)
        {
            if (!attackActive)
            {
                return;
            }

            if(effectStart) soundEffect.PlaySound(effectStart);
            var voChance = UnityEngine.Random.Range(0f, 1f);
            if (voChance < 0.4f && voEffects.Length > 0)
            {
                soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
            }

            if (startEffectPrefab != null)
            {
                IEffect effect = effectManager.AddEffect(startEffectPrefab);
                if (effect != null)
                {
                    effect.StartPos = startPos;
                    // Unlike in PlayStartEffect, this start effect is also given an end position.
                    effect.EndPos = attackTarget;
                    effect.StartAngle = Utility.GetAngle(startPos, attackTarget);
                    effect.Wizard = wizard;

                    effect.StartEffect();
                }
            }
        }

        // The local name hides the field; both refer to the same component.
        IEffect attackEffect = this.attackEffect as IEffect;

        attackEffect.StartPos = startPos;
        attackEffect.EndPos = attackTarget;

        (this.attackEffect as IEffect).StartEffect();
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
}

/*
 * Drives a spell that fires one projectile per targeted opponent and queues each target so its hit
 * can be resolved when that projectile arrives. StartAttack filters opponents through taunt rules,
 * keeps all of them for a Multi attack or only the first otherwise, and fires the animator
 * trigger. Each ExecuteAttack call takes the next opponent, computes its aim point and launches
 * the shared attack effect. The effect's loop-begin event calls OnEffectReachTarget, which
 * dequeues that target and applies reactions, ambient effects and damage. Once no opponents
 * remain, the next ExecuteAttack call runs EndAttack, which ends the effect, schedules reaction
 * ends and applies the buffs and heals gathered during the hits.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;
using System.Collections.Generic;

public partial class MultiProjectileAttack : MonoBehaviour, IAttack {

    [SerializeField]
    string attackId;
    public string AttackId { get { return attackId; } set { attackId = value; } }

    [SerializeField]
    string attackCode;
    public string AttackCode { get { return attackCode; } }
    public string startBoneName;
    public string targetBoneName;
    public string triggerName;
    public string reactTriggerName;
    public string ReactTriggerName { get { return reactTriggerName; } set { reactTriggerName = value; } }
    public int AttackCycles { get; set; }
    public int CurrentAttackCycle { get; set; }
    public int GestureType { get; set; }
    int noOfTurns;
    public int TriggerAtHealh { get; set; }
    public int NoOfTurns { get { return noOfTurns; } set { noOfTurns = value; } }
    public float cooldownTime;
    /// <summary>
    /// Always reports zero and ignores writes, so this attack exposes no fixed duration.
    /// </summary>
    public float AttackDuration { get { return 0; } set { } }
    private bool isSapHealth;
    private bool isAttackBuff;
    private bool isResistance;
    public MonoBehaviour attackEffect;
    public AttackDamage[] damages;
    
    public AttackDamage[] Damages { get { return damages; } set { damages = value; } }
    public float CooldownTime { get { return cooldownTime; } set { cooldownTime = value; } }
    public GameObject ambientEffectPrefab;
    public GameObject impactEffectPrefab;
    public GameObject startEffectPrefab;
    private EffectManager effectManager;
    private Bone startBone;
    private Animator animator;
    /// <summary>
    /// Set by GetAttackTarget and cleared by EndAttack. StartAttack refuses to begin while it is
    /// set, and EndAttack does nothing while it is clear.
    /// </summary>
    private bool attackActive;

    private WizardController wizard;
    private WizardController opponent;
    /// <summary>
    /// Aim point of the most recently picked target, written by GetAttackTarget. It is read both
    /// when launching and later by OnEffectReachTarget, so the impact effect is placed at whatever
    /// value it holds when the event fires.
    /// </summary>
    private Vector2 attackTarget;
    public Vector2 startOffset;
    private SoundEffect soundEffect;
    public AudioClip effectStart;
    public AudioClip effectLoop;
    public AudioClip effectEnd;
    public AudioClip[] voEffects;
    /// <summary>
    /// Queue of opponents already fired at but not yet hit. GetAttackTarget appends and
    /// OnEffectReachTarget removes from the front, so hits are matched to launches in order.
    /// </summary>
    private List<WizardController> targetsList = new List<WizardController>();
    /// <summary>
    /// Opponents still waiting for a projectile. It shrinks by one per GetAttackTarget call, and
    /// EndAttack proceeds only when it is empty.
    /// </summary>
    private WizardController[] opponents = new WizardController[0];
    /// <summary>
    /// The full target set chosen in StartAttack, kept for the whole attack. It is used to end
    /// reactions, to split the artifact bonus and to receive negative buffs.
    /// </summary>
    private WizardController[] wizardsBehaviour = new WizardController[0];
    [SerializeField]
    private AttackType attackType;
    WizardController.Team triggerTeam;
    public WizardController.Team TriggerTeam { get { return triggerTeam; } set { triggerTeam = value; } }
    public bool LateExecute { get { return false; } set { } }
    public AttackType AttackType { get { return attackType; } set { attackType = value; } }
    AttackTrigger.TriggerType triggerType;
    public AttackTrigger.TriggerType TriggerType { get { return triggerType; } set { triggerType = value; } }
    [SerializeField]
    float effectRadius;
    public float EffectRadius { get { return effectRadius; } set { effectRadius = value; } }
    [Header("Shake System")]
    public Constants.Shake shakeType;
    public Constants.Shake ShakeType { get { return shakeType; } set { shakeType = value; } }
    public AudioClip criticalFxTypeAudio;
    public Constants.CriticalFxType criticalFxType;
    public Constants.CriticalFxType CriticalFxType { get { return criticalFxType; } set { criticalFxType = value; } }

    // Use this for initialization
    void Awake()
    {
        // Components are cached once, and later methods call soundEffect, effectManager and
        // animator without null checks.
        wizard = GetComponent<WizardController>();
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();
        animator = GetComponent<Animator>();

        if (!string.IsNullOrEmpty(startBoneName))
        {
            // Looked up only when a start bone name is set.
            startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        }

        IEffect effect = attackEffect as IEffect;
        if(effect != null)
        {
            // Ties hit handling to the effect: each time the projectile effect begins its loop,
            // one queued target is resolved. If attackEffect does not implement IEffect, no hits
            // are applied.
            effect.OnEffectLoopBegin += OnEffectReachTarget;
        }

        // Registered here, before OnEffectReachTarget and ExecuteAttack call AddEffect with the
        // same prefabs.
        if(impactEffectPrefab != null)
            effectManager.RegisterEffect(impactEffectPrefab);
        if (startEffectPrefab != null)
            effectManager.RegisterEffect(startEffectPrefab);
    }

    void OnEffectReachTarget() {

        // The impact effect is requested before any target check. It is positioned and started
        // only when the dequeued target is in its base.
        IEffect impactEffect = null;
        if (impactEffectPrefab != null)
        {
            impactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
        }


        WizardController currentTarget = null;
        // Takes the oldest launched target. If the queue is empty, the whole hit step is skipped.
        if(targetsList.Count > 0)
        {
            currentTarget =  targetsList[0];
            targetsList.RemoveAt(0);
        }

        if (currentTarget != null)
        {
            // The reaction, impact and ambient effects play only while the target is in its base.
            // Damage below is applied regardless.
            if (currentTarget.InBase)
            {
                currentTarget.React(reactTriggerName);
                if (impactEffect != null)
                {
                    impactEffect.StartPos = attackTarget;
                    impactEffect.Wizard = wizard;
                    impactEffect.StartEffect();
                }

                if (ambientEffectPrefab != null)
                {
                    // Any existing ambient effect on the target is ended and destroyed first, so
                    // this path leaves the target with only the new one.
                    if (currentTarget.ambientEffect != null)
                    {
                        currentTarget.ambientEffect.EndEffect();
                        Destroy(((MonoBehaviour)currentTarget.ambientEffect).gameObject);
                        currentTarget.ambientEffect = null;
                    }

                    currentTarget.ambientEffect = Instantiate(ambientEffectPrefab).GetComponent<SpriteEffect>();
                    currentTarget.ambientEffect.StartPos = new Vector2(currentTarget.transform.position.x, currentTarget.transform.position.y);

                    currentTarget.ambientEffect.StartEffect();
                }
            }

            
            DamageHandler opponentDamageHandler = currentTarget.GetComponent<DamageHandler>();
            DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
            attackerDamageHandler.ApplyFavoriteDamage(wizard, currentTarget, cooldownTime);
            // Each damage entry is handled by type. Heal, AttackBuffs, DamageBooster and
            // Resistance only raise flags here and are applied once per attack from EndAttack.
            // Stun skips treasure chests. Every other type hits the target directly.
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
                else if (damage.damageType == AttackDamage.DamageType.Stun && currentTarget != null && !currentTarget.IsTreasureChest)
                { //check here for Shield
                    string msg = null;
                    // A stun lands only when the target has no Shield or its shield is not active.
                    // A null message means no stun was started, so no turn is recorded.
                    if(currentTarget.GetComponent<Shield>() == null)
                    {
                        msg = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                    }
                    else
                    {
                        if (!currentTarget.GetComponent<Shield>().attackActive)
                        {
                            msg = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                        }
                    }
                    
                    if (msg != null)
                    {
                        currentTarget.AddTurn(wizard, damage.damageType, value, noOfTurns, AttackCode);
                        opponentDamageHandler.EndDamage(msg);
                    }
                }
                else
                {
                    // Only the Damage type is scaled by the attacker's GetTotalDamage against this
                    // target. Other types use the configured value unchanged.
                    value = damage.damageType == AttackDamage.DamageType.Damage ? attackerDamageHandler.GetTotalDamage(damage.damage, currentTarget) : damage.damage;
                    string msg = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                    currentTarget.AddTurn(wizard, damage.damageType, value, noOfTurns, AttackCode);
                    opponentDamageHandler.EndDamage(msg);
                }
            });

            // The on-hit artifact bonus is divided by the number of targets in the attack. For
            // example, a bonus of 30 with three targets deals 10 on each hit.
            float artifactbonus = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
            if (artifactbonus > 0)
            {
                artifactbonus = artifactbonus / wizardsBehaviour.Length;
                string msgNew = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactbonus, wizard);
                opponentDamageHandler.EndDamage(msgNew);
            }

            // The critical clip replaces the normal end sound when the damage handler flagged a
            // critical hit and a critical clip is set.
            if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
                soundEffect.PlaySound(criticalFxTypeAudio);
            else if (effectEnd != null)
                soundEffect.PlaySound(effectEnd);
        }
    }
    /// <summary>
    /// Does nothing if an attack is already running or the wizard is not ready. An empty result
    /// from GetTauntWizards also aborts before any state changes.
    /// </summary>
    public void StartAttack(WizardController[] opponents) {
        if (attackActive || !wizard.AttackReady)
            return;

        opponents = ArenaManager.GetTauntWizards(opponents, wizard);
        if (opponents.Length == 0)
            return;
        // A Multi attack targets every remaining opponent and any other type only the first. For
        // example, three opponents yield three projectiles or one.
        this.opponents = attackType == global::AttackType.Multi? opponents : new WizardController[] { opponents[0] };

        wizard.Attack();
        // Both fields start with the same array. The opponents field is replaced with filtered
        // copies as targets are taken, while wizardsBehaviour keeps the full set.
        wizardsBehaviour = this.opponents;
        animator.SetTrigger(triggerName);
        // Subscribed per attack and removed in EndAttack, so the block handler runs only while
        // this attack is in progress.
        wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
    }

    /// <summary>
    /// On a shield-and-tap-to-block event, null or dead opponents are dropped from those still
    /// waiting for a projectile, and the currently targeted opponent is told to block.
    /// </summary>
    private void OnActivateTapToBlock(TapToBlockType type)
    {
        
        if (type == TapToBlockType.ShieldAndTapToBlock)
        {
            opponents = Array.FindAll(opponents, (opp) => opp != null && !opp.IsDead);
            
            if(opponent != null)
                opponent.Block();
        }
    }
    public void AttackNext()
    {
    }

    /// <summary>
    /// Picks the next opponent, queues it for OnEffectReachTarget and computes attackTarget. Nulls
    /// are dropped first. If none remain, nothing is queued and attackActive is left unchanged.
    /// </summary>
    void GetAttackTarget()
    {
        opponents = Array.FindAll(opponents, (opp) => opp != null);
        if(opponents.Length == 0)
        {
            return;
        }

        opponent = opponents[0];
        targetsList.Add(opponent);
        // Removes the chosen opponent from the waiting list by reference, so each opponent is
        // fired at only once per attack.
        opponents = Array.FindAll(opponents, (opp) => opp != opponent);

        Bone bone = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);
        Shield shield = opponent.GetComponent<Shield>();
        // Unit vector from the opponent toward the attacker, used to move the aim point out to an
        // active shield's edge.
        Vector2 dir = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
        if(bone == null)
        {
            if(shield != null && shield.attackActive)
            {
                // Example: with the opponent base at (0,0), the attacker base at (10,0) and a
                // shield radius of 2, the aim point is (2,0).
                attackTarget = dir * shield.attackRadius + opponent.CurrentBasePosition;
            }
            else
            {
                attackTarget = opponent.CurrentBasePosition;
            }
        }
        else
        {
            // The bone position is converted to world space, and only its offset from the
            // opponent's transform is kept. That offset is added to CurrentBasePosition, so the
            // aim follows the bone relative to the base rather than the current transform.
            Vector2 targetPosition = opponent.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
            if (shield != null && shield.attackActive)
            {
                // Same bone offset, moved toward the attacker by the shield radius.
                attackTarget = opponent.CurrentBasePosition + new Vector2(targetPosition.x, targetPosition.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y) + dir * shield.attackRadius;
            }
            else
            {
                attackTarget = opponent.CurrentBasePosition + new Vector2(targetPosition.x, targetPosition.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y);
            }
        }
        attackActive = true;
    }

    public void AttackAtPosition(Vector2 position) { }

    /// <summary>
    /// Ends reactions on every target of the attack. EndAttack calls it after a delay.
    /// </summary>
    void DoReactEnd()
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
    /// Finishes only when the attack is active and no opponents are left waiting. Otherwise it
    /// returns without changes, so calls made between projectiles are ignored.
    /// </summary>
    public void EndAttack() {
        if(!attackActive) {
            return;
        }

        if(opponents.Length > 0)
        {
            return;
        }
        
        wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
        animator.SetTrigger("AttackEnd");

        (attackEffect as IEffect).EndEffect();
        // Reactions end a quarter second later. Invoke looks the method up by name, so renaming
        // DoReactEnd silently stops this call.
        Invoke("DoReactEnd", 0.25f);
        attackActive = false;
        opponent = null;

        if (opponents.Length == 0)
        {
            wizard.EndAttack();
        }
        wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);
        // Flags raised while applying hits are consumed once here and then cleared, so the next
        // attack starts with none set.
        if (isSapHealth || isAttackBuff || isResistance)
        {
            ComboAttacksOnDamageEnd();
            isSapHealth = false;
            isAttackBuff = false;
            isResistance = false;
        }
        // For wizards that heal every turn, a Heal turn still below its maximum count applies its
        // heal value to the wizard at the end of each attack. The turn counter is not advanced
        // here.
        if(wizard != null && wizard.doHealthIncreaseEveryTurn && wizard.turns != null)
        {
            TurnObject turn = Array.Find(wizard.turns.ToArray(), t => t.damageType == AttackDamage.DamageType.Heal);
            if(turn != null && turn.maxTurns > 0)
            {
                if(turn.currentTurn < turn.maxTurns)
                {
                    string msg = wizard.GetComponent<DamageHandler>().StartDamage(turn.damageType, turn.damageValue, wizard, this, false, false);
                    wizard.GetComponent<DamageHandler>().EndDamage(msg);
                }
            }
        }
    }

    /// <summary>
    /// Applies the deferred entries once per attack. Heal goes to the attacker. AttackBuffs,
    /// DamageBooster and Resistance with a positive turn count go to the attacker when the value is
    /// positive and to every target when it is negative. A zero value or zero turns does nothing.
    /// </summary>
    void ComboAttacksOnDamageEnd()
    {
        DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();

        Array.ForEach(damages, (AttackDamage damage) => {
            float value = damage.damage;
            if (damage.damageType == AttackDamage.DamageType.Heal)
            {
                attackerDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, true);
            }
            else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.DamageBooster || damage.damageType == AttackDamage.DamageType.Resistance)
            {
                if(damage.noOfTurns > 0)
                {
                    if(damage.damage < 0)
                    {
                        foreach (WizardController opp in wizardsBehaviour)
                        {
                            DamageHandler opponentDamageHandler = opp.GetComponent<DamageHandler>();
                            // A negative entry is recorded as a turn on the target itself, with
                            // the target also passed as the source.
                            opp.AddTurn(opp, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
                            string msg = opponentDamageHandler.StartDamage(damage.damageType, value, opp, this, false, false);
                            opponentDamageHandler.EndDamage(msg);
                        }
                    }
                    else if(damage.damage > 0)
                    {
                        wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
                        string msg = attackerDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                        attackerDamageHandler.EndDamage(msg);
                    }
                }
            }
        });
    }
    


    /// <summary>
    /// Launches one projectile per call, and ends the attack instead when no opponents are left.
    /// </summary>
    public void ExecuteAttack() {
        if(opponents.Length == 0)
        {
            EndAttack();
            return;
        }
        GetAttackTarget();
        soundEffect.PlaySound(effectStart);

        // Gives about a 40% chance of playing one random voice clip alongside the start sound.
        float voSoundIndex = UnityEngine.Random.Range(0.0f, 1f);
        if (voSoundIndex < 0.4f && voEffects.Length > 0)
        {
            soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
        }
        
        // Update start position (different for each move)
        startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        // Falls back to the wizard's transform position when the bone is not found.
        Vector3 pos = startBone == null ? transform.position : transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));
        int dir = wizard.team == WizardController.Team.Right ? -1 : 1; // Go left if wizard is on right side
        // Example: a bone at (5,2) with startOffset (1,0.5) gives (6,2.5) on the left team and
        // (4,2.5) on the right.
        Vector2 startPos = new Vector2(pos.x + dir * startOffset.x, pos.y + startOffset.y);

        // Instantiate flash
        if (startEffectPrefab != null)
        {
            IEffect startEffect = effectManager.AddEffect(startEffectPrefab, Constants.Shake.None);
            if (startEffect != null)
            {
                startEffect.StartPos = startPos;
                // The flash is rotated to face the aim point.
                startEffect.StartAngle = Utility.GetAngle(startEffect.StartPos, attackTarget);
                startEffect.Wizard = wizard;
                startEffect.StartEffect();
            }
        }

        IEffect effect = attackEffect as IEffect;
        // The same attackEffect instance is relaunched for each target, from the start point to
        // that target's aim point.
        effect.StartPos = startPos;
        effect.EndPos = attackTarget;
        (attackEffect as IEffect).StartEffect();
    }
    /// <summary>
    /// This method and the speed-up methods below have empty bodies in this attack.
    /// </summary>
    public void PlayImpactEffect(int showDamageAtEnd = 0) { }

    public void DefaultSpeedUpAnimation() { }

    public void DoubleSpeedUpAnimation() { }

    public void TrippleSpeedUpAnimation() { }
}

/*
 * Drives a wizard's projectile attack that fires one shot per target, one after another.
 * StartAttack picks the targets: all given opponents for a Multi attack, otherwise only the first.
 * It sets the animator trigger and subscribes to tap-to-block. Each ExecuteAttack pulls the next
 * target through GetAttackTarget and stores its aim point in attackTarget. It then launches the
 * projectile effects, and Update keeps their start and end points in step. When the first effect's
 * loop begins, OnEffectReachTarget takes the oldest queued target and applies the damage list.
 * EndAttack stops the effects, applies deferred self-buffs, and ends the wizard's attack once no
 * opponents are left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;

public partial class MultipleProjectileAttack : MonoBehaviour, IAttack
{
    [SerializeField]
    private string attackId;
    [SerializeField]
    private string attackCode;
    public string startBoneName;
    public string targetBoneName;
    public string triggerName;
    public string reactTriggerName;
    /// <summary>
    /// Turn count passed to AddTurn for every damage applied on a hit. It is separate from each
    /// damage's own noOfTurns, which ComboAttacksOnDamageEnd uses.
    /// </summary>
    private int noOfTurns;
    public float cooldownTime;
    /// <summary>
    /// Each entry is cast to IEffect and used at the same index as attackStartBoneName and
    /// startBones in Update. attackStartBoneName therefore needs at least as many entries as this
    /// array.
    /// </summary>
    public MonoBehaviour[] attackEffects;
    public string[] attackStartBoneName;
    public AttackDamage[] damages;
    public GameObject ambientEffectPrefab;
    public GameObject impactEffectPrefab;
    EffectManager effectManager;
    /// <summary>
    /// isSapHealth, isAttackBuff and isResistance are set while a hit's damages are scanned.
    /// EndAttack reads them to run ComboAttacksOnDamageEnd once, then clears them.
    /// </summary>
    bool isSapHealth;
    bool isAttackBuff;
    bool isResistance;
    Bone[] startBones;
    
    Animator animator;
    bool attackActive;
    /// <summary>
    /// FIFO queue. GetAttackTarget appends each picked opponent, and OnEffectReachTarget removes
    /// from the front. This way a hit lands on the target that shot was aimed at.
    /// </summary>
    List<WizardController> targetsList = new List<WizardController>();
    WizardController wizard;
    /// <summary>
    /// Opponents not yet shot at. GetAttackTarget shrinks it one target per shot, and EndAttack
    /// only finishes the wizard's attack when it is empty.
    /// </summary>
    WizardController[] opponents = new WizardController[0];
    WizardController opponent;
    /// <summary>
    /// World point the current shot aims at. GetAttackTarget writes it, and Update, ExecuteAttack
    /// and the impact effect read it.
    /// </summary>
    Vector2 attackTarget;
    public Vector2 startOffset;
    /// <summary>
    /// Full target set chosen in StartAttack. Unlike opponents, it is not shrunk per shot. It is
    /// used to end reactions, to spread debuffs and to split the artifact bonus.
    /// </summary>
    private WizardController[] wizardsBehaviour = new WizardController[0];
    SoundEffect soundEffect;
    public AudioClip effectStart;
    public AudioClip effectLoop;
    public AudioClip effectEnd;
    public AudioClip[] voEffects;

    [SerializeField]
    AttackType attackType;

    WizardController.Team triggerTeam;

    AttackTrigger.TriggerType triggerType;

    [SerializeField]
    float effectRadius;

    [Header("Shake System")]
    Constants.Shake shakeType;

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
        get { return attackCode; }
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
    public int TriggerAtHealh { get; set; }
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
    /// Always reports 0, and assignments are discarded.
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
    /// Always false, and assignments are discarded.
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
    public float EffectRadius
    {
        get
        {
            return effectRadius;
        }
        set
        {
            effectRadius = value;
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

    public AudioClip criticalFxTypeAudio;
    public Constants.CriticalFxType criticalFxType;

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

    void Awake()
    {

        wizard = GetComponent<WizardController>();

        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();
        animator = GetComponent<Animator>();
        // Bone slots match attackStartBoneName one-to-one. An empty name leaves its slot null, and
        // Update then starts that effect at the wizard's transform.
        startBones = new Spine.Bone[attackStartBoneName.Length];
        for (int i = 0; i < attackStartBoneName.Length; i++)
        {
            if (!string.IsNullOrEmpty(attackStartBoneName[i]))
            {
                startBones[i] = GetComponent<SkeletonAnimator>().skeleton.FindBone(attackStartBoneName[i]);
            }
        }
        // Only the first effect's loop-begin event is hooked. So each shot triggers exactly one
        // OnEffectReachTarget, however many effects fly, and attackEffects must not be empty.
        IEffect actionEffect = attackEffects[0] as IEffect;
        if (actionEffect != null)
            actionEffect.OnEffectLoopBegin += OnEffectReachTarget;
        effectManager.RegisterEffect(impactEffectPrefab);

    }

    /// <summary>
    /// Runs once per shot, when the projectile arrives. It applies reactions, visuals and damage to
    /// the oldest queued target.
    /// </summary>
    void OnEffectReachTarget()
    {
        IEffect impact = null;
        if (impactEffectPrefab != null)
        {
            // The impact effect is created before a target is known. It is only positioned and
            // started when a target exists and is in its base.
            impact = effectManager.AddEffect(impactEffectPrefab, shakeType);
        }

        WizardController target = null;
        if (targetsList.Count > 0)
        {
            target = targetsList[0];
            targetsList.RemoveAt(0);
        }

        if (target != null)
        {
            if (target.InBase)
            {
                target.React(reactTriggerName, false, false);
                if (impact != null)
                {
                    impact.StartPos = attackTarget;
                    ((impact as SpriteEffect)).wizard = wizard;
                    impact.StartEffect();
                }
                
                // A target holds at most one ambient effect. Any previous one is ended and
                // destroyed before the new one replaces it.
                if (ambientEffectPrefab != null)
                {
                    if (target.ambientEffect != null)
                    {
                        target.ambientEffect.EndEffect();
                        Destroy((target.ambientEffect as MonoBehaviour).gameObject);
                        target.ambientEffect = null;
                    }

                    target.ambientEffect = Instantiate(ambientEffectPrefab).GetComponent<SpriteEffect>();
                    target.ambientEffect.StartPos = new Vector2(target.transform.position.x, target.transform.position.y);
                    target.ambientEffect.StartEffect();
                }
            }

            DamageHandler opponentDamageHandler = target.GetComponent<DamageHandler>();
            DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
            attackerDamageHandler.ApplyFavoriteDamage(wizard, target, cooldownTime);

            Array.ForEach(damages, delegate (AttackDamage damage)
            {
                float value = damage.damage;

                // Heal, buff, booster and resistance entries only raise flags here. Their actual
                // effect is applied once per shot in EndAttack through ComboAttacksOnDamageEnd.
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
                else if (damage.damageType == AttackDamage.DamageType.Stun && target != null && !target.IsTreasureChest)
                {
                    string damageEvent = null;
                    if (target.GetComponent<Shield>() == null)
                    {
                        damageEvent = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                    }
                    else
                    {
                        if (!target.GetComponent<Shield>().attackActive)
                            damageEvent = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                    }
                    if (damageEvent != null)
                    {
                        target.AddTurn(wizard, damage.damageType, value, noOfTurns, AttackCode);
                        opponentDamageHandler.EndDamage(damageEvent);
                    }
                }
                else
                {
                    // Only plain Damage is scaled through the attacker's GetTotalDamage. Every
                    // other type uses the raw configured value.
                    if (damage.damageType == AttackDamage.DamageType.Damage)
                    {
                        value = attackerDamageHandler.GetTotalDamage(damage.damage, target);
                    }
                    else
                    {
                        value = damage.damage;
                    }
                    string damageEvent = opponentDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                    target.AddTurn(wizard, damage.damageType, value, noOfTurns, AttackCode);
                    opponentDamageHandler.EndDamage(damageEvent);
                }
            });

            // apply artifact damage
            float artifactValue = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);

            if (artifactValue > 0)
            {
                // The on-hit artifact bonus is split across all targets of the attack. For
                // example, a bonus of 30 with 3 targets gives 10 per hit. Max(1, …) avoids
                // dividing by zero when the set is empty.
                artifactValue = artifactValue / Mathf.Max(1, wizardsBehaviour.Length);
                string artifactDamageEvent = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactValue, wizard, false);

                opponentDamageHandler.EndDamage(artifactDamageEvent);
            }

            // A critical hit plays its dedicated clip when one is assigned. Otherwise the normal
            // end clip is played if present.
            if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
            {
                soundEffect.PlaySound(criticalFxTypeAudio);
            }
            else
            {
                if (effectEnd != null)
                {
                    soundEffect.PlaySound(effectEnd);
                }
            }
        }
    }

    public void StartAttack(WizardController[] opponents)
    {
        // opponents.Length zero which means no any available target to attack or killed all enemies around
        if (opponents.Length == 0)
        {
            return;
        }

        if (attackActive)
        {
            return;
        }
        if (!wizard.AttackReady)
        {
            return;
        }

        // A non-Multi attack keeps only the first opponent, so it fires a single shot.
        this.opponents = attackType == AttackType.Multi ? opponents : new WizardController[] { opponents[0] };

        wizardsBehaviour = this.opponents;

        animator.SetTrigger(triggerName);

        // Unsubscribed once no opponents remain, in EndAttack only when attackActive is true there, so a subscription
        // made here stays until a target has been picked.
        wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
    }

    /// <summary>
    /// Besides pruning the queue, it makes the opponent currently being shot at block.
    /// </summary>
    private void OnActivateTapToBlock(TapToBlockType type)
    {
        if (type == TapToBlockType.ShieldAndTapToBlock)
        {
            // Drops dead or destroyed opponents from the remaining queue when tap-to-block
            // starts, so later shots are not aimed at them.
            opponents = Array.FindAll(opponents, opp => opp != null && !opp.IsDead);
            if (opponent != null)
            {
                opponent.Block();
            }
        }
    }

    public void AttackNext()
    {
    }

    /// <summary>
    /// Pops the next non-null opponent, queues it for the hit, and computes attackTarget. It leaves
    /// the function early with no state change when none remain.
    /// </summary>
    void GetAttackTarget()
    {
        opponents = Array.FindAll(opponents, opp => opp != null);
        if (opponents.Length == 0)
        {
            return;
        }
        opponent = opponents[0];
        targetsList.Add(opponent);

        // Removes every reference to the picked opponent, so a duplicated opponent is shot at only
        // once.
        opponents = Array.FindAll(opponents, opp => opp != opponent);

        Bone boneTarget = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);
        
        Shield shield = opponent.GetComponent<Shield>();
        // Unit vector from the opponent toward the attacker. It is used to pull the aim point out
        // to the shield's edge.
        Vector2 normalizedDir = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;

        if (boneTarget == null)
        {
            if (shield != null && shield.attackActive)
            {
                // Example: opponent base (0,0), attacker base (10,0), shield radius 2. The aim
                // point becomes (2,0), on the shield surface facing the attacker.
                attackTarget = (normalizedDir * shield.attackRadius) + opponent.CurrentBasePosition;
            }
            else
            {
                attackTarget = opponent.CurrentBasePosition;
            }
        }
        else
        {
            var localPos = opponent.transform.TransformPoint(new Vector3(boneTarget.WorldX, boneTarget.WorldY));
            if (shield != null && shield.attackActive)
            {
                // The bone's offset from the opponent's transform is added to the opponent's base
                // position. This aims at the bone, e.g. the body, even while the opponent is drawn
                // elsewhere. The shield push is then added on top.
                attackTarget = opponent.CurrentBasePosition + new Vector2(localPos.x, localPos.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y) + (normalizedDir * shield.attackRadius);
            }
            else
            {
                attackTarget = opponent.CurrentBasePosition + new Vector2(localPos.x, localPos.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y);
            }
        }

        // Marks a shot in flight, which EndAttack requires before doing anything, and starts the
        // wizard's attack state.
        attackActive = true;
        wizard.Attack(false);
    }




    public void AttackAtPosition(Vector2 position)
    {
        
    }

    /// <summary>
    /// Runs every frame so projectiles follow the animated start bones and the current aim point.
    /// Start bones are looked up again on every frame.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < attackStartBoneName.Length; i++)
        {
            if (!string.IsNullOrEmpty(attackStartBoneName[i]))
            {
                startBones[i] = GetComponent<SkeletonAnimator>().skeleton.FindBone(attackStartBoneName[i]);
            }
        }

        for (int i = 0; i < attackEffects.Length; i++)
        {
            IEffect effect = attackEffects[i] as IEffect;
            Vector3 start = startBones[i] == null ? transform.position : transform.TransformPoint(new Vector3(startBones[i].worldX, startBones[i].worldY));
            // Mirrors the horizontal offset for the Right team. For example, startOffset.x 0.5
            // becomes -0.5 so the shot leaves from the facing side.
            int direction = wizard.team == WizardController.Team.Right ? -1 : 1;
            if (effect == null)
            {
                Debug.Log(name);
            }
            effect.StartPos = new Vector2(start.x + direction * startOffset.x, start.y + startOffset.y);
            effect.EndPos = attackTarget;
        }
    }

    /// <summary>
    /// Called by name through Invoke in EndAttack, so renaming it requires changing that string
    /// too.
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
    /// Finishes one shot and does nothing if no shot is active. While opponents remain, it leaves
    /// the tap-to-block subscription and the wizard's attack state in place.
    /// </summary>
    public void EndAttack()
    {
        if (!attackActive)
        {
            return;
        }

        animator.SetTrigger("AttackEnd");

        for (int i = 0; i < attackEffects.Length; i++)
        {
            IEffect effect = attackEffects[i] as IEffect;
            effect.EndEffect();
        }

        // Target reactions end a quarter second after the shot ends rather than immediately.
        Invoke("DoReactEnd", 0.25f);

        attackActive = false;
        opponent = null;
        // Only after the last target has been shot is the tap-to-block handler removed and the
        // wizard's attack ended.
        if (opponents.Length == 0)
        {
            wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
            wizard.EndAttack();
        }

        wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);

        if (isSapHealth || isAttackBuff || isResistance)
        {
            ComboAttacksOnDamageEnd();

            isSapHealth = false;
            isAttackBuff = false;
            isResistance = false;
        }

        // For wizards that heal each turn, the first Heal turn found is applied again, as long as
        // its turn count has not reached its maximum.
        if (wizard != null && wizard.doHealthIncreaseEveryTurn && wizard.turns != null)
        {
            TurnObject healthIncTurn = Array.Find(wizard.turns.ToArray(), t => t.damageType == AttackDamage.DamageType.Heal);
            if (healthIncTurn != null && healthIncTurn.maxTurns > 0 && healthIncTurn.currentTurn < healthIncTurn.maxTurns)
            {
                string damageEvent = wizard.GetComponent<DamageHandler>().StartDamage(healthIncTurn.damageType, healthIncTurn.damageValue, wizard, this, false, false);
                wizard.GetComponent<DamageHandler>().EndDamage(damageEvent);
            }
        }
    }

    /// <summary>
    /// Applies the deferred support effects of the damage list. Heal goes to the attacker. For a
    /// buff, booster or resistance lasting at least one turn, the sign of the value picks the side:
    /// a negative value debuffs every target of the attack, and a positive one buffs the attacker.
    /// A zero value or zero turns does nothing.
    /// </summary>
    void ComboAttacksOnDamageEnd()
    {
        DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
        Array.ForEach(damages, delegate (AttackDamage damage)
        {
            float value = damage.damage;

            if (damage.damageType == AttackDamage.DamageType.Heal)
            {
                attackerDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, this);
            }
            else if (damage.damageType == AttackDamage.DamageType.AttackBuffs ||
                    damage.damageType == AttackDamage.DamageType.DamageBooster ||
                    damage.damageType == AttackDamage.DamageType.Resistance)
            {
                if (damage.noOfTurns > 0)
                {
                    if (damage.damage < 0)
                    {
                        foreach (WizardController opponent in wizardsBehaviour)
                        {
                            DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
                            // The opponent is passed as its own source, so the debuff turn is
                            // recorded against itself rather than the attacker.
                            opponent.AddTurn(opponent, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
                            string damageEvent = opponentDamageHandler.StartDamage(damage.damageType, value, opponent, this, false, false);
                            opponentDamageHandler.EndDamage(damageEvent);
                        }
                    }
                    else if (damage.damage > 0)
                    {
                        wizard.AddTurn(wizard, damage.damageType, damage.damage, damage.noOfTurns, AttackCode);
                        string damageEvent = attackerDamageHandler.StartDamage(damage.damageType, value, wizard, this, false, false);
                        attackerDamageHandler.EndDamage(damageEvent);

                    }
                }
            }
        });
    }

    /// <summary>
    /// Fires the next shot. With nothing left it ends the attack, going through EndAttack only when
    /// a shot is active, so the subscription and the wizard's attack state are still cleared
    /// otherwise.
    /// </summary>
    public void ExecuteAttack()
    {
        if (opponents.Length == 0)
        {
            EndAttack();
            return;
        }

        opponents = Array.FindAll(opponents, opp => opp != null);
        if (opponents.Length == 0)
        {
            if (attackActive)
            {
                EndAttack();
            }
            else
            {
                wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
                wizard.EndAttack();
            }
            return;
        }

        GetAttackTarget();

        soundEffect.PlaySound(effectStart);

        // There is a 40% chance of also playing a random voice line, when any are assigned.
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);
        if (rand < 0.4f && voEffects.Length > 0)
        {
            soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
        }

        for (int i = 0; i < attackEffects.Length; i++)
        {
            IEffect effect = attackEffects[i] as IEffect;
            // The aim point is set before starting each effect, so the projectile heads for the
            // new target from its first frame, before Update runs.
            effect.EndPos = attackTarget;
            (attackEffects[i] as IEffect).StartEffect();
        }
    }

    /// <summary>
    /// Has no body, so calling it changes no state.
    /// </summary>
    public void PlayImpactEffect(int showDamageAtEnd = 0)
    {
    }

    /// <summary>
    /// This and the two speed-up methods below have no body and leave animation speed unchanged.
    /// </summary>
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

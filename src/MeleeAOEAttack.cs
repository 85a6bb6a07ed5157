/*
 * This component runs a melee area attack. AttackAtPosition starts an attack when the wizard is
 * ready, and StartAttackCoroutine then waits startMovementDelay before arcing the wizard to the
 * target. On arrival, ExecuteAttack fires the execute trigger. PlayImpactEffect, while the attack
 * is active, makes opponents in effectRadius react and splits each damage among them, then calls
 * EndAttack. EndAttack arcs the wizard back to its base, and OnAttackEnd restores its scale and
 * state. The attackActive flag gates every step, and the tap-to-block handler stays subscribed
 * from the start of an attack until EndAttack or death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using I2.Loc;

public partial class MeleeAOEAttack : MonoBehaviour, IAttack {
    [SerializeField]
    private string attackId;
    [SerializeField]
    private string attackCode;
    public string startTriggerName;
    public string executeTriggerName;

    public float velocity;
    public float jumpHeight;
    public float returnVelocity;
    public float returnHeight;
    public float startMovementDelay;
    public float endMovementDelay;
    public float cooldownTime;
    public string targetBoneName;
    public string reactTriggerName;
    public bool impactOnEnemy;
    /// <summary>
    /// Turn count passed to AddTurn for every opponent damaged by PlayImpactEffect.
    /// </summary>
    private int noOfTurns;

    /// <summary>
    /// When true, EndAttack mirrors the x scale for the return trip, and OnAttackEnd restores the
    /// saved scale afterwards.
    /// </summary>
    public bool isReturnRotationEnabled = true;

    public GameObject impactEffectPrefab;
    EffectManager effectManager;
    public AttackDamage[] damages;

    private Animator animator;
    private bool attackActive;
    private WizardController wizard;
    private WizardController opponent;
    private Vector2 attackTarget;
    [SerializeField]
    private AttackType attackType;
    private WizardController.Team triggerTeam;
    public float effectRadius;
    /// <summary>
    /// Replaced with a fresh instance for each return arc; Update copies attackActive into its
    /// isRunning flag every frame.
    /// </summary>
    BezierMovement bezierMovement = new BezierMovement();
    private AttackTrigger.TriggerType triggerType;

    SoundEffect soundEffect;
    public AudioClip effectStart;
    public AudioClip effectLoop;
    public AudioClip effectEnd;
    public AudioClip[] voEffects;
    public int GestureType { get; set; }
    /// <summary>
    /// Captured when an attack starts so ExecuteAttack and OnAttackEnd can restore the unmirrored
    /// scale.
    /// </summary>
    Vector3 wizardScale;

    [Header("Shake System")]
    public Constants.Shake shakeType;
    public AudioClip criticalFxTypeAudio;
    public Constants.CriticalFxType criticalFxType;

    public string AttackId {
        get {
            return attackId;
        }
        set {
            attackId = value;
        }
    }

    public string AttackCode {
        get {
            return attackCode;
        }
    }

    public string ReactTriggerName {
        get {
            return reactTriggerName;
        }
        set {
            reactTriggerName = value;
        }
    }

    public int AttackCycles {
        get;
        set;
    }

    public int CurrentAttackCycle {
        get;
        set;
    }

    public int TriggerAtHealh {
        get;
        set;
    }

    public int NoOfTurns {
        get {
            return noOfTurns;
        }
        set {
            noOfTurns = value;
        }
    }

    public WizardController.Team TriggerTeam {
        get {
            return triggerTeam;
        }

        set {
            triggerTeam = value;
        }
    }

    /// <summary>
    /// Always reports false, and the setter discards its value.
    /// </summary>
    public bool LateExecute {
        get {
            return false;
        }

        set {
        }
    }

    public float EffectRadius {
        get {
            return effectRadius;
        }

        set {
            effectRadius = value;
        }
    }

    /// <summary>
    /// Fixed at 5 seconds; assignments are ignored.
    /// </summary>
    public float AttackDuration {
        get {
            return 5.0f;
        }

        set {
        }
    }

    public AttackType AttackType {
        get {
            return attackType;
        }

        set {
            attackType = value;
        }
    }

    public AttackDamage[] Damages {
        get {
            return damages;
        }

        set {
            damages = value;
        }
    }

    public float CooldownTime {
        get {
            return cooldownTime;
        }

        set {
            cooldownTime = value;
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

    /// <summary>
    /// Needs an Animator, WizardController, SoundEffect and EffectManager on the same object; the
    /// impact prefab is registered once here before PlayImpactEffect adds it.
    /// </summary>
    void Awake() {
        animator = GetComponent<Animator>();
        wizard = GetComponent<WizardController>();
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();
        effectManager.RegisterEffect(impactEffectPrefab);
    }

    /// <summary>
    /// Calls made while an attack is already active only retarget it. A call during
    /// startMovementDelay changes where the wizard jumps, because the arc reads attackTarget only
    /// after the delay. Later calls change only the area used for impact and blocking.
    /// </summary>
    public void AttackAtPosition(Vector2 position) {
        bool started = false;
        if (!attackActive && wizard.AttackReady) {
            wizard.Attack(true);
            animator.SetTrigger(startTriggerName);
            attackActive = true;
            started = true;
        }
        if (attackActive) {
            attackTarget = position;
        }
        if (started) {
            wizardScale = transform.localScale;
            StartCoroutine(StartAttackCoroutine(startMovementDelay));
            // This subscribes only when a new attack starts. EndAttack only unsubscribes while
            // attackActive is true.
            wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
        }
    }

    /// <summary>
    /// Acts only for ShieldAndTapToBlock. The break ends the loop after its first pass, so only the
    /// first living opponent in range blocks.
    /// </summary>
    void OnActivateTapToBlock(TapToBlockType type) {
        if (type == TapToBlockType.ShieldAndTapToBlock) {
            WizardController[] opponents =
            WizardController.OpponentsInRadius(effectRadius, wizard.team, attackTarget, wizard);

            // Drops null and dead wizards before choosing which one blocks.
            opponents = Array.FindAll(opponents, delegate (WizardController opp) { return opp != null && !opp.IsDead; });
            int len = opponents.Length;
            for (int i = 0; i < len; i++) {
                opponents[i].Block();
                break;
            }
        }
    }

    /// <summary>
    /// Random.Range(0,1f) below 0.4 gives a 40% chance of a voice line. The integer Range excludes
    /// its upper bound, so the index stays inside voEffects. ExecuteAttack is passed as the arrival
    /// callback of the outward arc.
    /// </summary>
    IEnumerator StartAttackCoroutine(float delay) {
        yield return new WaitForSeconds(delay);
        soundEffect.PlaySound(effectStart);
        float randomValue = UnityEngine.Random.Range(0,1f);
        if(randomValue < 0.4f && voEffects.Length > 0) {
            soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0,voEffects.Length)]);
        }
        bezierMovement.MoveObjectInProjectileMotion(wizard.transform, string.Empty, attackTarget, ExecuteAttack, velocity, jumpHeight, false);
        StartCoroutine(bezierMovement.UpdateWithFrameRate(0.01f));
    }

    /// <summary>
    /// Callback of the return arc; clearing attackActive here ends the attack and stops Update from
    /// marking the movement as running.
    /// </summary>
    void OnAttackEnd() {
        transform.localScale = wizardScale;
        animator.SetTrigger("AttackEnd");
        wizard.ReactEnd();
        attackActive = false;
        wizard.EndAttack();
    }

    IEnumerator EndAttackCoroutine() {
        yield return new WaitForSeconds(endMovementDelay);
        EndAttack();
    }

    /// <summary>
    /// Does nothing unless an attack is active, so repeated calls cannot start a second return arc
    /// or unsubscribe twice. attackActive stays true until OnAttackEnd, which keeps the return
    /// movement running.
    /// </summary>
    public void EndAttack() {
        if (attackActive) {
            wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
            if (isReturnRotationEnabled) {
                transform.localScale = new Vector3(-wizardScale.x, wizardScale.y, wizardScale.z);
            }
            bezierMovement = new BezierMovement();
            bezierMovement.MoveObjectInProjectileMotion(
                        wizard.transform, string.Empty, wizard.CurrentBasePosition, OnAttackEnd, returnVelocity, returnHeight, false);
            StartCoroutine(bezierMovement.UpdateWithFrameRate(0.01f));
        }
    }

    /// <summary>
    /// Restores the saved scale, undoing any mirroring, before the execute animation plays.
    /// </summary>
    public void ExecuteAttack() {
        if (attackActive) {
            transform.localScale = new Vector3(wizardScale.x, wizardScale.y, wizardScale.z);
            animator.SetTrigger(executeTriggerName);
        }
    }

    /// <summary>
    /// With impactOnEnemy false, a single effect plays at attackTarget. Otherwise, one effect plays
    /// per reacting opponent.
    /// </summary>
    public void PlayImpactEffect(int showDamageAtEnd = 0) {
        if (attackActive) {
            IEffect effect;
            if (!impactOnEnemy) {
                effect = effectManager.AddEffect(impactEffectPrefab, shakeType);
                effect.StartPos = attackTarget;
                effect.StartEffect();
            }

            WizardController[] opponents =
            WizardController.OpponentsInRadius(effectRadius, wizard.team, attackTarget, wizard);
            // The length of this filtered array is the divisor for every damage share below, so
            // null entries also count toward it.
            opponents = ArenaManager.GetTauntWizards(opponents, wizard);
            foreach (WizardController opponent in opponents) {
                if (opponent != null) {
                    // Only opponents standing in base and not attacking react, but damage is
                    // applied to every non-null opponent.
                    if (opponent.InBase && !opponent.attacking) {
                        opponent.React(reactTriggerName);

                        if (impactOnEnemy) {
                            effect = effectManager.AddEffect(impactEffectPrefab, shakeType);
                            Bone bone = null;
                            if (GetComponent<SkeletonAnimator>() != null) {
                                // The bone is read from the attacker's own skeleton, and its world
                                // coordinates are then mapped through the opponent's transform;
                                // without a skeleton or bone, the opponent's position is used.
                                bone = GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);
                            }
                            effect.StartPos = bone == null ?
                                opponent.transform.position :
                                opponent.transform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0));
                            effect.StartEffect();
                        }
                    }

                    DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
                    DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
                    attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);
                    Array.ForEach(damages, delegate (AttackDamage damage) {
                        // Damage-type entries are scaled by the attacker's GetTotalDamage for this
                        // opponent; other types use their raw value.
                        float damageApplicable = damage.damageType == AttackDamage.DamageType.Damage ? attackerDamageHandler.GetTotalDamage(
                            damage.damage, opponent) : damage.damage;

                        // Splits each damage evenly after scaling: for example, a total of 90
                        // against 3 opponents applies 30 to each and records 30 in each AddTurn.
                        damageApplicable /= opponents.Length;
                        opponentDamageHandler.StartDamage(damage.damageType, damageApplicable, wizard, this);

                        opponent.AddTurn(
                            wizard, damage.damageType, damageApplicable, noOfTurns, AttackCode);
                    });

                    //Artifact Damage,If any
                    float artifactDamage = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
                    // The on-hit artifact bonus is split the same way and is started and ended
                    // immediately as a single hit.
                    if (artifactDamage > 0) {
                        artifactDamage /= opponents.Length;
                        string damageTakenKey = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamage, wizard);
                        opponentDamageHandler.EndDamage(damageTakenKey);
                    }


                    // The critical clip replaces effectEnd only when the opponent's handler flags
                    // a critical and that clip is set; this runs once per opponent, so several
                    // hits play several sounds.
                    if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null) {
                        soundEffect.PlaySound(criticalFxTypeAudio);
                    } else if (effectEnd != null) {
                        soundEffect.PlaySound(effectEnd);
                    }
                }
            }
            // Called once after all opponents are processed, which begins the return arc.
            EndAttack();
        }
    }

    /// <summary>
    /// On death, the attack is cleared without the return arc or OnAttackEnd, so the wizard's
    /// attack state is not ended here.
    /// </summary>
    void Update() {
        bezierMovement.isRunning = attackActive;
        if (wizard.IsDead && attackActive) {
            animator.SetTrigger("AttackEnd");
            wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
            attackActive = false;
        }
    }

    /// <summary>
    /// These interface members have no behaviour for this attack type.
    /// </summary>
    public void StartAttack(WizardController[] opponents) {
    }

    public void AttackNext() {
    }

    public void DefaultSpeedUpAnimation() {
    }

    public void DoubleSpeedUpAnimation() {
    }

    public void TrippleSpeedUpAnimation() {
    }
}

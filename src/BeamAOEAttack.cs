/*
 * Runs a wizard's beam attack in one of three damage modes: an area hit around a point, a
 * continuous beam over a set duration, or a single delayed hit. StartAttack filters the opponents
 * and, when attackDuration is zero, picks an aim point through GetTargetPosition, which hands off
 * to ActuallyAttackAtPosition; that method starts the wizard's attack animation and marks the
 * attack active. ExecuteAttack starts the beam effect, and the effect's loop-begin event goes to
 * OnEffectLoopBegin, which picks a damage coroutine by attack type and duration. Update and
 * LateUpdate keep the beam's endpoints and attackTarget on the moving target each frame. Each
 * damage path ends by calling ForceEndAttack, which tears down the effects and releases the wizard
 * through EndAttack.
 */
using System.Collections.Generic;
using System.Collections;
using Random = UnityEngine.Random;
using Spine;
using Spine.Unity;
using UnityEngine;
using System;

public partial class BeamAOEAttack : MonoBehaviour, IAttack
{
    [SerializeField] private string attackId;
    int gestureType;
    private int noOfTurns;
    [SerializeField] private string attackCode;
    public int GestureType
    {
        get
        {
            return gestureType;
        }
        set
        {
            gestureType = value;
        }
    }
    public string AttackId
    {
        get { return attackId; }
        set
        {
            attackId = value;
        }
    }
    public string AttackCode
    { get { return attackCode; } }

    public int TriggerAtHealh { get; set; }


    public int NoOfTurns
    {
        get { return noOfTurns; }
        set
        {
            noOfTurns = value;
        }
    }

    public string ReactTriggerName
    {
        get { return reactTriggerName; }
        set
        {
            reactTriggerName = value;
        }
    }

    /// <summary>
    /// startBoneName is looked up on this wizard's skeleton as the beam origin, and targetBoneName
    /// on the opponent's skeleton as the aim point. triggerName is the animator trigger set when
    /// the attack starts, and reactTriggerName is passed to opponent.React.
    /// </summary>
    public string startBoneName, targetBoneName, triggerName, reactTriggerName;
    private int attackCycles;
    private int currentAttackCycle;
    /// <summary>
    /// Zero or positive decides the mode in OnEffectLoopBegin. When positive, damage amounts in the
    /// loop are divided by it, and ForceEndAttack is scheduled after this many seconds.
    /// </summary>
    private float attackDuration;
    public float cooldownTime;
    public MonoBehaviour attackEffect, attackStartEffect, attackEndEffect;
    public AttackDamage[] damages;
    public GameObject ambientEffectPrefab;
    public GameObject impactEffectPrefab;
    Bone startBone;
    Animator animator;
    /// <summary>
    /// Set in ActuallyAttackAtPosition and cleared in EndAttack. StartAttack, ExecuteAttack and
    /// EndAttack check it so that repeated calls do nothing.
    /// </summary>
    bool attackActive;
    /// <summary>
    /// Current single target. GetTargetPosition, ActuallyAttackAtPosition and DoSingleDamage set
    /// it, LateUpdate aims at it, and EndAttack clears it. EffectLoopCoroutine treats any change as
    /// a switch of target.
    /// </summary>
    WizardController wizard, opponent;
    /// <summary>
    /// Set in StartAttack. GetTargetPosition removes the chosen opponent from it, and in loop mode
    /// its length divides the artifact bonus.
    /// </summary>
    WizardController[] opponents;
    /// <summary>
    /// World point the beam aims at. While an opponent is set, LateUpdate recomputes it every
    /// frame.
    /// </summary>
    Vector2 attackTarget;
    public Vector2 startOffset;
    SoundEffect soundEffect;
    public AudioClip effectStart, effectLoop, effectEnd;
    public AudioClip[] voEffects;
    /// <summary>
    /// Impact effect shared across target switches in loop mode. It is cleared by OnImpactEffectEnd
    /// when the effect reports its end.
    /// </summary>
    IEffect iImpactEffect;
    WizardController.Team triggerTeam;

    [Header("Shake System")]
    public Constants.Shake shakeType;
    public AudioClip criticalFxTypeAudio;
    public Constants.CriticalFxType criticalFxType;

    /// <summary>
    /// Subscribes OnEffectLoopBegin to the beam effect, so damage starts only when the beam's loop
    /// begins, not when ExecuteAttack fires. Both prefabs are registered with the EffectManager
    /// before any later AddEffect call uses them.
    /// </summary>
    void Awake()
    {
        wizard = GetComponent<WizardController>();
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();
        animator = GetComponent<Animator>();
        if (!string.IsNullOrEmpty(startBoneName))
        {
            startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        }
        IEffect effect = attackEffect as IEffect;
        if (effect != null)
        {
            effect.OnEffectLoopBegin += OnEffectLoopBegin;
        }
        if (ambientEffectPrefab != null)
        {
            effectManager.RegisterEffect(ambientEffectPrefab);
        }
        if (impactEffectPrefab != null)
        {
            effectManager.RegisterEffect(impactEffectPrefab);
        }
    }
    public int AttackCycles
    {
        get
        {
            return attackCycles;
        }

        set
        {
            attackCycles = value;
        }
    }

    public int CurrentAttackCycle
    {
        get
        {
            return currentAttackCycle;
        }

        set
        {
            currentAttackCycle = value;
        }
    }

    /// <summary>
    /// The order of the checks matters. AOE wins whatever the duration, and any positive duration
    /// gives the continuous loop. Single runs only when the duration is zero, so a Single attack
    /// with attackDuration 2 runs as a 2-second loop.
    /// </summary>
    void OnEffectLoopBegin()
    {
        if(attackType == AttackType.AOE)
        {
            StartCoroutine(OnAOEDamage());
        }
        else if (attackDuration > 0)
        {
            StartCoroutine(EffectLoopCoroutine());
            // Ends the loop after attackDuration seconds. EndAttack's CancelInvoke drops this if
            // the attack ends earlier.
            Invoke("ForceEndAttack", attackDuration);
        } else if(attackType == AttackType.Single)
        {
            StartCoroutine(DoSingleDamage());
        }
    }
    /// <summary>
    /// resetTimer is true while EndAttack makes its calls, including wizard.EndAttack, and
    /// EndAttack clears it afterwards. If the attack is not active, EndAttack returns at once and
    /// resetTimer stays true.
    /// </summary>
    void ForceEndAttack()
    {
        resetTimer = true;
        EndAttack();
    }

    /// <summary>
    /// Runs once per frame while attackActive holds. Whenever opponent differs from the last seen
    /// one, it closes everything opened on the old target (reaction, impact, open damage, ambient
    /// effect) and opens the same on the new one. Damage started here stays open until EndDamage is
    /// called with its guid, either on a switch or after the loop. EndAttack clearing attackActive
    /// is what stops the loop.
    /// </summary>
    IEnumerator EffectLoopCoroutine()
    {
        AudioSource sound = soundEffect.PlaySound(effectLoop, true);

        WizardController currentOpponent = null;
        List<string> guids = new List<string>();
        List<WizardController> opponentsDone = new List<WizardController>();
        while (attackActive)
        {
            // Also true on the first frame, when currentOpponent is still null and a target
            // exists, so the first target is set up by this same branch.
            if (currentOpponent != opponent)
            {
                resetTimer = true;
                if (currentOpponent != null)
                {
                    currentOpponent.ReactEnd();
                    if (iImpactEffect != null)
                    {
                        iImpactEffect.EndEffect();
                    }
                    if (currentOpponent != null)
                    {
                        // Closes every open damage stream started on the old target, then empties
                        // the list for the next one.
                        guids.ForEach(guid => currentOpponent.GetComponent<DamageHandler>().EndDamage(guid));
                        guids.Clear();
                    }
                    if (currentOpponent.ambientEffect != null)
                    {
                        currentOpponent.ambientEffect.EndEffect();
                        Destroy(((MonoBehaviour)currentOpponent.ambientEffect).gameObject);
                        currentOpponent.ambientEffect = null;
                    }
                }
                if (opponent != null)
                {
                    // Damage is applied only when the opponent has no living summon.
                    if (opponent.summonWizard == null || opponent.summonWizard.IsDead)
                    {

                        // Reaction, impact and ambient effects are shown only for an opponent
                        // standing at its base. An opponent away from base gets a strategy hint
                        // instead, but still takes the damage below.
                        if (opponent.InBase)
                        {
                            opponent.React(reactTriggerName);
                            // Created once and reused across target switches; only its start
                            // position changes. Update moves it to attackTarget every frame after
                            // that.
                            if(iImpactEffect == null && effectManager != null)
                            {
                                iImpactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
                                iImpactEffect.OnEffectEnd += OnImpactEffectEnd;
                            }
                            iImpactEffect.StartPos = attackTarget;
                            iImpactEffect.StartEffect();
                            if (ambientEffectPrefab != null)
                            {
                                // An ambient effect already on the opponent is ended and destroyed
                                // before a new one is created, so each opponent carries one at a
                                // time.
                                if (opponent.ambientEffect != null)
                                {
                                    opponent.ambientEffect.EndEffect();
                                    Destroy(((MonoBehaviour)opponent.ambientEffect).gameObject);
                                    opponent.ambientEffect = null;
                                }
                                opponent.ambientEffect = Instantiate(ambientEffectPrefab).GetComponent<SpriteEffect>();
                                opponent.ambientEffect.StartPos = new Vector2(opponent.transform.position.x, opponent.transform.position.y);
                                opponent.ambientEffect.StartEffect();
                            }
                        }
                        else
                        {
                            wizard.arenaManager.strategyHintHandler.ShowStrategyHelp(wizard, StrategyHintHandler.StrategyHintType.DontWasteOnMovedOpponent);
                        }
                        DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
                        DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
                        // Favourite damage is applied once per opponent per attack, even if the
                        // beam leaves and returns to that opponent.
                        if (!opponentsDone.Contains(opponent))
                        {
                            opponentsDone.Add(opponent);
                            attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);
                        }
                        // Damage-type entries are scaled by the attacker's GetTotalDamage, and the
                        // others use their raw value. The amount is divided by attackDuration, so
                        // a total of 30 with attackDuration 3 passes 10 to StartDamage and
                        // AddTurn.
                        Array.ForEach(damages, damage =>
                        {
                            float damageAmount = damage.damage;
                            if (damage.damageType == AttackDamage.DamageType.Damage)
                            {
                                damageAmount = attackerDamageHandler.GetTotalDamage(damage.damage, opponent);
                            }
                            if (attackDuration > 0)
                            {
                                damageAmount /= attackDuration;
                            }

                            guids.Add(opponentDamageHandler.StartDamage(damage.damageType, damageAmount, wizard, this, true, false));
                            opponent.AddTurn(wizard, damage.damageType, damageAmount, noOfTurns, AttackCode);
                        });
                        // The on-hit artifact bonus is split by the length of the opponents array
                        // and applied as a one-off, with start and end at once.
                        float artifactDamage = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
                        if (artifactDamage > 0)
                        {
                            artifactDamage /= opponents.Length;
                            string guid = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamage, wizard);
                            opponentDamageHandler.EndDamage(guid);
                        }
                        // A critical hit plays its own sound when one is set; otherwise effectEnd
                        // plays.
                        if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
                        {
                            soundEffect.PlaySound(criticalFxTypeAudio, false);
                        }
                        else if (effectEnd != null)
                        {
                            soundEffect.PlaySound(effectEnd, false);
                        }

                    }
                }
                // Recorded even when null, so a later non-null target counts as a switch.
                currentOpponent = opponent;
            }
            if (attackDuration == 0)
            {
                // With zero duration, one pass is made and the loop exits.
                break;
            }
            yield return null;
        }
        opponentsDone = null;
        // Closes the damage still open on the last target once the loop ends.
        if (currentOpponent != null)
        {
            guids.ForEach(guid => currentOpponent.GetComponent<DamageHandler>().EndDamage(guid));
            guids = null;
        }
        // The loop sound runs on its own object, which is destroyed here.
        if (sound != null)
        {
            Destroy(sound.gameObject);
        }
    }
    /// <summary>
    /// Drops the finished impact effect, so the next target switch in the loop creates a fresh one.
    /// </summary>
    void OnImpactEffectEnd(IEffect obj)
    {
        iImpactEffect.OnEffectEnd -= OnImpactEffectEnd;
        iImpactEffect = null;
    }
    /// <summary>
    /// Drops null entries and applies the taunt filter. It returns without effect if none remain,
    /// if an attack is already running, or if the wizard is not ready. Only with zero duration is a
    /// target chosen here; otherwise the attack starts through AttackAtPosition. The tap-to-block
    /// subscription is removed in EndAttack.
    /// </summary>
    public void StartAttack(WizardController[] opponents)
    {
        opponents = Array.FindAll(opponents, it => it != null); 
        opponents = ArenaManager.GetTauntWizards(opponents, wizard);
        if (opponents.Length == 0)
        {
            return;
        }
        if (attackActive || !wizard.AttackReady)
        {
            return;
        }
        this.opponents = opponents;
        if (attackDuration == 0)
        {
            GetTargetPosition();
        }
        wizard.arenaManager.OnActivateTapToBlock += OnActivateTapToBlock;
    }

    /// <summary>
    /// For ShieldAndTapToBlock, it prunes dead and null opponents and makes the current target
    /// block.
    /// </summary>
    void OnActivateTapToBlock(TapToBlockType type)
    {
        if (type == TapToBlockType.ShieldAndTapToBlock)
        {
            opponents = Array.FindAll(opponents, opp => opp != null && !opp.IsDead);
            if (opponent != null)
            {
                opponent.Block();
            }
        }
    }

    /// <summary>
    /// Apply AOE Damage at current position
    /// </summary>
    IEnumerator OnAOEDamage()
    {
        // Waits one frame after the loop begins, then ends the beam. Without impactOnEnemy, a
        // single impact plays at attackTarget.
        yield return null;
        (attackEffect as IEffect).EndEffect();
            if (!impactOnEnemy)
            {
                IEffect impactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
                impactEffect.StartPos = attackTarget;
                impactEffect.StartEffect();
            }
        // Collects its own targets around attackTarget within effectRadius, separate from the
        // opponents field.
        WizardController[] opponents = WizardController.OpponentsInRadius(effectRadius, wizard.team, attackTarget, wizard);
        opponents = ArenaManager.GetTauntWizards(opponents, wizard);

        foreach (WizardController opponent in opponents)
        {
            if (opponent == null) continue;
            // Opponents that are away from base or attacking get no reaction or impact, but still
            // take damage.
            if (opponent.InBase && !opponent.attacking)
            {
                opponent.React(reactTriggerName);
                if (impactOnEnemy)
                {
                    IEffect impactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
                    Bone impactBone = null;
                    if (GetComponent<SkeletonAnimator>() != null)
                    {
                        // The bone is found by targetBoneName on this wizard's skeleton, and its
                        // coordinates are mapped through the opponent's transform. With no
                        // skeleton, the impact goes at the opponent's position.
                        impactBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);
                    }
                    impactEffect.StartPos = (Vector2)(impactBone == null ? opponent.transform.position : opponent.transform.TransformPoint(new Vector3(impactBone.worldX, impactBone.worldY, 0)));
                    impactEffect.StartEffect();
                }
            }
            DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
            DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
            attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);
            Array.ForEach(damages, (AttackDamage damage) =>
            {
                // Damage is split across all hits. With total damage 90 and three opponents in
                // range, each StartDamage receives 30. The count includes any null entries skipped
                // above.
                float damageAmount = damage.damageType != AttackDamage.DamageType.Damage ? damage.damage : attackerDamageHandler.GetTotalDamage(damage.damage, opponent);
                    damageAmount /= opponents.Length;
                    opponentDamageHandler.StartDamage(damage.damageType, damageAmount, wizard, this);
                    opponent.AddTurn(wizard, damage.damageType, damageAmount, noOfTurns, AttackCode);
                });
                // The artifact bonus is split by the same count and applied as a one-off.
                float artifactDamage = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
                if (artifactDamage > 0)
                {
                    artifactDamage /= opponents.Length;
                    string guid = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamage, wizard);
                    opponentDamageHandler.EndDamage(guid);
                }
                if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
                {
                    soundEffect.PlaySound(criticalFxTypeAudio, false);
                }
                else if (effectEnd != null)
                {
                    soundEffect.PlaySound(effectEnd, false);
                }
            }
        // Ends the attack after one pass over the targets.
        ForceEndAttack();
    }

    /// <summary>
    /// Waits half a second, then hits once. If no target was resolved, it falls back to the first
    /// remaining entry of opponents.
    /// </summary>
    IEnumerator DoSingleDamage()
    {
        yield return new WaitForSeconds(0.5f);
        if (opponent == null && opponents.Length > 0)
        {
            opponent = opponents[0];
        }
        if (opponent != null)
        {
            iImpactEffect = effectManager.AddEffect(impactEffectPrefab, shakeType);
            iImpactEffect.StartPos = attackTarget;
            iImpactEffect.StartEffect();
            DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
            DamageHandler attackerDamageHandler = wizard.GetComponent<DamageHandler>();
            attackerDamageHandler.ApplyFavoriteDamage(wizard, opponent, cooldownTime);
            // Each damage entry is started and ended at once, so it lands as an instant hit rather
            // than an open stream.
            Array.ForEach(damages, damage =>
            {
                float damageValue = damage.damage;
                if (damage.damageType == AttackDamage.DamageType.Damage)
                {
                    damageValue = attackerDamageHandler.GetTotalDamage(damage.damage, opponent);
                }
                string guid = opponentDamageHandler.StartDamage(damage.damageType, damageValue, wizard, this);
                opponent.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, AttackCode);
                opponentDamageHandler.EndDamage(guid);
            });
            // Unlike the loop and area paths, the artifact bonus is not divided here.
            float artifactDamage = attackerDamageHandler.GetAttackAtifactBonus(wizard, ArtifactInfo.ArtifactTriggerType.OnHit);
            if (artifactDamage > 0)
            {
                string guid = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, artifactDamage, wizard);
                opponentDamageHandler.EndDamage(guid);
            }
            if (opponentDamageHandler != null && opponentDamageHandler.isCriticalAttack && criticalFxTypeAudio != null)
            {
                soundEffect.PlaySound(criticalFxTypeAudio, false);
            }
            else if (effectEnd != null)
            {
                soundEffect.PlaySound(effectEnd, false);
            }
            // The reaction plays only on a living opponent at base. An opponent that has moved
            // from base triggers the strategy hint instead.
            if (!opponent.IsDead && opponent.InBase)
            {
                opponent.React(reactTriggerName);
            }
            if (!opponent.InBase)
            {
                wizard.arenaManager.strategyHintHandler.ShowStrategyHelp(wizard, StrategyHintHandler.StrategyHintType.DontWasteOnMovedOpponent);
            }
        }
        // ForceEndAttack runs whether or not there is a target, so the attack always ends.
        ForceEndAttack();
    }

    /// <summary>
    /// Always reports false, and the setter stores nothing.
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

    public void AttackNext()
    {
    }

    /// <summary>
    /// Prunes dead and null opponents; if none remain, it ends the attack. It takes the first one
    /// as the target and removes it from opponents.
    /// </summary>
    void GetTargetPosition()
    {
        opponents = Array.FindAll(opponents, opp => opp != null && !opp.IsDead);
        if (opponents.Length == 0)
        {
            ForceEndAttack();
            return;
        }
        opponent = opponents[0];
        opponents = Array.FindAll(opponents, opp => opp != opponent);
        Bone bone = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);

        Shield shield = opponent.GetComponent<Shield>();
        // Unit vector from the opponent's base toward the attacker, used to pull the aim point out
        // to an active shield's edge.
        Vector2 targetDir = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
        if (bone == null)
        {
            if (shield != null && shield.attackActive)
            {
                // Attacker base (0,0), opponent base (4,0) and attackRadius 1 give targetDir
                // (-1,0) and an aim point of (3,0).
                attackTarget = targetDir * shield.attackRadius + (Vector2)(opponent.CurrentBasePosition);
            }
            else
            {
                attackTarget = opponent.CurrentBasePosition;
            }
        }
        else
        {
            Vector3 pos = opponent.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
            // pos is in absolute positions in bone animation, and not inside unity world space
            if (shield != null && shield.attackActive)
            {
                // The bone's offset from the opponent's transform is moved onto its base position.
                // Transform (5,0), bone (5.5,1.2) and base (4,0) give (4.5,1.2), then the shield
                // push is added.
                attackTarget = (Vector2)opponent.CurrentBasePosition + new Vector2(pos.x, pos.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y) + targetDir * shield.attackRadius;
            }
            else
            {
                attackTarget = (Vector2)opponent.CurrentBasePosition + new Vector2(pos.x, pos.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y);
            }
        }
        // The chosen target is passed on, so it stays the target even where the aim point (a
        // shield's edge) has no fighter under it.
        ActuallyAttackAtPosition(attackTarget, opponent);


    }

    /// <summary>
    /// Public entry with a bare point; the target is then resolved from that position.
    /// </summary>
    public void AttackAtPosition(Vector2 position)
    {
        ActuallyAttackAtPosition(position);
    }
    /// <summary>
    /// The first call, made when the attack is inactive and the wizard is ready, fires the attack
    /// animation and marks the attack active. Later calls while active only move the aim point and
    /// retarget. In loop mode, that change of target is what EffectLoopCoroutine detects.
    /// </summary>
    void ActuallyAttackAtPosition(Vector2 position, WizardController opponentCandidate = null)
    {
        if (!attackActive && wizard.AttackReady)
        {
            resetTimer = false;
            wizard.Attack();
            animator.SetTrigger(triggerName);
            attackActive = true;
        }
        if (attackActive)
        {
            attackTarget = position;
            if (attackType == AttackType.AOE)
            {
                // AOE attacks refresh their target list around the new point instead of choosing
                // one opponent.
                opponents = WizardController.OpponentsInRadius(effectRadius, wizard.team, attackTarget, wizard);
                opponents = ArenaManager.GetTauntWizards(opponents, wizard);
            }
            else
            {
                if (opponentCandidate == null)
                {
                    opponentCandidate = GestureRecognizer.GetWizardAtPosition(position);
                }
                // A wizard on the attacker's own team is rejected. The opponent then becomes null,
                // and the beam aims at an empty point.
                if (opponentCandidate != null && opponentCandidate.team == wizard.team)
                {
                    opponentCandidate = null;
                }
                opponent = opponentCandidate;
            }
        }
    }
    /// <summary>
    /// Repeats GetTargetPosition's aim math every frame, so the beam follows the opponent's bone,
    /// base and shield state. It runs after Update, so Update aims the beam at the point computed
    /// on the previous frame.
    /// </summary>
    void LateUpdate()
    {
        if (opponent != null)
        {
            Bone bone = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone(targetBoneName);
            Shield shield = opponent.GetComponent<Shield>();
            Vector2 targetDir = (wizard.CurrentBasePosition - opponent.CurrentBasePosition).normalized;
            if (bone == null)
            {
                if (shield != null && shield.attackActive)
                {
                    attackTarget = targetDir * shield.attackRadius + (Vector2)(opponent.CurrentBasePosition);
                }
                else
                {
                    attackTarget = opponent.CurrentBasePosition;
                }
            }
            else
            {
                Vector3 pos = opponent.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
                if (shield != null && shield.attackActive)
                {
                    attackTarget = (Vector2)opponent.CurrentBasePosition + new Vector2(pos.x, pos.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y) + targetDir * shield.attackRadius;
                }
                else
                {
                    attackTarget = (Vector2)opponent.CurrentBasePosition + new Vector2(pos.x, pos.y) - new Vector2(opponent.transform.position.x, opponent.transform.position.y);
                }
            }
        }
    }
    /// <summary>
    /// Runs every frame, whether or not an attack is active. It places the beam start at the start
    /// bone, or the wizard's position, plus startOffset. The x offset is mirrored for the Right
    /// team: (0.5,0.2) becomes -0.5 in x.
    /// </summary>
    void Update()
    {
        IEffect effect = attackEffect as IEffect;
        startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        Vector3 startPos = startBone == null ? transform.position : transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0));
        int dir = wizard.team != WizardController.Team.Right ? 1 : -1;
        effect.StartPos = new Vector2(startPos.x + dir * startOffset.x, startPos.y + startOffset.y);
        effect.EndPos = attackTarget;
        IEffect startEffect = attackStartEffect as IEffect;
        IEffect endEffect = attackEndEffect as IEffect;
        if (startEffect != null){
            startEffect.StartPos = effect.StartPos;
        }
        if(endEffect != null)
        {
            // The end effect sits 0.75 units back from the beam's actual end, along the beam, and
            // is rotated to the beam's angle in degrees.
            endEffect.StartPos = (effect as BeamEffect).actualEndPos;
            Vector2 dirVec = endEffect.StartPos - effect.StartPos;
            endEffect.StartPos -= dirVec.normalized * 0.75f;
            (endEffect as SpriteEffect).angle = Mathf.Atan2(dirVec.y, dirVec.x) * 180 / 3.14f;
        }
        if(iImpactEffect != null)
        {
            iImpactEffect.StartPos = attackTarget;
        }
        // Checked last, so a wizard dying mid-attack is caught on the same frame.
        DestroyIfDead();
    }
    /// <summary>
    /// Only ends the attack when the owning wizard is dead; nothing is destroyed here.
    /// </summary>
    void DestroyIfDead()
    {
        WizardController wizardController = GetComponent<WizardController>();
        if (wizardController == null)
        {
            return;
        }
        if (attackActive && wizardController.IsDead)
        {
            EndAttack();
        }
    }
    /// <summary>
    /// Does nothing when no attack is active, so repeated calls are harmless. CancelInvoke drops
    /// any pending ForceEndAttack, so an old timer cannot end a later attack. Clearing attackActive
    /// makes EffectLoopCoroutine exit on its next frame and close its open damage.
    /// </summary>
    public void EndAttack()
    {
        if (!attackActive)
        {
            return;
        }
        wizard.arenaManager.OnActivateTapToBlock -= OnActivateTapToBlock;
        CancelInvoke();
        animator.SetTrigger("AttackEnd");
        if (iImpactEffect != null)
        {
            iImpactEffect.EndEffect();
        }
        (attackEffect as IEffect).EndEffect();
        IEffect startEffect = attackStartEffect as IEffect;
        IEffect endEffect = attackEndEffect as IEffect;
        if (startEffect != null)
        {
            startEffect.EndEffect();
        }
        if(endEffect != null)
        {
            endEffect.EndEffect();
        }
        if(opponent != null)
        {
            opponent.ReactEnd();
        }
        attackActive = false;
        opponent = null;
        wizard.EndAttack();
        resetTimer = false;
        wizard.GetComponent<DamageHandler>().EndFavoriteAttack(cooldownTime);
    }

    /// <summary>
    /// Only acts while an attack is active. The beam's end point is set before StartEffect, so the
    /// effect starts aimed at the current target.
    /// </summary>
    public void ExecuteAttack()
    {
        if (!attackActive)
        {
            return;
        }
        soundEffect.PlaySound(effectStart, false);
        IEffect effect = attackEffect as IEffect;
        effect.EndPos = attackTarget;
        (attackEffect as IEffect).StartEffect();
        // About 40% of attacks play one voice line picked at random. The integer Random.Range
        // excludes its upper bound, so the index stays inside voEffects.
        var randNum = Random.Range(0, 1f);
        if (randNum < 0.4f && voEffects.Length > 0)
        {
            soundEffect.PlaySound(voEffects[Random.Range(0, voEffects.Length)], false);
        }
        IEffect startEffect = attackStartEffect as IEffect;
        IEffect endEffect = attackEndEffect as IEffect;
        if (startEffect != null)
        {
            startEffect.StartEffect();
        }
        if (endEffect != null)
        {
            endEffect.StartEffect();
        }
    }

    /// <summary>
    /// Speed-up requests do nothing for this attack.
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

    /// <summary>
    /// Selects the damage path in OnEffectLoopBegin and the targeting in ActuallyAttackAtPosition.
    /// </summary>
    public AttackType attackType;
    AttackTrigger.TriggerType triggerType;
    /// <summary>
    /// Set to true by ForceEndAttack and on each target switch in the loop. It is cleared when an
    /// attack starts and at the end of EndAttack.
    /// </summary>
    bool resetTimer;
    /// <summary>
    /// Radius around attackTarget used to gather AOE targets. The EffectRadius setter leaves it
    /// unchanged.
    /// </summary>
    public float effectRadius;
    /// <summary>
    /// Chooses one impact per hit opponent instead of one at the aim point.
    /// </summary>
    public bool impactOnEnemy;
    private EffectManager effectManager;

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

    public float EffectRadius
    {
        get
        {
            return effectRadius;
        }

        // Assigned values are ignored.
        set
        {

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
    /// Does nothing for this attack.
    /// </summary>
    public void PlayImpactEffect(int showDamageAtEnd = 0)
    {
    }
}

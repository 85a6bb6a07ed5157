/*
 * Puts a taunt or shield state on its own wizard, or hands a "GenericShield" copy of itself to a
 * teammate. StartAttack picks the path from the array it gets. On the self path it spends the
 * wizard's attack, then either fires the animator trigger or calls ExecuteAttack directly. It also
 * plays sounds and applies the damage entries. ExecuteAttack spawns the visual effect and starts
 * either timed mode (a Timer that calls EndAttack) or turn mode (turns added through
 * newTauntingWizard). ActuallyEndAttack tears the state down. attackActive must be set before
 * ExecuteAttack runs, and isExecuted ensures the end-of-attack steps happen once per start.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

public class TauntAttack : MonoBehaviour, IAttack
{
    [SerializeField]
    private string attackId;

    [SerializeField]
    private string attackCode;

    [SerializeField]
    public GameObject tauntEffect;

    IEffect iEffect;

    [SerializeField]
    private GameObject genericImpactEffect;

    EffectManager effectManager;

    [SerializeField]
    private AttackDamage[] damages;

    private string reactTriggerName;

    /// <summary>
    /// A value of -1 selects timed mode in ExecuteAttack and ActuallyEndAttack; a positive value is
    /// the number of turns to add.
    /// </summary>
    private int noOfTurns;

    [SerializeField]
    private string attackTrigger;

    [SerializeField]
    private float cooldownTime;

    public int GestureType { get; set; }

    public string ReactTriggerName
    {
        // Returns the fixed trigger name "ReactMajor" whatever was assigned.
        get { return "ReactMajor"; }
        set { reactTriggerName = value; }
    }

    public int AttackCycles { get; set; }

    public int CurrentAttackCycle { get; set; }

    public int TriggerAtHealh { get; set; }

    [SerializeField]
    public float attackDuration = 10f;

    private Timer tauntTimer;

    public int NoOfTurns
    {
        get { return noOfTurns; }
        set { noOfTurns = value; }
    }

    public string AttackTrigger
    {
        set { attackTrigger = value; }
    }

    private Animator animator;

    /// <summary>
    /// Serves as the attacker passed to DoDamage on the self path, and as the holder of taunt turns
    /// in ExecuteAttack.
    /// </summary>
    public WizardController newTauntingWizard = new WizardController();

    [SerializeField]
    private WizardController[] tauntAttackers;

    /// <summary>
    /// Each read prunes the stored array of nulls, this component's own wizard and dead wizards, so
    /// [A, null, own wizard, dead B] becomes [A]. A null array becomes an empty one, so callers get
    /// an array rather than null.
    /// </summary>
    public WizardController[] TauntAttackers
    {
        get
        {
            if (tauntAttackers != null)
            {
                tauntAttackers = Array.FindAll<WizardController>(tauntAttackers, (w) => w != null && w != wizard && !w.IsDead);
            }

            if (tauntAttackers == null)
            {
                tauntAttackers = new WizardController[0];
            }

            return tauntAttackers;
        }

        // Only the first element of the given array is used, and only if it is not this wizard and
        // is alive. The stored list is cleared of nulls. If the list is then empty, it becomes a
        // one-element array holding that wizard; otherwise the wizard is appended unless it is
        // already present.
        set
        {
            if (value != null)
            {
                WizardController updatedAttacker = null;
                var attacker = value;

                if (attacker != null && attacker.Length > 0 && attacker[0] != wizard && !attacker[0].IsDead)
                {
                    updatedAttacker = attacker[0];
                }

                if (tauntAttackers != null)
                {
                    tauntAttackers = Array.FindAll<WizardController>(tauntAttackers, (t) => t != null);
                }

                if (tauntAttackers == null || tauntAttackers.Length == 0)
                {
                    if (updatedAttacker != null)
                    {
                        tauntAttackers = new WizardController[1];
                        tauntAttackers[0] = updatedAttacker;
                    }
                }
                else if (tauntAttackers != null && tauntAttackers.Length != 0)
                {
                    // index ends at the matching position, or at Length when nothing matches. For
                    // stored [A, B] and B: i=0 misses, index=1; i=1 matches and breaks; 1 != 2, so
                    // nothing is appended. For C, index reaches 2 and the array grows to [A, B,
                    // C].
                    int index = 0;
                    for (int i = 0; i < tauntAttackers.Length; i++)
                    {
                        if (tauntAttackers[i] == updatedAttacker)
                        {
                            break;
                        }

                        index = i + 1;
                    }

                    if (index == tauntAttackers.Length)
                    {
                        Array.Resize(ref tauntAttackers, index + 1);
                        tauntAttackers[index] = updatedAttacker;
                    }
                }
            }
        }
    }

    private Bone startBone;

    [SerializeField]
    private GameObject tauntIcon;

    /// <summary>
    /// tauntTimer is created only in timed mode by ExecuteAttack.
    /// </summary>
    public float TauntTimerProgress
    {
        get { return tauntTimer.NormalizedTime; }
    }

    public AttackTrigger.TriggerType triggerType;
    WizardController wizard;
    public bool attackActive;
    public float attackRadius;

    public bool IsActive
    {
        get { return attackActive; }
    }

    SoundEffect soundEffect;

    public AudioClip effectStart;
    public AudioClip effectLoop;
    public AudioClip effectEnd;
    public AudioClip[] voEffects;

    WizardController.Team triggerTeam;
    public WizardController.Team TriggerTeam
    {
        get { return triggerTeam; }
        set { triggerTeam = value; }
    }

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

    public AttackTrigger.TriggerType TriggerType
    {
        get { return triggerType; }
        set { triggerType = value; }
    }

    [Header("Shake System")]
    Constants.Shake shakeType;
    public Constants.Shake ShakeType
    {
        get { return shakeType; }
        set { shakeType = value; }
    }

    public Constants.CriticalFxType criticalFxType;

    public Constants.CriticalFxType CriticalFxType
    {
        get { return criticalFxType; }
        set { criticalFxType = value; }
    }

    /// <summary>
    /// Ends the attack once when the wizard dies. Every frame it keeps a sprite effect on the
    /// "Characters" layer, five sorting steps above this object's renderer.
    /// </summary>
    private void Update()
    {
        if (wizard.IsDead && attackActive)
        {
            EndAttack();
            attackActive = false;
        }

        if (iEffect != null)
        {
            if (iEffect is SpriteEffect)
            {
                var effect = iEffect as SpriteEffect;
                effect.layerName = "Characters";
                effect.sortingOrder = GetComponent<Renderer>().sortingOrder + 5;
            }
        }
    }

    /// <summary>
    /// Caches sibling components; a non-empty startBoneName is looked up here, and ExecuteAttack
    /// looks it up again.
    /// </summary>
    private void Awake()
    {
        wizard = GetComponent<WizardController>();
        animator = GetComponent<Animator>();
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();

        if (!string.IsNullOrEmpty(startBoneName))
        {
            startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);
        }
    }

    private AttackType attackType;

    /// <summary>
    /// The getter reports Self whatever was assigned.
    /// </summary>
    public AttackType AttackType { get { return global::AttackType.Self; } set { attackType = value; } }

    /// <summary>
    /// Uses the first Shield or Resistance entry as a percentage of the incoming damage, but only
    /// while active. With an entry of 30 and 200 damage it returns 60. It returns 0 when inactive
    /// or when no such entry exists.
    /// </summary>
    public float ResistanceDamage(float damage)
    {
        AttackDamage uses = Array.Find(damages, (d) => d.damageType == AttackDamage.DamageType.Shield || d.damageType == AttackDamage.DamageType.Resistance);

        if (uses != null)
        {
            return attackActive ? (damage * (uses.damage / 100f)) : 0;
        }

        return 0;
    }

    #region IAttack implementation

    public string startBoneName = string.Empty;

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

    public string AttackId
    {
        get { return attackId; }
        set { attackId = value; }
    }

    public string AttackCode
    {
        get { return attackCode; }
        set { attackCode = value; }
    }

    private bool isExecuted;

    /// <summary>
    /// opponent is the first entry on this wizard's team; desperado is this wizard itself if
    /// present. The self branch is tested first, so it wins whenever this wizard is in the array.
    /// </summary>
    public void StartAttack(WizardController[] opponents)
    {
        WizardController opponent = Array.Find(opponents, (o) => o.team == wizard.team);
        WizardController desperado = Array.Find(opponents, (o) => o == wizard);

        wizard.arenaManager.DisableTargetSelectedObject();

        // A GenericShield is started by another wizard's taunt, so it skips the readiness check.
        // Target selection is already disabled even when this returns.
        if (attackId != "GenericShield" && !wizard.AttackReady)
        {
            return;
        }

        if (TauntAttackers == null)
        {
            return;
        }

        // With no living attackers to taunt, nothing starts.
        if (TauntAttackers.Length == 0)
        {
            return;
        }

        if (desperado != null)
        {
            isExecuted = false;

            // reduncancy check for attack consumption
            if (attackId != "GenericShield")
            {
                wizard.Attack();
            }

            // Must precede ExecuteAttack, which returns at once while inactive. With a trigger
            // set, the effect is left to the animation; without one it starts immediately.
            attackActive = true;

            if (!string.IsNullOrEmpty(attackTrigger))
            {
                animator.SetTrigger(attackTrigger);
            }
            else
            {
                ExecuteAttack();
            }

            soundEffect.PlaySound(effectStart);
            // A 40% chance to play one random voice clip; the integer Range excludes its upper
            // bound, so every index is valid.
            float voProbability = UnityEngine.Random.Range(0f, 1f);

            if (voEffects != null && voProbability < 0.4f && voEffects.Length > 0)
            {
                soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
            }

            // Applies the damage list with newTauntingWizard as attacker and this wizard as
            // target.
            DoDamage(newTauntingWizard, wizard);
        }
        else if (opponent != null)
        {
            // Reuses an existing GenericShield component on the ally, or adds one.
            var shield = Array.Find<TauntAttack>(opponent.GetComponents<TauntAttack>(), (s) => s.AttackId == "GenericShield");

            if (shield == null)
            {
                shield = opponent.gameObject.AddComponent<TauntAttack>();
            }

            shield.attackId = "GenericShield";
            shield.damages = damages;
            // The ally inherits this taunt's damages, duration and turns but no cooldown.
            shield.cooldownTime = 0;
            shield.attackDuration = attackDuration;
            shield.noOfTurns = noOfTurns;

            if (genericImpactEffect == null)
            {
                shield.tauntEffect = Resources.Load<GameObject>("Effects/CommonShield/CommonShield");
            }
            else
            {
                // Each handoff gets its own copy of the impact effect; without one, the shared
                // CommonShield prefab is loaded from Resources.
                shield.tauntEffect = UnityEngine.Object.Instantiate<GameObject>(genericImpactEffect);
            }

            shield.attackRadius = 1.0f;
            // The setter keeps only the first attacker of the pruned list.
            shield.TauntAttackers = TauntAttackers;
            // Passes an array holding only the ally, which the shield matches as its own wizard,
            // so it takes the self path.
            shield.StartAttack(new WizardController[] { opponent });
            // The effect lives on the ally, so this wizard spends and ends its own attack
            // immediately, then applies the damages to the ally.
            wizard.Attack();
            wizard.EndAttack();
            DoDamage(wizard, opponent);
        }
    }

    /// <summary>
    /// Does nothing while inactive. attackActive is cleared here only when the stored attacker
    /// array is empty; Update clears it unconditionally on death.
    /// </summary>
    private void ActuallyEndAttack(bool breakShield)
    {
        if (!attackActive)
        {
            return;
        }

        // Timed mode added the Taunt status icon, so it is removed here.
        if (noOfTurns == -1)
        {
            wizard.RemoveStatusIcon(AttackDamage.DamageType.Taunt);
        }

        if (iEffect != null)
        {
            iEffect.EndEffect();
        }

        // Only a real taunt returns its wizard to idle, as AttackReady or Waiting depending on
        // readiness.
        if (attackId != "GenericShield")
        {
            WizardController.IdleState.State idleState = wizard.AttackReady ? WizardController.IdleState.State.AttackReady : WizardController.IdleState.State.Waiting;
            wizard.SetIdleState(idleState);
        }

        if (tauntAttackers == null || tauntAttackers.Length == 0)
        {
            attackActive = false;
        }

        // Shared with LateExecuteAttack through isExecuted, so the AttackEnd trigger and
        // wizard.EndAttack happen at most once per StartAttack.
        if (!isExecuted)
        {
            if (!string.IsNullOrEmpty(attackTrigger))
            {
                animator.SetTrigger("AttackEnd");
            }

            if (attackId != "GenericShield")
            {
                wizard.EndAttack();
            }

            isExecuted = true;
        }

        soundEffect.PlaySound(effectEnd);

        if (tauntIcon != null && tauntIcon.activeSelf)
        {
            tauntIcon.SetActive(false);
        }
    }

    public void EndAttack()
    {
        ActuallyEndAttack(false);
    }

    public void BreakShield()
    {
        ActuallyEndAttack(true);
    }

    /// <summary>
    /// Requires attackActive, set by StartAttack. It positions the effect at the start bone's world
    /// point or at the transform, then starts timed or turn mode.
    /// </summary>
    public void ExecuteAttack()
    {
        if (!attackActive)
        {
            return;
        }

        // Needs a SkeletonAnimator on this object each time it runs.
        startBone = GetComponent<SkeletonAnimator>().skeleton.FindBone(startBoneName);

        if (effectManager != null && tauntEffect != null)
        {
            iEffect = effectManager.AddEffect(tauntEffect, Constants.Shake.None);

            // An empty bone name, or a name that finds no bone, both fall back to the object's own
            // position.
            if (string.IsNullOrEmpty(startBoneName))
            {
                iEffect.StartPos = (Vector2)transform.position;
            }
            else if (startBone != null)
            {
                iEffect.StartPos = (Vector2)transform.TransformPoint(new Vector3(startBone.worldX, startBone.worldY, 0f));
            }
            else
            {
                iEffect.StartPos = (Vector2)transform.position;
            }

            ((SpriteEffect)(iEffect as SpriteEffect)).wizard = wizard;
            ((SpriteEffect)(iEffect as SpriteEffect)).duration = attackDuration;
            iEffect.StartEffect();
        }

        // Timed mode. The timer calls EndAttack after attackDuration seconds; a timer left from an
        // earlier execute is unhooked and removed first.
        if (noOfTurns == -1)
        {
            if (tauntTimer != null)
            {
                tauntTimer.OnTimeout -= EndAttack;
                Destroy(tauntTimer);
            }
            tauntTimer = gameObject.AddComponent<Timer>();
            tauntTimer.OnTimeout += EndAttack;
            tauntTimer.StartTimer(attackDuration);
             // reduncancy check

            wizard.RemoveStatusIcon(AttackDamage.DamageType.Taunt);

            wizard.AddStatusIcon(AttackDamage.DamageType.Taunt);
        }
        else if (noOfTurns > 0 && newTauntingWizard.isTauntTurnsAdded == false)
        {
            if (damages.Length == 0)
            {
                newTauntingWizard.AddTurn(newTauntingWizard,AttackDamage.DamageType.Taunt, 0, noOfTurns, AttackCode);
            }
            else
            {
                newTauntingWizard.AddTurn(newTauntingWizard, damages[0].damageType, damages[0].damage, noOfTurns, AttackCode);
            }

            newTauntingWizard.isTauntTurnsAdded = true;
        }
    }

    /// <summary>
    /// Walks every damage entry. Buff, booster and resistance entries are skipped; they act through
    /// ResistanceDamage or elsewhere. Each applied entry is started and then ended through a
    /// DamageHandler, using the id that StartDamage returned.
    /// </summary>
    private void DoDamage(WizardController attacker, WizardController damageOn)
    {
        if (damageOn == null)
        {
            return;
        }

        DamageHandler opponentDamageHandler = damageOn.GetComponent<DamageHandler>();
        DamageHandler attackerDamageHandler = attacker.GetComponent<DamageHandler>();

        Array.ForEach(damages, damage =>
        {
            float currentDamage = damage.damage;

            if (damage.damageType == AttackDamage.DamageType.AttackBuffs
                || damage.damageType == AttackDamage.DamageType.DamageBooster
                || damage.damageType == AttackDamage.DamageType.Resistance)
            {
                return;
            }
            else if (damage.damageType == AttackDamage.DamageType.Stun && damageOn != null && !damageOn.IsTreasureChest)
            {
                // Stun is applied only when the target has no Shield or its shield is
                // inactive, and its id is used to end that call.
                string damageOnId = null;
                if (damageOn.GetComponent<Shield>() == null)
                {
                    damageOnId = opponentDamageHandler.StartDamage(damage.damageType, currentDamage,
                                                                   wizard, this, false, false);
                }
                else if (!damageOn.GetComponent<Shield>().attackActive)
                {
                    damageOnId = opponentDamageHandler.StartDamage(damage.damageType, currentDamage,
                                                                   wizard, this, false, false);
                }

                if (damageOnId != null)
                {
                    // A stun that landed is also recorded as turns on the target, using this
                    // taunt's noOfTurns.
                    damageOn.AddTurn(wizard, damage.damageType, currentDamage, noOfTurns,AttackCode);

                    opponentDamageHandler.EndDamage(damageOnId);
                }
            }
            else if (damage.damageType == AttackDamage.DamageType.Taunt)
            {
                // Taunt entries are started on the attacker's own handler, not the target's.
                string attackerDamageId = attackerDamageHandler.StartDamage(damage.damageType, currentDamage,
                                                                            attacker, this, false, false);

                opponentDamageHandler.EndDamage(attackerDamageId);
            }
            else
            {
                if (damage.damageType == AttackDamage.DamageType.Damage)
                {
                    // Plain Damage is recomputed by the attacker's handler against the target;
                    // other types pass their raw value.
                    currentDamage = attackerDamageHandler.GetTotalDamage(damage.damage, damageOn);
                }

                string damageOnId = opponentDamageHandler.StartDamage(damage.damageType, currentDamage,
                                                                      attacker, this, false, false);

                opponentDamageHandler.EndDamage(damageOnId);
            }
        });

        // artifact related changes just inserting particle but not damage just for pc wizad
        float attackAtifactBonus = attackerDamageHandler.GetAttackAtifactBonus(attacker, ArtifactInfo.ArtifactTriggerType.OnHit);

        if (attackAtifactBonus > 0)
        {
            string damageOnId = opponentDamageHandler.StartArtifactDamage(AttackDamage.DamageType.Damage, attackAtifactBonus,
                                                                          attacker, false);

            opponentDamageHandler.EndDamage(damageOnId);
        }
    }

    /// <summary>
    /// Runs the same once-only end steps as ActuallyEndAttack, setting isExecuted first. It leaves
    /// the effect, timer and attackActive untouched.
    /// </summary>
    public void LateExecuteAttack()
    {
        if (!attackActive)
        {
            return;
        }

        if (!isExecuted)
        {
            isExecuted = true;

            if (!string.IsNullOrEmpty(attackTrigger))
            {
                animator.SetTrigger("AttackEnd");
            }

            if (attackId != "GenericShield")
            {
                wizard.EndAttack();
            }
        }
    }

    /// <summary>
    /// These IAttack members do nothing for a taunt.
    /// </summary>
    public void AttackNext()
    {


    }

    public void AttackAtPosition(Vector2 position)
    {


    }

    public void PlayImpactEffect(int showDamageAtEnd = 0)
    {


    }

    /// <summary>
    /// Drives both the timer length and the sprite effect duration, and is copied to an ally's
    /// GenericShield.
    /// </summary>
    public float AttackDuration { get { return attackDuration; } set { attackDuration = value; } }

    public AttackDamage[] Damages { get { return damages; } set { damages = value; } }

    public float CooldownTime { get { return cooldownTime; } set { cooldownTime = value;  } }

    /// <summary>
    /// Animation speed changes have no effect on this attack.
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
    #endregion
}

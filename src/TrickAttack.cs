/*
 * Casts a trick or attack ability and applies its effects to a set of target wizards. StartAttack
 * records quest and reward activity for tricks, stores the model, targets and UI slot, then either
 * waits for a cooldown timer or goes on at once to OnAttackReady. Attack abilities go straight to
 * StartEffect. Other abilities first play a squash-and-tilt tween on each eligible target, guarded
 * by a global flag so only one such animation runs at a time. StartEffect walks every target and
 * every damage entry, applying shields, taunts, turn buffs or regular damage, then spawns impact
 * effects and sound. The shared isTauntTurnRemoved flag limits taunt removal to once per target
 * pass.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TrickAttack : MonoBehaviour
{
    public AbilitiesModel trickModel;
    /// <summary>
    /// Added to the start position of each pre-trick effect instance spawned in PlayTrickEffect.
    /// </summary>
    private Vector3 effectOffset = new Vector3(-1.62f, 0.7f, 0);
    public GameObject effectBeforeTrick;
    public GameObject[] impactEffectPrefabs;
    public AudioClip clip;
    /// <summary>
    /// When non-empty, impact effects are placed at this skeleton bone of the target instead of at
    /// attackTarget.
    /// </summary>
    [SerializeField]
    private string boneName;
    /// <summary>
    /// Animator trigger set on each spawned pre-trick effect instance, if that instance has an
    /// Animator.
    /// </summary>
    [SerializeField]
    private string triggerName;

    /// <summary>
    /// StartAttack sets this, but StartEffect overwrites it with either the first target's base
    /// position or a fixed point. It is then used as the impact position, and as the pre-trick
    /// effect origin for "o543".
    /// </summary>
    private Vector3 attackTarget;
    private EffectManager effectManager;
    /// <summary>
    /// Added in Awake; when a cooldown is set, it fires HandleAttackReady once the cooldown
    /// elapses.
    /// </summary>
    private Timer turnTimer;
    private GameObject guiTrickObject;
    private WizardController[] targetWizards;
    [SerializeField]
    private bool isTauntTurnRemoved;

    void Awake ()
    {
        // Both helpers are added as components of this GameObject at wake, so StartAttack and
        // StartEffect can rely on them.
        effectManager = gameObject.AddComponent<EffectManager>();
        turnTimer = gameObject.AddComponent<Timer>();
        if(impactEffectPrefabs != null)
        {
            // Each impact prefab is registered up front so that effectManager.AddEffect in
            // StartEffect can build instances of it later.
            foreach (GameObject impactEffectPrefab in impactEffectPrefabs)
            {
                effectManager.RegisterEffect(impactEffectPrefab);
            }
        }
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Filters the session's daily quest activities to category "oc50" and adds one Use count for
    /// each entry whose object id equals the model id. Several matching entries each get their own
    /// count. Nothing happens when the list is null.
    /// </summary>
    private void QuestTriggetPoint(ATBaseModel model)
    {
        List<DailyQuestActivity> questTypeList = SessionDb.DB.questsActivities;
        if (questTypeList != null)
        {
            // Regular
            List<DailyQuestActivity> regularTypeList = questTypeList.FindAll(delegate (DailyQuestActivity al) { return al.questObjectCategory == "oc50"; });
            for (int i = 0; i < regularTypeList.Count; i++)
            {
                DailyQuestActivity newActivity = regularTypeList[i];
                var questObjectId = newActivity.questObjectId;
                if (model.id == questObjectId)
                {
                    QuestController.Instance.AddCountForTypeRegular(QuestActivity.Use, 1, "oc50", newActivity.id);
                }
            }
        }
    }

    /// <summary>
    /// Only models in the Tricks slot update quest counters and unseen rewards and read a cooldown.
    /// For that they are cast to TrickInfo, so a Tricks model must be a TrickInfo. Any other slot
    /// type keeps a cooldown of 0 and reaches OnAttackReady immediately with selectedWizard.
    /// </summary>
    public void StartAttack (AbilitiesModel model, Vector3 attackTarget, GameObject uiObject = null, WizardController[] targetWizards = null, WizardController selectedWizard = null)
    {
        float cooldownTime = 0.0f;

        if (model.slotType == CharacterInfo.AbilityType.Tricks)
        {
            // Two separate quest paths are counted: AddCountForType when the controller's check
            // passes, and then QuestTriggetPoint for matching daily entries.
            if (QuestController.Instance.CheckQuestActivity(QuestActivity.Use, "oc50", model.id))
            {
                QuestController.Instance.AddCountForType(QuestActivity.Use, 1, "oc50", model.id);
            }
            QuestTriggetPoint(model);
            UnseenRewardSession.Instance.AddUnseenReward("oc50", -1, model.id);
            TrickInfo trickInfo = model as TrickInfo;
            cooldownTime = trickInfo.cooldownTime;
        }

        trickModel = model;
        guiTrickObject = uiObject;
        this.attackTarget = attackTarget;
        this.targetWizards = targetWizards;
        transform.name = trickModel.name;

        if(cooldownTime > 0.0f)
        {
            if(uiObject != null)
            {                
                // Puts the hold timer above the UI slot: the sprite's bounds height times 10 is
                // added to the anchored y. For example, a bounds height of 1.5 shifts it up by 15.
                // The UI object needs both Image and RectTransform components.
                float height = uiObject.GetComponent<Image>().sprite.bounds.size.y * 10.0f;
                Vector3 position = uiObject.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, height);
                FindObjectOfType<HoldTimer>().StartHoldTimer(cooldownTime, position);
            }

            // The handler is removed again in OnAttackReady and StartEffect. Removing a delegate
            // that is not subscribed does nothing, so the repeated removal is harmless.
            turnTimer.OnTimeout += HandleAttackReady;
            turnTimer.StartTimer(cooldownTime);
        }
        else
        {
            // Only this path passes the caller's selectedWizard on; the timer path goes through
            // HandleAttackReady, which passes null.
            OnAttackReady(selectedWizard);
        }
    }

    /// <summary>
    /// Adapts the Timer's parameterless timeout to OnAttackReady. With no wizard given, StartEffect
    /// later falls back to the turn handler's selection or the next attacker.
    /// </summary>
    void HandleAttackReady ()
    {
        OnAttackReady(null);
    }

    // When boost is ready to cast
    void OnAttackReady (WizardController selectedWizard)
    {
        // When boost timer complete
        if(trickModel.slotType == CharacterInfo.AbilityType.Tricks && trickModel.cooldownTime > 0.0f)
        {
            // Unsubscribes so a later timeout of the same timer does not start the effect a second
            // time.
            turnTimer.OnTimeout -= HandleAttackReady;
        }

        // Hide attack cooldown UI
        if(guiTrickObject != null)
        {
            // The UI object must carry an Animator; the "Dropped" trigger plays its hide
            // animation.
            var animator = guiTrickObject.GetComponent<Animator>();
            animator.SetTrigger("Dropped");
        }

        // Attack abilities skip the pre-trick animation; every other slot type goes through the
        // coroutine.
        if (trickModel.slotType == CharacterInfo.AbilityType.AttackAbility)
        {
            StartEffect(selectedWizard);
        }
        else
        {
            StartCoroutine(StartTrickEffectCoroutine());
        }
    }

    /// <summary>
    /// Everything here runs in the first frame up to the single yield. If no trick animation is
    /// playing, it sets the global flag, appends one tween per eligible target so they play one
    /// after another, and defers StartEffect and clearing the flag to the sequence's completion. If
    /// another trick animation is already playing, StartEffect runs at once with no tween. Either
    /// way the trick usage limit is counted immediately, before any effect lands.
    /// </summary>
    IEnumerator StartTrickEffectCoroutine()
    {
        if (!Globals.Instance.isTrickAnimationPlaying)
        {
            Globals.Instance.isTrickAnimationPlaying = true;
            Sequence animationSequence = DOTween.Sequence();
            if (targetWizards != null && effectBeforeTrick != null)
            {
                for (int i = 0; i < targetWizards.Length; i++)
                {
                    // Only wizards at their base and not already mid-trick get a tween. For "o543"
                    // the loop breaks after index 0, so only the first target is considered,
                    // whether or not it was eligible.
                    if (targetWizards[i].InBase && !targetWizards[i].isTrick)
                    {
                        animationSequence.Append(PlayTrickEffect(i, effectBeforeTrick));
                    }
                    if (trickModel.id == "o543")
                    {
                        break;
                    }
                }
            }
            // With no eligible targets the sequence is empty, yet StartEffect and clearing the
            // flag still wait for its completion callback.
            animationSequence.Play();
            animationSequence.OnComplete(() =>
            {
                StartEffect();
                Globals.Instance.isTrickAnimationPlaying = false;
            });
        }
        else
        {
            StartEffect();
        }

        ArenaManager arenaManager = FindObjectOfType<ArenaManager>();
        // Counting happens only for Tricks when a positive limit is set. With limit 3, the third
        // use resets the counter to 0, marks tricks as limited and disables them.
        if(trickModel.slotType == CharacterInfo.AbilityType.Tricks && arenaManager != null && arenaManager.ArenaGameUI != null && arenaManager.ArenaGameUI.trickManager != null && arenaManager.ArenaGameUI.trickManager.limitingTricksUseCount > 0)
        {
            TrickManager trickManager = arenaManager.ArenaGameUI.trickManager;
            trickManager.tricksUsageCount++;
            if(trickManager.tricksUsageCount == trickManager.limitingTricksUseCount)
            {
                trickManager.tricksUsageCount = 0;
                trickManager.istrickLimited = true;
                trickManager.DisableTricks();                
            }
        }

        // This single yield ends the coroutine; all the work above has already happened in its
        // first frame.
        yield return null;
    }

    /// <summary>
    /// Builds one target's tween. Scale changes by (-0.2, +0.1, 0) while the wizard tilts -15
    /// degrees over 0.25 s. Scale is then restored, followed by rotation, each over 0.25 s, for
    /// 0.75 s in total. SetUpdate(true) runs the tweens on unscaled time. If the global flag is off
    /// or the target is ineligible, an empty sequence is returned. Setting isTrick during the tween
    /// stops the same wizard from being tweened twice at once.
    /// </summary>
    Sequence PlayTrickEffect (int index, GameObject effectPrefab)
    {
        Sequence sequence = DOTween.Sequence();
        if (Globals.Instance.isTrickAnimationPlaying && targetWizards[index].InBase && !targetWizards[index].isTrick)
        {
            Vector3 startPosition = targetWizards[index].transform.position;
    
            // For "o543" the effect appears at attackTarget rather than at the wizard.
            if(trickModel.id == "o543")
            {
                startPosition = attackTarget;
            }

            Vector3 startScale = targetWizards[index].transform.localScale;
            Quaternion startRotation = targetWizards[index].transform.rotation;
            targetWizards[index].isTrick = true;
            float duration = 0.25f;

            sequence.Join(targetWizards[index].transform.DOScale(startScale + new Vector3(-0.2f, 0.1f, 0), duration).SetUpdate(true));
            sequence.Join(targetWizards[index].transform.DORotateQuaternion(startRotation * Quaternion.Euler(0, 0, -15), duration).SetUpdate(true));

            sequence.Append(targetWizards[index].transform.DOScale(startScale, duration).SetUpdate(true));
            sequence.Append(targetWizards[index].transform.DORotateQuaternion(startRotation, duration).SetUpdate(true));

            // The effect instance spawns when this sub-sequence actually starts, which inside the
            // outer sequence is its turn in line. It is destroyed 1.333 seconds later whatever its
            // animation does.
            sequence.OnStart(() =>
            {
                GameObject newInstance = Instantiate(effectPrefab);
                Animator anim = newInstance.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.SetTrigger(triggerName);
                }
                newInstance.transform.position = startPosition + effectOffset;
                Destroy(newInstance, 1.333f);
            });
             
            // Restores the exact starting scale and rotation captured above and clears isTrick, so
            // the wizard is eligible again.
            sequence.OnComplete(() =>
            {
                targetWizards[index].transform.localScale = startScale;
                targetWizards[index].transform.rotation = startRotation;
                targetWizards[index].isTrick = false;
            });
        }

        return sequence;
    }

    /// <summary>
    /// Resolves the impact point, the effect duration and the casting wizard, then applies every
    /// damage entry of the model to each non-null target and spawns impact effects per target.
    /// targetWizards must be non-null and non-empty here.
    /// </summary>
    void StartEffect(WizardController wizard = null)
    {
        // Repeats the unsubscribe for the attack-ability path, where the one in OnAttackReady is
        // skipped.
        turnTimer.OnTimeout -= HandleAttackReady;

        // "o543" with more than one target uses the fixed point (3, -1, 0); every other case uses
        // the first target's base position.
        if(trickModel != null && trickModel.id == "o543" && targetWizards.Length > 1)
        {
            attackTarget = new Vector3(3, -1, 0);
        }
        else
        {
            attackTarget = targetWizards[0].CurrentBasePosition;
        }

        // A zero AttackDuration falls back to 3 seconds. This value is used for impact effect
        // length and for the KnockDown stun.
        float animDuration = (trickModel.AttackDuration != 0f) ? trickModel.AttackDuration : 3.0f;
        ArenaManager arenaManager = FindObjectOfType<ArenaManager>();
        // The caster comes from the argument, else the turn handler's selected wizard, else the
        // next attacker. An ArenaManager must exist in the scene, since it is dereferenced here.
        if (wizard == null)
        {
            wizard = arenaManager.TurnHadler.selectedWizard;
            if(wizard == null)
            {
                wizard = arenaManager.GetNextAttacker();
            }
        }
        
        Array.ForEach(targetWizards, target =>
        {
            if (target != null)
            {
                DamageHandler targetDamageHandler = target.GetComponent<DamageHandler>();

                // Resets the guard so this target can have its taunt turns removed once during its
                // pass.
                isTauntTurnRemoved = false;

                Array.ForEach(trickModel.Damages, delegate (AttackDamage damage)
                {
                    float damageValue = damage.damage;

                    // Shield damage type
                    if (damage.damageType == AttackDamage.DamageType.Shield)
                    {
                        // Reuses a Shield already tagged with this trick's id, or adds a generic
                        // one. Duration and turns are added with +=, so recasting stacks on what
                        // remains. For example, 1 turn left plus NoOfTurns 2 gives 3.
                        Shield shield = System.Array.Find(target.GetComponents<Shield>(), s => s.AttackCode == trickModel.id);
                        if (shield == null)
                        {
                            shield = target.gameObject.AddComponent<Shield>();
                            shield.AttackCode = trickModel.id;
                            shield.shieldEffect = null;
                            shield.AttackTrigger = string.Empty;
                            shield.AttackId = "GenericShield";
                        }
                        shield.Damages = trickModel.Damages;
                        shield.CooldownTime = 0.0f;
                        shield.attackDuration += trickModel.AttackDuration;
                        shield.attackRadius = 1.0f;
                        shield.NoOfTurns += trickModel.NoOfTurns;
                        shield.StartAttack(new WizardController[] { target });
                        RemoveTauntTurn(target);
                    }
                    // Taunt buff type
                    else if (damage.damageType == AttackDamage.DamageType.Taunt)
                    {
                        // A taunt entry touches every wizard on the team opposite the caster, not
                        // only the current target. Each gets a TauntAttack matching the trigger
                        // type, reused or added. Its fields are overwritten rather than stacked,
                        // unlike the shield branch. A Self trigger makes the caster the sole taunt
                        // attacker.
                        wizard.isTauntTurnsAdded = false;
                        WizardController[] opponentsList = WizardController.FindAll(WizardController.Team.Both);
                        opponentsList = Array.FindAll(opponentsList, w => w.team != wizard.team);
                        for (int i = 0; i < opponentsList.Length; i++)
                        {
                            TauntAttack taunt = System.Array.Find(opponentsList[i].GetComponents<TauntAttack>(), s => s.triggerType == trickModel.triggerType);
                            if (taunt == null)
                            {
                                taunt = opponentsList[i].gameObject.AddComponent<TauntAttack>();
                            }
                            taunt.NoOfTurns = trickModel.NoOfTurns;
                            taunt.AttackCode = trickModel.id;
                            taunt.AttackId = "GenericShield";
                            taunt.Damages = trickModel.Damages;
                            taunt.CooldownTime = 0.0f;
                            taunt.tauntEffect = null;
                            taunt.attackDuration = trickModel.AttackDuration;
                            taunt.AttackTrigger = string.Empty;
                            taunt.attackRadius = 0.0f;
                            taunt.newTauntingWizard = wizard;
                            if (trickModel.triggerType == AttackTrigger.TriggerType.Self)
                            {
                                taunt.TauntAttackers = new WizardController[] { wizard };
                            }
                            taunt.triggerType = trickModel.triggerType;
                            taunt.StartAttack(new WizardController[] { opponentsList[i] });
                        }
                        RemoveTauntTurn(target);
                    }
                    // Attack and resistance buff turn type
                    else if (damage.damageType == AttackDamage.DamageType.AttackBuffs || damage.damageType == AttackDamage.DamageType.Resistance)
                    {
                        // Entries with zero turns do nothing, not even taunt removal. An entry
                        // with zero damage adds no turn but still calls RemoveTauntTurn.
                        if (damage.noOfTurns > 0)
                        {
                            int noOfTurns = damage.noOfTurns;
                            // A negative value lands on the target. A positive value lands on the
                            // target only if the trick also carries Heal or Shield damage;
                            // otherwise it goes to the casting wizard as a self buff.
                            if (damage.damage < 0.0f)
                            {
                                target.AddTurn(target, damage.damageType, damageValue, noOfTurns, trickModel.id, trickModel);
                                // Shows the buff through the damage handler and closes it at once
                                // with the id that StartDamage returns.
                                string damageId = targetDamageHandler.StartDamage(damage.damageType, damageValue, target);
                                targetDamageHandler.EndDamage(damageId);
                            }
                            else if (damage.damage > 0.0f)
                            {
                                // Searches the whole damage list for any Heal or Shield entry, not
                                // only the current one.
                                AttackDamage damkageInfo = Array.Find(trickModel.Damages, t => t.damageType == AttackDamage.DamageType.Heal || t.damageType == AttackDamage.DamageType.Shield);
                                if (damkageInfo != null)
                                {
                                    target.AddTurn(target, damage.damageType, damageValue, noOfTurns, trickModel.id, trickModel);
                                    string damageId = targetDamageHandler.StartDamage(damage.damageType, damageValue, target);
                                    targetDamageHandler.EndDamage(damageId);
                                }
                                else
                                {
                                    wizard.AddTurn(wizard, damage.damageType, damageValue, noOfTurns, trickModel.id, trickModel);
                                    DamageHandler wizardDamageHandler = wizard.GetComponent<DamageHandler>();
                                    string damageId = wizardDamageHandler.StartDamage(damage.damageType, damageValue, wizard);
                                    wizardDamageHandler.EndDamage(damageId);
                                }
                            }
                            RemoveTauntTurn(target);
                        }
                    }
                    // Normal damage
                    else
                    {
                        // Getting the type bonus damage value
                        if (damage.damageType == AttackDamage.DamageType.Damage)
                        {
                            // Damage entries are percentages of the target's initial health. For
                            // example, a base of 20 plus a type bonus of 5 gives 25, and with
                            // initialHealth 400 the hit is 100. Other types keep their raw value.
                            float typeBonusValue = WizardController.CharacterTypeBonus(trickModel.characterType, target.characterType, damage.damage);
                            damageValue = damageValue + typeBonusValue;
                            damageValue = target.initialHealth * (damageValue / 100f);
                        }

                        Shield[] shields = target.GetComponents<Shield>();
                        // Checks for damage is not 0 and shield is not present on target
                        if (Array.FindAll(shields, s => s.IsActive == true).Length == 0)
                        {
                            // Checks for damage type is not 0
                            if (damage.damageType != AttackDamage.DamageType.Heal)
                            {
                                WizardController[] heroList = WizardController.FindAll(WizardController.Team.Both);
                                heroList = Array.FindAll(heroList, w => w.team == WizardController.Team.Left);
                                // All of this runs only while at least one Left-team wizard
                                // exists; otherwise the entry just triggers taunt removal.
                                if (heroList.Length > 0)
                                {
                                    // In turn-based mode a trick interrupts a target that is ready
                                    // or attacking by restarting its turn timer. Inside this
                                    // branch slotType is always Tricks, so the time comes out as 7
                                    // seconds.
                                    if (arenaManager != null && arenaManager.turnbasedSystem && trickModel.slotType == CharacterInfo.AbilityType.Tricks && (target.AttackReady || target.attacking))
                                    {
                                        var time = 0.0f;
                                        if(trickModel.cooldownTime == 0.0f || trickModel.slotType == CharacterInfo.AbilityType.Tricks)
                                        {
                                            time = 7.0f;
                                        }
                                        else
                                        {
                                            time = trickModel.cooldownTime;
                                        }
                                        target.StartTurnTimer(time, null);
                                        target.setAttackReady(target);
                                    }
                                    else if(arenaManager != null && arenaManager.turnbasedSystem && trickModel.slotType == CharacterInfo.AbilityType.Tricks && target.TurnTimerProgress == 1.0f)
                                    {                                        
                                        arenaManager.TurnHadler.ResumeAllWizardTimers(null, true);
                                        if (target.team == WizardController.Team.Left)
                                        {
                                            target.GetComponent<SelectionTrigger>().selected = false;
                                        }
                                        else if (target.team == WizardController.Team.Right)
                                        {
                                            target.GetComponent<SelectionTrigger>().enemyselected = false;
                                        }
                                        target.setAttackReady(target);
                                        arenaManager.TurnHadler.selectedWizard = null;                                        
                                        arenaManager.TurnHadler.attackReadyWizards.Clear();
                                    }
                                    // Any attack the target is performing is ended before it
                                    // reacts.
                                    target.EndAllAttacks();

                                    // Reaction
                                    string reactTrigger = trickModel.reactTrigger;
                                    // A Stun entry with no react trigger on the model falls back
                                    // to "Stun" and clears the target selection marker.
                                    if (string.IsNullOrEmpty(reactTrigger) && damage.damageType == AttackDamage.DamageType.Stun)
                                    {
                                        arenaManager.DisableTargetSelectedObject();
                                        reactTrigger = "Stun";
                                    }
                                    target.React(reactTrigger);
                                    // A KnockDown reaction adds a stun lasting animDuration
                                    // seconds, unless this entry is itself the stun.
                                    if (trickModel.reactTrigger == "KnockDown" && damage.damageType != AttackDamage.DamageType.Stun)
                                    {
                                        targetDamageHandler.StartDamage(AttackDamage.DamageType.Stun, animDuration, wizard);
                                    }
                                    // Damage
                                    targetDamageHandler.StartDamage(damage.damageType, damageValue, wizard);

                                    // Cooldown
                                    if (damage.damageType == AttackDamage.DamageType.Cooldown && wizard != null && wizard.team == target.team)
                                    {
                                        damageValue *= (-1.0f);
                                    }
                                    target.AddTurn(wizard, damage.damageType, damageValue, trickModel.NoOfTurns, trickModel.id, trickModel);
                                }
                                // Removing the taunt effect on the wizard who received the damage
                                RemoveTauntTurn(target);
                            }
                            // Usually for boost damage type(0)
                            else
                            {
                                arenaManager.DisableTargetSelectedObject();
                                // Damage
                                targetDamageHandler.StartDamage(damage.damageType, damageValue, wizard);
                                // Attack Damage
                                target.AddTurn(wizard, damage.damageType, damageValue, trickModel.NoOfTurns, trickModel.id, trickModel);
                            }
                        }
                        // For normal damage if shield is present on the target
                        else if (damage.damageType == AttackDamage.DamageType.Heal)
                        {
                            arenaManager.DisableTargetSelectedObject();
                            // Damage
                            targetDamageHandler.StartDamage(damage.damageType, damageValue, wizard);
                            // Attack Damage
                            target.AddTurn(wizard, damage.damageType, damageValue, trickModel.NoOfTurns, trickModel.id, trickModel);
                            // Removing the taunt effect on the wizard who received the damage
                            RemoveTauntTurn(target);
                        }
                    }
                });

                // Clears the guard again after the target's damage entries are done.
                isTauntTurnRemoved = false;

                // Each prefab produces one impact effect per target. The sound plays only when at
                // least one impact prefab exists.
                if (impactEffectPrefabs != null && impactEffectPrefabs.Length > 0)
                {
                    Array.ForEach(impactEffectPrefabs, delegate (GameObject impactEffect)
                    {
                        IEffect attackImpactEffect = null;

                        // Registering effect with effect manager
                        attackImpactEffect = effectManager.AddEffect(impactEffect, trickModel.shakeType);

                        // Position adjustment
                        Vector3 targetImpactPosition = this.attackTarget;
                        // The bone's skeleton-space point is mapped to world space by the target's
                        // transform. Its offset from the transform is then applied to the base
                        // position. For example, a transform at (2, 0), a bone at (2.5, 1.2) and a
                        // base at (4, -1) give (4.5, 0.2).
                        if (!string.IsNullOrEmpty(boneName))
                        {
                            Spine.Bone joint = target.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(boneName);
                            Vector3 actualPosition = target.transform.TransformPoint(new Vector3(joint.WorldX, joint.WorldY, 0));
                            targetImpactPosition = target.CurrentBasePosition + new Vector2(actualPosition.x, actualPosition.y) - new Vector2(target.transform.position.x, target.transform.position.y);
                        }

                        attackImpactEffect.StartPos = targetImpactPosition;
                        attackImpactEffect.Duration = animDuration;
                        attackImpactEffect.StartEffect();
                        // Subscribed per effect instance, so OnEffectEnd runs once for every
                        // impact effect that ends.
                        attackImpactEffect.OnEffectEnd += OnEffectEnd;
                    });

                    if (target != null)
                    {
                        SoundEffect effect = target.GetComponent<SoundEffect>();
                        if (effect != null)
                        {
                            effect.PlaySound(clip);
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// After each impact effect ends, refreshes the character details panel while any Right-team
    /// wizard is still alive.
    /// </summary>
    void OnEffectEnd(IEffect obj)
    {
        ArenaManager manager = FindObjectOfType<ArenaManager>();
        WizardController[] wizardsList = WizardController.FindAll((WizardController.Team.Right));
        wizardsList = Array.FindAll(wizardsList, wiz => !wiz.IsDead);
        if (manager != null && manager.ArenaGameUI != null && wizardsList.Length > 0)
        {
            manager.ArenaGameUI.ShowCharacterDetails();
        }
    }

    /// <summary>
    /// Creates a sprite object parented to this transform and hands it to DropCoroutine, which
    /// moves and then destroys it.
    /// </summary>
    void DropEffect (Sprite sprite, Vector3 startPosition, Vector3 endPosition)
    {
        // Creating a new object
        GameObject newObject = new GameObject("Dropping");

        // Adding a component
        SpriteRenderer renderer = newObject.AddComponent<SpriteRenderer>();
        renderer.sprite = sprite;

        // Parenting our object
        newObject.transform.SetParent(transform, false);

        // Start position
        newObject.transform.position = startPosition;

        StartCoroutine(DropCoroutine(startPosition, endPosition, newObject.transform));
    }

    /// <summary>
    /// After waiting one frame, moves the object upward at 2 units per second, slowing by 1 unit
    /// per second each second. It runs for |dy| / 2 seconds, so endPosition only sets the duration.
    /// For example, start y 0 and end y 4 give 2 seconds and a rise of about 2 units, after which
    /// the object is destroyed.
    /// </summary>
    public IEnumerator DropCoroutine (Vector3 startPosition, Vector3 endPosition, Transform dropTransform)
    {
        yield return null;
        
        // Velocity in units
        float velocity = 2f;

        // Time taken in seconds
        float timeTaken = Mathf.Abs(endPosition.y - startPosition.y) / velocity;

        // Taking Y velocity
        float velY = velocity;

        float time = 0.0f;

        while(time < timeTaken)
        {
            Vector3 pos = dropTransform.position;

            pos.y += velY * Time.deltaTime;

            velY -= Time.deltaTime;

            time += Time.deltaTime;

            dropTransform.position = pos;

            yield return null;
        }

        Destroy(dropTransform.gameObject);
    }

    /// <summary>
    /// If the target has an active TauntAttack with attackers, removes the Taunt turns from each
    /// attacker's own turn list. It then sets the guard so further calls in the same target pass do
    /// nothing.
    /// </summary>
    void RemoveTauntTurn(WizardController target)
    {
        TauntAttack tauntAttack = target.GetComponent<TauntAttack>();
        if (!isTauntTurnRemoved && tauntAttack != null && tauntAttack.attackActive && tauntAttack.TauntAttackers != null && tauntAttack.TauntAttackers.Length > 0)
        {
            for (int j = 0; j < tauntAttack.TauntAttackers.Length; j++)
            {
                tauntAttack.TauntAttackers[j].RemoveTurn(tauntAttack.TauntAttackers[j].turns, tauntAttack.TauntAttackers[j], AttackDamage.DamageType.Taunt);
            }
            isTauntTurnRemoved = true;
        }
    }
}

/*
 * Routes Unity animation events on this object to the attack components beside it. Awake gathers
 * every IAttack on the same GameObject once, and each Dispatch method looks up the attack whose
 * AttackId equals the event's string parameter. It then calls the matching step: impact, execute,
 * next or end, or an effect that only the melee, summon or projectile kinds provide. Events with
 * no match, or with a match of the wrong kind, are dropped silently. A few handlers take no lookup
 * and instead end the death animation, destroy the object, reset the tutorial or play a horn
 * sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimationEventDispatcher : MonoBehaviour
{
    //IAtack의 Atack instace를 가지고 있다가, 애니메이션에 설정된 특정키에 해당하는 어택을 찾아서 이벤트를 넘겨준다

    private IAttack[] allAttacks;
    private WizardController wizardController;
    

    public AudioSource mAudio;
    public AudioClip HornClip;
    void Awake()
    {
        // Only components on this GameObject are gathered, and only once, so attacks added after
        // Awake are never found by the dispatchers.
        allAttacks = Array.FindAll(GetComponents<IAttack>(),
            delegate (IAttack behavior) {
                return behavior != null;
            });
        

        // DispatchDeathAnimationComplete relies on this reference, so a WizardController must sit
        // on the same object.
        wizardController = GetComponent<WizardController>();
    }

    public void DispatchImpactEffect(AnimationEvent ev)
    {
        // Array.Find returns the first match, so if two attacks share an id, only the earlier
        // component receives the event; no match yields null.
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        if (target == null) { return; }
        
        // The event's int parameter is passed on unchanged.
        target.PlayImpactEffect(ev.intParameter);
    }

    public void DispatchEndAttack(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });
        if (target == null) { return; }
        target.EndAttack();        
    }

    public void DispatchExecuteAttack(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });
        if (target == null) { return; }
        target.ExecuteAttack();
    }

    public void DispatchAttackNext(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });
        if (target == null) { return; }
        target.AttackNext();
    }

    /// <summary>
    /// Takes no event argument because it needs no attack lookup.
    /// </summary>
    public void DispatchDeathAnimationComplete()
    {
        wizardController.DeathAnimationComplete();
    }

    public void DispatchExecuteSummonAttack(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        // An id that matches a non-summon attack is ignored rather than treated as an error.
        if (target == null || target as SummonAttack == null) { return; }

        (target as SummonAttack).ExecuteSummonAttack();
    }

    public void DispatchKill()
    {
        // Destroys the whole GameObject, not just this component.
        Destroy(this.gameObject);
    }


    public void TutorialTouchAndHoldReset()
    {
        // Searches this object and then its parents for the first TutorialManager.
        GetComponentInParent<TutorialManager>().ResetForTouchAndHold();
    }

    public void PlayWaveSound()
    {
        // Uses the source and clip assigned in the inspector.
        ATSoundManager.Instance.PlaySound(this.mAudio, this.HornClip, false, 0f);
    }

    public void DispatchDustEffect(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        // Only MeleeAttack provides the dust, slash, trail and bone effects, so other kinds are
        // skipped here and in the next three handlers.
        if (target == null || target as MeleeAttack == null) { return; }

        (target as MeleeAttack).PlayDustEffect();
    }

    public void DispatchSlashEffect(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        if (target == null || target as MeleeAttack == null) { return; }

        (target as MeleeAttack).PlaySlashEffect();
    }

    public void DispatchSlashTrailEffect(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        if (target == null || target as MeleeAttack == null) { return; }

        (target as MeleeAttack).PlaySlashTrailEffect();
    }

    public void DispatchMeleeAttackOtherEffect(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        if (target == null || target as MeleeAttack == null) { return; }

        (target as MeleeAttack).PlayOtherEffectOnBone();
    }

    public void DispatchSummonAttackStartEffect(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        if (target == null || target as SummonAttack == null) { return; }

        (target as SummonAttack).PlayStartEffect();
    }

    public void DispatchProjectileAttackStartEffect(AnimationEvent ev)
    {
        IAttack target = Array.Find(allAttacks, delegate (IAttack attack) {
            return attack.AttackId == ev.stringParameter;
        });

        // Start effects exist on both summon and projectile attacks, so each kind has its own
        // handler and type check.
        if (target == null || target as ProjectileAttack == null) { return; }

        (target as ProjectileAttack).PlayStartEffect();
    }
}

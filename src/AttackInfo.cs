/*
 * Describes an attack ability through its health trigger, gesture code, summon and timing values,
 * and attack type. Duplicate produces a field-by-field copy. GetGestureTypeBasedOnInfo turns the
 * numeric gestureType, together with the inherited triggerType, into the gesture the recognizer
 * should expect and the target kind the attack applies to.
 */
using System;
using UnityEngine;

[Serializable]
public class AttackInfo : AbilitiesModel
{
    public int triggerAtHealthPercentage;
    public int repeatCycle;
    public int unlockRank;
    /// <summary>
    /// A numeric code read by GetGestureTypeBasedOnInfo; codes it does not list fall back to a
    /// double tap on Self.
    /// </summary>
    public int gestureType;
    public int priority;
    public string tutorialCode;
    public string gestureDesciption;
    public float summonHealth;
    public int summonCoolDownTimer;
    public bool isMojoExtendLimitAdded;
    public int isNonGestureAbility=0;
    public AttackType attackType;
    public int attackDuration = 0;

    /// <summary>
    /// Sets defaults for new instances; Duplicate overwrites both slotType and shakeType with the
    /// source's values.
    /// </summary>
    public AttackInfo()
    {
        slotType = CharacterInfo.AbilityType.AttackAbility;
        shakeType = Constants.Shake.None;
    }

    /// <summary>
    /// Value fields are copied directly; levelDamages gets a new array via Clone, but its elements
    /// are shared with the source.
    /// </summary>
    public override ATBaseModel Duplicate()
    {
        var result = new AttackInfo();
        result.id = this.id;
        result.name = this.name;
        result.triggerAtHealthPercentage = this.triggerAtHealthPercentage;
        result.isNonGestureAbility = this.isNonGestureAbility;
        result.unlockRank = this.unlockRank;
        result.cooldownTime = this.cooldownTime;
        result.gestureType = gestureType;
        result.summonHealth = summonHealth;
        result.summonCoolDownTimer = summonCoolDownTimer;
        result.team = this.team;
        result.slotType = this.slotType;
        result.characterType = this.characterType;
        result.triggerType = this.triggerType;
        result.team = this.team;
        result.remainingUsage = this.remainingUsage;
        result.usageCount = this.usageCount;
        result.count = this.count;
        result.reactTrigger = this.reactTrigger;
        result.artifactTriggerType = this.artifactTriggerType;
        result.baseRange = this.baseRange;
        result.repeatCycle = this.repeatCycle;
        result.priority = this.priority;
        result.level = this.level;
        result.stunAttackAnimationDuration = this.stunAttackAnimationDuration;
        result.levelDamages = (LevelDamages[])this.levelDamages.Clone();
        result.manaNeededToPerform = this.manaNeededToPerform;
        result.shakeType = this.shakeType;
        result.attackType = this.attackType;
        result.attackDuration = this.attackDuration;
        result.AttackDuration = this.AttackDuration;
        return result;
    }

    /// <summary>
    /// Sets both out values on every path, as C# requires. The gesture depends only on gestureType,
    /// while the target kind depends on gestureType and, for some codes, on triggerType.
    /// </summary>
    public void GetGestureTypeBasedOnInfo(out AttackTrigger.TriggerType atype, out GestureRecognizer.GestureType gtype)
    {
        switch (gestureType)
        {
            // Multi-Slash Speed Attacks
            case 6:
                // Code 6 always targets Enemy, whatever triggerType holds.
                gtype = GestureRecognizer.GestureType.Slash;
                atype = AttackTrigger.TriggerType.Enemy;
                break;
            // Single Target Magic Damage e.g: all circle base gestures
            case 4:
                gtype = GestureRecognizer.GestureType.Circle;
                // For codes 4, 9 and 2, Enemy and Friend pass through and any other triggerType,
                // including AOE, becomes Self: code 4 with AOE yields Circle and Self.
                if (this.triggerType == AttackTrigger.TriggerType.Enemy)
                    atype = AttackTrigger.TriggerType.Enemy;
                else if (triggerType == AttackTrigger.TriggerType.Friend)
                    atype = AttackTrigger.TriggerType.Friend;
                else
                    atype = AttackTrigger.TriggerType.Self;
                break;
            case 9: // Rapid shots
                gtype = GestureRecognizer.GestureType.DoubleTap;
                if (this.triggerType == AttackTrigger.TriggerType.Enemy)
                    atype = AttackTrigger.TriggerType.Enemy;
                else if (triggerType == AttackTrigger.TriggerType.Friend)
                    atype = AttackTrigger.TriggerType.Friend;
                else
                    atype = AttackTrigger.TriggerType.Self;
                break;
            // single tap or angle based
            case 8:
                gtype = GestureRecognizer.GestureType.Slash;
                // Code 8 is the only case that keeps AOE: code 8 with AOE yields Slash and AOE.
                if (this.triggerType == AttackTrigger.TriggerType.Enemy)
                    atype = AttackTrigger.TriggerType.Enemy;
                else if(triggerType == AttackTrigger.TriggerType.Friend)
                    atype = AttackTrigger.TriggerType.Friend;
                else if (this.triggerType == AttackTrigger.TriggerType.AOE)
                    atype = AttackTrigger.TriggerType.AOE;
                else
                    atype = AttackTrigger.TriggerType.Self;
                break;
            case 2:
                gtype = GestureRecognizer.GestureType.DragStart;
                if (this.triggerType == AttackTrigger.TriggerType.Enemy)
                    atype = AttackTrigger.TriggerType.Enemy;
                else if (triggerType == AttackTrigger.TriggerType.Friend)
                    atype = AttackTrigger.TriggerType.Friend;
                else
                    atype = AttackTrigger.TriggerType.Self;
                break;
            // Codes 10 and 1 both use DoubleTap and differ only in a fixed target of Self or
            // Enemy.
            case 10: // Auto Tap
                gtype = GestureRecognizer.GestureType.DoubleTap;
                atype = AttackTrigger.TriggerType.Self;
                break;
            case 1: // Single Tap Enemy
                gtype = GestureRecognizer.GestureType.DoubleTap;
                atype = AttackTrigger.TriggerType.Enemy;
                break;
            // Any other code, including the default 0, gets DoubleTap and Self.
            default:
                gtype = GestureRecognizer.GestureType.DoubleTap;
                atype = AttackTrigger.TriggerType.Self;
                break;
        }
    }
}

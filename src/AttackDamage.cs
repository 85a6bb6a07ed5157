/*
 * Holds one serializable attack effect: its kind, amount, turn count and two affix strings.
 */
using System;
using UnityEngine;

[Serializable]
public class AttackDamage
{
    public enum DamageType
    {
        Heal,
        Stun,
        Shield,
        Taunt,
        Damage,
        AttackBuffs,
        Cooldown,
        Counter,
        GroupCounter,
        DamageBooster,
        Resurrect,
        Resistance,
        None,
        AttackDeBuffs,
        DefenceBuffs,
        DefenceDeBuffs
    }

    public DamageType damageType;

    /// <summary>
    /// For buff, booster and resistance kinds, a negative amount debuffs opponents and a positive
    /// one buffs the attacker.
    /// </summary>
    public float damage;

    public int noOfTurns;

    public string s_Prefix;

    public string s_Suffix;
}

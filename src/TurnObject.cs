/*
 * Plain data holder for a turn counter, its limit, and damage value and type.
 */
using UnityEngine;

public class TurnObject
{
    public int currentTurn;
    public int maxTurns;
    public float damageValue;
    public AttackDamage.DamageType damageType;
}

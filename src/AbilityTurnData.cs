/*
 * Plain data holder grouping a wizard, its attack info and a turn count.
 */
using UnityEngine;

public class AbilityTurnData
{

    public WizardController abilityWizard;
	public AttackInfo abilityAttackInfo;
    public int turnCount;
    
}

using System;

/// <summary>
/// Base of the abilities a character carries in a slot: attacks, artifacts and tricks.
/// </summary>
[Serializable]
public class AbilitiesModel : ATBaseModel
{
	public float cooldownTime;
	public float baseRange;
	public string reactTrigger;
	public LevelDamages[] levelDamages = new LevelDamages[0];
	public CharacterInfo.AbilityType slotType;
	public Constants.Shake shakeType;
	public int count;
	public int remainingUsage;
	public int usageCount;
	public WizardController.CharacterType characterType;
	public AttackTrigger.TriggerType triggerType;
	public WizardController.Team team;
	public ArtifactInfo.ArtifactTriggerType artifactTriggerType;
	public float stunAttackAnimationDuration;
	public int manaNeededToPerform;

	/// <summary>
	/// The damages at the ability's level: the entry of levelDamages for that level, or the last one past the end.
	/// </summary>
	public AttackDamage[] Damages
	{
		get
		{
			if (levelDamages.Length == 0) return new AttackDamage[0];
			return levelDamages[Math.Max(0, Math.Min(level, levelDamages.Length) - 1)].damages;
		}
	}

	/// <summary>
	/// The turns the ability's effect lasts at its level: the longest noOfTurns of its damages (0: no lasting effect).
	/// </summary>
	public int NoOfTurns
	{
		get
		{
			int turns = 0;
			foreach (AttackDamage damage in Damages) turns = Math.Max(turns, damage.noOfTurns);
			return turns;
		}
	}

	/// <summary>
	/// The ability hits every target of its side at once.
	/// </summary>
	public bool AOEEnabled
	{
		get { return triggerType == AttackTrigger.TriggerType.AOE; }
	}
}

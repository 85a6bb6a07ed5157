using System;

/// <summary>
/// One character of a combat wave: which character, at what level and rank, with what gear, and how the battle
/// treats it.
/// </summary>
[Serializable]
public class CombatCharacterInfo
{
	public string id;
	public string uniqueId;
	public int level = 1;
	public int characterLevel = 1;
	public int rank = 1;
	public CombatArtifactInfo[] artifacts;
	public CombatArtifactInfo[] tricks;
	public int cooldownTime;
	public int enemyIndex;
	public bool isDirect;
	public bool isRepetable;
	public float enemyHealthModifier;
	public float enemyDamageModifier;

	public CombatCharacterInfo Duplicate()
	{
		CombatCharacterInfo copy = (CombatCharacterInfo)MemberwiseClone();
		copy.artifacts = artifacts == null ? null : (CombatArtifactInfo[])artifacts.Clone();
		copy.tricks = tricks == null ? null : (CombatArtifactInfo[])tricks.Clone();
		return copy;
	}

	/// <summary>1-based wave the enemy fights in, set by the squad screens for their wave tabs.</summary>
	public int waveNumber;
}

using System;

/// <summary>
/// The value an ability gives at one level.
/// </summary>
[Serializable]
public class LevelDamages
{
	public int level;
	public float damage;
}

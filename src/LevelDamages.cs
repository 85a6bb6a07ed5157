using System;

/// <summary>
/// What an ability does at one level: its damages (damage, heal, shield, stun, ...) in order.
/// </summary>
[Serializable]
public class LevelDamages
{
	public AttackDamage[] damages = new AttackDamage[0];
}

/*
 * Spin wheel model whose sectors array holds the rewards; it starts empty, not null.
 */
using System;
using UnityEngine;
#region Class
/// <summary>
/// Spin wheel info.
/// </summary>
[Serializable]
public class SpinWheelInfo: ATBaseModel 
{
	public CombatReward[] sectors;

	#region Constructor
	public SpinWheelInfo():base()
	{
		sectors = new CombatReward[0];
	}
	#endregion
}
#endregion

/*
 * Synergy model holding a list of effects and a per-level table of effect values and XP
 * thresholds, looked up by the base level field. It converts to and from WyrmTale JSON with the
 * base fields plus both lists. The JSONObject methods add only currentXP to the base fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WyrmTale;

[System.Serializable]
public class SynergyInfo: ATBaseModel
{
	public int currentXP;
	public List<SynergyEffects> synergyEffects = new List<SynergyEffects>();
	public List<SynergyUpgradeTable> synergyStats= new List<SynergyUpgradeTable>();

	/// <summary>
	/// Level is 1-based: level 3 reads synergyStats[2], and any level above 5 reads
	/// synergyStats[4]. Level must be at least 1, and the table needs at least five rows once level
	/// exceeds 5.
	/// </summary>
	public int EffectValue
	{
		get
		{
			if(level>5) {
				return synergyStats[4].effectValue;
			}
			return synergyStats[level-1].effectValue;
		}
	}

	/// <summary>
	/// Reads the row after the current level's own row: with five rows, level 2 gives
	/// synergyStats[2], and level 5 or more gives the last row, synergyStats[4].
	/// </summary>
	public int NextLevelXP
	{
		get
		{
			if(level>=synergyStats.Count)
			{
				return synergyStats[synergyStats.Count-1].xpValueForNextLevel;
			}

			return synergyStats[level].xpValueForNextLevel;
		}

	}

	#region Class
	public class SynergyUpgradeTable
	{
		public int effectValue;
		public int xpValueForNextLevel;

		public static implicit operator WyrmTale.JSON(SynergyInfo.SynergyUpgradeTable Rhs)
		{
			WyrmTale.JSON JSONToReturn = new WyrmTale.JSON();
			JSONToReturn["effectValue"] = Rhs.effectValue;
			JSONToReturn["xpValueForNextLevel"] = Rhs.xpValueForNextLevel;
			return JSONToReturn;
		}
		public static explicit operator SynergyInfo.SynergyUpgradeTable(WyrmTale.JSON Rhs)
		{
			SynergyInfo.SynergyUpgradeTable ObjectToReturn = new SynergyInfo.SynergyUpgradeTable();
			ObjectToReturn.effectValue = Rhs.ToInt("effectValue");
			ObjectToReturn.xpValueForNextLevel = Rhs.ToInt("xpValueForNextLevel");
			return ObjectToReturn;
		}
	}
	#endregion

	public enum SynergyEffects{
		None, Health, Attack, CriticalChance, CriticalBonus, Cooldown
	}

	public static implicit operator WyrmTale.JSON(SynergyInfo Rhs)
	{
		WyrmTale.JSON JSONToReturn = ATBaseModel.GetBaseJson(Rhs);
		
		JSONToReturn["synergyEffects"] = Rhs.synergyEffects.ToArray();//as array type
		JSONToReturn["synergyStats"] = new WyrmTale.JSON[Rhs.synergyStats.Count];//as array type	
		for (int i = 0; i< Rhs.synergyStats.Count; i++) 
		{
			(JSONToReturn["synergyStats"] as WyrmTale.JSON[])[i] = Rhs.synergyStats[i];
		}
		return JSONToReturn;
	}
	
	public static explicit operator SynergyInfo(WyrmTale.JSON Rhs)
	{
		SynergyInfo ObjectToReturn = new SynergyInfo();
		ATBaseModel.GetBaseModel<SynergyInfo>(Rhs, ref ObjectToReturn);
		// Effect names are parsed with Enum.Parse, which throws on any string that is not a
		// SynergyEffects member.
		for (int i =0; i< Rhs.ToArray<string>("synergyEffects").Length; i++) 
		{
			ObjectToReturn.synergyEffects.Add((SynergyInfo.SynergyEffects)Enum.Parse(typeof(SynergyInfo.SynergyEffects), Rhs.ToArray<string>("synergyEffects")[i]));
		}

		for(int i =0; i<Rhs.ToArray<WyrmTale.JSON>("synergyStats").Length; i++)
		{
			SynergyInfo.SynergyUpgradeTable synergyObj = (SynergyInfo.SynergyUpgradeTable)Rhs.ToArray<WyrmTale.JSON>("synergyStats")[i];
			ObjectToReturn.synergyStats.Add(synergyObj);
		}
		
		return ObjectToReturn;
	}

	/// <summary>
	/// The copy shares the same synergyEffects and synergyStats lists as this object, so adding to
	/// one list changes both.
	/// </summary>
	public override ATBaseModel Duplicate ()
	{
		SynergyInfo classInfo = new SynergyInfo();
		classInfo.categoryCode = categoryCode;
		classInfo.name = name;
		classInfo.id = id;
		classInfo.level= level;
		classInfo.synergyEffects= synergyEffects;
		classInfo.synergyStats = synergyStats;
		
		return classInfo;
	}

	public override void FromJsonObject(JSONObject jsonObj)
	{
		base.FromJsonObject(jsonObj);
		currentXP = (int)jsonObj["currentXP"].i;
	}

	public override JSONObject ToJsonObject(){
		JSONObject obj = base.ToJsonObject();
		obj.AddField("currentXP", currentXP);
		return obj;
	}
}

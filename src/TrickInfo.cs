/*
 * Trick ability model built on AbilitiesModel. The constructor sets neutral defaults, Duplicate
 * builds a field-by-field copy, AddCount keeps the owned count at zero or above, and the
 * JSONObject methods add count to the base fields.
 */
using System;
using UnityEngine;
using WyrmTale;
[System.Serializable]
public class TrickInfo:AbilitiesModel
{
    public float baseHealth = 0;
    public int unlockLevel = 1;

    public string s_Prefix;
    public string s_Suffix;

	#region Constructor.
	/// <summary>
	/// levelDamages starts as an empty array, and Duplicate calls Clone on it.
	/// </summary>
	public TrickInfo():base()
	{
		name = string.Empty;
		id = string.Empty;
		baseHealth = 0;
		cooldownTime =0;
		baseRange = 0;
		reactTrigger = string.Empty;
		level = 1;
		description =string.Empty;
		unlockLevel = 1;
		cost = 0;
		currencyType = CurrencyType.Coins;
		levelDamages = new LevelDamages[0];
		slotType = CharacterInfo.AbilityType.Tricks;
        shakeType = Constants.Shake.None;
	}

	#endregion

	#region Public methods.
    public override ATBaseModel Duplicate ()
	{
		TrickInfo trick = new TrickInfo();
		trick.categoryCode = categoryCode;
		trick.name = name;
		trick.id = id;
		// tagName is not copied but looked up again from LocalizationManager, so Duplicate needs
		// LocalizationManager.Instance to be available.
		trick.tagName = LocalizationManager.Instance.GetText("tricks");
		trick.characterType = characterType;
		trick.triggerType = triggerType;
		trick.team = team;
		trick.baseHealth = baseHealth;
		trick.cooldownTime = cooldownTime;
		trick.baseRange = baseRange;
		trick.reactTrigger = reactTrigger;
		trick.level = level;
		trick.description = description;
		trick.unlockLevel = unlockLevel;
		trick.cost = cost;
		trick.currencyType = currencyType;
		trick.count = count;
		trick.slotType = slotType;
        trick.shakeType = shakeType;
        trick.remainingUsage = remainingUsage;
        trick.AttackDuration = AttackDuration;
		// Clone gives the copy its own array, so replacing an entry in one does not affect the
		// other.
		trick.levelDamages = (LevelDamages[])levelDamages.Clone();
		return trick;
	}

    /// <summary>
    /// trick count
    /// </summary>
    /// <param name="value"></param>
    public void AddCount(int value)
    {
		// Count 1 with AddCount(-3) becomes -2 and is clamped to 0.
		count += value;
		if(count<0)
		{
			count=0;
		}
    }

    public float Health
    {
        get
        {
            return baseHealth;
        }
    }

    public Currency UpgradeCost
    {
        get 
        {
            // A new Currency is built on each read, so changing the returned object leaves the
            // trick's cost untouched.
            Currency cost = new Currency();
            cost.Set(currencyType, this.cost);
            return cost;
        }
    }

	public override void FromJsonObject(JSONObject jsonObj)
	{
		base.FromJsonObject(jsonObj);
		count = (int)jsonObj["count"].i;
	}

	public override JSONObject ToJsonObject(){
		JSONObject obj = base.ToJsonObject();
		obj.AddField("count", count);
		return obj;
	}
	#endregion
}

/*
 * Dice reward model that adds a reward array and a non-negative count to the shared base model.
 * Duplicate copies it, AddCount changes the count but never lets it go below zero, and the JSON
 * methods write the count alongside the base fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
[Serializable]
public class DiceInfo : ATBaseModel {
	/// <summary>
    /// The dice rewards.
    /// </summary>
	public CombatReward[] diceRewards = null;
    public int count = 0;//dice counts.

	#region Constructor
	public DiceInfo():base() {
		diceRewards = new CombatReward[0];
		count= 0;
	}
	#endregion

	#region Public methods
    /// <summary>
    /// The copy gets the same diceRewards array instance, so editing an element through one object
    /// shows in the other.
    /// </summary>
    public override ATBaseModel Duplicate ()
    {
		DiceInfo diceReward = new DiceInfo();

        diceReward.id = id;
        diceReward.categoryCode = categoryCode;
        diceReward.name = name;
        diceReward.description = description;
        diceReward.cost = cost;
        diceReward.currencyType = currencyType;
        diceReward.level = level;
        diceReward.diceRewards = diceRewards;
        diceReward.count = count;
        return diceReward;
    }

    /// <summary>
    /// dice count
    /// </summary>
    /// <param name="value"></param>
    public void AddCount(int value)
    {
		// Negative values subtract: count 3 with AddCount(-5) gives -2, which is clamped to 0.
		count += value;
		if(count<0)
		{
			count=0;
		}
    }

    public List<CombatReward> DiceRewardsList
    {
        // ToList builds a new list on every read, so adding to the returned list does not change
        // diceRewards.
        get { return diceRewards.ToList(); }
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

/*
 * Models a food item that is read from and written to JSON on top of ATBaseModel, adding a stack
 * count and upgrade costs for each level.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FoodInfo : ATBaseModel {
	/*
	 * {
	 * "id":"heart",
	 * "level":2,
	 * "count":3,
	 * "description":"revive current wizard. can be used at any point outside of battle."
	 * }
	 */

	public int xp;
	public int count;
	public int[] xpUpgrades;
	public Currency[] upgradeCosts;
	// Method
	public FoodInfo () {
	
	}
	/// <summary>
	/// Copies the fields one by one; the copy shares the same xpUpgrades and upgradeCosts arrays
	/// instead of getting new ones.
	/// </summary>
	public FoodInfo Duplicate() {
		return new FoodInfo () {
			categoryCode = this.categoryCode,
			name = this.name,
			id = this.id,
			level = this.level,
			description = this.description,
			xp = this.xp,
			count = this.count,
			currencyType = this.currencyType,
			xpUpgrades	= this.xpUpgrades,
			upgradeCosts = this.upgradeCosts,
		};
	}
	public void AddCount(int value)
	{
		count += value;
		// Clamps the count at zero, so a count of 2 followed by AddCount(-5) gives 0.
		if(count<0)
			count = 0;
	}
	public override string ToString ()
	{
		return string.Format ("[FoodInfo: name={0}, id={1}, level={2}, count={3}]", name, id, level, count);
	}
	public Currency UpgradeCost {
		get{
			// Levels start at 1, so level 1 reads upgradeCosts[0] and level must not exceed the
			// array length.
			return upgradeCosts[level-1];
		}
	}
	public override void FromJsonObject (JSONObject jsonObj)
	{
		base.FromJsonObject (jsonObj);
		// Only count is handled here; the base class fills in the other fields.
		count = (int)jsonObj["count"].i;
	}
	public override JSONObject ToJsonObject ()
	{
		JSONObject json = base.ToJsonObject ();
		json.AddField("count", count);
		return json;
	}
}

/*
 * Models quest progress that is read from and written to JSON. QuestInfo extends ATBaseModel and
 * adds only its progress count and reward flag to the JSON; the base class handles the other
 * fields. UnCollectedQuestInfo stands alone and writes its progress, target, rewards and label
 * under its own keys.
 */
using UnityEngine;
using System;

[System.Serializable]
public class QuestInfo : ATBaseModel {
	/* {"id":"D1","label":"Defeat 5 enemies","name":"Destroyer","Description":"Defeat enemies 5 times"},
	 * */
	public int itemCount;
	public bool isRewardCollected;
	public int requiredCount;
	public int XPReward;
	public int GemsReward;
	public int GoldReward;
	public string questObject;
	public string questObjectGroup;
	public QuestActivity questActivity;
	// Method
	public QuestInfo () {
		itemCount = 0;
		isRewardCollected = false;
	}
	/// <summary>
	/// Builds a field-by-field copy that keeps the current progress and the reward-collected flag.
	/// </summary>
	public QuestInfo Duplicate() {
		return new QuestInfo () {
			categoryCode = this.categoryCode,
			id 	= this.id,
            name = this.name,
            isRewardCollected = this.isRewardCollected,
			itemCount = this.itemCount,
			requiredCount	= this.requiredCount,
			XPReward = this.XPReward,
			GemsReward = this.GemsReward,
			GoldReward = this.GoldReward,
			questObject = this.questObject,
			questActivity = this.questActivity,
			questObjectGroup = this.questObjectGroup,
		};
	}
	public void AddCount(int value)
	{
		itemCount += value;
		if(itemCount<0)
			itemCount = 0;
		// Keeps progress within 0 to requiredCount: with requiredCount 5 and itemCount 4,
		// AddCount(3) gives 5, and AddCount(-9) gives 0.
		if(itemCount>requiredCount)
			itemCount = requiredCount;

		
	}
	public void RewardCollect() {
		isRewardCollected = true;
	}
	public override void FromJsonObject (JSONObject jsonObj)
	{
		base.FromJsonObject (jsonObj);
		// itemCount is stored under the key count, the same key that ToJsonObject writes.
		itemCount = (int)jsonObj["count"].i;
        isRewardCollected = jsonObj["isRewardCollected"].b;		
	}
	public override JSONObject ToJsonObject ()
	{
		JSONObject json = base.ToJsonObject ();
		json.AddField("count", itemCount);
		json.AddField("isRewardCollected", isRewardCollected);		
		return json;
	}
}

/// <summary>
/// Unlike QuestInfo, this class does not inherit the base model, so it reads and writes every field
/// itself.
/// </summary>
[System.Serializable]
public class UnCollectedQuestInfo{
	public int itemCount;
	public bool isRewardCollected;
	public int requiredCount;
	public int XPReward;
	public int GemsReward;
	public int GoldReward;
	public string name;

	public void FromJsonObject (JSONObject jsonObj)
	{
		itemCount = (int)jsonObj["count"].i;
		isRewardCollected = jsonObj["isRewardCollected"].b;	
		requiredCount = (int)jsonObj["requiredCount"].i;
		XPReward = (int)jsonObj["XPReward"].i;
		GemsReward = (int)jsonObj["GemsReward"].i;
		GoldReward = (int)jsonObj["GoldReward"].i;
		// The display name is kept under the key Label both when reading and when writing.
		name = jsonObj["Label"].str;
   
	}
	public JSONObject ToJsonObject (){
		JSONObject json = new JSONObject (JSONObject.Type.OBJECT);
		json.AddField("count", itemCount);
		json.AddField("isRewardCollected", isRewardCollected);	
		json.AddField("requiredCount", requiredCount);
		json.AddField("XPReward", XPReward);
		json.AddField("GemsReward", GemsReward);
		json.AddField("GoldReward", GoldReward);
		json.AddField("Label", name);
		return json;
	}
}

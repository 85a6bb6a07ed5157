using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PVP Battle reward status info.
/// 
/// This is used to control the rewards like chest etc... The information will be updated in progression.json to
/// understand the status and hence decide the transaction
/// 0 - Battle has happened, can open the chest only if this battle is part of "attack" to fill inventory without BID
/// 1 - not yet announced, event called for estimation but didnt receive the servertimestamp from login
/// 2 - battle rewards announced and awareded to the hero ,disable chest as the user closed with announce button call
/// </summary>   
[Serializable]
public class PvPRewardStatusInfo
{
	/// <summary>
	/// The battle reward status list.
	/// </summary>
	public List<PvPBattleRewardStatus> battleRewardStatusList;

	public PvPRewardStatusInfo()
	{
		battleRewardStatusList = new List<PvPBattleRewardStatus> ();
	}

	/// <summary>
	/// Duplicate ids are ignored, so the first status and timestamp are kept.
	/// </summary>
	public void AddBattleRewardStatusItem (string id, int status)
	{
		if (battleRewardStatusList.Find (obj => obj.battleId == id) == null) {
			PvPBattleRewardStatus battleRewards = new PvPBattleRewardStatus ();
			battleRewards.battleId = id;
			battleRewards.status = status;
			battleRewards.startServerTimeStamp = ServerTimer.Instance.ServerTimeStamp;
			battleRewardStatusList.Add (battleRewards);
		}
	}

	/// <summary>
	/// Same as the other overload, but with a given start time instead of the current server time.
	/// </summary>
	public void AddBattleRewardStatusItem (string id, int status, int startTime)
	{
		if (battleRewardStatusList.Find (obj => obj.battleId == id) == null) {
			PvPBattleRewardStatus battleRewards = new PvPBattleRewardStatus ();
			battleRewards.battleId = id;
			battleRewards.status = status;
			battleRewards.startServerTimeStamp = startTime;
			battleRewardStatusList.Add (battleRewards);
		}
	}

	public void RemoveBattleRewardStatusItem (string id)
	{
		if (battleRewardStatusList.Find (obj => obj.battleId == id) != null) {
			battleRewardStatusList.Remove (battleRewardStatusList.Find (t => t.battleId == id));
		}
	}

	public void UpdateBattleRewardStatus (string id, int status)
	{
		PvPBattleRewardStatus battle = battleRewardStatusList.Find (t => t.battleId == id);
		if (battle != null)
			battle.status = status;
	}
	/// <summary>
	/// This is used to remove battle event after more than 48 hours
	/// </summary>
	public void RemoveAllOldData ()
	{
		// 172800 seconds is 48 hours since the entry's start server timestamp.
		battleRewardStatusList.RemoveAll (obj => ServerTimer.Instance.ServerTimeStamp - obj.startServerTimeStamp > 172800);
	}

	/// <summary>
	/// Appends to the existing list without checking for duplicate ids. A missing "attackStatus"
	/// key throws.
	/// </summary>
	public void FromJsonObject (JSONObject jsonObj)
	{
		List<JSONObject> attackStatusList = jsonObj ["attackStatus"].list;

		foreach (JSONObject attackStatus in attackStatusList) {
			if (attackStatus == null)
				continue;
			PvPBattleRewardStatus battleRewards = new PvPBattleRewardStatus ();
			battleRewards.battleId = attackStatus ["battleId"].str;
			battleRewards.status = (int)attackStatus ["status"].i;
			battleRewards.startServerTimeStamp = (int)attackStatus ["startTimeStamp"].i;
			battleRewardStatusList.Add (battleRewards);
		}
	}

	public JSONObject ToJsonObject ()
	{
		JSONObject dataInfo = new JSONObject (JSONObject.Type.OBJECT);
	    
		JSONObject attackStatus = new JSONObject (JSONObject.Type.ARRAY);

		Array.ForEach (battleRewardStatusList.ToArray (), a => {
			JSONObject attackJSON = new JSONObject (JSONObject.Type.OBJECT);
			// A null entry is still written, as an empty object, so the array keeps its length.
			if (a != null) {
				attackJSON.AddField ("battleId", a.battleId);
				attackJSON.AddField ("status", a.status);
				attackJSON.AddField ("startTimeStamp", a.startServerTimeStamp);
			}
			attackStatus.Add (attackJSON);
		});

		dataInfo.AddField ("attackStatus", attackStatus);

		return dataInfo;
	}
}

[Serializable]
public class PvPBattleRewardStatus
{
	public string battleId;
	public int status;
	public int startServerTimeStamp;

	public PvPBattleRewardStatus()
	{
		battleId = string.Empty;
		// -1 means no status has been set yet; valid stored statuses are 0 to 2.
		status = -1;
	}
}

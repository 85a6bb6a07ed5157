/*
 * Treasure dice record that round-trips through JSONObject. The JSON keys differ from the field
 * names (endTime is stored under startTime, episodeInfo under episodeCode), so both methods must
 * change together.
 */
using System;
[Serializable]
public class TreasureDiceInfo
{
	#region Variable declaration.
	public string tresureCode;
	public string battleCode;
	public string episodeInfo;
	public string name;
	/// <summary>
	/// time seconds
	/// </summary>
	public int endTime=0;
	public bool isDailyDice;

	#endregion

	#region FromJson

	/// <summary>
	/// Reads the five keys that ToJsonObject writes; isDailyDice is not among them.
	/// </summary>
	public void FromJsonObject(JSONObject jsonObj)
	{
		endTime = (int)jsonObj["startTime"].i;
		tresureCode = jsonObj["treasureCode"].str;
		battleCode = jsonObj["battleCode"].str;
		episodeInfo = jsonObj["episodeCode"].str;
		name = jsonObj["diceName"].str;

	}
	public JSONObject ToJsonObject(){
		JSONObject obj = new JSONObject (JSONObject.Type.OBJECT);
		obj.AddField ("startTime", endTime);
		obj.AddField ("treasureCode", tresureCode);
		obj.AddField ("battleCode", battleCode);
		obj.AddField ("episodeCode", episodeInfo);
		obj.AddField ("diceName", name);
		return obj;
	}
	#endregion
}

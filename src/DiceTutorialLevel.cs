/*
 * Holds one dice-tutorial record keyed by episode and battle number, with separate flags for hard
 * and normal mode. It converts to and from a JSON object using the same four key names in both
 * directions.
 */
using System;

[Serializable]
public class DiceTutorialLevel
{
	public int episodeNo;
	public int battleNo;
	public bool isHardModeTutorialEnable; 
	public bool isNormalModeTutorialEnabled;

	public DiceTutorialLevel()
	{
	}
	public DiceTutorialLevel(int episodeNo, int battleNo, bool isHardModeTutorialEnable, bool isNormalModeTutorialEnabled)
	{
		this.battleNo = battleNo;
		this.episodeNo = episodeNo;
		this.isHardModeTutorialEnable = isHardModeTutorialEnable;
		this.isNormalModeTutorialEnabled = isNormalModeTutorialEnabled;
	}
	/// <summary>
	/// Reads all four keys unconditionally, so each must be present; the integer values are
	/// narrowed from the JSON integer to int by cast.
	/// </summary>
	public void FromJsonObject(JSONObject jsonObj)
	{

		episodeNo = (int)jsonObj ["episodeNo"].i;
		battleNo = (int)jsonObj ["battleNo"].i;
		isHardModeTutorialEnable = jsonObj ["isHardModeTutorialEnable"].b;
		isNormalModeTutorialEnabled = jsonObj ["isNormalModeTutorialEnabled"].b;
	}

	public JSONObject ToJsonObject()
	{
		JSONObject jo = new JSONObject(JSONObject.Type.OBJECT);
		jo.AddField("episodeNo", episodeNo);
		jo.AddField("battleNo", battleNo);
		jo.AddField ("isHardModeTutorialEnable", isHardModeTutorialEnable);
		jo.AddField ("isNormalModeTutorialEnabled", isNormalModeTutorialEnabled);
		return jo;
	}
}

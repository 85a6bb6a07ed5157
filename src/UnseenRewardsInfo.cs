/*
 * Tracks reward counts and per-element lists of character codes the player has not yet seen, and
 * converts them to and from JSONObject. The constructor must run first because it creates the
 * lists and sets the numeric string keys under which each character list is stored. FromJsonObject
 * then appends into those lists, and ToJsonObject writes them back under the same keys.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class UnseenRewardsInfo
{

	public int trickRewardCount;
	public int tokenRewardCount;
	public int artifactsRewardCount;
	public List<string> fireCharactersList;
	public List<string> darkCharactersList;
	public List<string> scienceCharactersList;
	public List<string> mightCharactersList;
	public List<string> magicCharactersList;
	private string darkCodeKey;
	private string fireCodeKey;
	private string mightCodeKey;
	private string magicCodeKey;
	private string scienceCodeKey;

	public UnseenRewardsInfo()
	{
		trickRewardCount =0;
		artifactsRewardCount = 0;
		tokenRewardCount = 0;
		fireCharactersList = new List<string>();
		darkCharactersList = new List<string>();
		scienceCharactersList = new List<string>();
		mightCharactersList = new List<string>();
		magicCharactersList = new List<string>();
		darkCodeKey = 4.ToString();
		fireCodeKey = 3.ToString();
		mightCodeKey = 2.ToString();
		magicCodeKey = 1.ToString();
		scienceCodeKey = 5.ToString();

	}

	public void FromJsonObject(JSONObject jsonObj)
	{
		trickRewardCount = (int)jsonObj["oc50"].i;
		// oc88 is optional, and tokenRewardCount keeps its current value when it is absent; oc50,
		// oc52 and the five character keys are read without a check.
		if (jsonObj ["oc88"] != null) {
			tokenRewardCount = (int)jsonObj ["oc88"].i;
		}
		artifactsRewardCount = (int)jsonObj["oc52"].i;

		// Codes are appended, not replaced, so loading into an instance that already holds codes
		// keeps the old ones alongside the new.
		List<JSONObject> darkCharacters = jsonObj[darkCodeKey].list;
		foreach (JSONObject joCharacter in darkCharacters)
		{
			// Null entries in the array are skipped rather than added as null codes.
			if (joCharacter == null)
			{
				continue;
			}

			string code = joCharacter.str;
			darkCharactersList.Add(code);
		}

		List<JSONObject> fireCharacters = jsonObj[fireCodeKey].list;
		foreach (JSONObject joCharacter in fireCharacters)
		{
			if (joCharacter == null)
			{
				continue;
			}

			string code = joCharacter.str;
			fireCharactersList.Add(code);
		}

		List<JSONObject> magicCharacters = jsonObj[magicCodeKey].list;
		foreach (JSONObject joCharacter in magicCharacters)
		{
			if (joCharacter == null)
			{
				continue;
			}

			string code = joCharacter.str;
			magicCharactersList.Add(code);
		}

		List<JSONObject> mightCharacters = jsonObj[mightCodeKey].list;
		foreach (JSONObject joCharacter in mightCharacters)
		{
			if (joCharacter == null)
			{
				continue;
			}

			string code = joCharacter.str;
			mightCharactersList.Add(code);
		}

		List<JSONObject> scienceCharacters = jsonObj[scienceCodeKey].list;
		foreach (JSONObject joCharacter in scienceCharacters)
		{
			if (joCharacter == null)
			{
				continue;
			}

			string code = joCharacter.str;
			scienceCharactersList.Add(code);
		}
	}

	/// <summary>
	/// oc88 is always written here, so a round trip through these two methods always sets
	/// tokenRewardCount.
	/// </summary>
	public JSONObject ToJsonObject()
	{
		JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);

		jsonObj.AddField("oc50", trickRewardCount);
		jsonObj.AddField("oc88", tokenRewardCount);
		jsonObj.AddField("oc52", artifactsRewardCount);

		JSONObject fireArray = new JSONObject(JSONObject.Type.ARRAY);
		fireCharactersList.ForEach(delegate(string obj)
			{
				fireArray.Add(obj);
			});
		
		// Each list goes under the same key FromJsonObject reads, so the order in which the five
		// arrays are added does not matter for reading back.
		jsonObj.AddField(fireCodeKey, fireArray);

		JSONObject darkArray = new JSONObject(JSONObject.Type.ARRAY);
		darkCharactersList.ForEach(delegate(string obj)
			{
				darkArray.Add(obj);
			});
		
		jsonObj.AddField(darkCodeKey, darkArray);

		JSONObject scienceArray = new JSONObject(JSONObject.Type.ARRAY);
		scienceCharactersList.ForEach(delegate(string obj)
			{
				scienceArray.Add(obj);
			});
		
		jsonObj.AddField(scienceCodeKey, scienceArray);

		JSONObject mightArray = new JSONObject(JSONObject.Type.ARRAY);
		mightCharactersList.ForEach(delegate(string obj)
			{
				mightArray.Add(obj);
			});
		
		jsonObj.AddField(mightCodeKey, mightArray);

		JSONObject magicArray = new JSONObject(JSONObject.Type.ARRAY);
		magicCharactersList.ForEach(delegate(string obj)
			{
				magicArray.Add(obj);
			});
		
		jsonObj.AddField(magicCodeKey, magicArray);

		return jsonObj;
	}
}

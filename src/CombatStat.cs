/*
 * Records a player's progress on one battle, including stars, hard-mode stars, tries, chest and
 * animation flags and a token id, and converts it to and from JSONObject. ToJsonObject writes each
 * field under a key of the same name, and FromJsonObject reads those keys back, so the two
 * round-trip.
 */
using System;

[Serializable]
public class CombatStat
{
    public string id;
    /// <summary>
    /// Stays at -1 until FromJsonObject reads a value; a saved 0 is kept as 0.
    /// </summary>
    public int stars = -1;
    public int hardStar;
    public int tries;
    public bool isChestGiven;
    public bool isHardChestGiven;
    public bool isUnlockedAnimationPlayed;
    public bool isHardUnlockAnimationPlayed;
    public bool isHardPlayedAnimationPlayed;
    public string tokenId;

    public void FromJsonObject(JSONObject jsonObj)
    {
        // id, stars and isChestGiven are read without a presence check, while hardStar and tries
        // pass 0 as the fallback to Utility.JSONObjectInt.
        id = jsonObj["id"].str;
        stars = (int)jsonObj["stars"].i;
        hardStar = Utility.JSONObjectInt(jsonObj["hardStar"], 0);
        tries = Utility.JSONObjectInt(jsonObj["tries"], 0);
        isChestGiven = jsonObj["isChestGiven"].b;
        // Each remaining key is applied only when present, so data saved without it leaves the
        // field at its current value, which is false on a new CombatStat.
        if (jsonObj["isHardChestGiven"])
        {
            isHardChestGiven = jsonObj["isHardChestGiven"].b;
        }
        if (jsonObj["isUnlockedAnimationPlayed"])
        {
            isUnlockedAnimationPlayed = jsonObj["isUnlockedAnimationPlayed"].b;
        }
        if (jsonObj["isHardUnlockAnimationPlayed"])
        {
            isHardUnlockAnimationPlayed = jsonObj["isHardUnlockAnimationPlayed"].b;
        }
        if (jsonObj["isHardPlayedAnimationPlayed"])
        {
            isHardPlayedAnimationPlayed = jsonObj["isHardPlayedAnimationPlayed"].b;
        }
        if(jsonObj["tokenId"])
        {
            tokenId = jsonObj["tokenId"].str;
        }
    }
        
    public string ToJson()
    {
        return ToJsonObject().Print(true);
    }

    public JSONObject ToJsonObject()
    {
        JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
        jsonObj.AddField("id", id);
        jsonObj.AddField("stars", stars);
        jsonObj.AddField("hardStar", hardStar);
        jsonObj.AddField("tries", tries);
        jsonObj.AddField("isChestGiven", isChestGiven);
        jsonObj.AddField("isHardChestGiven", isHardChestGiven);
        jsonObj.AddField("isUnlockedAnimationPlayed", isUnlockedAnimationPlayed);
        jsonObj.AddField("isHardUnlockAnimationPlayed", isHardUnlockAnimationPlayed);
        jsonObj.AddField("isHardPlayedAnimationPlayed", isHardPlayedAnimationPlayed);
        jsonObj.AddField("tokenId", tokenId);

        return jsonObj;
    }
}

/*
 * Tracks the count of one token type and stores it in JSON as a single field whose key is the
 * token id and whose value is the count. For example, id "t" with count 3 becomes {"t":3}.
 */
using UnityEngine;
using System;

[Serializable]
public class TokenInfo : ATBaseModel
{
    public int count;
	public int distributionPercent;

    public TokenInfo()
    {}

    public override ATBaseModel Duplicate()
    {
        TokenInfo model = new TokenInfo();
        model.id = this.id;
        // The copy's tagName is taken from the localized "tokens" text, not from the source.
        model.tagName = LocalizationManager.Instance.GetText("tokens");
        model.name = this.name;
        model.count = this.count;
        return model;
    }

    /// <summary>
    /// A negative value subtracts, and the result is clamped at zero, so count 3 with AddCount(-5)
    /// gives 0.
    /// </summary>
    public void AddCount(int value)
    {
        count += value;
        if(count < 0)
        {
            count = 0;
        }
    }

    public override JSONObject ToJsonObject()
    {
        JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
        obj.AddField(this.id, this.count);
        return obj;
    }

    public override void FromJsonObject(JSONObject jsonObj)
    {
        // Reads the first key as the id and the first value as the count, matching the one-field
        // object that ToJsonObject writes.
        this.id = jsonObj.keys[0].ToString();
        this.count = (int)jsonObj[0].i;
    }
}

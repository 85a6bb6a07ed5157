using System;
using UnityEngine;

/// <summary>
/// Base of the game's data models: the fields every record shares, copying, and the JSON form the session keeps
/// (id, categoryCode and level; subclasses add their own fields).
/// </summary>
[Serializable]
public class ATBaseModel
{
	public string id;
	public string name;
	public string description;
	public string categoryCode;
	public int level;
	public int cost;
	public CurrencyType currencyType;
	public string groupName;
	public string tagName;

	public ATBaseModel()
	{
	}

	/// <summary>
	/// A field-by-field copy; the subclasses override it with their own choice of fields.
	/// </summary>
	public virtual ATBaseModel Duplicate()
	{
		return (ATBaseModel)MemberwiseClone();
	}

	public virtual JSONObject ToJsonObject()
	{
		JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
		obj.AddField("id", id);
		obj.AddField("categoryCode", categoryCode);
		obj.AddField("level", level);
		return obj;
	}

	public virtual void FromJsonObject(JSONObject jsonObj)
	{
		if (jsonObj["id"] != null) id = jsonObj["id"].str;
		if (jsonObj["categoryCode"] != null) categoryCode = jsonObj["categoryCode"].str;
		if (jsonObj["level"] != null) level = (int)jsonObj["level"].i;
	}

	public static WyrmTale.JSON GetBaseJson(ATBaseModel model)
	{
		WyrmTale.JSON json = new WyrmTale.JSON();
		json["id"] = model.id;
		json["name"] = model.name;
		json["description"] = model.description;
		json["categoryCode"] = model.categoryCode;
		json["level"] = model.level;
		return json;
	}

	public static void GetBaseModel<T>(WyrmTale.JSON json, ref T model) where T : ATBaseModel
	{
		model.id = json.ToString("id");
		model.name = json.ToString("name");
		model.description = json.ToString("description");
		model.categoryCode = json.ToString("categoryCode");
		model.level = json.ToInt("level");
	}
}

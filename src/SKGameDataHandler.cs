using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds GameDb from the game info file. The game info is one JSON object with a key per GameDb collection (an
/// array of records) or value; a record's keys are the model's public field names, enums by member name (or
/// number), nested records as objects. Keys with no field of that name are skipped; fields with no key keep the
/// values the model's constructor gives them.
/// </summary>
public class SKGameDataHandler
{
	/// <summary>
	/// Reads GameInfo/GameInfo into GameDb.DB, then fills each daily quest's activity list.
	/// </summary>
	public void CreateDatabase()
	{
		string path = Utility.DataPathWithDirectory("GameInfo") + "/GameInfo" + SKConstants.FILE_FORMAT_TALSAREL_ME;
		GameDb db = GameDb.DB;
		Fill(db, new JSONObject(FileEncryptor.Read(path)));
		db.dailyQuests.ForEach(q => q.AddQuestActivities());
	}

	private static void Fill(object model, JSONObject json)
	{
		for (int k = 0; k < json.keys.Count; k++)
		{
			FieldInfo field = model.GetType().GetField(json.keys[k], BindingFlags.Public | BindingFlags.Instance);
			if (field != null)
			{
				field.SetValue(model, Read(field.FieldType, json.list[k]));
			}
		}
	}

	private static object Read(Type type, JSONObject json)
	{
		if (json.IsNull)
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		if (type == typeof(string))
			return json.str;
		if (type == typeof(bool))
			return json.b;
		if (type == typeof(int))
			return (int)json.i;
		if (type == typeof(long))
			return json.i;
		if (type == typeof(float))
			return json.f;
		if (type == typeof(double))
			return (double)json.f;
		if (type.IsEnum)
			return json.IsString ? Enum.Parse(type, json.str) : Enum.ToObject(type, json.i);
		if (type.IsArray)
		{
			Type elementType = type.GetElementType();
			Array array = Array.CreateInstance(elementType, json.Count);
			for (int n = 0; n < json.Count; n++)
			{
				array.SetValue(Read(elementType, json.list[n]), n);
			}
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			Type elementType = type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(type);
			foreach (JSONObject item in json.list)
			{
				list.Add(Read(elementType, item));
			}
			return list;
		}
		object model;
		if (type == typeof(WaveInfo))
			model = new WaveInfo(new string[0], WizardController.Team.Left);
		else if (typeof(ScriptableObject).IsAssignableFrom(type))
			model = ScriptableObject.CreateInstance(type);
		else
			model = Activator.CreateInstance(type);
		Fill(model, json);
		return model;
	}
}

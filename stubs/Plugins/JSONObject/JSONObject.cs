// Stand-in for the JSONObject plug-in: a JSON value tree the game's models build and read, parsed from and printed to real JSON with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type;
	/// <summary>The elements of an array, or the values of an object (in the order of <see cref="keys"/>).</summary>
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public long i;
	public bool b;
	double d;
	bool useInt;

	public JSONObject() { }
	public JSONObject(Type t) { type = t; }
	/// <summary>Parses JSON text; text that is not JSON gives a NULL object and a warning.</summary>
	public JSONObject(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json ?? "", new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				Read(doc.RootElement);
		}
		catch (JsonException e) { Clear(); UnityEngine.Debug.LogWarning("JSONObject: not JSON: " + e.Message); }
	}
	public static JSONObject Create(string json) { return new JSONObject(json); }

	public float n { get { return (float)d; } }
	public float f { get { return (float)d; } }
	public int Count { get { return list.Count; } }
	public bool IsNull { get { return type == Type.NULL; } }
	public bool IsString { get { return type == Type.STRING; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public bool IsBool { get { return type == Type.BOOL; } }
	public bool IsObject { get { return type == Type.OBJECT; } }
	public bool IsArray { get { return type == Type.ARRAY; } }

	/// <summary>The value under a key, or null when the key is absent or this is no object.</summary>
	public JSONObject this[string key] { get { int at = type == Type.OBJECT ? keys.IndexOf(key) : -1; return at < 0 ? null : list[at]; } }
	public JSONObject this[int index] { get { return index >= 0 && index < list.Count ? list[index] : null; } }
	public JSONObject GetField(string key) { return this[key]; }
	public bool HasField(string key) { return this[key] != null; }
	public static implicit operator bool(JSONObject o) { return o != null; }

	/// <summary>
	/// A null value is added here as a NULL element, and only a NULL or array object takes it; the
	/// JSONObject plug-in instead skips a null value and turns an object of any other type into an
	/// array.
	/// </summary>
	public void Add(JSONObject value) { if (type == Type.NULL) type = Type.ARRAY; if (type == Type.ARRAY) list.Add(value ?? new JSONObject()); }
	public void Add(string value) { Add(Str(value)); }
	/// <summary>
	/// A null value becomes a NULL field here, and an array or plain value keeps its type and drops
	/// the field; the JSONObject plug-in instead skips a null value and turns any other type into
	/// an object.
	/// </summary>
	public void AddField(string key, JSONObject value)
	{
		if (type == Type.NULL) type = Type.OBJECT;
		if (type != Type.OBJECT) return;
		keys.Add(key);
		list.Add(value ?? new JSONObject());
	}
	public void AddField(string key, string value) { AddField(key, Str(value)); }
	public void AddField(string key, bool value) { AddField(key, new JSONObject(Type.BOOL) { b = value }); }
	public void AddField(string key, int value) { AddField(key, (long)value); }
	public void AddField(string key, long value) { AddField(key, new JSONObject(Type.NUMBER) { i = value, d = value, useInt = true }); }
	public void AddField(string key, float value) { AddField(key, Num(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))); }
	public void AddField(string key, double value) { AddField(key, Num(value)); }

	static JSONObject Str(string s) { return s == null ? new JSONObject() : new JSONObject(Type.STRING) { str = s }; }
	static JSONObject Num(double v) { return new JSONObject(Type.NUMBER) { d = v, i = (long)v }; }

	void Clear() { type = Type.NULL; list.Clear(); keys.Clear(); str = null; i = 0; d = 0; b = false; useInt = false; }

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject()) { JSONObject v = new JSONObject(); v.Read(p.Value); keys.Add(p.Name); list.Add(v); }
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray()) { JSONObject v = new JSONObject(); v.Read(item); list.Add(v); }
				break;
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				if (e.TryGetInt64(out i)) { d = i; useInt = true; }
				else { d = e.GetDouble(); i = (long)d; }
				break;
			case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
			default: type = Type.NULL; break;
		}
	}

	/// <summary>The JSON text: compact, or indented when pretty.</summary>
	public string Print(bool pretty = false)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true }))
				Write(w);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}
	public override string ToString() { return Print(); }

	void Write(Utf8JsonWriter w)
	{
		switch (type)
		{
			case Type.OBJECT:
				w.WriteStartObject();
				for (int k = 0; k < list.Count; k++) { w.WritePropertyName(keys[k]); list[k].Write(w); }
				w.WriteEndObject();
				break;
			case Type.ARRAY:
				w.WriteStartArray();
				foreach (JSONObject v in list) v.Write(w);
				w.WriteEndArray();
				break;
			case Type.STRING: w.WriteStringValue(str); break;
			case Type.NUMBER: if (useInt) w.WriteNumberValue(i); else if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNullValue(); break;
			case Type.BOOL: w.WriteBooleanValue(b); break;
			default: w.WriteNullValue(); break;
		}
	}
}

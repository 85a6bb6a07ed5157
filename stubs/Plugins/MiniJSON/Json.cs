// Stand-in for the MiniJSON plug-in: JSON text to and from plain values (dictionaries, lists, strings, long, double, bool, null), on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null; null also for text that is not JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true })) return Value(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Value(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> map = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = Value(p.Value);
					return map;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Value(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Compact JSON of dictionaries, lists and arrays, strings, numbers, bools and null; enums and other values are written as their text.</summary>
		public static string Serialize(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true }))
					Write(w, value);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			switch (v)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case Enum en: w.WriteStringValue(en.ToString()); break;
				case float f: if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteNullValue(); break;
				case double d: if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNullValue(); break;
				case decimal m: w.WriteNumberValue(m); break;
				case ulong u: w.WriteNumberValue(u); break;
				case sbyte or byte or short or ushort or int or uint or long: w.WriteNumberValue(Convert.ToInt64(v)); break;
				case IDictionary map:
					w.WriteStartObject();
					foreach (DictionaryEntry p in map) { w.WritePropertyName(p.Key.ToString()); Write(w, p.Value); }
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (object item in list) Write(w, item);
					w.WriteEndArray();
					break;
				default: w.WriteStringValue(v.ToString()); break;
			}
		}
	}
}

// Stand-in for the WyrmTale JSON plug-in: named fields of any value, read back by type, saved to and loaded from JSON text (through the MiniJSON stand-in, on System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WyrmTale
{
	public class JSON
	{
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		/// <summary>A field's value as stored (loaded objects are JSON, loaded arrays object[]); null when absent.</summary>
		public object this[string fieldName]
		{
			get { return fields.TryGetValue(fieldName, out object v) ? v : null; }
			set { fields[fieldName] = value; }
		}

		/// <summary>The fields as JSON text; setting it replaces the fields with those of the text (none when it is not a JSON object).</summary>
		public string serialized
		{
			get { return MiniJSON.Json.Serialize(Plain(this)); }
			set { JSON loaded = Wrap(MiniJSON.Json.Deserialize(value)) as JSON; fields = loaded != null ? loaded.fields : new Dictionary<string, object>(); }
		}

		public string ToString(string fieldName) { return Convert.ToString(this[fieldName], CultureInfo.InvariantCulture); }
		public int ToInt(string fieldName) { object v = this[fieldName]; return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); }
		public float ToFloat(string fieldName) { object v = this[fieldName]; return v == null ? 0f : Convert.ToSingle(v, CultureInfo.InvariantCulture); }
		public bool ToBoolean(string fieldName) { object v = this[fieldName]; return v != null && Convert.ToBoolean(v, CultureInfo.InvariantCulture); }
		/// <summary>An array field with each element converted to T (empty when absent).</summary>
		public T[] ToArray<T>(string fieldName)
		{
			object v = this[fieldName];
			if (v is T[] same) return same;
			if (!(v is IEnumerable items) || v is string) return new T[0];
			return items.Cast<object>().Select(Element<T>).ToArray();
		}
		public override string ToString() { return serialized; }

		static T Element<T>(object e)
		{
			if (e is T t) return t;
			if (e == null) return default(T);
			if (typeof(T) == typeof(string)) return (T)(object)Convert.ToString(e, CultureInfo.InvariantCulture);
			if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), Convert.ToString(e, CultureInfo.InvariantCulture));
			return (T)Convert.ChangeType(e, typeof(T), CultureInfo.InvariantCulture);
		}

		static object Plain(object v)
		{
			if (v is JSON j) return j.fields.ToDictionary(p => p.Key, p => Plain(p.Value));
			if (v is IEnumerable list && !(v is string) && !(v is IDictionary)) return list.Cast<object>().Select(Plain).ToList();
			return v;
		}

		static object Wrap(object v)
		{
			if (v is Dictionary<string, object> map) return new JSON { fields = map.ToDictionary(p => p.Key, p => Wrap(p.Value)) };
			if (v is List<object> list) return list.Select(Wrap).ToArray();
			return v;
		}
	}
}

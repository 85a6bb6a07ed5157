// Stand-in for Unity's Instantiate and for the serialized values of scenes and prefabs: a copy of a whole hierarchy,
// field by field, with references inside it pointed at the copies; blank placeholders for unset engine fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>An engine or plug-in type: its state is all its fields.</summary>
		internal static bool IsEngineType(Type t) { string a = t.Assembly.GetName().Name; return a == "UnityEngine" || a == "Plugins"; }

		/// <summary>The fields that Unity would serialize for a type (all fields for engine types).</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (IsEngineType(t) || (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))) yield return f;
				}
		}

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null) return CloneAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			Lifecycle.suspended++;
			try
			{
				copy = CopyTree(sourceGo, map);
				foreach (KeyValuePair<object, object> pair in map.ToArray())
					if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map, 0);
				copy.name = sourceGo.name + "(Clone)";
				if (parent != null) copy.transform.SetParent(parent, worldStays);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			}
			finally { Lifecycle.suspended--; }
			Lifecycle.ActivateTree(copy);
			return original is Component ? (Object)map[original] : copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfValue = src.activeSelfValue;
			map[src] = go;
			map[src.transform] = go.transform;
			CopyFields(src.transform, go.transform, map, 0);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.AttachTo(go);
				// A component switched off stays off in the copy, as Unity serializes it.
				if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabledValue;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				if (f.DeclaringType == typeof(Transform) && f.Name.Contains("children")) continue;
				if (f.DeclaringType == typeof(Transform) && f.Name.Contains("parentValue")) continue;
				f.SetValue(dst, Remap(f.GetValue(src), map, depth));
			}
		}

		static object Remap(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (value is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (value is Events.UnityEventBase e) return e.CopyCalls(t => map.TryGetValue(t, out object m) ? (Object)m : t);
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type t = value.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(Remap(item, map, depth + 1));
				return copy;
			}
			// Unity copies a plain serializable class by value in each field, so two fields
			// holding one object get two copies there; here the map keeps them on one shared copy,
			// and past depth 6 the copy holds the original object itself.
			if (depth < 6 && t.IsClass && t.IsSerializable && !(value is Delegate) && t.GetConstructor(Type.EmptyTypes) != null && !IsEngineType(t))
			{
				if (map.TryGetValue(value, out object done)) return done;
				object copy = Activator.CreateInstance(t, true);
				map[value] = copy;
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			// Anything else, such as a Dictionary in a public field, is handed over as the same
			// object, while Unity, which does not serialize such types, leaves the copy's field as
			// its own initializer set it.
			return value;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		/// <summary>Gives each serialized field that is still null a blank placeholder: engine components and
		/// GameObjects become a child named after the field, assets a blank asset, arrays and lists empty ones. A reference
		/// hidden from the inspector stays null, as no one could have set it there.</summary>
		internal static void FillPlaceholders(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				if (c is Transform || IsEngineType(c.GetType())) continue;
				foreach (FieldInfo f in SerializedFields(c.GetType()))
				{
					if (f.GetValue(c) != null || (f.IsDefined(typeof(HideInInspector)) && typeof(Object).IsAssignableFrom(f.FieldType))) continue;
					object blank = Blank(f.FieldType, f.Name, c.gameObject);
					if (blank != null) f.SetValue(c, blank);
				}
			}
		}

		internal static object Blank(Type type, string name, GameObject holder)
		{
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (!typeof(Object).IsAssignableFrom(type) && IsEngineType(type) && type.IsClass && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
			if (!typeof(Object).IsAssignableFrom(type) || !IsEngineType(type) || type.IsAbstract) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject child = new GameObject(name);
				child.transform.SetParent(holder.transform, false);
				if (type == typeof(GameObject)) return child;
				return child.AddComponent(type);
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}

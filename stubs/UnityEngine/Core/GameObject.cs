// Stand-in for Unity's GameObject: components, active state, tags, Find by name and tag, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object
	{
		/// <summary>Every GameObject of the running world (scene objects and those kept on load), not prefab assets.</summary>
		internal static readonly List<GameObject> Live = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keptOnLoad;
		/// <summary>Part of a prefab or other asset: never live, no lifecycle.</summary>
		internal bool isAsset;
		readonly Transform transformValue;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tag = "Untagged";
			isAsset = FrameLoop.BuildingAsset;
			// Every GameObject gets a RectTransform here, 3D objects too; Unity gives a plain
			// Transform unless a RectTransform is asked for.
			transformValue = new RectTransform();
			transformValue.AttachTo(this);
			this.components.Add(transformValue);
			if (!isAsset) Live.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>
		/// Gives only an empty object named after the type; Unity also adds a MeshFilter, a
		/// MeshRenderer and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted; Unity throws when the tag is not defined in the tag list.
		/// </summary>
		public string tag { get; set; }
		public int layer { get; set; }
		public bool isStatic { get; set; }
		/// <summary>
		/// Every object not kept on load reports the active scene, even when another loaded scene
		/// holds it; Unity reports the scene the object really belongs to.
		/// </summary>
		public SceneManagement.Scene scene { get { return keptOnLoad ? new SceneManagement.Scene(-1, "DontDestroyOnLoad") : SceneManagement.SceneManager.GetActiveScene(); } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue) return false;
				Transform p = transformValue.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (destroyed || activeSelfValue == value) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			bool after = activeInHierarchy;
			if (before != after) Lifecycle.ActiveChanged(this, after);
		}
		[Obsolete] public void SetActiveRecursively(bool state) { SetActive(state); }

		public bool CompareTag(string t) { return tag == t; }

		// ---- Components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return transformValue;
			// RequireComponent and DisallowMultipleComponent are not read, so required components
			// are not added and duplicates go through; Unity adds the required ones and refuses a
			// second disallowed one.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.AttachTo(this);
			components.Add(c);
			Lifecycle.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}

		// ---- Messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !c.destroyed) received |= Lifecycle.CallByName(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is dropped and every level uses DontRequireReceiver, so nothing
			// is logged when no method answers; Unity logs an error under RequireReceiver.
			for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			// As in SendMessageUpwards, options is dropped, so a missing receiver is never logged
			// here, unlike Unity under RequireReceiver.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		// ---- Find ----
		/// <summary>An active GameObject by name, or by path ("A/B/C", "/A" for a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				bool rootOnly = name.StartsWith("/");
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject go in Live.ToArray())
				{
					if (!go.activeInHierarchy || go.name != parts[0]) continue;
					if (rootOnly && go.transform.parent != null) continue;
					Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Live.ToArray()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Live.ToArray()) if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Live.Where(go => go.tag == tag && go.activeInHierarchy).ToArray(); }
	}
}

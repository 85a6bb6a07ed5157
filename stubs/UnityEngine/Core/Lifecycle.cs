// Stand-in for Unity's message calls: Awake, OnEnable, Start, OnDisable, OnDestroy and the other messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		/// <summary>While above zero (a scene or a copy being built), no message is sent.</summary>
		internal static int suspended;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The methods of that name a type has, the most derived first.</summary>
		internal static MethodInfo[] Methods(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			return cache[(type, name)] = list.ToArray();
		}

		/// <summary>Sends a message: the method of that name with no parameter, or one that takes the value.</summary>
		internal static bool CallByName(MonoBehaviour mb, string name, object value, bool allowParameter)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args;
				if (ps.Length == 0) args = null;
				else if (allowParameter && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value))) args = new[] { value };
				else continue;
				Invoke(mb, m, args);
				return true;
			}
			return false;
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine && !mb.IsDead() && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		internal static IEnumerator CallForRoutine(MonoBehaviour mb, string name, object value)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				if (m.ReturnType != typeof(IEnumerator)) continue;
				int n = m.GetParameters().Length;
				if (n > 1 || (n == 1 && value == null && m.GetParameters()[0].ParameterType.IsValueType)) continue;
				try { return (IEnumerator)m.Invoke(mb, n == 0 ? null : new[] { value }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			}
			return null;
		}

		internal static void Message(MonoBehaviour mb, string name, object value = null)
		{
			if (mb.IsDead()) return;
			CallByName(mb, name, value, value != null);
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.IsDead()) return;
			mb.awoken = true;
			Message(mb, "Awake");
		}
		static void Enable(MonoBehaviour mb)
		{
			if (mb.onEnableCalled || mb.IsDead() || !mb.enabled) return;
			mb.onEnableCalled = true;
			Message(mb, "OnEnable");
		}
		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Message(mb, "OnDisable");
		}

		internal static void ComponentAdded(Component c)
		{
			if (suspended > 0 || c.gameObject.isAsset || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
			Awake(mb);
			Enable(mb);
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (suspended > 0 || b.gameObject.isAsset || !(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy) return;
			if (value) { Awake(mb); Enable(mb); }
			else Disable(mb);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (suspended > 0 || go.isAsset) return;
			if (active) ActivateTree(go);
			else DeactivateTree(go);
		}

		/// <summary>Awake and OnEnable for each live component of an active tree, in hierarchy order; each Animator starts its
		/// default state.</summary>
		internal static void ActivateTree(GameObject go)
		{
			if (go.IsDead() || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is Animator animator && animator.enabled) animator.Enter();
				if (!(c is MonoBehaviour mb) || mb.IsDead() || !go.activeInHierarchy) continue;
				Awake(mb);
				if (go.activeInHierarchy) Enable(mb);
			}
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					mb.StopAllCoroutines();
				}
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
		}
	}
}

// Stand-in for the GAF Unity runtime (Flash animations): the base types the game's GAF scripts derive from and call; it plays nothing.
using System;
using System.Collections.Generic;
using UnityEngine;
using GAFInternal.Data;
using GAFInternal.Objects;

namespace GAFInternal.Assets
{
	[Serializable] public class GAFAnimationAssetInternal : ScriptableObject { }
	[Serializable] public class GAFTexturesResourceInternal : ScriptableObject { }
}

namespace GAFInternal.Data
{
	public class GAFObjectStateData
	{
		public uint id;
		public float a = 1f, b, c, d = 1f;
		public Vector3[] vertices;
	}
}

namespace GAFInternal.Objects
{
	public interface IGAFObjectImpl { Vector3[] initialVertices { get; } }
	public interface IGAFObject { IGAFObjectImpl impl { get; } }
}

namespace GAF.Objects
{
	public class GAFObjectsManager : MonoBehaviour { }
}

namespace GAFInternal.Core
{
	public class GAFClipSettings
	{
		public bool cacheStates;
		public float pixelsPerUnit = 100f, scale = 1f;
		public string spriteLayerName = "Default";
	}

	public class GAFAnimatorInternal<TObjectsManager> : MonoBehaviour
	{
		public GAFClipSettings settings = new GAFClipSettings();
		public virtual void reload() { }
		protected virtual void setState(ref GAFObjectStateData _State, Dictionary<uint, IGAFObject> _Objects) { }
	}

	public static class GAFCustomDelegateCreator
	{
		public static void Init() { }
	}
}

namespace GAFInternal.Utils
{
	public static class GAFUtils
	{
		public static void Assert(bool condition, string message) { Debug.Assert(condition, message); }
	}
}

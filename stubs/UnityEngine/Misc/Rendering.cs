// Stand-in for Unity's renderers, TextMesh, ParticleSystem and Gizmos: nothing is drawn; the values are kept and read
// back, and a sprite renderer's bounds follow its sprite and transform.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Material, sorting, width and line-point settings are plain stored values. A particle
	/// system's emission rate and shape switch live on the system itself and are reached through
	/// small module structs that point back to it.
	/// </summary>
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Renderer : Component
	{
		Material materialValue;
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		/// <summary>The renderer's own material (a blank one until set).</summary>
		public Material material { get { return materialValue ?? (materialValue = new Material { name = "Default-Material" }); } set { materialValue = value; } }
		/// <summary>World bounds: an empty box at the transform's position, unless the renderer knows its size.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		/// <summary>
		/// Clear does nothing here, while Unity's removes the trail's points.
		/// </summary>
		public void Clear() { }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds b = sprite.bounds;
				Vector3 s = Vector3.Scale(transform.lossyScale, b.size);
				return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public int positionCount { get { return positions.Length; } set { System.Array.Resize(ref positions, System.Math.Max(0, value)); } }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		[System.Obsolete] public void SetVertexCount(int count) { positionCount = count; }
		[System.Obsolete] public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
	}

	public class ParticleSystemRenderer : Renderer { }

	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

	/// <summary>Plays nothing: particles are only those emitted or set by hand, kept as values.</summary>
	public class ParticleSystem : Component
	{
		readonly List<Particle> particles = new List<Particle>();
		MinMaxCurve rate = new MinMaxCurve { mode = ParticleSystemCurveMode.Constant, constantMin = 10f, constantMax = 10f };
		bool emissionEnabled = true, shapeEnabled = true;

		public struct Particle
		{
			public Vector3 position { get; set; }
			public float startSize { get; set; }
			public float startLifetime { get; set; }
		}
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
		}
		public struct EmissionModule
		{
			internal ParticleSystem system;
			[System.Obsolete] public MinMaxCurve rate { get { return system.rate; } set { system.rate = value; } }
		}
		public struct ShapeModule
		{
			internal ParticleSystem system;
			public bool enabled { get { return system.shapeEnabled; } set { system.shapeEnabled = value; } }
		}

		/// <summary>Adds the renderer that Unity adds with every particle system.</summary>
		internal override void AttachTo(GameObject go)
		{
			base.AttachTo(go);
			if (go.GetComponent<ParticleSystemRenderer>() == null) go.AddComponent<ParticleSystemRenderer>();
		}

		public EmissionModule emission { get { return new EmissionModule { system = this }; } }
		public ShapeModule shape { get { return new ShapeModule { system = this }; } }
		[System.Obsolete] public bool enableEmission { get { return emissionEnabled; } set { emissionEnabled = value; } }
		[System.Obsolete] public float duration { get; set; } = 5f;

		public void Play() { }
		public void Stop() { }
		public void Clear() { particles.Clear(); }
		/// <summary>
		/// Emit adds particles at the origin with size 1 and lifetime 5, rather than taking them
		/// from a shape and start settings as Unity does.
		/// </summary>
		public void Emit(int count) { for (int i = 0; i < count; i++) particles.Add(new Particle { startSize = 1f, startLifetime = 5f }); }
		public int GetParticles(Particle[] array)
		{
			int n = System.Math.Min(array.Length, particles.Count);
			particles.CopyTo(0, array, 0, n);
			return n;
		}
		public void SetParticles(Particle[] array, int size)
		{
			particles.Clear();
			for (int i = 0; i < size && i < array.Length; i++) particles.Add(array[i]);
		}
	}

	public static class Gizmos
	{
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}

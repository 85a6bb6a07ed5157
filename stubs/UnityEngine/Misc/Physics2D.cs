// Stand-in for Unity's 2-D physics queries: no simulation; queries test the world bounds of the live, enabled
// colliders (boxes axis-aligned, rotation ignored as elsewhere in the stand-in). Trigger contacts: each frame, before
// Update, a trigger that starts to overlap another collider sends OnTriggerEnter2D to both objects (a polygon is
// turned with its object; other shapes are their bounds).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		/// <summary>World bounds; a collider without a shape of its own is an empty box at its position.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool isTrigger { get; set; }
		/// <summary>The world outline used for contacts: the corners of the bounds.</summary>
		internal virtual Vector2[] Outline()
		{
			Bounds b = bounds;
			return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.min.y), new Vector2(b.max.x, b.max.y), new Vector2(b.min.x, b.max.y) };
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0f));
			}
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		/// <summary>The outline in the object's own space.</summary>
		public Vector2[] points { get; set; } = new Vector2[0];
		internal override Vector2[] Outline()
		{
			return points.Select(p => (Vector2)(transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, p))).ToArray();
		}
	}

	public class Collision2D
	{
		public GameObject gameObject { get; set; }
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		static Physics2D() { FrameLoop.OnReset += touching.Clear; }

		/// <summary>One physics step: the trigger contacts that begin now are sent to both objects.</summary>
		internal static void Step()
		{
			Collider2D[] all = LiveColliders().ToArray();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
					if ((all[i].isTrigger || all[j].isTrigger) && Overlap(all[i].Outline(), all[j].Outline())) now.Add((all[i], all[j]));
			foreach ((Collider2D a, Collider2D b) in now.Where(c => !touching.Contains(c)).ToArray())
			{
				if (a != null && b != null) a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
				if (a != null && b != null) b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		static bool Overlap(Vector2[] a, Vector2[] b) { return a.Any(p => Inside(p, b)) || b.Any(p => Inside(p, a)); }

		static bool Inside(Vector2 p, Vector2[] poly)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
				if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x) inside = !inside;
			return inside;
		}

		static IEnumerable<Collider2D> LiveColliders()
		{
			foreach (GameObject go in GameObject.Live.ToArray())
			{
				if (go.IsDead() || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Collider2D col && !col.destroyed && col.enabled) yield return col;
			}
		}

		/// <summary>The layer that the default queries leave out, as Unity's DefaultRaycastLayers do.</summary>
		public const int IgnoreRaycastLayer = 2;

		/// <summary>The colliders of every layer whose bounds hold the point, the nearest plane (lowest z) first.</summary>
		internal static List<Collider2D> AllAt(Vector2 point)
		{
			return LiveColliders().Where(c => { Bounds b = c.bounds; return b.min.x <= point.x && point.x <= b.max.x && b.min.y <= point.y && point.y <= b.max.y; })
				.OrderBy(c => c.transform.position.z).ToList();
		}

		/// <summary>The colliders whose bounds come within the radius of the point.</summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			List<Collider2D> hits = new List<Collider2D>();
			foreach (Collider2D c in LiveColliders().Where(c => c.gameObject.layer != IgnoreRaycastLayer))
			{
				Bounds b = c.bounds;
				Vector2 nearest = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y));
				if ((nearest - point).sqrMagnitude <= radius * radius) hits.Add(c);
			}
			return hits.ToArray();
		}

		/// <summary>The first collider the ray meets where it crosses the collider's plane (z of its transform).</summary>
		public static RaycastHit2D GetRayIntersection(Ray ray)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestT = float.PositiveInfinity;
			Vector3 d = ray.direction.normalized;
			foreach (Collider2D c in LiveColliders().Where(c => c.gameObject.layer != IgnoreRaycastLayer))
			{
				Bounds b = c.bounds;
				float t = Mathf.Abs(d.z) < 1e-6f ? (Mathf.Abs(ray.origin.z - c.transform.position.z) < 1e-6f ? 0f : -1f) : (c.transform.position.z - ray.origin.z) / d.z;
				if (t < 0f || t >= bestT) continue;
				Vector3 p = ray.origin + d * t;
				if (p.x < b.min.x || p.x > b.max.x || p.y < b.min.y || p.y > b.max.y) continue;
				bestT = t;
				best.collider = c;
			}
			return best;
		}
	}
}

// Stand-in for Unity's 2-D physics queries: no simulation; queries test the world bounds of the live, enabled
// colliders (boxes axis-aligned, rotation ignored as elsewhere in the stand-in).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		/// <summary>World bounds; a collider without a shape of its own is an empty box at its position.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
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

	public class PolygonCollider2D : Collider2D { }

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
		static IEnumerable<Collider2D> LiveColliders()
		{
			foreach (GameObject go in GameObject.Live.ToArray())
			{
				if (go.IsDead() || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Collider2D col && !col.destroyed && col.enabled) yield return col;
			}
		}

		/// <summary>The colliders whose bounds come within the radius of the point.</summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			List<Collider2D> hits = new List<Collider2D>();
			foreach (Collider2D c in LiveColliders())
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
			foreach (Collider2D c in LiveColliders())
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

// Stand-in for Unity's Camera: orthographic screen/world conversions over the Screen size; Camera.main is the first
// live, enabled camera tagged MainCamera. Rotation is ignored, as elsewhere in the stand-in.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.Live)
				{
					if (go.IsDead() || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					foreach (Component c in go.components) if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
				}
				return null;
			}
		}

		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 s = WorldToScreenPoint(p);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
	}
}

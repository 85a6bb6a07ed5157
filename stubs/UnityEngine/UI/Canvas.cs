// Stand-in for Unity's Canvas, CanvasGroup, CanvasScaler and RectTransformUtility: values kept, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		float alphaValue = 1f;
		public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
	}

	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

	public static class RectTransformUtility
	{
		/// <summary>The point on the rectangle's plane under a screen point: screen pixels are world units without a camera.</summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			float z = rect.position.z;
			worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			worldPoint.z = z;
			return true;
		}
		internal static bool Contains(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
			Vector3 local = rect.InverseTransformPoint(world);
			return rect.rect.Contains(new Vector2(local.x, local.y));
		}
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}
}

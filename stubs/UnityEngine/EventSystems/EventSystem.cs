// Stand-in for Unity's EventSystems: the event system with its input module, pointer data, raycasts over the live
// UI graphics (and the 2-D colliders, with a Physics2DRaycaster), and the pointer handler interfaces that the game's scripts implement.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public abstract class BaseInputModule : UIBehaviour { }

	/// <summary>On a camera: the event system's raycasts also meet the 2-D colliders (every layer) under the point,
	/// the nearest plane first, after the UI.</summary>
	public class Physics2DRaycaster : UIBehaviour { }
	public class StandaloneInputModule : BaseInputModule { }

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		BaseInputModule module;

		/// <summary>The first enabled event system.</summary>
		public static EventSystem current { get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; } }
		/// <summary>The module that runs input: the first one enabled on this object; it stays current when it is disabled.</summary>
		public BaseInputModule currentInputModule
		{
			get
			{
				if (module == null) foreach (BaseInputModule m in GetComponents<BaseInputModule>()) if (m.enabled) { module = m; break; }
				return module;
			}
		}
		public GameObject currentSelectedGameObject { get; private set; }

		void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
		void OnDisable() { systems.Remove(this); }

		/// <summary>Every raycast target graphic under the pointer, the topmost first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<(Graphic g, int order, int index)> hits = new List<(Graphic, int, int)>();
			int index = 0;
			foreach (GameObject go in GameObject.Live.ToArray())
				if (go.transform.parent == null) Collect(go.transform, eventData.position, hits, ref index);
			hits.Sort((a, b) => a.order != b.order ? b.order.CompareTo(a.order) : b.index.CompareTo(a.index));
			foreach ((Graphic g, int, int) hit in hits) raycastResults.Add(new RaycastResult { gameObject = hit.g.gameObject });
			foreach (Physics2DRaycaster raycaster in FindObjectsOfType<Physics2DRaycaster>())
			{
				Camera cam = raycaster.GetComponent<Camera>();
				if (!raycaster.enabled || cam == null) continue;
				foreach (Collider2D c in Physics2D.AllAt(cam.ScreenToWorldPoint(eventData.position))) raycastResults.Add(new RaycastResult { gameObject = c.gameObject });
			}
		}

		/// <summary>The camera through which a raycast sees the canvas's graphics: none for an overlay (screen pixels are
		/// its units), else its world camera; a world-space canvas without one is seen by the main camera, as Unity's
		/// raycaster takes it.</summary>
		public static Camera EventCamera(Canvas canvas)
		{
			if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay) return null;
			return canvas.worldCamera != null || canvas.renderMode != RenderMode.WorldSpace ? canvas.worldCamera : Camera.main;
		}

		static void Collect(Transform t, Vector2 point, List<(Graphic, int, int)> hits, ref int index)
		{
			if (!t.gameObject.activeInHierarchy) return;
			foreach (Graphic g in t.GetComponents<Graphic>())
			{
				index++;
				if (!g.enabled || !g.raycastTarget || !(t is RectTransform rt)) continue;
				Canvas canvas = t.GetComponentInParent<Canvas>();
				Camera cam = EventCamera(canvas);
				if (!RectTransformUtility.Contains(rt, point, cam)) continue;
				bool valid = true;
				foreach (ICanvasRaycastFilter f in t.GetComponents<ICanvasRaycastFilter>()) if (!(f is Behaviour b) || b.enabled) valid &= f.IsRaycastLocationValid(point, cam);
				if (valid) hits.Add((g, canvas == null ? 0 : canvas.sortingOrder, index));
			}
			foreach (Transform child in t.children.ToArray()) Collect(child, point, hits, ref index);
		}
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

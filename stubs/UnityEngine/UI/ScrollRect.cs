// Stand-in for Unity's ScrollRect: it holds its scroll positions and axes; a drag gives it a velocity that slows
// down over the frames as Unity's inertia does. Nothing is drawn and the content is not moved.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public bool horizontal = true, vertical = true;
		const float DecelerationRate = 0.135f;
		bool dragging;

		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
		public Vector2 velocity { get; set; }
		public void StopMovement() { velocity = Vector2.zero; }

		public virtual void OnBeginDrag(PointerEventData eventData) { dragging = true; StopMovement(); }
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!dragging) return;
			Vector2 d = eventData.delta;
			velocity = new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f) / Mathf.Max(Time.unscaledDeltaTime, 1e-4f);
		}
		public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

		void LateUpdate()
		{
			if (dragging || velocity == Vector2.zero) return;
			velocity *= Mathf.Pow(DecelerationRate, Time.unscaledDeltaTime);
			if (velocity.magnitude < 1f) velocity = Vector2.zero;
		}
	}
}

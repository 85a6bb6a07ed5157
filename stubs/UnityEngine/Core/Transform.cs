// Stand-in for Unity's Transform and RectTransform: the hierarchy, paths, sibling order, local and world position
// and scale. Rotation is kept as a value and does not turn positions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		/// <summary>
		/// Nothing in this stub ever sets this to true, unlike Unity, which sets it whenever
		/// position, rotation or scale change.
		/// </summary>
		public bool hasChanged { get; set; }

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.position + Vector3.Scale(parentValue.lossyScale, localPosition); }
			set { localPosition = parentValue == null ? value : Divide(value - parentValue.position, parentValue.lossyScale); }
		}
		public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			Vector3 world = position;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null)
			{
				p.children.Add(this);
				gameObject.keptOnLoad = false;
			}
			if (worldPositionStays)
			{
				position = world;
				localScale = p == null ? worldScale : Divide(worldScale, p.lossyScale);
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive) Lifecycle.ActiveChanged(gameObject, isActive);
		}

		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
		public Transform GetChild(int index) { return children[index]; }
		public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentValue == null) return;
			List<Transform> list = parentValue.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentValue) if (t == p) return true; return false; }

		/// <summary>A descendant by name or path ("A/B").</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		[Obsolete] public Transform FindChild(string path) { return Find(path); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.Self ? rotation * translation : translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		/// <summary>
		/// The Space argument is ignored, so the turn is always applied in local space, unlike
		/// Unity, which turns about world axes for Space.World.
		/// </summary>
		public void Rotate(Vector3 eulers, Space relativeTo) { Rotate(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		/// <summary>
		/// The point is ignored, so only the rotation changes and the position stays put, unlike
		/// Unity, which also moves the position around the point.
		/// </summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle) { Rotate(axis, angle); }
		/// <summary>
		/// Both LookAt overloads do nothing in this stub, unlike Unity, which turns the forward
		/// axis toward the target.
		/// </summary>
		public void LookAt(Transform target) { }
		public void LookAt(Vector3 worldPosition) { }
		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Divide(p - position, lossyScale); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return Vector3.Scale(lossyScale, v); }
		public Vector3 InverseTransformVector(Vector3 v) { return Divide(v, lossyScale); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 offsetMin { get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); } set { Vector2 max = offsetMax; sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(sizeDelta, pivot); } }
		public Vector2 offsetMax { get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); } set { Vector2 min = offsetMin; sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(sizeDelta, pivot); } }
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float size) { sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size); }
		/// <summary>
		/// The inset and edge are ignored and only the size is set, unlike Unity, which also moves
		/// the anchors and position to that parent edge.
		/// </summary>
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) { SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size); }
		public void ForceUpdateRectTransforms() { }
		/// <summary>
		/// Corners are the local rect offset by world position, with no scale or rotation applied,
		/// unlike Unity, which uses the full world transform.
		/// </summary>
		public void GetWorldCorners(Vector3[] corners) { GetCorners(corners, position); }
		public void GetLocalCorners(Vector3[] corners) { GetCorners(corners, Vector3.zero); }
		void GetCorners(Vector3[] corners, Vector3 origin)
		{
			Rect r = rect;
			corners[0] = origin + new Vector3(r.xMin, r.yMin);
			corners[1] = origin + new Vector3(r.xMin, r.yMax);
			corners[2] = origin + new Vector3(r.xMax, r.yMax);
			corners[3] = origin + new Vector3(r.xMax, r.yMin);
		}
	}
}

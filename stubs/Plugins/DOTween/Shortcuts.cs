// Stand-in for DOTween's shortcut extensions: the Transform, RectTransform and camera tweens that the game starts.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
		static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }
		static Tweener Float(Transform target, Func<float> get, Action<float> set, float end, float duration, bool snapping = false)
		{
			return Tweener.Make(target, get, set, end, duration, (a, b, e) => Snap(a + (b - a) * e, snapping));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Tweener.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, e) => Snap(Vector3.LerpUnclamped(a, b, e), snapping));
		}
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, snapping);
		}
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, snapping);
		}
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
		}
		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return Float(target, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration);
		}
		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return Float(target, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration);
		}
		public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return Tweener.Make(target, () => target.rotation, q => target.rotation = q, endValue, duration, Quaternion.Slerp);
		}
		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, snapping);
		}

		/// <summary>Moves the world position to the end while it makes numJumps arcs of jumpPower height (below when negative).</summary>
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			numJumps = Math.Max(1, numJumps);
			// DOTween's own DOJump returns a Sequence; this stub gives one Tweener whose
			// interpolation adds the arcs.
			return Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, (a, b, e) =>
			{
				float phase = e * numJumps % 1f;
				if (e >= 1f) phase = 0f;
				return Snap(Vector3.LerpUnclamped(a, b, e) + Vector3.up * (4f * jumpPower * phase * (1f - phase)), snapping);
			});
		}

		/// <summary>Swings the local scale about its start by punch (vibrato swings, dying out) and ends where it began.</summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return Tweener.Make(target, () => target.localScale, v => target.localScale = v, punch, duration, (start, p, e) =>
			{
				float swing = (float)Math.Sin(e * Math.PI * Math.Max(1, vibrato));
				return start + p * ((swing < 0 ? swing * elasticity : swing) * (1f - e));
			});
		}

		/// <summary>Shakes the local position (x and y) of the component's transform, as for a camera, and ends where it began.</summary>
		public static Tweener DOShakePosition(this Component target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f)
		{
			Transform tr = target.transform;
			Vector3 start = Vector3.zero;
			Vector3[] points = null;
			// DOTween itself offers this shake for Camera and Transform, each with a fadeOut
			// option. This stub takes any component and always fades the shake out.
			return new Tweener(target, duration, () =>
			{
				start = tr.localPosition;
				int n = Math.Max(2, (int)(vibrato * duration));
				points = new Vector3[n + 1];
				float angle = UnityEngine.Random.Range(0f, 360f);
				for (int i = 1; i < n; i++)
				{
					angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
					float r = strength * (1f - (float)i / n);
					points[i] = new Vector3(r * Mathf.Cos(angle * Mathf.Deg2Rad), r * Mathf.Sin(angle * Mathf.Deg2Rad), 0f);
				}
			}, e =>
			{
				float f = e * (points.Length - 1);
				int i = Math.Min((int)f, points.Length - 2);
				tr.localPosition = start + Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
			});
		}
	}
}

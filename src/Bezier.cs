/*
 * Moves a transform along a cubic Bézier arc from its current local position to a given end point
 * over a fixed duration, using a DOTween tween. The constructor fixes all four control points
 * once, Start drives a parameter from 0 to 1 linearly into the curve formula, and Pause stops or
 * resumes that tween. The three events are static, so handlers receive start, progress and
 * completion from every instance.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class Bezier
 {
    private Transform targetTransform;
    private Vector3 p0 = Vector3.zero;
    private Vector3 p1 = Vector3.zero;
    private Vector3 p2 = Vector3.zero;
    private Vector3 p3 = Vector3.zero;
    private float time;
    public Bezier(Transform objectTransform, Vector2 endPosition, float height, float time, WizardController.Team team)
    {
        targetTransform = objectTransform;
        p0 = targetTransform.localPosition;
        p3 = endPosition;

        // The cross product gives a unit vector perpendicular to the chord in the XY plane, and
        // the team picks its side: for p0 (0,0,0) to p3 (4,0,0), back gives (0,1,0) and forward
        // gives (0,-1,0).
        var normalVec = Vector3.Normalize(Vector3.Cross(p3 - p0, team == WizardController.Team.Left? Vector3.back :  Vector3.forward));
        // The arc height is a quarter of the chord length: distance 4 gives 1, so p1 is (1.32,1,0)
        // and p2 is (2.64,1,0).
        height = Vector3.Distance(p0, p3) * 0.25f;
        p1 = p0 * 0.66f + p3 * 0.33f + normalVec * height;
        p2 = p0 * 0.33f + p3 * 0.66f + normalVec * height;


        this.time = time;
    }
    AnimationCurve jumpCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(0.5f, 0.5f), new Keyframe(1, 1, 1, 0));
    private Tween myTween;
    public static event Action OnStart;
    public static event Action<float> OnUpdate;
    public static event Action OnComplete;
    /// <summary>
    /// Each call builds a new tween and replaces myTween, so Pause only affects the latest one.
    /// </summary>
    public Tween Start()
    {
        myTween = DOTween.To(() => 0f, t =>
        {
            targetTransform.localPosition = GetBezierPointAtTime(t);
        }, 1f, time).SetEase(Ease.Linear);

        myTween.OnStart(() => OnStart?.Invoke());
        myTween.OnUpdate(() => OnUpdate?.Invoke(myTween.ElapsedPercentage()));
        myTween.OnComplete(() => OnComplete?.Invoke());

        return myTween;
    }

    public void Pause(bool isPause)
    {
        if (myTween != null)
        {
            if (isPause)
            {
                myTween.Pause();
            }
            else
            {
                myTween.Play();
            }
        }
    }

    /// <summary>
    /// Bernstein form of the cubic curve: t=0 returns p0 and t=1 returns p3.
    /// </summary>
    private Vector3 GetBezierPointAtTime(float t)
    {
        float u = 1 - t; // (1 - t)
        float uu = u * u; // (1 - t)^2
        float uuu = uu * u; // (1 - t)^3
        float tt = t * t; // t^2
        float ttt = tt * t; // t^3

        var x = uuu * p0.x + 3 * uu * t * p1.x + 3 * u * tt * p2.x + ttt * p3.x;
        var y = uuu * p0.y + 3 * uu * t * p1.y + 3 * u * tt * p2.y + ttt * p3.y;
        var z = uuu * p0.z + 3 * uu * t * p1.z + 3 * u * tt * p2.z + ttt * p3.z;

        return new Vector3(x, y, z);
    }
}

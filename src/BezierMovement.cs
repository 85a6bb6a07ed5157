/*
 * Moves a transform through points sampled from a cubic Bézier arc toward a destination.
 * MoveObjectInProjectileMotion must run first: it builds the control points, samples them into
 * dots, snaps the transform to the start and resets the progress flags. Stepping comes either from
 * Update each frame or from the UpdateWithFrameRate coroutine at a set interval. Each step walks
 * toward the current dot, advances through the list, fires halfDoneCallBack once, and calls the
 * end callback on arrival, which sets isTargetReached and stops both loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BezierMovement
{
    private Transform targetTransform;
    /// <summary>
    /// Checked by both stepping loops; true stops all further movement.
    /// </summary>
    public bool isTargetReached;
    /// <summary>
    /// Number of intervals DrawBezierCurve samples the curve into.
    /// </summary>
    public int steps = 10;
    private float moveSpeed = 4f;
    private float jumpHeight = 3f;
    private float totalTimeTaken=0;
    private int dotCount;
    private List<Vector3> dots=new List<Vector3>();
    private Vector3 currentDotPosition=Vector3.zero;
    /// <summary>
    /// Only the coroutine checks this flag; Update ignores it.
    /// </summary>
    public bool isRunning = true;
    private MovementEndCallBack endCallBack;
    /// <summary>
    /// Public and optional; it fires once per move.
    /// </summary>
    public HalfMovementDoneCallBack halfDoneCallBack;
    public Vector3 startRotation;
    public Vector3 endRotation;
    private bool isRotationEnabled;
    private Quaternion _lookRotation;
    private Vector3 _direction;
    private Vector2 controlPoint1, controlPoint2, controlPoint3, controlPoint4;
    private Vector2 destPosition;
    /// <summary>
    /// Time accumulated over steps; it is reset only on arrival.
    /// </summary>
    private float deltaTime;
    private float stepTime;
    private bool isHalfDoneCalled;
    public void Update()
    {
        if (!isTargetReached)
        {
            stepTime = Time.deltaTime;
            MoveObjectAlongTheCurve();
        }
    }
    /// <summary>
    /// frameRate is the wait between steps in seconds. stepTime is the measured time since the
    /// previous step, so speed stays the same for any interval. The first step has a stepTime near
    /// 0.
    /// </summary>
    public IEnumerator UpdateWithFrameRate(float frameRate)
    {
        float lastStepTime = Time.time;
        while (!isTargetReached && isRunning)
        {
            stepTime = Time.time - lastStepTime;
            lastStepTime = Time.time;
            MoveObjectAlongTheCurve();
            yield return new WaitForSeconds(frameRate);
        }
    }
    public void MoveObjectInProjectileMotion(Transform objectTransform, string animationName, Vector2 targetVector, MovementEndCallBack callBack, float speed = 9, float height = 3, bool enableRotation = false)
    {
        targetTransform = objectTransform;
        var scaleVector = targetTransform.localScale;
        // A negative x scale swaps the start and end rotations.
        if (scaleVector.x < 0)
        {
            var temp = startRotation;
            startRotation = endRotation;
            endRotation = temp;
        }
        destPosition = targetVector;
        isRotationEnabled = enableRotation;
        jumpHeight = height;
        CreateControllPoints();
        DrawBezierCurve();
        endCallBack = callBack;
        moveSpeed = speed;
        targetTransform.transform.position = controlPoint1;
        dotCount = 0;
        currentDotPosition = dots[dotCount];
        isTargetReached = false;
        isHalfDoneCalled = false;
        // Horizontal distance divided by speed: x from 0 to 9 at speed 9 gives 1 s, so the
        // half-done callback fires once deltaTime passes about 0.253 s.
        totalTimeTaken=Mathf.Abs(destPosition.x - objectTransform.position.x) / moveSpeed;
        if (isRotationEnabled)
        {
            var temp = targetTransform.eulerAngles;
            var angle = Angle(targetTransform.position, destPosition);
            // With a positive x scale, 180 is added to face the other way.
            temp.z = Mathf.Sign(targetTransform.localScale.x) == 1 ? angle + 180 : angle;
            targetTransform.eulerAngles = temp;
        }
    }
    public float Angle(Vector3 fromVector, Vector3 toVector)
    {
        // Converts radians to degrees. The angle points from toVector back to fromVector: (0,0)
        // toward (1,1) gives -135.
        return Mathf.Atan2(fromVector.y - toVector.y, fromVector.x - toVector.x) * 57.29578f;
    }
    private void CreateControllPoints()
    {
        // The inner points sit a quarter and three quarters along the chord, raised by jumpHeight:
        // start (0,0), dest (8,0) and height 3 give (2,3) and (6,3).
        Vector2 startPosition = targetTransform.localPosition;
        Vector2 midPoint = (startPosition + destPosition) * 0.5f;
        controlPoint1 = startPosition;
        controlPoint4 = destPosition;
        controlPoint2 = (controlPoint1+ midPoint) * 0.5f;
        controlPoint3 = (midPoint + controlPoint4) * 0.5f;
        controlPoint2 = new Vector2(controlPoint2.x, controlPoint2.y + jumpHeight);
        controlPoint3 = new Vector2(controlPoint3.x, controlPoint3.y + jumpHeight);
    }
    private void MoveObjectAlongTheCurve()
    {
        if (targetTransform != null)
        {
            // MoveTowards never overshoots, so the exact equality below is reached when the dot
            // is.
            targetTransform.transform.position = Vector3.MoveTowards(targetTransform.transform.position, currentDotPosition, moveSpeed * stepTime);
            if (targetTransform.transform.position == currentDotPosition && dotCount < dots.Count)
            {
                // Post-increment: dotCount always indexes the next unused dot.
                currentDotPosition = dots[dotCount++];
            }
            else if(targetTransform.transform.position == dots[dots.Count - 1])
            {
                // After the last dot, aim directly at the destination.
                currentDotPosition = destPosition;
            }
            deltaTime += stepTime;
            // Fires once, when elapsed time first comes within 0.08 s of a third of
            // totalTimeTaken.
            if (!isHalfDoneCalled && (totalTimeTaken / 3) - deltaTime < 0.08f && halfDoneCallBack != null)
            {
               isHalfDoneCalled = true;
               halfDoneCallBack();
            }
            // The arrival test uses 2D distance, so z is ignored.
            if (Vector2.Distance(targetTransform.transform.position, destPosition) < 0.1f)
            {
                deltaTime = 0;
                isTargetReached = true;
                if (endCallBack != null)
                {
                    endCallBack();
                }
            } 
        }
    }
    private void DrawBezierCurve()
    {
        // Step in t; with steps at 10, samples are taken at 0, 0.1, 0.2 and so on.
        float t = 1 / (float)steps;
        var count = 1;
        dots.Clear();
        Vector3 newPostion;
        for (var iteration = 0f; iteration <= 1f; iteration += t)
        {
            // Casting Vector2 to Vector3 gives z 0, so every dot lies in the XY plane.
            newPostion = BeizerCurvePoint((Vector3)controlPoint1, (Vector3)controlPoint2, (Vector3)controlPoint3, (Vector3)destPosition, iteration);
            dots.Add(newPostion);
            count++;
        }
    }
    private Vector3 BeizerCurvePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p4, float t)
    {
        float x = Mathf.Pow((1 - t), 3) * p0.x + 3 * Mathf.Pow((1 - t), 2) * t * p1.x + 3 * (1 - t) * Mathf.Pow(t, 2) * p2.x + Mathf.Pow(t, 3) * p4.x;
        float y = Mathf.Pow((1 - t), 3) * p0.y + 3 * Mathf.Pow((1 - t), 2) * t * p1.y + 3 * (1 - t) * Mathf.Pow(t, 2) * p2.y + Mathf.Pow(t, 3) * p4.y;
        float z = Mathf.Pow((1 - t), 3) * p0.z + 3 * Mathf.Pow((1 - t), 2) * t * p1.z + 3 * (1 - t) * Mathf.Pow(t, 2) * p2.z + Mathf.Pow(t, 3) * p4.z;
        return new Vector3(x, y, z);
    }
}

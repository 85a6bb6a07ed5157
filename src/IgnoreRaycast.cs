/*
 * Rejects every raycast point, so pointer events pass through this element.
 */
using UnityEngine;

public class IgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return false;
    }

}

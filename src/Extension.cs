using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class CanvasExtensions
{
    /// <summary>
    /// Transforms a point from 3D space to Canvas space.
    /// This method is particularly useful for displaying a 2D UI
    /// element at the location of a 3D object.
    /// </summary>
    /// <param name="canvas">The Canvas on which the 2D object shows.</param>
    /// <param name="worldPosition">The location of the 3D object.</param>
    /// <param name="camera">The 3D camera used to view the object.
    /// Specify <c>null</c> (default)
    /// if you are using a Screen Space Canvas.</param>
    public static Vector2 WorldToCanvas(this Canvas canvas,
          Vector3 worldPosition,
          Camera camera = null)
    {
        // A null camera falls back to Camera.main, which suits a Screen Space canvas.
        if (camera == null)
        {
            camera = Camera.main;
        }

        var viewportPosition = camera.WorldToViewportPoint(worldPosition);
        var canvasRect = canvas.GetComponent<RectTransform>();

        // Shifts from a viewport origin at the bottom left to the canvas centre; on an 800 wide
        // canvas, viewport x 0.75 gives 600 minus 400, which is 200.
        return new Vector2(
            ((viewportPosition.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f)),
            ((viewportPosition.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f)));
    }
}


public static class ExtensionMethods
{
    /// <summary>
    /// Only alpha changes, and the RGB values are kept.
    /// </summary>
    public static void Alpha(this SpriteRenderer rendrer, float alpha)
    {
        rendrer.color = new Color(rendrer.color.r, rendrer.color.g, rendrer.color.b, alpha);
    }
    
    public static void ChangeSortingLayerRecursivly(this GameObject obj, string layerName)
    {
        // GetComponentsInChildren also returns the object's own renderer, so the following check
        // sets it a second time.
        var renderers = obj.transform.GetComponentsInChildren<Renderer>();

        foreach (var r in renderers)
        {
            r.sortingLayerName = layerName;
        }

        if (obj.GetComponent<Renderer>() != null)
        {
            obj.GetComponent<Renderer>().sortingLayerName = layerName;
        }
    }
}

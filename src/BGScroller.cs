/*
 * Slides the object left at scrollSpeed and jumps back to its start after every tileSizeZ units,
 * looping the background.
 */
using UnityEngine;
public class BGScroller : MonoBehaviour
{
    public float scrollSpeed;
    public float tileSizeZ;

    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position;
    }

    void Update()
    {
        // Mathf.Repeat keeps the offset between 0 and tileSizeZ: with speed 2 and size 10, the
        // offset is 6 at 8 seconds.
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
        transform.position = startPosition + Vector3.left * newPosition;
    }

}

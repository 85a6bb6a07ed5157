/*
 * Destroys its own GameObject destructionTime seconds (default 5) after Start.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    public float destructionTime = 5f;

    void Start()
    {
        Object.Destroy(gameObject, destructionTime);
    }
}

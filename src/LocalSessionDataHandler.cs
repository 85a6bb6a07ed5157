using UnityEngine;

/// <summary>
/// Empty session handler; Start and Update do nothing.
/// </summary>
public class LocalSessionDataHandler : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

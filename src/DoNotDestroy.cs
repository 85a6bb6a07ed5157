using UnityEngine;

/// <summary>
/// Keeps this object alive across scene loads, so it persists for the whole session.
/// </summary>
public class DoNotDestroy : MonoBehaviour {
    // Use this for initialization
    void Awake () {
        DontDestroyOnLoad (gameObject);
    }
}

/*
 * Plays the "SpinClose" state on this object's Animator on request.
 */
using UnityEngine;

public class WheelCloseAnimation : MonoBehaviour {

	public void ShowCloseAnimation()
    {
        transform.GetComponent<Animator>().Play("SpinClose");
    }


}

/*
 * Acts as the pointer on a spin wheel. It reports each collision or trigger with an object named
 * Sector-Trigger(Clone) to the SpinWheel four parents up. It plays PlayFront when passing a Circle
 * object.
 */
using UnityEngine;
using DG.Tweening;

public class PointerCollision : MonoBehaviour
{
	private Animator animator;
	private SpinWheel spinWheel;
	float prevZ;

	void Awake ()
	{
		spinWheel = transform.parent.parent.parent.parent.GetComponent<SpinWheel> ();
		animator = this.GetComponent<Animator> ();
	}

	void OnCollisionEnter2D (Collision2D coll)
	{
		if (coll.gameObject.name.CompareTo ("Sector-Trigger(Clone)") == 0 && spinWheel != null) {
			spinWheel.PointerCallBack (coll.gameObject);
		}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		string name = other.gameObject.name;
		if (name.Contains ("Circle")) {
			if (animator != null) {
				float zChange;

				Vector3 roate = spinWheel.sectorParent.eulerAngles;
				zChange = roate.z - prevZ;

				// The animation replays only after the wheel turns more than 5 degrees since the
				// last play. For example, prevZ = 10: z = 13 is skipped, and z = 16 plays and sets
				// prevZ to 16.
				if ((Mathf.Abs (zChange) > 5)) {
					prevZ = spinWheel.sectorParent.eulerAngles.z;
					animator.SetTrigger ("PlayFront");
				}

			}
		}



		if (other.gameObject.name.CompareTo ("Sector-Trigger(Clone)") == 0 && spinWheel != null) {
			spinWheel.PointerCallBack (other.gameObject);
		}
	}
}

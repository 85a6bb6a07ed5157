/*
 * Whenever the camera moves along x, each entry in backgroundTransforms is shifted the opposite
 * way, scaled by the parallaxSpeeds entry at the same index. parallaxSpeeds must therefore be at
 * least as long as backgroundTransforms.
 */
using UnityEngine;

public class ParallaxManager : MonoBehaviour {

	public Transform[] backgroundTransforms;
	public float[] parallaxSpeeds;

	public Transform cameraTransform;
	private Vector3 previousCamPos;
	private float offset;
	private float backgroundTargetPosX;
	private Vector3 backgroundTargetPos;

	void Awake () {
		if (cameraTransform == null) {
			cameraTransform = Camera.main.transform;
		}
	}

	void Start () {
		previousCamPos = cameraTransform.position;
	}

	void Update () {
		if (previousCamPos.x - cameraTransform.position.x != 0) {
			for (int i = 0; i < backgroundTransforms.Length; i++) {
				//distance to move
				offset = ((cameraTransform.position.x - previousCamPos.x) * parallaxSpeeds[i]) * -1f;
				//adding vector to background pos
				backgroundTargetPosX = backgroundTransforms[i].position.x + offset;
				backgroundTargetPos = new Vector3 (backgroundTargetPosX, backgroundTransforms[i].position.y, backgroundTransforms[i].position.z);
				//pass it to background trasform pos
				backgroundTransforms[i].position = backgroundTargetPos;
			}
			// The camera position is saved only after a move, so each frame's delta is measured
			// from the last position that was handled.
			previousCamPos = cameraTransform.position;
		}

	}

}

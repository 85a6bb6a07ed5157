/*
 * Applies one alpha value to the Spine skeleton of a SkeletonAnimator on this object and to every
 * SpriteRenderer on it and its children. Awake caches the targets, Start applies the serialized
 * value, and each set of Alpha applies the new value again.
 */
using UnityEngine;
using Spine;

public class SpineFader : MonoBehaviour {

	Skeleton wizardSkeleton;
    SpriteRenderer[] renderers;

	[Range(0,1)]
	[SerializeField]
	float alpha = 1;

	public float Alpha
    {
		get
        {
			return alpha;
		}
        set
        {
			alpha = value;
			// Applies the value at once; the Range attribute limits only inspector input, not
			// values set through this setter.
			UpdateAlpha ();
		}
	}

	void Awake()
    {
        var spineMeshAnimator = GetComponent<Spine.Unity.SkeletonAnimator>();
        if (spineMeshAnimator != null)
        {
            wizardSkeleton = spineMeshAnimator.Skeleton;
        }
        // GetComponentsInChildren also returns a renderer on this GameObject itself.
        renderers = GetComponentsInChildren<SpriteRenderer>();
    }

 void Start(){
        UpdateAlpha ();
	}

	void UpdateAlpha(){
		if (wizardSkeleton != null) {
			wizardSkeleton.a = alpha;
		}
		if (renderers != null) {
			foreach (var r in renderers) {
				// Skips renderers destroyed since Awake, because destroyed Unity objects compare
				// equal to null.
				if (r != null) {
					r.Alpha (alpha);
				}
            
            }
		}

	}
}

/*
 * Turns pointer drags into spins of the prize wheel. OnBeginDrag stores the offset between the
 * pointer's angle around the wheel and the wheel's z rotation. OnDrag rotates the wheel to follow
 * the pointer, recording the last angle change and its time. OnEndDrag turns these into a speed
 * and, for a fast clockwise flick, starts an iTween rotation to -itemAngle over 3 seconds. That
 * tween calls UpdateSpinItems every frame and EndSpin at the end. Drags are ignored while spinning
 * or once SpinCount reaches MaxSpinCount.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WheelBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public SpinWheel wheel;
    public Transform knobTrans;

	private RectTransform rectTransform;
	private float draggingTime;
	private float angleDiff;
	private float startAngle;
    public float variance = 10;
    private float speed;

	// Use this for initialization
	void Start () {
		// The root RectTransform is the plane for screen-to-world conversion, and its
		// localRotation is passed to the sectors.
		rectTransform = transform.root.GetComponent<RectTransform>();
	}
	
    void UpdateSpinItems()
    {
        for(int i=0;i<transform.childCount;i++)
        {
            GameObject go = transform.GetChild(i).gameObject;
            if(go.GetComponent<WheelSector>() != null)
            {
                // This passes the z component of the root's localRotation quaternion, not an angle
                // in degrees.
                go.GetComponent<WheelSector>().SetAngle(rectTransform.localRotation.z);

            }
        }
    }

    void EndSpin()
    {
        // Resets the knob before handing control back to the wheel.
        knobTrans.eulerAngles = Vector3.zero;
        wheel.EndSpin();
    }

    public void DoSpinClockWise(float angle,float time)
    {


        ATSoundManager.Instance.PlaySound(wheel.audioSource, wheel.ac_WheelRotate, false, 0);
        PlaySoundManager.Instance.bgAudioSource.Stop();
        ATSoundManager.Instance.PlaySound(wheel.audioSource, wheel.bgMusic, true, 0);

        // Marks the wheel as spinning, which makes OnDrag and OnEndDrag bail out, and hides the
        // ad-reward and close controls during the spin.
        wheel.isSpinning = true;
        wheel.spinAdRewards.SetActive(false);
        wheel.closeButton.gameObject.SetActive(false);

        if (UIManager.Instance.HudControllerInstance != null)
        {
            UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
        }


        // iTween invokes "EndSpin" and "UpdateSpinItems" by name on this GameObject, so renaming
        // those methods silently breaks the callbacks.
        iTween.RotateTo(this.gameObject, iTween.Hash("z", -angle, "time", time, "easetype", iTween.EaseType.easeOutSine,"oncomplete","EndSpin","onupdate","UpdateSpinItems"));
    }
    public void OnBeginDrag(PointerEventData eventData)
    {




        // The first drag removes the tutorial hand and marks that tutorial step done.
        if (GameObject.FindWithTag("TutorialHand") != null)
        {
            Destroy(GameObject.FindWithTag("TutorialHand"));
            TutorialController.Instance.SetTutorialStepCompleted(null);
        }

        Vector3 pivot = Vector3.zero;

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform,eventData.position,eventData.pressEventCamera, out pivot);
        // This is the direction in degrees from the pointer to the wheel centre, in the range -180
        // to 180.
        float angle = Mathf.Atan2(transform.position.y-pivot.y,transform.position.x-pivot.x)* 180 / Mathf.PI;
        angle -= (angle < 0) ? 360 : 0;
        // The stored offset keeps the grabbed point under the finger: OnDrag sets rotation to
        // pointer angle minus startAngle.
        startAngle = angle - transform.eulerAngles.z;
    }

	public void OnDrag(PointerEventData eventData)
	{            

        if (wheel.isSpinning || wheel. SpinCount >= wheel.MaxSpinCount) {
            return;
        }
        Vector3 pivot = Vector3.zero;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform,eventData.position,eventData.pressEventCamera,out pivot);
		float angle = 0;
        angle = Mathf.Atan2(transform.position.y-pivot.y,transform.position.x-pivot.x)* 180 / Mathf.PI;
		// Here the angle is moved into 0 to 360.
		angle += (angle < 0) ? 360 : 0;
		float previousAngle = transform.eulerAngles.z; 
		this.transform.eulerAngles = new Vector3(0,0,angle -startAngle );


        float z = transform.eulerAngles.z;
        // Only the change from the last drag event is kept, not the total drag.
        angleDiff = z - previousAngle;

		draggingTime = Time.time;
        
	}

	public void OnEndDrag(PointerEventData eventData)
	{
        if (wheel.isSpinning || wheel.SpinCount >= wheel.MaxSpinCount) {
            return;
        }

        float time = Time.time;
        float timeSpent = time - draggingTime;
        //CLockwise
        speed = Mathf.Sign(angleDiff) * angleDiff / timeSpent;

        // Only a negative step, meaning decreasing z or clockwise, above 90 degrees per second
        // triggers a spin.
        if (speed > 90.0f && angleDiff < 0) {            
            this.DoSpinClockWise(wheel.itemAngle, 3f);
        }
    }
}

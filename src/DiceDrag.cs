/*
 * Lets the player drag a copy of the dice onto a tagged drop target. OnBeginDrag clones the
 * animator's object, hides the original image and glow, plays the pick sound and disables the
 * rewards panel. OnDrag moves the clone to the pointer and fades in the panel's drag hint as the
 * pointer moves left. OnEndDrag raycasts under the pointer: a hit with the matching tag passes the
 * clone to OnDiceDetected subscribers, who then own it. Otherwise the clone is destroyed, the
 * original is shown again and the tutorial hand may return.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This class is used for Dice Drag Functionality.
/// </summary>
public class DiceDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Image dice;
	public Image Glow;
	public DiceRewardsPanel rewardsPanel;
	public string tagName;
	/// <summary>
	/// The root object's RectTransform, set in Start. OnDrag uses it as the plane for turning
	/// screen points into world points.
	/// </summary>
	private RectTransform rectTransform;
	/// <summary>
	/// The clone while a drag is in progress. Null means no drag, and it also keeps OnBeginDrag
	/// from making a second clone.
	/// </summary>
	private GameObject dragableObject;

	[SerializeField] public AudioSource audioSource;
	[SerializeField] public AudioClip ac_DicePick;
	[SerializeField] public AudioClip ac_DiceDrop;
	[SerializeField] public AudioClip ac_BgSound;

	public Animator diceAnimator;

	/// <summary>
	/// Gates all three drag handlers. While false, each handler returns at once.
	/// </summary>
	public bool isDraggingEnabled = true;

	/// <summary>
	/// Receives the dragged clone when it is dropped on the tagged target. After the call this
	/// script no longer references or destroys the clone.
	/// </summary>
	public event Action<GameObject> OnDiceDetected;

	// Use this for initialization
	void Start ()
	{
		this.rectTransform = this.transform.root.GetComponent<RectTransform> ();
	}

	private void OnDestroy ()
	{
		if (this.dragableObject != null) {
			Destroy (this.dragableObject);
			this.dragableObject = null;
		}
	}

	/// <summary>
	/// This functoin is called when Drag Begins.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnBeginDrag (PointerEventData eventData)
	{
		if (!this.isDraggingEnabled) {
			return;
		}

		if (dragableObject == null) {
			this.dragableObject = Instantiate (diceAnimator.gameObject);

			// Hides the original by setting its alpha to zero. It is restored only on the path
			// where the clone is not handed off.
			this.dice.color = new Color (1, 1, 1, 0);
			this.Glow.enabled = false;
			// Attaches the clone three levels up with worldPositionStays false, so its local
			// values are kept rather than its world position.
			this.dragableObject.transform.SetParent (this.transform.parent.parent.parent, false);
			this.dragableObject.transform.localScale = new Vector3 (1.1f, 1.1f, 1);
			this.dragableObject.GetComponent<Animator> ().SetTrigger ("Rotate");

			ATSoundManager.Instance.PlaySound (audioSource, ac_DicePick);
			rewardsPanel.DisableRewardPanel ();
            TutorialController.Instance.RemoveUIHand();
        }
	}

	/// <summary>
	/// This function is called when Dragging
	/// </summary>
	/// <param name="data">Data.</param>
	public void OnDrag (PointerEventData data)
	{
		if (!this.isDraggingEnabled) {
			return;
		}

		if (dragableObject != null) {
			Vector3 wp = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle (rectTransform, data.position, data.pressEventCamera, out wp);
			this.dragableObject.transform.position = wp;

			// Fades the hint in as the pointer moves left. At wp.x = -5 the alpha is 0.5, and at
			// -10 it reaches 1.
			if (wp.x < -1) {
				this.rewardsPanel.dragInfoText.color = new Color (1, 1, 1, -wp.x / 10);
			}
		}
	}

	/// <summary>
	/// This function is called once drag operation is ended.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnEndDrag (PointerEventData eventData)
	{
		if (!this.isDraggingEnabled) {
			return;
		}

		if (dragableObject != null) {
			List<RaycastResult> results = new List<RaycastResult> ();
			UnityEngine.EventSystems.EventSystem.current.RaycastAll (eventData, results);
			for (int i = 0; i < results.Count; i++) {
				if (results [i].gameObject.tag == tagName) {
					if (OnDiceDetected != null) {
						OnDiceDetected (dragableObject);
						// Cleared after the handoff so that OnDestroy and later drags do not
						// destroy the object the subscriber now holds.
						this.dragableObject = null;
						ATSoundManager.Instance.PlaySound (audioSource, ac_DiceDrop);
						ATSoundManager.Instance.PlaySound (audioSource, ac_BgSound);
						return;
					}
					// A matching tag with no subscriber stops the search, and the clone is
					// destroyed below.
					break;
				} else {
					// Each non-matching hit before a match resets the hint to full opacity.
					this.rewardsPanel.dragInfoText.color = new Color (1, 1, 1, 1);
				}
			}
			Destroy (this.dragableObject);
			this.dragableObject = null;
            if (TutorialController.Instance.IsDynamicTutorialRunning)
            {
                ShowHandTutorial();
            }
		}
		this.dice.color = new Color (1, 1, 1, 1);
		this.Glow.enabled = true;
	}

    void ShowHandTutorial()
    {
        int currentTutorialStep = TutorialController.Instance.GetTutorialCurrentStep();
         // Only tutorial steps 3, 4 and 5 show the hand here.
         if (currentTutorialStep == 3 || currentTutorialStep == 4  || currentTutorialStep == 5 )
        {
            Canvas canvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
            GameObject tutorialHand = Globals.Instance.tutorialHandObject;
            if (tutorialHand == null)
            {
                // A freshly loaded hand is used only for this call and is not stored back in
                // Globals.
                tutorialHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }
            tutorialHand.SetActive(true);
            tutorialHand.transform.SetParent(canvas.transform, false);
            // Becomes the first child, so it is drawn beneath the canvas's other children.
            tutorialHand.transform.SetAsFirstSibling();

            TutorialStep step = TutorialController.Instance.GetDynamicStepForName("DiceReward");
            Vector2 pos = Utility.GetPositionForPoints(step.position);
            tutorialHand.transform.GetComponent<RectTransform>().anchoredPosition = pos;
            tutorialHand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
        }
    }

}

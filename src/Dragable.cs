/*
 * Lets a UI card be dragged out of a scrollable list. OnBeginDrag uses the first drag direction to
 * decide whether the gesture moves a clone of the controller card or is passed on to the
 * ScrollRect. OnDrag moves and shrinks that clone under the pointer, and OnEndDrag raycasts at the
 * release point to choose a target. The clone and the alloScroll flag, both set in OnBeginDrag,
 * are the state the two later handlers read. Results leave through the two events:
 * OnobjectDetected receives the chosen target, and OnObjectUnDetected(true) fires when none is
 * found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

//attached to a UI panel
public class Dragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public event Action<GameObject> OnobjectDetected;      //for like whenever the card is dragged to the combat field
    public event Action<bool> OnObjectUnDetected;          //for like if the card is dragged to the combat field and then dragged back to the card selection area this event would be invoked
    public LayoutElement layoutElement;
    public GameObject controller;           //copy the controller card while dragging
    public GameObject artifactInfoPanel;
    public string tagName;
    GameObject dragableObject;              //the clone card which is used while dragging
    RectTransform rectTransform;
    Vector3 startPos;
    public bool horizontalScroll;
    public Transform ParentTransform;
    public Transform destinationTransform;
    /// <summary>
    /// Distance from the drag start to thresholdObject, measured once per drag; OnDrag shrinks the
    /// clone over this distance.
    /// </summary>
    float destinationThreshold;
    /// <summary>
    /// Width in degrees of the direction cone; half of it, 22.5, is the margin on each side of an
    /// axis in OnBeginDrag.
    /// </summary>
    float threshold = 45f;
    public ScrollRect scrollRect;
    /// <summary>
    /// True when the current gesture goes to scrollRect instead of moving a clone; set in
    /// OnBeginDrag and read by OnDrag and OnEndDrag.
    /// </summary>
    bool alloScroll;
    [SerializeField]
    RectTransform thresholdObject;
    // Use this for initialization
    void Start()
    {
        // The root canvas rect is the plane that all three drag handlers project pointer positions
        // onto.
        rectTransform = transform.root.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Assigns the slot and card that OnBeginDrag hides and clones; controller must be set, here or
    /// in the inspector, before a drag starts.
    /// </summary>
    public void InitializeDrag(LayoutElement layoutElement, GameObject controller)
    {
        this.layoutElement = layoutElement;
        this.controller = controller;
    }

    //using the event begin drag we create a copy of our card and them put it into the scene hierarchy
    public void OnBeginDrag(PointerEventData eventData)
    {

        if (artifactInfoPanel != null)
        {
            artifactInfoPanel.SetActive(false);
        }
        // Vector2.Angle returns 0 to 180 degrees, so left and right drags land near 0 or 180 and
        // up and down drags land near 90.
        float angle = Vector2.Angle(Vector2.right, eventData.delta);           //getting to know on what axis we are dragging .. 
        bool condition = false;
        if (!horizontalScroll)
        {
            // In a list that is not horizontal, a mostly sideways drag picks up the card. For
            // example, delta (10, 2) gives about 11.3 degrees, which is below 67.5, so the card is
            // picked up; delta (1, 10) gives about 84.3 degrees and scrolls instead.
            if (angle < 90 - threshold / 2 || angle > 90 + threshold / 2)
            {
                condition = true;
                //we are dragging horizontally
            }
        }
        if (horizontalScroll)
        {
            // In a horizontal list the test is reversed: only drags more than 22.5 degrees off the
            // horizontal pick up the card, so delta (10, 2) at 11.3 degrees goes to the
            // ScrollRect.
            if (angle > threshold / 2 && angle < 180 - threshold / 2)
            {
                condition = true;
            }
        }

        if (condition)
        {
            alloScroll = false;
            if (dragableObject == null)
            {
                dragableObject = Instantiate(controller);
                // Instantiate appends "(Clone)" to the name, so this matches a controller named
                // "icon"; that card keeps its layout slot, and any other card drops out of the
                // layout group while it is dragged.
                if (dragableObject.name == "icon(Clone)")
                {
                    layoutElement.ignoreLayout = false;
                }
                else
                {
                    layoutElement.ignoreLayout = true;
                }
                // The original card is hidden by zero scale rather than deactivated, and OnEndDrag
                // sets its scale back to one.
                controller.transform.localScale = Vector3.zero;
                if (ParentTransform == null)
                {
                    dragableObject.transform.SetParent(transform.parent.parent.parent, false);
                }
                else
                {
                    dragableObject.transform.SetParent(ParentTransform, false);
                }
                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Item_Pick_Effect);
                TutorialController.Instance.RemoveUIHand();
            }
        }
        else
        {
            alloScroll = true;
            if (scrollRect != null)
            {
                scrollRect.OnBeginDrag(eventData);
            }
        }
        // startPos is taken for every drag, including scroll gestures, and is the reference point
        // for the shrinking in OnDrag.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, eventData.pressEventCamera, out startPos);


        if (thresholdObject != null)
        {
            destinationThreshold = Mathf.Abs(Vector2.Distance(startPos, thresholdObject.transform.position));
        }
    }

    //as long as the card is dragged we will change the game objects position .. 
    public void OnDrag(PointerEventData data)
    {
        if (alloScroll && scrollRect != null)
        {
            scrollRect.OnDrag(data);
        }
        if (dragableObject != null)
        {
            Vector3 currentPos = Vector3.zero;

            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, data.pressEventCamera, out currentPos);

            if (thresholdObject != null)
            {
                float distance = Mathf.Abs(Vector3.Distance(startPos, currentPos));

                // The scale falls linearly from 1 to the threshold object's x scale as the pointer
                // moves away from startPos, then stays there. For example, with
                // destinationThreshold 200, target scale 0.6 and distance 100, the scale is 1 -
                // 0.5 * 0.4 = 0.8; any distance of 200 or more gives 0.6.
                float change = 1 - (Mathf.Min(distance, destinationThreshold) / destinationThreshold) * (1 - thresholdObject.transform.localScale.x);
                dragableObject.transform.localScale = Vector3.one * change;
            }
            dragableObject.transform.position = currentPos;
        }
    }

    //when the drag end i.e we releases the mouse button the duplicate object is changed in physical properties like its scale position and also there is a check whether the clone card is dragged to the combat field or not
    public void OnEndDrag(PointerEventData eventData)
    {
        startPos = Vector3.zero;
        if (alloScroll && scrollRect != null)
        {
            scrollRect.OnEndDrag(eventData);
        }
        if (dragableObject != null)
        {
            // The original card's layout and scale are restored before any target is checked, so
            // they come back whatever the outcome.
            layoutElement.ignoreLayout = false;
            controller.transform.localScale = Vector3.one;
            List<RaycastResult> results = new List<RaycastResult>();
            // The first hit under the pointer whose tag equals tagName decides the drop.
            EventSystem.current.RaycastAll(eventData, results);
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].gameObject.tag == tagName)
                {
                    // This branch runs only when tagName is "SelectedHero". It tries three
                    // placements in order: an occupied SelectedPanel under the pointer, then the
                    // first empty child of the same character type, then the first empty child of
                    // type Any.
                    if (results[i].gameObject.tag == "SelectedHero")
                    {
                        // The clone carries the dragged card's CSCharacterCell, which supplies the
                        // character type matched below.
                        CSCharacterCell characterData = dragableObject.transform.GetComponent<CSCharacterCell>();
                        for (int j = 0; j < results.Count; j++)
                        {
                            if (results[j].gameObject.tag == "SelectedPanel")
                            {
                                Transform selected = results[j].gameObject.transform;
                                CSCharacterCell selectedData = selected.GetComponent<CSCharacterCell>();
                                if (selectedData.CharacterCode != string.Empty)
                                {
                                    // Each placement ends the drop only if OnobjectDetected has a
                                    // subscriber; with none, the search goes on and the drop ends
                                    // as undetected.
                                    if (OnobjectDetected != null)
                                    {
                                        OnobjectDetected(selectedData.gameObject);
                                        Destroy(dragableObject);
                                        dragableObject = null;
                                        return;
                                    }
                                }
                            }
                        }

                        Transform parent = results[i].gameObject.transform;
                        // Child 0 of the hit object is skipped, and slots are searched from index
                        // 1.
                        for (int j = 1; j < parent.childCount; j++)
                        {
                            CSCharacterCell child = parent.GetChild(j).GetComponent<CSCharacterCell>();
                            if (characterData.characterType == child.characterType && child.CharacterCode == string.Empty)
                            {
                                if (OnobjectDetected != null)
                                {
                                    OnobjectDetected(child.gameObject);
                                    Destroy(dragableObject);
                                    dragableObject = null;
                                    return;
                                }
                            }
                        }

                        for (int j = 1; j < parent.childCount; j++)
                        {
                            CSCharacterCell child = parent.GetChild(j).GetComponent<CSCharacterCell>();
                            if (child.CharacterCode == string.Empty && child.characterType == WizardController.CharacterType.Any)
                            {
                                if (OnobjectDetected != null)
                                {
                                    OnobjectDetected(child.gameObject);
                                    Destroy(dragableObject);
                                    dragableObject = null;
                                    return;
                                }
                            }
                        }

                    }
                    else
                    {
                        if (OnobjectDetected != null)
                        {
                            OnobjectDetected(results[i].gameObject);
                            Destroy(dragableObject);
                            dragableObject = null;
                            return;
                        }
                    }
                }
            }
            // Reached when no hit matched or no subscriber took the drop; the clone is destroyed
            // in either case.
            if (OnObjectUnDetected != null)
            {
                OnObjectUnDetected(true);
            }
            Destroy(dragableObject);
            dragableObject = null;
        }
    }
}

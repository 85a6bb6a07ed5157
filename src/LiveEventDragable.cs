/*
 * Lets a UI item be dragged out of a scrolling list. At drag start the angle of the first movement
 * decides whether the gesture scrolls the list or picks the item up. A pick-up clones
 * `controller`, hides the original, and makes the clone follow the pointer while shrinking toward
 * `thresholdObject`'s scale. On release, a raycast looks for a drop target tagged `tagName` and
 * raises `OnobjectDetected` or `OnObjectUnDetected`. `dragableObject`, `alloScroll`, `startPos`
 * and `destinationThreshold` carry state from `OnBeginDrag` through `OnDrag` to `OnEndDrag`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LiveEventDragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Width in degrees of the cone of movement angles that scrolls rather than picks up. With 45
    /// and a vertical list, angles between 67.5 and 112.5 scroll and all others pick up.
    /// </summary>
    private float threshold = 45f;
    public LayoutElement layoutElement;
    public GameObject controller;
    public GameObject artifactInfoPanel;
    public string tagName;
    private GameObject dragableObject;
    public bool horizontalScroll = false;

    public Transform ParentTransform;
    public event Action<GameObject> OnobjectDetected;
    public event Action<bool> OnObjectUnDetected;
    public Transform destinationTransform;

    public ScrollRect scrollRect;
    RectTransform rectTransform;
    bool alloScroll = false;

    [SerializeField]
    RectTransform thresholdObject;
    Vector3 startPos = Vector3.zero;
    float destinationThreshold;
    // Start is called before the first frame update
    void Start()
    {
        // The root canvas rect is the plane on which screen pointer positions are turned into
        // world positions, both at drag start and on each drag frame.
        rectTransform = transform.root.GetComponent<RectTransform>();
    }

    /// <summary>
    /// `OnBeginDrag` dereferences both values on a pick-up, so they must be set here or in the
    /// inspector before a drag starts.
    /// </summary>
    public void InitializeDrag(LayoutElement layoutElement, GameObject controller)
    {
        this.layoutElement = layoutElement;
        this.controller = controller;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (artifactInfoPanel != null)
        {
            artifactInfoPanel.SetActive(false);
        }
        Vector2 swipeDir = (eventData.delta);
        // `Vector2.Angle` is unsigned (0 to 180), so up and down both measure 90, and left and
        // right measure 180 and 0.
        float angle = Vector2.Angle(Vector2.right, swipeDir);

        bool match = false;
        if (!horizontalScroll)
        {
            if ((angle < (90f - threshold / 2f)) || (angle > (90f + threshold / 2f)))
            {
                match = true;
            }
        }
        if (horizontalScroll)
        {
            // For a horizontal list the test is inverted: with a threshold of 45, an angle between
            // 22.5 and 157.5 (a mostly vertical drag) picks up.
            if (angle > (threshold /2f) && angle < (180f - threshold / 2f))
            {
                match = true;
            }
        }

        if (match)
        {
            alloScroll = false;
            // Only one clone exists per drag; `OnEndDrag` destroys it and clears the field.
            if (dragableObject == null)
            {
                dragableObject = Instantiate(controller);
                if (dragableObject.name == "icon(Clone)")
                {
                    layoutElement.ignoreLayout = false;
                }
                else
                {
                    layoutElement.ignoreLayout = true;
                }
                // The original is hidden by zero scale rather than deactivated, and `OnEndDrag`
                // restores it to scale one.
                controller.transform.localScale = Vector3.zero;
                if (ParentTransform == null)
                {
                    // Without `ParentTransform`, the clone goes under this object's
                    // great-grandparent, so the hierarchy must be at least that deep. Passing
                    // `false` keeps the clone's local values rather than its world position.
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
            // The gesture is forwarded to the `ScrollRect`, and `OnDrag` and `OnEndDrag` keep
            // forwarding while this flag is set.
            alloScroll = true;
            if (scrollRect != null)
            {
                scrollRect.OnBeginDrag(eventData);
            }
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, eventData.pressEventCamera, out startPos);

        if (thresholdObject != null)
        {
            // This distance from the press point to `thresholdObject` is the drag length at which
            // the clone reaches its smallest scale.
            destinationThreshold = Mathf.Abs(Vector2.Distance(startPos, thresholdObject.transform.position));
        }

    }

    public void OnDrag(PointerEventData data)
    {
        if (alloScroll && scrollRect != null)
        {
            scrollRect.OnDrag(data);
        }

        if (artifactInfoPanel != null)
        {
            artifactInfoPanel.SetActive(true);
        }

        if (dragableObject != null)
        {
            Vector3 aa = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, data.pressEventCamera, out aa);
            if (thresholdObject != null)
            {
                float dist = Mathf.Abs(Vector3.Distance(startPos, aa));
                // Scale falls linearly with distance and is clamped. For example, with a threshold
                // scale x of 0.5 and a `destinationThreshold` of 200, a drag of 100 gives 1 - 0.5
                // * 0.5 = 0.75, and any drag of 200 or more gives 0.5.
                float decreaseFactor = 1 - Mathf.Min(dist, destinationThreshold) / destinationThreshold * (1 - thresholdObject.transform.localScale.x);

                dragableObject.transform.localScale = Vector3.one * decreaseFactor;
            }
            dragableObject.transform.position = aa;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        startPos = Vector3.zero;
        if (artifactInfoPanel != null)
        {
            artifactInfoPanel.SetActive(true);
        }
        if (alloScroll && scrollRect != null)
        {
            scrollRect.OnEndDrag(eventData);
        }

        if (dragableObject != null)
        {
            // Layout and scale are restored before the drop is resolved, so the original reappears
            // whether or not a target is found.
            layoutElement.ignoreLayout = false;
            controller.transform.localScale = Vector3.one;
            List<RaycastResult> results = new List<RaycastResult>();
            // Collects every UI object under the pointer. The first hit whose tag equals `tagName`
            // decides the outcome.
            EventSystem.current.RaycastAll(eventData, results);
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].gameObject.tag == tagName)
                {
                    // A hero drop tries three choices in order: an occupied `SelectedPanel` cell
                    // under the pointer, then an empty slot of the same `characterType`, then an
                    // empty slot of type `Any`.
                    if (results[i].gameObject.tag == "SelectedHero")
                    {
                        LiveEventCSCharacterCell obj = dragableObject.transform.GetComponent<LiveEventCSCharacterCell>();

                        for (int k = 0; k < results.Count; k++)
                        {
                            if (results[k].gameObject.tag == "SelectedPanel")
                            {
                                Transform tt = results[k].gameObject.transform;
                                LiveEventCSCharacterCell cellcharcter = tt.GetComponent<LiveEventCSCharacterCell>();
                                if (cellcharcter.CharacterCode != "")
                                {
                                    // With no subscriber nothing is reported here, so the search
                                    // continues and may end in `OnObjectUnDetected`.
                                    if (OnobjectDetected != null)
                                    {
                                        OnobjectDetected(cellcharcter.gameObject);
                                        Destroy(dragableObject);
                                        dragableObject = null;
                                        return;
                                    }
                                }
                            }
                        }

                        Transform parentTransform = results[i].gameObject.transform;
                        // The search starts at index 1, so the target's first child is never
                        // treated as a slot.
                        for (int p = 1; p < parentTransform.childCount; p++)
                        {
                            LiveEventCSCharacterCell cellcharcter = parentTransform.GetChild(p).GetComponent<LiveEventCSCharacterCell>();
                            if (obj.characterType == cellcharcter.characterType)
                            {
                                if (cellcharcter.CharacterCode == "")
                                {
                                    if (OnobjectDetected != null)
                                    {
                                        OnobjectDetected(cellcharcter.gameObject);
                                        Destroy(dragableObject);
                                        dragableObject = null;
                                        return;
                                    }
                                }
                            }
                        }
                        // Runs only when no empty slot matched the dragged hero's type.
                        for (int p = 1; p < parentTransform.childCount; p++)
                        {
                            LiveEventCSCharacterCell cellcharcter = parentTransform.GetChild(p).GetComponent<LiveEventCSCharacterCell>();
                            if (cellcharcter.CharacterCode == "" && cellcharcter.characterType == WizardController.CharacterType.Any)
                            {
                                if (OnobjectDetected != null)
                                {
                                    OnobjectDetected(cellcharcter.gameObject);
                                    Destroy(dragableObject);
                                    dragableObject = null;
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // For any tag other than `SelectedHero`, the hit object itself is the drop
                        // target.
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
            // Reached when no hit matched or no handler took the drop. The clone is then
            // discarded.
            if (OnObjectUnDetected != null)
            {
                OnObjectUnDetected(true);
            }
            Destroy(dragableObject);
            dragableObject = null;
        }
    }
}

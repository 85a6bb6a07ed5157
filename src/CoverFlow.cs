using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The hero gallery's carousel. Cards given to AddItem become its children, in order; the active ones (the tab's
/// cards) are laid out side by side, the card at ScrollOffset in the middle at full size and the others smaller the
/// further they are from it. A horizontal drag moves one card per itemSpacing; on release it settles on a card.
/// </summary>
public class CoverFlow : MonoBehaviour, IDragHandler, IEndDragHandler
{
	public float itemSpacing = 420f;
	public float sideScale = 0.75f;

	/// <summary>
	/// Number of cards the current tab shows; the scroll stops at the last of them.
	/// </summary>
	public int characterCount;

	/// <summary>
	/// The card (counted among the shown ones) in the middle; the tabs set 1, so the first card shows on its left.
	/// </summary>
	public float ScrollOffset;

	readonly List<GameObject> items = new List<GameObject>();

	/// <summary>
	/// Takes every card out of the carousel; the cards themselves are kept by their owner.
	/// </summary>
	public void RemoveAllItems()
	{
		foreach (GameObject item in items)
		{
			item.transform.SetParent(null, false);
		}
		items.Clear();
	}

	public void AddItem(GameObject item)
	{
		item.transform.SetParent(transform, false);
		item.transform.SetAsLastSibling();
		items.Add(item);
	}

	public void OnDrag(PointerEventData eventData)
	{
		ScrollOffset -= eventData.delta.x / itemSpacing;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		ScrollOffset = Mathf.Round(ScrollOffset);
	}

	void LateUpdate()
	{
		ScrollOffset = Mathf.Clamp(ScrollOffset, 0f, Mathf.Max(0, characterCount - 1));
		int index = 0;
		foreach (GameObject item in items)
		{
			if (!item.activeSelf)
				continue;
			float distance = index - ScrollOffset;
			item.GetComponent<RectTransform>().anchoredPosition = new Vector2(distance * itemSpacing, 0f);
			item.transform.localScale = Vector3.one * Mathf.Lerp(1f, sideScale, Mathf.Abs(distance));
			index++;
		}
	}
}

using UnityEngine;

/// <summary>
/// The home screen's bottom bar: one tab a page of MainScreenScroll (0 store, 1 rewards, 2 story/arena, 3 heroes,
/// 4 inventory). Its buttons call SelectView with their page; the pager calls Animate when a swipe changes page.
/// </summary>
public class BottomHUD : MonoBehaviour
{
	/// <summary>
	/// The tab animators, in page order.
	/// </summary>
	public Animator[] tabsAnimator;

	/// <summary>
	/// Highlights the tab of the page and lowers the others.
	/// </summary>
	public void Animate(int index)
	{
		for (int i = 0; i < tabsAnimator.Length; i++)
		{
			tabsAnimator[i].Play(i == index ? "SelectBottomHUD" : "UnSelectBottomHUD");
		}
	}

	/// <summary>
	/// Moves the home screen to the page, which also opens the store, heroes or inventory for those pages.
	/// </summary>
	public void SelectView(int index)
	{
		GameObject.FindGameObjectWithTag("MainScreenScroll").GetComponent<MainScreenScroll>().OnPageSelect(index);
		Animate(index);
	}
}

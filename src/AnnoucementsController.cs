using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The full-screen offer pop-ups (announcements) of the home screen. The store items that name an announcement in
/// linkedAnnouncement are its offers. When the home screen opens, each announcement with an offer the player can
/// still take is shown in turn: "not now" shows the next one; a purchase, or any purchase result, ends the round.
/// </summary>
public class AnnoucementsController
{
	static AnnoucementsController instance;

	public static AnnoucementsController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AnnoucementsController();
			}
			return instance;
		}
	}

	readonly Queue<AnnoucementInfo> pending = new Queue<AnnoucementInfo>();
	GameObject currentView;

	/// <summary>
	/// Starts a round with the announcements whose offers are valid now (not bought, parent offer not showing),
	/// ordered by offerDisplayOrder; does nothing while one is on screen.
	/// </summary>
	public void ShowFullScreenOffer()
	{
		if (currentView != null)
			return;
		pending.Clear();
		IEnumerable<IGrouping<string, StoreInfo>> announcements = GameDb.DB.stores
			.Where(s => !string.IsNullOrEmpty(s.linkedAnnouncement) && !Utility.IsParentShowing(s) && Utility.IsValid(s))
			.OrderBy(s => s.offerDisplayOrder)
			.GroupBy(s => s.linkedAnnouncement);
		foreach (IGrouping<string, StoreInfo> offers in announcements)
		{
			AnnoucementInfo info = new AnnoucementInfo();
			info.offersList = offers.Select(s => s.categoryCode + "-" + s.id).ToList();
			pending.Enqueue(info);
		}
		ShowNext();
	}

	/// <summary>
	/// Closes the pop-up on screen and shows the next announcement of the round, if any.
	/// </summary>
	public void ShowNext()
	{
		Close();
		if (pending.Count == 0)
			return;
		currentView = Object.Instantiate(Resources.Load("Prefabs/UI/Store/AnnoucementView")) as GameObject;
		currentView.transform.SetParent(TopMostCanvas.Instance.levelTransforms[(int)HudCanvasViews.alertLayer], false);
		currentView.transform.SetAsLastSibling();
		currentView.GetComponent<AnnoucementView>().SetData(pending.Dequeue());
	}

	/// <summary>
	/// Ends the round: the pop-up closes and the rest are not shown.
	/// </summary>
	public void OfferPurchased()
	{
		pending.Clear();
		Close();
	}

	void Close()
	{
		if (currentView != null)
		{
			Object.Destroy(currentView);
		}
		currentView = null;
	}
}

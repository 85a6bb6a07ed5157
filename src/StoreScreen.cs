/*
 * Builds and runs a Unity store screen that sorts the game's store rows into coins, gems, lives,
 * dice and offer lists and clones a template cell for each row into scrolling views. Awake filters
 * the rows in SetData, then SetUI clones cells from the cache templates and hides the templates.
 * The public Refresh methods later clear one list's cells and rebuild them the same way, always
 * rebuilding the offers first. HudButtonClick and StoreTabButtonClick switch which view is active.
 * A tutorial path locks tabs and scrolling until SessionDb raises dicePanelTutorial, and a
 * watch-ads counter and cooldown kept in SessionDb drive the ads tab when EnableAds is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;

/// <summary>
/// Each Cache object is a template cell whose clones are added as its siblings, so the Refresh
/// methods find old cells by walking the template's parent.
/// </summary>
public class StoreScreen : MonoBehaviour
{
	//General Views
	public GameObject CoinsView;
	public GameObject GemsView;
	public GameObject DiceView;
	public GameObject LivesView;
	public GameObject OffersView;
	public GameObject WatchAdsView;
	public GameObject WatchAdsTab;
	public GameObject CoinCellCache;
	public GameObject GemCellCache;
	public GameObject DiceCellCache;
	public GameObject DiceOfferCache;
	public GameObject GemsOfferCache;
	public GameObject LivesCellCache;
	public GameObject LivesOfferCache;
	public GameObject CoinsOfferCache;
	public GameObject OffersDefaultCellCache;
	public GameObject OffersGemsCellCache;
	public GameObject OffersCoinsCellCache;
	public GameObject OffersLivesCellCache;
	public GameObject OffersXpCellCache;

	public GameObject diceContent;
	public GameObject gemsContent;
	public GameObject offersContent;
	public GameObject coinsContent;

	/// <summary>
	/// Indexed by tab as HudButtonClick sets them: 0 Offers, 1 Coins, 2 Gems, 3 Dice, 4 Lives.
	/// Awake makes all of them non-interactable during the battle-defeat tutorial.
	/// </summary>
	public Toggle [] allTabs;
	public GameObject noOfferAvailable;


	public Text WatchAdsCounter;
	public Text WatchAdsRemainingTime;
	public GameObject AdsCountPanel;
	public GameObject WatchAdsTimer;
	public Button WatchAdsButton;
	/// <summary>
	/// Set only by HudButtonClick from its hud argument, and sent as drivenType in the Store_Open
	/// event.
	/// </summary>
	private string _drivenType;
	/// <summary>
	/// Name of the last tab opened; RefreshOfferStore reads it to decide whether to show
	/// noOfferAvailable.
	/// </summary>
	private string _currentTab;
	/// <summary>
	/// Per-category rows filled by SetData and rebuilt by the Refresh methods; a row can sit in a
	/// category list and in storeOfferInfo at the same time.
	/// </summary>
	private List<StoreInfo> storeCoinsInfo = new List<StoreInfo> ();
	private List<StoreInfo> storeLivesInfo = new List<StoreInfo> ();
	private List<StoreInfo> storeGemsInfo = new List<StoreInfo> ();
	private List<StoreInfo> storeDiceInfo = new List<StoreInfo> ();
	private List<StoreInfo> storeOfferInfo = new List<StoreInfo> ();
	/// <summary>
	/// Remaining seconds from the most recent SetVallidOffer call. AddStoreCoinsCells and
	/// AddStoreGemsCells read these fields, while the lives and dice builders compute their own
	/// values for each row.
	/// </summary>
	private double startTime;
	private double endTime;
	private bool isStart;
	/// <summary>
	/// Fixed at 5 in SetData; the counter text shows count/max, for example 3/5.
	/// </summary>
	private int WatchAdsMaxCount;
	private int WatchAdsLeftTime;
	/// <summary>
	/// Set false in SetData, which leaves the watch-ads tab hidden and skips the ad counter setup.
	/// </summary>
	private bool EnableAds;
	/// <summary>
	/// Order matters here: SetData must fill the lists before SetUI clones cells from them.
	/// </summary>
	private void Awake ()
	{
		RewardsSession.Instance.ChangeOfferCount ();
		SetData ();
		SetUI ();
		// Keeps the first three HUD children and destroys the rest. Destroy is deferred to the end
		// of the frame, so childCount stays fixed while the loop runs.
		for (int i = 3; i < UIManager.Instance.HudControllerInstance.transform.childCount; i++) {
			Destroy (UIManager.Instance.HudControllerInstance.transform.GetChild (i).gameObject);
		}
		UIManager.Instance.SceneLoading (false);
		if (UIManager.Instance.HudControllerInstance != null)
			UIManager.Instance.HudControllerInstance._hudBloker.SetActive (false);	
		//tutorial Store
		if (!SessionDb.DB.isLootDiceTutorial || !SessionDb.DB.isSimpleLootDiceTutorial) {
			if (SessionDb.DB.isBattleDefeatTutorial) {
				// Scrolling is turned off after a one-second delay. SetHandPointer runs after the
				// HUD blocker was hidden above, so it can switch the blocker back on.
				Invoke ("DisableScroll", 1f);
				SetHandPointer ();
				// EnableButtonAction restores scrolling and the tabs when the event fires;
				// OnDestroy removes this handler.
				SessionDb.DB.dicePanelTutorial += EnableButtonAction;
				//disable all tabs
				for (int i = 0; i < allTabs.Length; i++) {
					allTabs [i].interactable = false;
				}
			}

		}
	}

	/// <summary>
	/// Skips the unsubscribe when SessionDb.DB is null, so teardown after the session is gone does
	/// not dereference it.
	/// </summary>
	private void OnDestroy ()
	{
		if (SessionDb.DB != null && SessionDb.DB.dicePanelTutorial != null)
			SessionDb.DB.dicePanelTutorial -= EnableButtonAction;
	}

	private void DisableScroll ()
	{
		DiceView.transform.GetComponent<ScrollRect> ().horizontal = false;
	}

	/// <summary>
	/// Handler for dicePanelTutorial that undoes DisableScroll and the tab lock set in Awake.
	/// </summary>
	private void EnableButtonAction ()
	{
		DiceView.transform.GetComponent<ScrollRect> ().horizontal = true;
		//enable all tabs 
		for (int i = 0; i < allTabs.Length; i++) {
			allTabs [i].interactable = true;
		}
	}

	/// <summary>
	/// Sorts every store row into the category lists and storeOfferInfo, orders them, then fires
	/// Store_Open. Rows are dropped when Utility.IsParentShowing is true or Utility.IsValid is
	/// false.
	/// </summary>
	private void SetData ()
	{
		var stores = GameManager.Instance.gameDb.stores;
		EnableAds = false;
		WatchAdsMaxCount = 5;
		if (EnableAds) {
			if (SessionDb.DB != null && SessionDb.DB.StoreWatchAdsInitialization) {
				SessionDb.DB.StoreWatchAdsCount = 5;
				WatchAdsLeftTime = 60;
				SessionDb.DB.StoreWatchAdsInitialization = false;
			}
		}
		for (int i = 0; i < stores.Count; i++) {
			if (Utility.IsParentShowing (stores [i]))
				continue;
			if (!Utility.IsValid (stores [i]))
				continue;
			// productType is split on '-'. Segment 0 picks the top code and segment 1 the sub code
			// for oc58 rows; an oc58 productType with no '-' makes index 1 throw.
			string[] StoreProductCode = stores [i].productType.Split ('-');
			//Store info arrange based in the type
			if (stores [i].showOnlyInOffer == 0) {
				switch (StoreProductCode [0]) {
				case "oc58":
					switch (StoreProductCode [1]) {
					case "o1070":
						storeCoinsInfo.Add (stores [i]);
						break;
					case "o1069":
						storeGemsInfo.Add (stores [i]);
						break;
					case "o1071":
						storeLivesInfo.Add (stores [i]);
						break;
					}
					break;
				case "oc78":
					storeDiceInfo.Add (stores [i]);
					break;
				}
			}
			// Install-based rows are added when timeForOffer is set and not "0", or when
			// showOnlyInOffer is 1 and timeForOffer is empty; the two tests exclude each other, so
			// a row is never added twice. Other rows are added when they have neither start nor
			// end time and purchaseCounter is above 0, or go through SetVallidOffer when both
			// times are set. A row with only one of the two times is not added.
			if (stores [i].offerBasedOnInstall) {
				if (!string.IsNullOrEmpty (stores [i].timeForOffer) && stores [i].timeForOffer != "0") {
					storeOfferInfo.Add (stores [i]);
				}

				if (stores [i].showOnlyInOffer == 1 && string.IsNullOrEmpty (stores [i].timeForOffer)) {
					storeOfferInfo.Add (stores [i]);
				}
			} else {
				if (string.IsNullOrEmpty (stores [i].offerStartTime) && string.IsNullOrEmpty (stores [i].offerEndTime) && stores [i].purchaseCounter > 0) {
					storeOfferInfo.Add (stores [i]);
				} else if (!string.IsNullOrEmpty (stores [i].offerStartTime) && !string.IsNullOrEmpty (stores [i].offerEndTime) && stores [i].purchaseCounter > 0) {
					SetVallidOffer (stores [i]);
				}
			}

		}
		// Category lists sort ascending by order and offers by offerDisplayOrder, and
		// storeLivesInfo keeps gameDb order. List.Sort is unstable, so rows with equal keys may
		// come out in any order.
		storeCoinsInfo.Sort ((x, y) => x.order.CompareTo (y.order));
		storeGemsInfo.Sort ((x, y) => x.order.CompareTo (y.order));
		storeDiceInfo.Sort ((x, y) => x.order.CompareTo (y.order));
		storeOfferInfo.Sort ((x, y) => x.offerDisplayOrder.CompareTo (y.offerDisplayOrder));
		Dictionary<string, object> eventProperties = new Dictionary<string, object> ();
		// The event carries the player level from Utility.GetCharacterLevel and _drivenType, plus
		// bucket info only when SessionDb.DB exists.
		int currentPlayerLevel = Utility.GetCharacterLevel ("o615");
		eventProperties.Add ("currentPlayerLevel", currentPlayerLevel.ToString ());
		eventProperties.Add ("drivenType", _drivenType);
		if (SessionDb.DB != null) {
			eventProperties.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
			eventProperties.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
		}
		//Analytics
		AnalyticsManager.FireAnalyticsEvent ("Store_Open", eventProperties);
	}

	/// <summary>
	/// Adds a dated offer only when its start has passed and its end has not. It also overwrites
	/// the shared startTime, endTime and isStart fields that later cell builders read. Example:
	/// startTime 120 returns at once with isStart true, while startTime -10 with endTime 3600 gives
	/// a one-hour TimeSpan and the row is added.
	/// </summary>
	private void SetVallidOffer (StoreInfo info)
	{
		startTime = TimeCalculation.GetTotalRemainingSeconds (info.offerStartTime);
		if (startTime > 0) {
			isStart = true;
			return;
		}
		isStart = false;
		endTime = TimeCalculation.GetTotalRemainingSeconds (info.offerEndTime);
		TimeSpan endtime = TimeSpan.FromSeconds (endTime);
		bool isOfferEnded = false;
		int days = endtime.Days;
		string strHours = endtime.Hours.ToString ();
		string strMinutes = endtime.Minutes.ToString ();
		string strSec = endtime.Seconds.ToString ();
		// TimeSpan.FromSeconds keeps the sign in each component, so endTime -30 gives Seconds -30
		// and the row is dropped. A value between -1 and 0 leaves Days, Hours, Minutes and Seconds
		// all at 0, so that row is still added.
		if ((days < 0) || int.Parse (strHours) < 0 || int.Parse (strMinutes) < 0 || int.Parse (strSec) < 0) {
			isOfferEnded = true;
			return;
		}
		storeOfferInfo.Add (info);
	}

	/// <summary>
	/// Clones cells for every list while the templates are still active, then hides all templates
	/// so only the clones show.
	/// </summary>
	private void SetUI ()
	{
		AddStoreOffersCells (storeOfferInfo, OffersDefaultCellCache);
		AddStoreCoinsCells (storeCoinsInfo, CoinCellCache);
		AddStoreGemsCells (storeGemsInfo, GemCellCache);
		AddStoreLivesCells (storeLivesInfo, LivesCellCache);
		AddStoreDiceCells (storeDiceInfo, DiceCellCache);
		// The ads tab is shown only when EnableAds is true.
		if (EnableAds) {
			WatchAdsTab.SetActive (true);
			AdsCellSetup ();
		} else {
			WatchAdsTab.SetActive (false);
		}
		// Templates stay as siblings of their clones. Hiding them rather than destroying them lets
		// the Refresh methods clone them again.
		CoinCellCache.SetActive (false);
		LivesCellCache.SetActive (false);
		GemCellCache.SetActive (false);
		DiceCellCache.SetActive (false);
		DiceOfferCache.SetActive (false);
		GemsOfferCache.SetActive (false);
		OffersDefaultCellCache.SetActive (false);
		OffersGemsCellCache.SetActive (false);
		OffersCoinsCellCache.SetActive (false);
		OffersLivesCellCache.SetActive (false);
		OffersXpCellCache.SetActive (false);
		CoinsOfferCache.SetActive (false);
		LivesOfferCache.SetActive (false);
	}

	/// <summary>
	/// Clones one cell per offer row, choosing a template by product code, and lays the cells out
	/// by their position in the list.
	/// </summary>
	private void AddStoreOffersCells (List<StoreInfo> storeInfo, GameObject cacheObject)
	{
		StoreCell storeCell;

		int order = 1;

		for (int i = 0; i < storeInfo.Count; i++) {
			string category = storeInfo [i].productType.Split ('-') [0];
			string subCategory = storeInfo [i].productType.Split ('-') [1];
			StoreInfo outerInfo = storeInfo [i];
			// For rows timed on local time, finds the session entry whose code equals the row id.
			// Once server time has reached that entry's endTime, the row is skipped while its
			// start is still ahead. Otherwise the entry restarts with endTime set to now plus
			// timeForOffer, for example 1000 + 3600 = 4600. int.Parse throws if timeForOffer is
			// empty or not a number.
			if (outerInfo.isLocalTime) {
				var sessionInfo = SessionDb.DB.GetOfferSessionInfo ();
				var info = sessionInfo.offerStratedList.Find (obj => obj.code == outerInfo.id);
				if (info != null) {
					var diff = ServerTimer.Instance.ServerTimeStamp - info.endTime;
					if (diff >= 0) {
						var remainingStartTime = (int)TimeCalculation.GetTotalRemainingSeconds (outerInfo.offerStartTime);
						if (remainingStartTime > 0) {
							continue;
                        }

                        var timerForOffers = int.Parse(outerInfo.timeForOffer);
						SessionDb.DB.GetOfferSessionInfo ().ChangeEndTime (outerInfo.id, ServerTimer.Instance.ServerTimeStamp + timerForOffers);
					}
				}
			}
			// The checks use Contains on the sub code and run in this order, so the first matching
			// template wins; any other code falls back to cacheObject.
			if (category == "oc58" && subCategory.Contains ("o1069")) {
				storeCell = Instantiate (OffersGemsCellCache).GetComponent<StoreCell> ();
			} else if (category == "oc58" && subCategory.Contains ("o1070")) {
				storeCell = Instantiate (OffersCoinsCellCache).GetComponent<StoreCell> ();
			} else if (category == "oc58" && subCategory.Contains ("o1071")) {
				storeCell = Instantiate (OffersLivesCellCache).GetComponent<StoreCell> ();
			} else if (category == "oc58" && subCategory.Contains ("o1068")) {
				storeCell = Instantiate (OffersXpCellCache).GetComponent<StoreCell> ();
			} else {
				storeCell = Instantiate (cacheObject).GetComponent<StoreCell> ();
			}
			// Passing false keeps the clone's local layout values instead of its world position,
			// and makes each cell a sibling of the template.
			storeCell.transform.SetParent (cacheObject.transform.parent, false);
			// cellY starts at -1024, or -1180 on the iPad aspect, and steps down 550 per cell.
			// Example on a phone with three rows: -1024, -1574 and -2124, and the last cell gets
			// +275 to give -1849.
			int canvasHeight = -1024;
			if (Utility.AspectRatio == Globals.AspectRatio.IPAD) {
				canvasHeight = -1180;
			}
			float cellY = canvasHeight - ((order - 1) * 550);
			// order counts placed cells and is not advanced when a row is skipped by continue.
			if (order == storeInfo.Count) {
				cellY += 275;
			}
			order++;
			storeCell.Init (storeInfo [i], cellY);
		}
		storeCell = null;
	}

	/// <summary>
	/// Uses the same local-time restart and layout as AddStoreOffersCells, with its own choice of
	/// template.
	/// </summary>
	private void AddStoreCoinsCells (List<StoreInfo> storeInfo, GameObject cacheObject)
	{
		StoreCell storeCell;
		int order = 1;
		for (int i = 0; i < storeInfo.Count; i++) {
			StoreInfo outerInfo = storeInfo [i];
			if (outerInfo.isLocalTime) {
				var sessionInfo = SessionDb.DB.GetOfferSessionInfo ();
				var info = sessionInfo.offerStratedList.Find (obj => obj.code == outerInfo.id);
				if (info != null) {
					var diff = ServerTimer.Instance.ServerTimeStamp - info.endTime;
					if (diff >= 0) {
						var remainingStartTime = (int)TimeCalculation.GetTotalRemainingSeconds (outerInfo.offerStartTime);
						if (remainingStartTime > 0) {
							continue;
                        }

                        var timerForOffers = int.Parse(outerInfo.timeForOffer);
						SessionDb.DB.GetOfferSessionInfo ().ChangeEndTime (outerInfo.id, ServerTimer.Instance.ServerTimeStamp + timerForOffers);
					}
				}
			}
			// A row uses CoinsOfferCache when timeForOffer is set and not "0", when both dated
			// times are set with the shared endTime minus startTime not negative and
			// purchaseCounter above 0, or when purchaseCounter alone is above 0. Only the
			// remaining rows use the plain template.
			if (!string.IsNullOrEmpty (storeInfo [i].timeForOffer) && storeInfo [i].timeForOffer != "0") {
				storeCell = Instantiate (CoinsOfferCache).GetComponent<StoreCell> ();
			} else if (!string.IsNullOrEmpty (storeInfo [i].offerStartTime) && !string.IsNullOrEmpty (storeInfo [i].offerEndTime) && endTime - startTime >= 0 && storeInfo [i].purchaseCounter > 0) {
				storeCell = Instantiate (CoinsOfferCache).GetComponent<StoreCell> ();
            } else if (storeInfo[i].purchaseCounter > 0)
            {
                storeCell = Instantiate(CoinsOfferCache).GetComponent<StoreCell>();
            }
            else {
				storeCell = Instantiate (cacheObject).GetComponent<StoreCell> ();
			}
			storeCell.transform.SetParent (cacheObject.transform.parent, false);
			int canvasHeight = -1024;
			if (Utility.AspectRatio == Globals.AspectRatio.IPAD) {
				canvasHeight = -1180;
			}
			float cellY = canvasHeight - ((order - 1) * 550);
			if (order == storeInfo.Count) {
				cellY += 275;
			}
			order++;
			storeCell.Init (storeInfo [i], cellY);
		}
		storeCell = null;
	}

	/// <summary>
	/// Unlike the coins and gems builders, this computes start and end seconds for each row rather
	/// than reading the shared fields.
	/// </summary>
	private void AddStoreLivesCells (List<StoreInfo> storeInfo, GameObject cacheObject)
	{
		StoreCell storeCell;
		int order = 1;
		for (int i = 0; i < storeInfo.Count; i++) {
			StoreInfo outerInfo = storeInfo [i];
			if (outerInfo.isLocalTime) {
				var sessionInfo = SessionDb.DB.GetOfferSessionInfo ();
				var info = sessionInfo.offerStratedList.Find (obj => obj.code == outerInfo.id);
				if (info != null) {
					var diff = ServerTimer.Instance.ServerTimeStamp - info.endTime;
					if (diff >= 0) {
						var remainingStartTime = (int)TimeCalculation.GetTotalRemainingSeconds (outerInfo.offerStartTime);
						if (remainingStartTime > 0) {
							continue;
                        }

                        var timerForOffers = int.Parse(outerInfo.timeForOffer);
						SessionDb.DB.GetOfferSessionInfo ().ChangeEndTime (outerInfo.id, ServerTimer.Instance.ServerTimeStamp + timerForOffers);
					}
				}
			}
			double startTime = TimeCalculation.GetTotalRemainingSeconds (storeInfo [i].offerStartTime);
			double endTime = TimeCalculation.GetTotalRemainingSeconds (storeInfo [i].offerEndTime);
			// Here the timeForOffer branch also requires offerBasedOnInstall, unlike the coins and
			// gems builders.
			if (storeInfo [i].offerBasedOnInstall && !string.IsNullOrEmpty (storeInfo [i].timeForOffer) && storeInfo [i].timeForOffer != "0") {
				storeCell = Instantiate (LivesOfferCache).GetComponent<StoreCell> ();
			} else if (!string.IsNullOrEmpty (storeInfo [i].offerStartTime) && !string.IsNullOrEmpty (storeInfo [i].offerEndTime) && endTime - startTime >= 0 && storeInfo [i].purchaseCounter > 0) {
				storeCell = Instantiate (LivesOfferCache).GetComponent<StoreCell> ();
            } else if (storeInfo[i].purchaseCounter > 0)
            {
                storeCell = Instantiate(LivesOfferCache).GetComponent<StoreCell>();
            }
            else {
				storeCell = Instantiate (cacheObject).GetComponent<StoreCell> ();
			}
			storeCell.transform.SetParent (cacheObject.transform.parent, false);
			int canvasHeight = -1024;
			if (Utility.AspectRatio == Globals.AspectRatio.IPAD) {
				canvasHeight = -1180;
			}
			float cellY = canvasHeight - ((order - 1) * 550);
			if (order == storeInfo.Count) {
				cellY += 275;
			}
			order++;
			storeCell.Init (storeInfo [i], cellY);
		}
		storeCell = null;
	}

	/// <summary>
	/// Follows the lives builder's shape. During the battle-defeat tutorial, any row that would use
	/// DiceOfferCache is skipped, so only plain dice cells appear.
	/// </summary>
	private void AddStoreDiceCells (List<StoreInfo> storeInfo, GameObject cacheObject)
	{
		StoreCell storeCell;
		int order = 1;
		for (int i = 0; i < storeInfo.Count; i++) {
			StoreInfo outerInfo = storeInfo [i];
			if (outerInfo.isLocalTime) {
				var sessionInfo = SessionDb.DB.GetOfferSessionInfo ();
				var info = sessionInfo.offerStratedList.Find (obj => obj.code == outerInfo.id);
				if (info != null) {
					var diff = ServerTimer.Instance.ServerTimeStamp - info.endTime;
					if (diff >= 0) {
						var remainingStartTime = (int)TimeCalculation.GetTotalRemainingSeconds (outerInfo.offerStartTime);
						if (remainingStartTime > 0) {
							continue;
                        }

                        var timerForOffers = int.Parse(outerInfo.timeForOffer);
						SessionDb.DB.GetOfferSessionInfo ().ChangeEndTime (outerInfo.id, ServerTimer.Instance.ServerTimeStamp + timerForOffers);
					}
				}
			}
			double startTime = TimeCalculation.GetTotalRemainingSeconds (storeInfo [i].offerStartTime);
			double endTime = TimeCalculation.GetTotalRemainingSeconds (storeInfo [i].offerEndTime);
			if (storeInfo [i].offerBasedOnInstall && !string.IsNullOrEmpty (storeInfo [i].timeForOffer) && storeInfo [i].timeForOffer != "0") {
				//Tutorial Not to show DiceOffer
				if (SessionDb.DB.isBattleDefeatTutorial)
					continue;
				storeCell = Instantiate (DiceOfferCache).GetComponent<StoreCell> ();
			} else if (!string.IsNullOrEmpty (storeInfo [i].offerStartTime) && !string.IsNullOrEmpty (storeInfo [i].offerEndTime) && endTime - startTime >= 0 && storeInfo [i].purchaseCounter > 0) {
				//Tutorial Not to show DiceOffer
				if (SessionDb.DB.isBattleDefeatTutorial)
					continue;
				storeCell = Instantiate (DiceOfferCache).GetComponent<StoreCell> ();
            } else if (storeInfo[i].purchaseCounter > 0)
            {
                //Tutorial Not to show DiceOffer
                if (SessionDb.DB.isBattleDefeatTutorial)
                    continue;
                storeCell = Instantiate(DiceOfferCache).GetComponent<StoreCell>();
            }
            else {
				// Rows with purchaseCounter 0 and no qualifying offer times use the plain
				// template, even during the tutorial.
				storeCell = Instantiate (cacheObject).GetComponent<StoreCell> ();
			}
			storeCell.transform.SetParent (cacheObject.transform.parent, false);
			int canvasHeight = -1024;
			if (Utility.AspectRatio == Globals.AspectRatio.IPAD) {
				canvasHeight = -1180;
			}
			float cellY = canvasHeight - ((order - 1) * 550);
			if (order == storeInfo.Count) {
				cellY += 275;
			}
			order++;
			storeCell.Init (storeInfo [i], cellY);
		}
		storeCell = null;
	}

	/// <summary>
	/// Mirrors the coins builder with GemsOfferCache, and likewise reads the shared startTime and
	/// endTime fields.
	/// </summary>
	private void AddStoreGemsCells (List<StoreInfo> storeInfo, GameObject cacheObject)
	{
		StoreCell storeCell;

		int order = 1;
		for (int i = 0; i < storeInfo.Count; i++) {
			StoreInfo outerInfo = storeInfo [i];
			if (outerInfo.isLocalTime) {
				var sessionInfo = SessionDb.DB.GetOfferSessionInfo ();
				var info = sessionInfo.offerStratedList.Find (obj => obj.code == outerInfo.id);
				if (info != null) {
					var diff = ServerTimer.Instance.ServerTimeStamp - info.endTime;
					if (diff >= 0) {
						var remainingStartTime = (int)TimeCalculation.GetTotalRemainingSeconds (outerInfo.offerStartTime);
						if (remainingStartTime > 0) {
							continue;
                        }

                        var timerForOffers = int.Parse(outerInfo.timeForOffer);
						SessionDb.DB.GetOfferSessionInfo ().ChangeEndTime (outerInfo.id, ServerTimer.Instance.ServerTimeStamp + timerForOffers);
					}
				}
			}
			if (!string.IsNullOrEmpty (storeInfo [i].timeForOffer) && storeInfo [i].timeForOffer != "0") {
				storeCell = Instantiate (GemsOfferCache).GetComponent<StoreCell> ();
			} else if (!string.IsNullOrEmpty (storeInfo [i].offerStartTime) && !string.IsNullOrEmpty (storeInfo [i].offerEndTime) && endTime - startTime >= 0 && storeInfo [i].purchaseCounter > 0) {
				storeCell = Instantiate (GemsOfferCache).GetComponent<StoreCell> ();
            } else if (storeInfo[i].purchaseCounter > 0)
            {
                storeCell = Instantiate(GemsOfferCache).GetComponent<StoreCell>();
            }
            else {
				storeCell = Instantiate (cacheObject).GetComponent<StoreCell> ();
			}
			storeCell.transform.SetParent (cacheObject.transform.parent, false);
			int canvasHeight = -1024;
			if (Utility.AspectRatio == Globals.AspectRatio.IPAD) {
				canvasHeight = -1180;
			}
			float cellY = canvasHeight - ((order - 1) * 550);
			if (order == storeInfo.Count) {
				cellY += 275;
			}
			order++;
			storeCell.Init (storeInfo [i], cellY);
		}
		storeCell = null;
	}

	/// <summary>
	/// With ads left, shows the count as count/max, for example 3/5, and enables the button. At
	/// zero or below, it hides the counter, disables the button and starts the cooldown timer.
	/// Nothing changes when SessionDb.DB is null.
	/// </summary>
	private void AdsCellSetup ()
	{
		if (SessionDb.DB != null && SessionDb.DB.StoreWatchAdsCount > 0) {
			WatchAdsCounter.text = SessionDb.DB.StoreWatchAdsCount.ToString () + "/" + WatchAdsMaxCount.ToString ();
			AdsCountPanel.SetActive (true);
			WatchAdsButton.interactable = true;
			WatchAdsTimer.SetActive (false);
		} else {
			if (SessionDb.DB != null && SessionDb.DB.StoreWatchAdsCount <= 0) {
				// Unity cannot start a coroutine on an inactive object, so the timer starts only
				// while this object is active.
				if (gameObject.activeSelf)
					StartCoroutine ("RunTimerForAds");
				WatchAdsTimer.SetActive (true);
				AdsCountPanel.SetActive (false);
				WatchAdsButton.interactable = false;
			}
		}
	}

	/// <summary>
	/// Disables the button and either asks AdManager for an ad or shows the no-internet alert. One
	/// count is used after either branch.
	/// </summary>
	public void WatchAdsButtonClick () 
	{
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		WatchAdsButton.interactable = false;
		if (Utility.IsInternetAvailable ()) {
			AdManager.Instance.ShowAd (OnVideoWatched, "Store_Screen_Tab");
		} else {
			GameManager.Instance.alertController.ShowNoInternetConnectionAlert ();
		}
		if (SessionDb.DB != null) {
			SessionDb.DB.StoreWatchAdsCount--;
			WatchAdsCounter.text = SessionDb.DB.StoreWatchAdsCount.ToString () + "/" + WatchAdsMaxCount.ToString ();
			// On the last use, a new 60-second deadline is set only when the old one has passed,
			// so an unexpired deadline is kept. Example: a deadline of 900 at server time 1000
			// gives diff -100, so the deadline becomes 1060.
			if (SessionDb.DB.StoreWatchAdsCount <= 0) {
				long diff = SessionDb.DB.StoreWatchAdsLeftTime - ServerTimer.Instance.ServerTimeStamp;
				if (diff <= 0)
					SessionDb.DB.StoreWatchAdsLeftTime = ServerTimer.Instance.ServerTimeStamp + 60;
				if (gameObject.activeSelf)
					StartCoroutine ("RunTimerForAds");
				WatchAdsTimer.SetActive (true);
				AdsCountPanel.SetActive (false);
				WatchAdsButton.interactable = false;
			}
		}
	}

	/// <summary>
	/// Polls every frame, recomputing the seconds left from StoreWatchAdsLeftTime and the server
	/// timestamp and showing them. Once they reach zero or less, it refills the count to
	/// WatchAdsMaxCount and restores the counter and button.
	/// </summary>
	IEnumerator RunTimerForAds () 
	{
		if (SessionDb.DB != null) {
			long diff = SessionDb.DB.StoreWatchAdsLeftTime - ServerTimer.Instance.ServerTimeStamp;
			while (diff > 0) {
				diff = SessionDb.DB.StoreWatchAdsLeftTime - ServerTimer.Instance.ServerTimeStamp;
				WatchAdsRemainingTime.text = TimeCalculation.ConvertSecToString ((int)diff);
				yield return null;
			}
			if (diff <= 0) {
				SessionDb.DB.StoreWatchAdsCount = WatchAdsMaxCount;
				WatchAdsCounter.text = SessionDb.DB.StoreWatchAdsCount.ToString () + "/" + WatchAdsMaxCount.ToString ();
				AdsCountPanel.SetActive (true);
				WatchAdsButton.interactable = true;
				WatchAdsTimer.SetActive (false);
				StopCoroutine ("RunTimerForAds");
			}
		}
	}

	/// <summary>
	/// Callback from AdManager.ShowAd. In both cases it loads AdRewardAlertPanel from Resources and
	/// parents it to the canvas. A watched video sets isCoinRewards and CallFromStore before
	/// calling SetData, and an unwatched one calls AdsNOtAvailable.
	/// </summary>
	void OnVideoWatched (bool isVideoWatched)
	{
		if (isVideoWatched) {
			WatchAdsButton.interactable = true;
			GameObject RewardsAlert = Resources.Load ("Prefabs/UI/Alerts/AdRewardAlertPanel") as GameObject;
			if (RewardsAlert != null) {
				RewardsAlert = Instantiate (RewardsAlert) as GameObject;
				if (UIManager.Instance != null && UIManager.Instance.CanvasInstance != null) {
					// When the canvas has children, the alert goes under a child named Level,
					// which is then moved last so it draws on top.
					if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
						GameObject temp = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
						RewardsAlert.transform.SetParent (temp.transform, false);
						temp.transform.SetAsLastSibling ();
					} else {
						RewardsAlert.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
					}
				}

		
				// Scale and position are reset after parenting, so the alert sits at its parent's
				// origin at unit scale.
				RewardsAlert.transform.localScale = Vector3.one;
				RewardsAlert.transform.localPosition = Vector3.zero;
				if (RewardsAlert.GetComponent<AdRewardsAlert> () != null) {
					SessionDb.DB.isCoinRewards = true;
					SessionDb.DB.CallFromStore = true;
					RewardsAlert.GetComponent<AdRewardsAlert> ().SetData (isVideoWatched, "Store_Screen_Tab");
				}
			}
		} else {
			GameObject RewardsAlert = Resources.Load ("Prefabs/UI/Alerts/AdRewardAlertPanel") as GameObject;
			if (RewardsAlert != null) {
				RewardsAlert = Instantiate (RewardsAlert) as GameObject;
				if (UIManager.Instance != null && UIManager.Instance.CanvasInstance != null) {
					if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
						GameObject temp = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
						RewardsAlert.transform.SetParent (temp.transform, false);
						temp.transform.SetAsLastSibling ();
					} else {
						RewardsAlert.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
					}
				}

				RewardsAlert.transform.localScale = Vector3.one;
				RewardsAlert.transform.localPosition = Vector3.zero;
				if (RewardsAlert.GetComponent<AdRewardsAlert> () != null) {
					RewardsAlert.GetComponent<AdRewardsAlert> ().AdsNOtAvailable ();
				}
			}
		}
	}

	/// <summary>
	/// Opens a tab from the HUD and records hud for analytics. Only OffersView and noOfferAvailable
	/// are hidden first, so other views keep their state, and the matching allTabs toggle is
	/// switched on.
	/// </summary>
	public void HudButtonClick (string type, string hud)
	{
		_drivenType = hud;
		OffersView.SetActive (false);
		noOfferAvailable.SetActive (false);
		_currentTab = type;
		switch (type) {
		case "Offers":
			{
				if (storeOfferInfo.Count == 0) {
					noOfferAvailable.SetActive (true);
				}
				OffersView.SetActive (true);	
				allTabs [0].isOn = true;
				// The content is moved to a fixed anchored position each time this tab opens.
				offersContent.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (2062.573f,0f);
				break;
			}
		case "Coins":
			CoinsView.SetActive (true);
			allTabs [1].isOn = true;
			coinsContent.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (344.9163f,0f);
			
			break;
		case "Gems":
			GemsView.SetActive (true);	
			allTabs [2].isOn = true;
			gemsContent.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (344.9163f,0f);
			
			break;
		case "Lives":
			LivesView.SetActive (true);	
			allTabs [4].isOn = true;
			
			break;
		case "Dice":
			DiceView.SetActive (true);	
			diceContent.transform.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
			allTabs [3].isOn = true;
			// OpenDice runs one second later to open the dice panel.
			Invoke ("OpenDice", 1f);
			break;
		default:
			break;
		}
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_General_Effect);
	}

	/// <summary>
	/// Returns at once during the battle-defeat tutorial. Otherwise it hides every view,
	/// WatchAdsView included, then shows the chosen one; unlike HudButtonClick, it leaves the
	/// toggles and _drivenType untouched.
	/// </summary>
	public void StoreTabButtonClick (string type)
	{
		//Tutorial control
		if (SessionDb.DB.isBattleDefeatTutorial)
			return;
		OffersView.SetActive (false);
		CoinsView.SetActive (false);
		GemsView.SetActive (false);
		DiceView.SetActive (false);
		LivesView.SetActive (false);
		noOfferAvailable.SetActive (false);
		WatchAdsView.SetActive (false);
		_currentTab = type;
		switch (type) {
		case "Offers":
			{
				if (storeOfferInfo.Count == 0) {
					noOfferAvailable.SetActive (true);
				}
				OffersView.SetActive (true);	
				offersContent.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (2062.573f,0f);
				break;
			}
		case "Coins":
			CoinsView.SetActive (true);
			coinsContent.transform.GetComponent<RectTransform> ().anchoredPosition =  new Vector2 (344.9163f,0f);
			break;
		case "Gems":
			GemsView.SetActive (true);	
			gemsContent.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (344.9163f,0f);
			break;
		case "Lives":
			LivesView.SetActive (true);	
			break;
		case "Dice":
			DiceView.SetActive (true);
			diceContent.transform.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
			Invoke ("OpenDice", 1f);
			break;
		case "WatchAds":
			WatchAdsView.SetActive (true);
			break;
		default:
			break;
		}
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_General_Effect);
	}

	/// <summary>
	/// Works on diceContent's third child. It fires the Open trigger and turns on the DiceMain
	/// toggle only when that toggle is off, so repeated calls do not replay the animation.
	/// GetChild(2) throws when there are fewer than three children.
	/// </summary>
	void OpenDice ()
	{
		if (!diceContent.transform.GetChild (2).Find ("DiceMain").GetComponent<Toggle> ().isOn) {
	
			diceContent.transform.GetChild (2).GetComponent<Animator> ().SetTrigger ("Open");
			diceContent.transform.GetChild (2).Find ("DiceMain").GetComponent<Toggle> ().isOn = true;
		}
	}
	//Refresh UI store when the offer end time is ended
	public void RefreshOfferStore ()
	{
		// Rebuilds storeOfferInfo from gameDb and replaces the offer cells.
		RewardsSession.Instance.ChangeOfferCount ();
		storeOfferInfo.Clear ();
		// Every sibling except the five named templates is destroyed. Instantiate names each clone
		// with a (Clone) suffix, so no clone matches these names. Destroy is deferred, so the old
		// cells remain until the end of the frame.
		foreach (Transform child in OffersDefaultCellCache.transform.parent) {
			if (child.name != "gemsOfferItemCell" && child.name != "offerItemCell" && child.name != "coinsOfferItemCell" && child.name != "LivesOfferItemCell" && child.name != "XpOfferItemCell") {
				Destroy (child.gameObject);
			}
		}
		var stores = GameManager.Instance.gameDb.stores;
		for (int i = 0; i < stores.Count; i++) {
			if (Utility.IsParentShowing (stores [i]))
				continue;
			if (!Utility.IsValid (stores [i]))
				continue;
			// This selection differs from SetData. It has no showOnlyInOffer rule, and a window is
			// kept when its start time has passed and its end time has not.
			if (stores [i].offerBasedOnInstall) {
				if (!string.IsNullOrEmpty (stores [i].timeForOffer) && stores [i].timeForOffer != "0") {
					storeOfferInfo.Add (stores [i]);
				}
			} else {
				if (!string.IsNullOrEmpty (stores [i].offerStartTime) && !string.IsNullOrEmpty (stores [i].offerEndTime) && stores [i].purchaseCounter > 0) {
					double startTime = TimeCalculation.GetTotalRemainingSeconds (stores [i].offerStartTime);
					double endTime = TimeCalculation.GetTotalRemainingSeconds (stores [i].offerEndTime);
					if (startTime <= 0 && endTime >= 0) {
						storeOfferInfo.Add (stores [i]);
					}
				} else {
					// This branch also catches rows with only one of the two times, which are then
					// treated like rows with none.
					if (stores [i].purchaseCounter > 0) {
						storeOfferInfo.Add (stores [i]);
					}
				}
			}
		}
		storeOfferInfo.Sort ((x, y) => x.offerDisplayOrder.CompareTo (y.offerDisplayOrder));
		// The templates are activated so that clones start active, then hidden again afterwards.
		OffersDefaultCellCache.SetActive (true);
		OffersGemsCellCache.SetActive (true);
		OffersCoinsCellCache.SetActive (true);
		OffersLivesCellCache.SetActive (true);
		OffersXpCellCache.SetActive (true);
		AddStoreOffersCells (storeOfferInfo, OffersDefaultCellCache);
		OffersDefaultCellCache.SetActive (false);
		OffersGemsCellCache.SetActive (false);
		OffersCoinsCellCache.SetActive (false);
		OffersLivesCellCache.SetActive (false);
		OffersXpCellCache.SetActive (false);
		// The empty message shows only when the Offers tab is the one open.
		if (storeOfferInfo.Count == 0 && _currentTab == "Offers") {
			noOfferAvailable.SetActive (true);
		}
	}
	//Refresh UI lives Store base on device timer
	public void RefreshLivesUI ()
	{
		// Rebuilds the offers first, then clears and rebuilds the lives cells; storeLivesInfo is
		// not sorted here, matching SetData.
		RefreshOfferStore ();
		storeLivesInfo.Clear ();
		// Keeps only the templates named itemCell and LivesOfferItemCell.
		foreach (Transform child in LivesCellCache.transform.parent) {
			if (child.name != "itemCell" && child.name != "LivesOfferItemCell") {
				Destroy (child.gameObject);
			}
		}
		var stores = GameManager.Instance.gameDb.stores;
		for (int i = 0; i < stores.Count; i++) {
			if (Utility.IsParentShowing (stores [i]))
				continue;
			if (!Utility.IsValid (stores [i]))
				continue;
			string[] StoreProductCode = stores [i].productType.Split ('-');
			//Store info arrange based in the type
			if (stores [i].showOnlyInOffer == 0) {
				switch (StoreProductCode [0]) {
				case "oc58":
					switch (StoreProductCode [1]) {
					case "o1071":
						storeLivesInfo.Add (stores [i]);
						break;
					}
					break;
				}
			}
		}
		LivesCellCache.SetActive (true);
		LivesOfferCache.SetActive (true);
		AddStoreLivesCells (storeLivesInfo, LivesCellCache);
		LivesCellCache.SetActive (false);
		LivesOfferCache.SetActive (false);
	}
	//Refresh UI Coins Store base on device timer
	public void RefreshCoinsStore ()
	{
		// Same pattern for coins, with the list sorted by order before cloning.
		RefreshOfferStore ();
		storeCoinsInfo.Clear ();
		foreach (Transform child in CoinCellCache.transform.parent) {
			if (child.name != "itemCell" && child.name != "coinsOfferItemCell") {
				Destroy (child.gameObject);
			}
		}
		var stores = GameManager.Instance.gameDb.stores;
		for (int i = 0; i < stores.Count; i++) {
			if (Utility.IsParentShowing (stores [i]))
				continue;
			if (!Utility.IsValid (stores [i]))
				continue;
			string[] StoreProductCode = stores [i].productType.Split ('-');
			//Store info arrange based in the type
			if (stores [i].showOnlyInOffer == 0) {
				switch (StoreProductCode [0]) {
				case "oc58":
					switch (StoreProductCode [1]) {
					case "o1070":
						storeCoinsInfo.Add (stores [i]);
						break;
					}
					break;
				}
			}
		}
		storeCoinsInfo.Sort ((x, y) => x.order.CompareTo (y.order));
		CoinCellCache.SetActive (true);
		CoinsOfferCache.SetActive (true);
		AddStoreCoinsCells (storeCoinsInfo, CoinCellCache);
		CoinCellCache.SetActive (false);
		CoinsOfferCache.SetActive (false);
	}

	//Refresh UI Gems Store base on device timer
	public void RefreshGemsStore ()
	{
		RefreshOfferStore ();
		storeGemsInfo.Clear ();
		// Keeps only the templates named itemCell and gemsOfferItemCell.
		foreach (Transform child in GemCellCache.transform.parent) {
			if (child.name != "itemCell" && child.name != "gemsOfferItemCell") {
				Destroy (child.gameObject);
			}
		}
		var stores = GameManager.Instance.gameDb.stores;
		for (int i = 0; i < stores.Count; i++) {
			if (Utility.IsParentShowing (stores [i]))
				continue;
			if (!Utility.IsValid (stores [i]))
				continue;
			string[] StoreProductCode = stores [i].productType.Split ('-');
			//Store info arrange based in the type
			if (stores [i].showOnlyInOffer == 0) {
				switch (StoreProductCode [0]) {
				case "oc58":
					switch (StoreProductCode [1]) {
					case "o1069":
						storeGemsInfo.Add (stores [i]);
						break;
					}
					break;
				}
			}
		}
		storeGemsInfo.Sort ((x, y) => x.order.CompareTo (y.order));
		GemCellCache.SetActive (true);
		GemsOfferCache.SetActive (true);
		AddStoreGemsCells (storeGemsInfo, GemCellCache);
		GemCellCache.SetActive (false);
		GemsOfferCache.SetActive (false);
	}

	//Refresh UI Dice Store base on device timer
	public void RefreshDiceStore ()
	{
		RefreshOfferStore ();
		storeDiceInfo.Clear ();
		// Walks DiceOfferCache's parent and keeps only the templates named itemCell and
		// offerItemCell.
		foreach (Transform child in DiceOfferCache.transform.parent) {
			if (child.name != "itemCell" && child.name != "offerItemCell") {
				Destroy (child.gameObject);
			}
		}
		var stores = GameManager.Instance.gameDb.stores;
		for (int i = 0; i < stores.Count; i++) {
			if (Utility.IsParentShowing (stores [i]))
				continue;
			if (!Utility.IsValid (stores [i]))
				continue;
			string[] StoreProductCode = stores [i].productType.Split ('-');
			//Store info arrange based in the type
			if (stores [i].showOnlyInOffer == 0) {
				switch (StoreProductCode [0]) {
				case "oc78":
					storeDiceInfo.Add (stores [i]);
					break;
				}
			}
		}
		storeDiceInfo.Sort ((x, y) => x.order.CompareTo (y.order));
		DiceCellCache.SetActive (true);
		DiceOfferCache.SetActive (true);
		AddStoreDiceCells (storeDiceInfo, DiceCellCache);
		DiceCellCache.SetActive (false);
		DiceOfferCache.SetActive (false);
	}

	/// <summary>
	/// Shows the tutorial hand only in episode 1 when the computed level is 4 or 8, and sets
	/// isBattleDefeatTutorial. Example: 3 finished levels for episode index 0 gives 4, so the hand
	/// shows.
	/// </summary>
	private void SetHandPointer ()
	{
		SessionDb sessionDb = SessionDb.DB;
		int episodeIndex = sessionDb.GetCurrentEpisodeIndex ();
		// Finished levels are read for episodeIndex - 1, and 1 is added to get the next level.
		int lastUnlockedLevelIndex = sessionDb.GetFinishedLevelsInEpisode (episodeIndex - 1) + 1;
		if (episodeIndex == 1 && lastUnlockedLevelIndex == 4 || episodeIndex == 1 && lastUnlockedLevelIndex == 8) {
			SessionDb.DB.isBattleDefeatTutorial = true;
			// Reuses the shared tutorialHandObject when it exists, otherwise loads the
			// TutorialHand prefab.
			GameObject handPointer = Globals.Instance.tutorialHandObject;
			if (handPointer == null)
				handPointer = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
		
			handPointer.SetActive (true);
			// Parent choice runs in order: the HUD, then the canvas child named Level moved to the
			// front, then the canvas itself.
			if (UIManager.Instance.HudControllerInstance != null) {
				handPointer.transform.SetParent (UIManager.Instance.HudControllerInstance.transform, false);
			} else if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
				GameObject temp = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
				handPointer.transform.SetParent (temp.transform, false);
				temp.transform.SetAsLastSibling ();
			} else {
				handPointer.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
			}
			// The hand is renamed and moved last so it draws over its siblings.
			handPointer.name = "StoreDiceAlert";
			handPointer.transform.SetAsLastSibling ();
		
			Vector2 siblingSize = new Vector2 (-618, -519);
			handPointer.transform.GetComponent<RectTransform> ().anchoredPosition = siblingSize ;
			handPointer.transform.Find ("Parent").GetComponent<Animator> ().SetTrigger ("Tap");
			handPointer.transform.GetComponent<RectTransform> ().anchoredPosition = siblingSize ;
			handPointer.transform.Find ("Parent").GetComponent<Animator> ().SetTrigger ("Tap");
			// Turns back on the HUD blocker that Awake switched off.
			if (UIManager.Instance.HudControllerInstance != null)
				UIManager.Instance.HudControllerInstance._hudBloker.SetActive (true);	
		}
	}
}

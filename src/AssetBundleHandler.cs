/*
 * Downloads the asset bundles that a server lists, keeps them in Unity's cache, and loads them
 * into memory by name on request. CheckForDownloadableAssetBundles starts the details request. If
 * the server version differs from the one stored in PlayerPrefs, the server list is merged into
 * the saved list, forced bundles are ordered first, and the bundles are downloaded one at a time,
 * with bundleIndex marking the next one. Failures and completions all pass through
 * SKStatusCallback. It shows a try-again alert, skips failed optional bundles, and invokes the
 * launch callback once the forced bundles are done. LoadBundleToCache and the getters share
 * cachedBundles, and currentLoadingBundles keeps a name from being loaded twice at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AssetBundleHandler : MonoBehaviour
{
	/// <summary>
	/// Version string from the details response; LaunchGame writes it to BundlesVersion, so a later
	/// run that gets the same version skips the download pass.
	/// </summary>
	private string serverVersion = string.Empty;
	/// <summary>
	/// Loaded bundles keyed by bundle name; null until CheckForDownloadableAssetBundles runs, and
	/// IsBundleLoaded reports false for every name while it is null.
	/// </summary>
	private Dictionary<string, AssetBundle> cachedBundles;
	/// <summary>
	/// Names with a load coroutine in flight; a second request for such a name does not start
	/// another load.
	/// </summary>
	private List<string> currentLoadingBundles;
	/// <summary>
	/// Bundles shipped locally; a name's position here serves as its cache version, e.g. "Test2"
	/// gets 1 and an unknown name gets -1.
	/// </summary>
	private string[] StreamingAssetBundles = { "Test1", "Test2", "Test3"};
	/// <summary>
	/// Holds only the latest timer; each new request overwrites it, so StopCoroutine always stops
	/// the most recent one.
	/// </summary>
	private Coroutine timeOutCoroutine;
	/// <summary>
	/// Tells RetryForTheFailedRequest which step to run again after the alert is dismissed.
	/// </summary>
	private BundleStatus currentlyFailedRequest;
	private AssetBundlesList savedBundlesList;
	private OnMandateoryAssetsDownloadCompleted callBack;
	private AlertView alert;

	/// <summary>
	/// Position in savedBundlesList.list of the next bundle to download; because forced bundles are
	/// sorted first, bundleIndex &gt;= mandateroyAssetsCount means every forced entry is behind it.
	/// </summary>
	int bundleIndex;
	/// <summary>
	/// Number of forceDownload entries counted by SortAndRemoveUnnessaryItems.
	/// </summary>
	int mandateroyAssetsCount;
	/// <summary>
	/// Set when the launch callback fires, so LaunchGame invokes it at most once although several
	/// statuses reach it.
	/// </summary>
	bool gameLaunchInititaed;
		
	/// <summary>
	/// Empties both lookups and stops the latest timer; afterwards IsBundleLoaded is false for
	/// every name and no launch callback can fire.
	/// </summary>
	void Destroy()
	{
		if (cachedBundles != null)
		{
			cachedBundles.Clear ();
		}

		if (currentLoadingBundles != null)
		{
			currentLoadingBundles.Clear ();
		}

		cachedBundles = null;
		currentLoadingBundles = null;
		savedBundlesList = null;

		if (timeOutCoroutine != null)
		{
			StopCoroutine (timeOutCoroutine);
		}

		timeOutCoroutine = null;

		callBack = null;
	}

	/// <summary>
	/// The fetch coroutine starts before the saved list and dictionaries are assigned, but its
	/// first step yields on the web request, so these fields are set before the response is
	/// handled.
	/// </summary>
	public void CheckForDownloadableAssetBundles(OnMandateoryAssetsDownloadCompleted _callBack)
	{
		callBack = _callBack;

		GetAssetBundleDetailsFromSK ();

		savedBundlesList = AssetBundlesList.LoadFromFile();

		cachedBundles = new Dictionary<string, AssetBundle>();
		currentLoadingBundles = new List<string>();
	}
		
	#region USER_INFO

	/// <summary>
	/// Without a connection, the details step is marked as failed, so dismissing the alert runs
	/// this method again.
	/// </summary>
	void GetAssetBundleDetailsFromSK()
	{
		if (Utility.IsInternetAvailable ())
		{
			StartCoroutine(GetAssetDetails());
		}
		else
		{
			currentlyFailedRequest = BundleStatus.GETTING_BUNDLE_DETAILS_FAILED;
			SKStatusCallback (BundleStatus.NO_INTERNET);

		}
	}

	/// <summary>
	/// Merges the server list into the saved one. An unknown ID is appended, a changed "ts"
	/// overwrites the entry and clears assetDownloaded, and an equal "ts" leaves it alone. E.g.
	/// saved ID "7" ts "100" and server "7" ts "120" gives an updated entry that is downloaded
	/// again. The list is then pruned, sorted and written to file.
	/// </summary>
	void CheckForPendingAssets(Dictionary<string,object> response)
	{
		Dictionary<string,object> itemInfo = null;
		//adding newly added items in server
		(response ["list"] as List<object>).ForEach (item => 
		{
			itemInfo = item as Dictionary<string,object>;
			AssetBundleModel savedItem = savedBundlesList.list.Find (savedItem1 => savedItem1.ID == Convert.ToString(itemInfo["id"]));
			if(savedItem == null)
			{
				AssetBundleModel newItem = new AssetBundleModel ();
				newItem.ID = Convert.ToString (itemInfo ["id"]);
				newItem.bundleName = Convert.ToString (itemInfo ["type"]);
				newItem.timeStamp = Convert.ToString (itemInfo ["ts"]);
				newItem.path = Convert.ToString (itemInfo ["file_path"]);
				newItem.priority = Convert.ToInt32 (itemInfo ["download_priority"]);
				// Only the exact string "1" gives true; any other value, such as "true", gives
				// false.
				newItem.forceDownload = Convert.ToString (itemInfo ["force_download"]).Equals("1") ? true : false;
				newItem.cacheAssestOnLaunch = Convert.ToString (itemInfo ["cache_asset"]).Equals("1") ? true : false;

				savedBundlesList.list.Add (newItem);

			}
			else if(savedItem.timeStamp != Convert.ToString(itemInfo["ts"]))
			{
				//Updating the newly changed file details.
				savedItem.bundleName = Convert.ToString (itemInfo ["type"]);
				savedItem.timeStamp = Convert.ToString (itemInfo ["ts"]);
				savedItem.path = Convert.ToString (itemInfo ["file_path"]);
				savedItem.priority = Convert.ToInt32 (itemInfo ["download_priority"]);
				savedItem.forceDownload = Convert.ToString (itemInfo ["force_download"]).Equals("1") ? true : false;
				savedItem.cacheAssestOnLaunch = Convert.ToString (itemInfo ["cache_asset"]).Equals("1") ? true : false;
				savedItem.assetDownloaded = false;
			}
			else
			{
				Debug.Log ("ASSET BUNDLE ALREADY DOWNLOADED <>" + savedItem.bundleName +"<>");
			}
		});	

		SortAndRemoveUnnessaryItems (response ["list"] as List<object>);

		AssetBundlesList.SaveToFile (savedBundlesList);
	}
		
	/// <summary>
	/// Iterates over a copy made by ToList so entries can be removed from the original list while
	/// looping.
	/// </summary>
	void SortAndRemoveUnnessaryItems(List<object> list)
	{
		//Removing day old items from user saved list
		savedBundlesList.list.ToList().ForEach(savedItem => 
		{
			if(savedItem.forceDownload)
			{
				mandateroyAssetsCount++;
			}

			var isAvailable = false;
			// Linear scan of the server list for every saved entry, so the cost is the saved count
			// times the server count.
			for(var i = 0; i < list.Count; i++)
			{
				Dictionary<string,object> itemInfo = list [i] as Dictionary<string,object>;
				if (savedItem.ID == Convert.ToString (itemInfo ["id"])) 
				{
					isAvailable = true;
				}
			}

			if(!isAvailable)
			{
				savedBundlesList.list.Remove(savedItem);
			}

		});	

		//Sorting the assets, force download ones first
		//Forcedowload mandatory assets should be downloaded before showing main screen
		List<AssetBundleModel> dummy = savedBundlesList.list.OrderByDescending (item => item.forceDownload).ToList ();

		// Refills the same list instance instead of assigning the sorted one.
		savedBundlesList.list.Clear ();

		dummy.ForEach (item1 => 
		{
			savedBundlesList.list.Add(item1);
		});
	}

	/// <summary>
	/// Backed by PlayerPrefs; the getter stores an empty string when the key is missing, so a first
	/// run with a non-empty server version always goes through the download pass.
	/// </summary>
	public string BundlesVersion
	{
		get
		{
			if(!PlayerPrefs.HasKey("BundlesVersion"))
			{
				PlayerPrefs.SetString("BundlesVersion", string.Empty);
			}

			return PlayerPrefs.GetString("BundlesVersion");
		}

		set 
		{
			PlayerPrefs.SetString("BundlesVersion", value);
		}
	}

	#endregion

	#region BUNDLE_DOWNLOAD

	/// <summary>
	/// Requests the list for asset type 2 with a timeout timer running. On a success response it
	/// compares versions and either finishes at once or merges and starts downloading; any error or
	/// non-success text goes to the retry path.
	/// </summary>
	IEnumerator GetAssetDetails()
	{
		int assetType = 2;
		string url = SKConstants.UrlPrefix + "/unityAssets/unityAssetsList." + SKConstants.FILE_FORMAT + "?unity_asset_type="+assetType;

		WWW www = new WWW(url);
		timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, BundleStatus.GETTING_BUNDLE_DETAILS_FAILED));
		yield return www;

		if (www != null) 
		{
			Debug.Log("GetAssetDetails URL : ");
			// IsSuccess checks the raw text for the success substring before any JSON parsing.
			if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
			{
				var response = MiniJSON.Json.Deserialize (www.text) as Dictionary<string,object>;
				serverVersion = Convert.ToString (response ["version"]);
				// Stops the timer so it cannot dispose the request and report a failure after this
				// success.
				StopCoroutine (timeOutCoroutine);
				if (www != null)
				{
					www.Dispose ();
				}

				www = null;
				//Checking for already downloaded version
				if (serverVersion == BundlesVersion) 
				{
					SKStatusCallback (BundleStatus.LAUNCH_ASSETS_DOWNLOAD_COMPLETED);
					SKStatusCallback (BundleStatus.ALL_ASSETS_DOWNLOAD_COMPLETED);
				} else 
				{
					CheckForPendingAssets(response);

					InitiateAssetsDownload ();
				}

				// Sent after either branch; SKStatusCallback takes no action for this status.
				SKStatusCallback (BundleStatus.GETTING_BUNDLE_DETAILS_SUCESS);
			}
			else
			{
				StopCoroutine (timeOutCoroutine);
				if (www != null)
				{
					www.Dispose ();
				}

				www = null;
				currentlyFailedRequest = BundleStatus.GETTING_BUNDLE_DETAILS_FAILED;
				SKStatusCallback (BundleStatus.GETTING_BUNDLE_DETAILS_FAILED);
			}
		}
	}

	/// <summary>
	/// Shows a try-again alert and hooks TryAgainAction to its dismissal, keeping the alert so the
	/// handler can unhook itself.
	/// </summary>
	void ShowErrorMessage(string title, string message)
	{
		GameManager.Instance.alertController.ShowCommonAlert (title, message, AlertType.TryAgainAlert);
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_General_Effect);

		alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ();
		alert.AlertDismissAction += TryAgainAction;
	}

	/// <summary>
	/// Unhooks first so a later alert cannot fire this handler twice; the status argument is
	/// ignored and any dismissal retries.
	/// </summary>
	void TryAgainAction(bool status)
	{
		if (alert != null) 
		{
			alert.AlertDismissAction -= TryAgainAction;
			alert = null;
		}

		RetryForTheFailedRequest ();
	}

	/// <summary>
	/// A details failure reruns the whole fetch. A bundle failure downloads the failed bundle again
	/// and continues from there.
	/// </summary>
	void RetryForTheFailedRequest()
	{
		// Any other stored status does nothing.
		switch (currentlyFailedRequest) 
		{
			case BundleStatus.GETTING_BUNDLE_DETAILS_FAILED:
				GetAssetBundleDetailsFromSK ();
			break;

			case BundleStatus.BUNDLE_DOWNLOAD_FAILED:
				// bundleIndex is not advanced after a forced failure, so this retries the same
				// entry.
				DownloadPendingBundles ();
			break;
		}

	}

	/// <summary>
	/// After REQUEST_TIMEOUT seconds this disposes the request and reports the failure given by
	/// status. Only stopping the coroutine prevents that, because setting www to null here or in
	/// the caller changes only the local copy of the reference.
	/// </summary>
	IEnumerator SetTimeOutForRequest(WWW www, BundleStatus status)
	{
		yield return new WaitForSeconds (SKConstants.REQUEST_TIMEOUT);

		if (www != null) 
		{
			www.Dispose ();
			www = null;

			if(status == BundleStatus.GETTING_BUNDLE_DETAILS_FAILED)
			{
				currentlyFailedRequest = BundleStatus.GETTING_BUNDLE_DETAILS_FAILED;
				SKStatusCallback (BundleStatus.GETTING_BUNDLE_DETAILS_FAILED);
			}
			else if(status == BundleStatus.BUNDLE_DOWNLOAD_FAILED)
			{
				currentlyFailedRequest = BundleStatus.BUNDLE_DOWNLOAD_FAILED;
				SKStatusCallback (BundleStatus.BUNDLE_DOWNLOAD_FAILED);
			}
		}
	}

	/// <summary>
	/// Runs callback after REQUEST_TIMEOUT seconds; whether it has any effect is decided by the
	/// callback itself.
	/// </summary>
	IEnumerator SetTimeOutForBundleDownload(Action callback)
	{
		yield return new WaitForSeconds (SKConstants.REQUEST_TIMEOUT);

		if (callback != null) 
		{
			callback.Invoke ();
		}
	}

	#endregion

	#region CALLBACK
	/// <summary>
	/// Central handler for every status; it shows alerts, sends analytics, skips bundles and
	/// launches the game.
	/// </summary>
	void SKStatusCallback(BundleStatus status)
	{
		switch (status) 
		{
			case BundleStatus.GETTING_BUNDLE_DETAILS_SUCESS:
			break;

			case BundleStatus.GETTING_BUNDLE_DETAILS_FAILED:
				ShowErrorMessage(LocalizationManager.Instance.GetText("network"), LocalizationManager.Instance.GetText("networkNotAvailable"));
				Dictionary<string, object> failedLogData = new Dictionary<string, object>();
				failedLogData.Add("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
				failedLogData.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				if (SessionDb.DB != null)
				{
					failedLogData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					failedLogData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}

				AnalyticsManager.FireAnalyticsEvent("No_Internet", failedLogData);
			break;

			case BundleStatus.BUNDLE_DOWNLOAD_SUCCESS:
				//If mandatory assets are downloaded, allow to download the rest
				if(bundleIndex >= mandateroyAssetsCount && !gameLaunchInititaed)
				{
					SKStatusCallback (BundleStatus.LAUNCH_ASSETS_DOWNLOAD_COMPLETED);
				}
				Debug.Log ("BUNDLE ASSETS DOWNLOADED");
			break;

			case BundleStatus.BUNDLE_DOWNLOAD_FAILED:
				Debug.Log (">>>>>>>> BUNDLE ASSETS DOWNLOADED FAILED" + bundleIndex + mandateroyAssetsCount);
				//Stop downloading bundles.
				//Need to show error if a force bundle not downloaded
				if(mandateroyAssetsCount > 0 && bundleIndex < mandateroyAssetsCount)
				{
					ShowErrorMessage (LocalizationManager.Instance.GetText("network"), LocalizationManager.Instance.GetText("networkNotAvailable"));
				}
				//If download of some non mandatory item failed, continue with others
				else
				{
					bundleIndex++;
					DownloadPendingBundles ();
				}

			break;

			case BundleStatus.NO_INTERNET:
				Debug.Log ("No Internet Connection");
				ShowErrorMessage(LocalizationManager.Instance.GetText("network"), LocalizationManager.Instance.GetText("networkNotAvailable"));

				Dictionary<string, object> noNetlogData = new Dictionary<string, object>();
				noNetlogData.Add("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
				noNetlogData.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				if (SessionDb.DB != null)
				{
					noNetlogData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					noNetlogData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}

				AnalyticsManager.FireAnalyticsEvent("No_Internet", noNetlogData);

			break;

			case BundleStatus.LAUNCH_ASSETS_DOWNLOAD_COMPLETED:
				LaunchGame ();
			break;

			// Saves the list with its assetDownloaded flags before launching.
			case BundleStatus.ALL_ASSETS_DOWNLOAD_COMPLETED:
				if(savedBundlesList != null)
				{
					AssetBundlesList.SaveToFile (savedBundlesList);
				}

				LaunchGame ();
			break;
		}
	}

	#endregion

	#region EXTERNAL_API

	/// <summary>
	/// Writes BundlesVersion on every call, even when the callback has already fired; the
	/// completion paths call this twice in a row.
	/// </summary>
	void LaunchGame()
	{
		BundlesVersion = serverVersion;

		Debug.Log ("ALL ASSETS DOWNLOADED");
		if(callBack != null && !gameLaunchInititaed)
		{
			gameLaunchInititaed = true;
			callBack.Invoke ();
		}
	}

	/// <summary>
	/// If every saved entry is already marked as downloaded, both completions are sent at once;
	/// otherwise the walk starts at bundleIndex.
	/// </summary>
	void InitiateAssetsDownload()
	{
		//Checking for downloadable assets.
		//If there is no pending asset not available then inittiate the game launch.

		//Checking whether assets are available or not
		List<AssetBundleModel> dummy = savedBundlesList.list.FindAll (item => item.assetDownloaded == false);

		if(dummy.Count <= 0)
		{
			SKStatusCallback (BundleStatus.LAUNCH_ASSETS_DOWNLOAD_COMPLETED);
			SKStatusCallback (BundleStatus.ALL_ASSETS_DOWNLOAD_COMPLETED);
		}
		else
		{
			DownloadPendingBundles ();
		}
	}

	/// <summary>
	/// Walks the list recursively. Entries already in Unity's cache at their timestamp version are
	/// marked and skipped without yielding. The first uncached entry starts a download, and that
	/// download re-enters here on success. timeStamp must parse as an int, because int.Parse throws
	/// otherwise.
	/// </summary>
	void DownloadPendingBundles()
	{
		if(bundleIndex < savedBundlesList.list.Count)
		{
			AssetBundleModel model = savedBundlesList.list[bundleIndex];

			bool isAlreadyExits = Caching.IsVersionCached (model.path, int.Parse(model.timeStamp));

			if(isAlreadyExits)
			{
				model.assetDownloaded = true;
				bundleIndex++;

				DownloadPendingBundles ();
			}
			else
			{
				StartCoroutine(DownloadBundleFromServer(model, model.cacheAssestOnLaunch));
			}
		}
		//All the items are downloaded
		else
		{
			// Reaching the end of the list sends both completion statuses.
			SKStatusCallback (BundleStatus.LAUNCH_ASSETS_DOWNLOAD_COMPLETED);
			SKStatusCallback (BundleStatus.ALL_ASSETS_DOWNLOAD_COMPLETED);
		}
	}

	IEnumerator DownloadBundleFromServer(AssetBundleModel bundleModel, bool cacheAsset)
	{
		// A name already in flight ends this coroutine without sending any status, so the chain
		// waits on the first download.
		if (currentLoadingBundles.Contains(bundleModel.bundleName))
		{
			yield return null;
			yield break;
		}

		currentLoadingBundles.Add(bundleModel.bundleName);

		while (!Caching.ready)
		{
			yield return null;
		}

		WWW gameAssets = null;

		Debug.Log (">>>>>>>>>>>>>>" + bundleModel.path);

		// The timestamp doubles as the cache version, so a changed "ts" means a new download,
		// while an equal one can be served from the cache.
		gameAssets = WWW.LoadFromCacheOrDownload(bundleModel.path, int.Parse(bundleModel.timeStamp));

		// The lambda captures the local gameAssets, not a copy. The success and failure paths set
		// it to null, so a timer that fires late does nothing.
		timeOutCoroutine = StartCoroutine(SetTimeOutForBundleDownload(()=>{

			if(gameAssets != null)
			{
				gameAssets.Dispose();
				gameAssets = null;
				currentLoadingBundles.Remove(bundleModel.bundleName);
				Debug.LogError("BUNDLE ASSETS DOWNLOAD TIMEOUT** FAILED**<<" + bundleModel.bundleName + ">>");
				currentlyFailedRequest = BundleStatus.BUNDLE_DOWNLOAD_FAILED;
				SKStatusCallback (BundleStatus.BUNDLE_DOWNLOAD_FAILED);
			}
		}));

		yield return gameAssets;

		if (gameAssets != null) 
		{
			if (string.IsNullOrEmpty(gameAssets.error))
			{
				if (gameAssets != null && gameAssets.assetBundle != null) 
				{
					cachedBundles.Add(bundleModel.bundleName, gameAssets.assetBundle);
					// Bundles not meant to stay cached are unloaded at once with all their
					// objects; the download only fills Unity's cache.
					if(!cacheAsset)
					{
						UnloadAssetBundle(bundleModel.bundleName, true);
					}

					//Disable the time out coroutines
					StopCoroutine (timeOutCoroutine);
					currentLoadingBundles.Remove(bundleModel.bundleName);
					if (gameAssets != null)
					{
						gameAssets.Dispose();
					}
					gameAssets = null;
					bundleIndex++;

					bundleModel.assetDownloaded = true;

					// The next download starts before the success status is sent, so
					// BUNDLE_DOWNLOAD_SUCCESS already sees the advanced bundleIndex.
					DownloadPendingBundles ();

					Debug.Log("BUNDLE ASSETS DOWNLOADED<<" + bundleModel.bundleName + ">>");

					SKStatusCallback (BundleStatus.BUNDLE_DOWNLOAD_SUCCESS);
				}
				//BUNDLE REQUEST SUCCCESS BUT FAILED
				else
				{
					StopCoroutine (timeOutCoroutine);
					currentLoadingBundles.Remove(bundleModel.bundleName);
					if (gameAssets != null)
					{
						gameAssets.Dispose();
					}
					gameAssets = null;
					bundleModel.assetDownloaded = false;
					currentlyFailedRequest = BundleStatus.BUNDLE_DOWNLOAD_FAILED;
					Debug.LogError("BUNDLE ASSETS DOWNLOAD ** FAILED**<<" + bundleModel.bundleName + ">>");

					SKStatusCallback (BundleStatus.BUNDLE_DOWNLOAD_FAILED);
				}
			}
			//BUNDLE REQUEST FAILED
			else
			{
				StopCoroutine (timeOutCoroutine);
				currentLoadingBundles.Remove(bundleModel.bundleName);
				if (gameAssets != null)
				{
					gameAssets.Dispose();
				}
				gameAssets = null;
				bundleModel.assetDownloaded = false;
				currentlyFailedRequest = BundleStatus.BUNDLE_DOWNLOAD_FAILED;

				Debug.LogError("BUNDLE ASSETS DOWNLOAD NULL ** FAILED**<<" + bundleModel.bundleName + ">>");

				SKStatusCallback (BundleStatus.BUNDLE_DOWNLOAD_FAILED);
			}
		}
	}

	/// <summary>
	/// Loads one bundle through Unity's cache at the given version and reports it to callBack: the
	/// name on success, null on failure. A name already in flight gets its name back at once,
	/// before that bundle has loaded.
	/// </summary>
	IEnumerator LoadBundleFromCachedPath(string bundleName, string path, int version, OnBundleCached callBack = null)
	{
		if (currentLoadingBundles.Contains(bundleName))
		{
			if(callBack != null)
			{
				callBack.Invoke(bundleName);
			}
			yield return null;
			yield break;
		}

		currentLoadingBundles.Add(bundleName);

		while (!Caching.ready)
		{
			yield return null;
		}

		WWW www = WWW.LoadFromCacheOrDownload (path, version);
		yield return www;

		if (string.IsNullOrEmpty(www.error)) 
		{
			if (www.assetBundle != null) 
			{
				// Removes an existing entry first, because Dictionary.Add throws on a duplicate
				// key.
				if(cachedBundles.ContainsKey(bundleName))
				{
					cachedBundles.Remove(bundleName);
				}

				cachedBundles.Add(bundleName, www.assetBundle);
				if(callBack != null)
				{
					callBack.Invoke(bundleName);
				}

				currentLoadingBundles.Remove(bundleName);

				Debug.Log ("BUNDLE LOADED TO CACHE -->  << " + bundleName + ">>");
			}
			else
			{
				if(callBack != null)
				{
					callBack.Invoke(null);
				}
				currentLoadingBundles.Remove(bundleName);
			}

		} 
		else 
		{
			if(callBack != null)
			{
				callBack.Invoke(null);
			}
			currentLoadingBundles.Remove(bundleName);
			Debug.Log("BUNDLE **FAILED TO ** LOAD TO CACHE -->  << " + bundleName + " >>");
		}

		if (www != null)
		{
			www.Dispose();
		}
		www = null;
	}

	/// <summary>
	/// Same flow as the cached load, but it uses a plain request to the local path, and version
	/// takes no part in it.
	/// </summary>
	IEnumerator LoadBundleFromStreamingPath(string bundleName, string path, int version, OnBundleCached callBack = null)
	{
		if (currentLoadingBundles.Contains(bundleName))
		{
			if(callBack != null)
			{
				callBack.Invoke(bundleName);
			}
			yield return null;
			yield break;
		}

		currentLoadingBundles.Add(bundleName);

		while (!Caching.ready)
		{
			yield return null;
		}

		WWW www = new WWW (path);
		yield return www;

		if (string.IsNullOrEmpty(www.error)) 
		{
			if (www.assetBundle != null) 
			{
				Debug.Log("BUNDLE LOADED TO CACHE -->  << " + bundleName + ">>");

				if(cachedBundles.ContainsKey(bundleName))
				{
					cachedBundles.Remove(bundleName);
				}


				cachedBundles.Add(bundleName, www.assetBundle);

				if(callBack != null)
				{
					callBack.Invoke(bundleName);
				}

				currentLoadingBundles.Remove(bundleName);
			}
			else
			{
				if(callBack != null)
				{
					callBack.Invoke(null);
				}
				currentLoadingBundles.Remove(bundleName);
			}
		} 
		else 
		{
			if(callBack != null)
			{
				callBack.Invoke(null);
			}
			currentLoadingBundles.Remove(bundleName);
			Debug.Log("BUNDLE **FAILED TO ** LOAD TO CACHE -->  << " + bundleName + " >>");
		}

		if (www != null)
		{
			www.Dispose();
		}
		www = null;
	}

	/// <summary>
	/// Yields on the nested coroutine, so a caller that yields on this resumes only after the load
	/// has finished.
	/// </summary>
	IEnumerator LoadBundleSynchronously(string bundleName, string path, int version, OnBundleCached callBack = null)
	{
		yield return StartCoroutine(LoadBundleFromCachedPath(bundleName, path, version, callBack));
	}

	IEnumerator LoadLocalBundleSynchronously(string bundleName, string path, int version, OnBundleCached callBack = null)
	{
		yield return StartCoroutine(LoadBundleFromStreamingPath(bundleName, path, version, callBack));
	}

	bool BundleFromStreamingPath(string bundleName)
	{
		bool status = false;

		status = StreamingAssetBundles.Contains (bundleName);

		return status;
	}

	/// <summary>
	/// Returns -1 for a name that is not shipped locally.
	/// </summary>
	int GetLocalBundleIndex(string bundleName)
	{
		int index = System.Array.FindIndex (StreamingAssetBundles, (string item) => item == bundleName);

		return index;
	}

	/// <summary>
	/// Plain substring test on the raw response text; a null argument throws.
	/// </summary>
	public bool IsSuccess(string status)
	{
		bool value =status.Contains (s_RequestSuccessString);
		return value;
	}

	/// <summary>
	/// Server entries take precedence over local ones. A name found in neither logs an error and
	/// returns without calling back. An already loaded name calls back at once.
	/// </summary>
	public void LoadBundleToCache(string bundleName, OnBundleCached callBack = null)
	{
		//Check if bundle is available
		AssetBundleModel item = savedBundlesList.list.Find(item1 => item1.bundleName == bundleName);

		if(item == null && BundleFromStreamingPath(bundleName) == false)
		{
			Debug.LogError("*********** BUNDLE NOT AVAILABLE IN SERVER AND ALSO LOCALLY******");
			return;
		}

		//Bundle already loaded
		if(IsBundleLoaded(bundleName))
		{
			if(callBack != null)
			{
				callBack.Invoke(bundleName);
			}

			return;
		}

		string path = "";
		int version = 0;

		//Check if it's server bundle
		if (item != null)
		{
			path = item.path;
			version = int.Parse (item.timeStamp);

			UnloadAssetBundle (bundleName, true);
			StartCoroutine (LoadBundleFromCachedPath (bundleName, path, version, callBack));
		} 
		//Streaming path
		else
		{
			// Builds a file URI from the local bundle folder; the version is the name's index in
			// StreamingAssetBundles.
			path = new System.Uri (SKConstants.LOCAL_ASSET_BUNDLE_PATH + bundleName).AbsoluteUri;
			version = GetLocalBundleIndex (bundleName);

			UnloadAssetBundle (bundleName, true);
			StartCoroutine (LoadBundleFromStreamingPath (bundleName, path, version, callBack));
		}
	}

	/// <summary>
	/// Returns null for a name that is not loaded.
	/// </summary>
	public AssetBundle GetAssetBundle(string bundleName)
	{
		AssetBundle ab = null;

		if (IsBundleLoaded (bundleName)) 
		{
			ab = cachedBundles [bundleName];

			return ab;
		}

		return ab;
	}

	public UnityEngine.Object GetAssetFromBundle(string bundleName, string assetName)
	{
		UnityEngine.Object asset = null;

		if (IsBundleLoaded (bundleName)) 
		{
			asset = cachedBundles [bundleName].LoadAsset (assetName);
		} 
		else 
		{
			Debug.LogError ("ASSET BUNDLE **NOT LOADED** << " + bundleName + " >>");
		}

		return asset;
	}

	/// <summary>
	/// Unload(true) also destroys objects already loaded from the bundle, and Unload(false) leaves
	/// them alive; the name is then removed from both lookups.
	/// </summary>
	public void UnloadAssetBundle(string bundleName, bool allObjects)
	{
		if (IsBundleLoaded (bundleName)) 
		{
			AssetBundle bundle = cachedBundles [bundleName];
			bundle.Unload (allObjects);
			bundle = null;

			if(cachedBundles.ContainsKey(bundleName))
			{
				cachedBundles.Remove (bundleName);
			}

			if(currentLoadingBundles.Contains(bundleName))
			{
				currentLoadingBundles.Remove (bundleName);
			}

		}
	}

	public bool IsBundleLoaded(string bundleName)
	{
		if (cachedBundles == null)
		{
			return false;
		}

		return cachedBundles.ContainsKey (bundleName);
	}

	/// <summary>
	/// False when the bundle is not loaded, even if the asset exists in it.
	/// </summary>
	public bool CheckAssetAvailabilityInBundle(string bundleName, string fileName)
	{
		if (!IsBundleLoaded (bundleName)) 
		{
			return false;
		}

		return cachedBundles[bundleName].Contains (fileName);

	}

	/// <summary>
	/// True when the name is on the server list or shipped locally; it says nothing about whether
	/// the bundle is loaded.
	/// </summary>
	public bool IsBundleAvailable(string bundleName)
	{
		AssetBundleModel item = savedBundlesList.list.Find(item1 => item1.bundleName == bundleName);

		if(item == null && BundleFromStreamingPath(bundleName) == false)
		{
			return false;
		}

		return true;
	}

	#endregion

	/// <summary>
	/// The literal text IsSuccess looks for in a raw response.
	/// </summary>
	private static string s_RequestSuccessString = "\"status\":\"success\"";
}

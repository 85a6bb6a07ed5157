/*
 * Checks for the Google Play expansion (OBB) file at startup and hands control back through
 * GameManager.Instance.OnExpansionFileSuccessfulDownload. That happens at once when there is no
 * expansion path or the main file is already present. If the main file is missing, Init starts a
 * fetch and LoadGame makes the call once the file has loaded. Init must run first because LoadGame
 * reads the expPath it sets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DownloadObbExample : MonoBehaviour
{
	private  bool downloadStarted=false;
	private string expPath = string.Empty;

	public void Init(){

		expPath = GooglePlayDownloader.GetExpansionFilePath ();
		if (expPath == null) {
			AnalyticsManager.FireLaunchTestEvent("4_7_OBB_ExpansionFilePath_DoesNotExists");
			GameManager.Instance.OnExpansionFileSuccessfulDownload ();
		} else {
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
			if(mainPath == null){
				AnalyticsManager.FireAnalyticsEvent("OBB_Start_Downloading", null);
				GooglePlayDownloader.FetchOBB ();
				StartCoroutine(LoadGame());
			}else{
				AnalyticsManager.FireLaunchTestEvent("OBB_File_Available");
				GameManager.Instance.OnExpansionFileSuccessfulDownload ();
			}
		}
	}
	protected IEnumerator LoadGame() {
		string mainPath;
		do
		{
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		} while (mainPath == null);

		if(!downloadStarted){
			downloadStarted = true;
			string uri = "file://" + mainPath;
			AnalyticsManager.FireAnalyticsEvent("OBB_Finish_Downloading", null);
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
			yield return www; //wait until the www resource becomes available or it fails
			AnalyticsManager.FireLaunchTestEvent("OBB_File_Downloaded_and_Loaded");
			GameManager.Instance.OnExpansionFileSuccessfulDownload ();
		}
	}
}

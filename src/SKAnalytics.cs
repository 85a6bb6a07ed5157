using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using System.Text;
using System.Globalization;

/// <summary>
/// PELBEZA analytics to monitor the events and errors in the application
/// </summary>
public class SKAnalytics {
	
	/** This is constant*/
	private const int maxSavedEventsList = 20;
	/// <summary>
	/// The data string to be written to xml
	/// </summary>
	private string totalEventsData = string.Empty;
	/// <summary>
	/// The data string temporarily added to send to server
	/// </summary>
	private string tempEventsData = string.Empty;
	/// <summary>
	/// The xml data path for appending current events to xml file
	/// </summary>
	private string xmlDataPath;
	/// <summary>
	/// The xml data path for saving current data for sending to server
	/// when previously appended data is uploaded successfully
	/// </summary>
	private string xmlDataPathTemp;
	/// <summary>
	/// Analytic events data path.
	/// </summary>
	private string analyticsDataPath;
	/// <summary>
	/// The session details path.
	/// </summary>
	private string sessionDetailsPath;
	/// <summary>
	/// The instance.
	/// </summary>
	private static SKAnalytics _instance;

	/// <summary>
	/// Only one timer handle is kept, so a second upload that overlaps the first overwrites it.
	/// </summary>
	private Coroutine timeOutCoroutine;

	/// <summary>
	/// Initializes a new instance of the <see cref="SKAnalytics"/> class.
	/// </summary>
	public SKAnalytics ()
	{
		analyticsDataPath = Utility.getDataPath () + "/AnalyticsData";
		
		xmlDataPath = analyticsDataPath + "/data.xml";
		xmlDataPathTemp = analyticsDataPath + "/dataTemp.xml";
		sessionDetailsPath = analyticsDataPath + "/sessionDetails.plist";
		
		/** Checking and creating folder if required*/
		if(!File.Exists(analyticsDataPath))
		Utility.checkDirectory(analyticsDataPath);
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static SKAnalytics Instance
	{
		get 
		{
			if (_instance == null)
			{
				_instance = new SKAnalytics();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Raises the session start.
	/// </summary>
	public void onSessionStart(int gameLevel)
	{
		bool createAnalyticsFile = true;
		
		// A leftover session file means the previous session was never closed, so it is ended and
		// uploaded first. Otherwise only what is buffered in memory is sent; data.xml itself is
		// not read here.
		if (System.IO.File.Exists (sessionDetailsPath)) {
			createAnalyticsFile = onSessionEnd ();
		}
		else if (System.IO.File.Exists (xmlDataPath)) {
			sendEventDetailsToServer ();
		}

		//session details data
		string sessionStartTimestamp = ServerTimer.Instance.TimeStamp.ToString ();
		Hashtable sessionData = new Hashtable ();
		sessionData ["sessionTimeStamp"] = sessionStartTimestamp;
		// This file's presence marks an open session. onSessionEnd and onLogEvent read the start
		// time back from it.
		PListManager.SavePlistToFile (sessionDetailsPath, sessionData);
		sessionData = null;

		//session start data
		string location = "India";
		string advertisingId = string.Empty;

		// The country name comes from the fixed en-US culture, not from the device settings.
		CultureInfo cul = new CultureInfo("en-US",true);
		RegionInfo info;
		info = new RegionInfo(cul.Name);
		location = info.DisplayName;
		cul=null;
		info = null;
		
		//getting advertisement id
		
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		
		AndroidJavaClass cls_AdvertisingIdClient = new AndroidJavaClass ("com.google.android.gms.ads.identifier.AdvertisingIdClient");
		AndroidJavaObject Info = cls_AdvertisingIdClient.CallStatic<AndroidJavaObject> ("getAdvertisingIdInfo", new object[]{obj_Activity});
		
		advertisingId = Info.Call<string> ("getId").ToString ();
		
		//building data for server
		string username = GameManager.Instance.skAPIHandler.Username;
		string gameVersion = GameManager.Instance.currentGameVersion;
		string platform = SystemInfo.operatingSystem.ToString ();
		string deviceModel = SystemInfo.deviceType.ToString ();
		
		string timestamp = sessionStartTimestamp;

		string xmlData;

		// CDATA lets the query's & and = characters sit inside XML without escaping. Each record
		// must stay one <url> element, because the batch count looks for that tag.
		xmlData = "<url><![CDATA[sessions/start?deviceOs="+platform+"&appVersion="+gameVersion+"&deviceType="+deviceModel+
			"&udid="+SessionDb.DB.userInfo.udid+"&ts="+timestamp+"&lat=&idfa="+WWW.EscapeURL(advertisingId)+
				"&longi=&countryName="+location+"&segment=&level="+gameLevel.ToString()+"&jailBroken=0&deviceToken=&idfa="+advertisingId+"]]></url>";

		// This is only buffered; nothing is sent until the batch threshold is reached or a session
		// ends.
		totalEventsData += xmlData;


	}
	
	/// <summary>
	/// Raises the session end.
	/// </summary>
	public bool onSessionEnd()
	{
		//Getting session start details
		string sessionStartTimestamp = string.Empty;
		
		if (System.IO.File.Exists (sessionDetailsPath)) {
			Hashtable sessionData = new Hashtable();
			PListManager.ParsePListFile (sessionDetailsPath, out sessionData);
			sessionStartTimestamp = sessionData ["sessionTimeStamp"] as string;
		} else {
			// With no recorded session start, nothing is appended or sent.
			return false;
		}

		//current timestamp
		string timestamp = ServerTimer.Instance.TimeStamp.ToString ();

		string location = "India";
		
		CultureInfo cul = new CultureInfo("en-US",true);
		RegionInfo info;
		info = new RegionInfo(cul.Name);
		location = info.DisplayName;
		cul=null;
		info = null;
		
		
		//building data for server
		string username = GameManager.Instance.skAPIHandler.Username;
		string platform = SystemInfo.operatingSystem.ToString ();
		string deviceModel = SystemInfo.deviceType.ToString ();

		string xmlData;

		xmlData = "<url><![CDATA[sessions/end?deviceOs="+platform+"&deviceType="+deviceModel+
			"&udid="+SessionDb.DB.userInfo.udid+"&ts="+timestamp+"&sessionStartTs="
				+sessionStartTimestamp+"&lat=&longi=&countryName="+location+"]]></url>";

		totalEventsData += xmlData;
		File.Delete (sessionDetailsPath);

		sendEventDetailsToServer ();

		return true;
	}
	
	/// <summary>
	/// Raises the log event.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="eventInfo">Event data.</param>
	public void onLogEvent(string eventName, Hashtable eventInfo)
	{
		//Getting session start details
		string sessionStartTimestamp = string.Empty;
		
		if (System.IO.File.Exists (sessionDetailsPath)) {
			Hashtable sessionData = new Hashtable();
			PListManager.ParsePListFile (sessionDetailsPath, out sessionData);
			// If no session file exists, sessionStartTs is sent empty.
			sessionStartTimestamp = sessionData ["sessionTimeStamp"] as string;
		} 

		//current timestamp
		float timestamp = ServerTimer.Instance.TimeStamp;
		
		string location = "India";
		
		CultureInfo cul = new CultureInfo("en-US",true);
		RegionInfo info;
		info = new RegionInfo(cul.Name);
		location = info.DisplayName;
		cul=null;
		info = null;
		
		
		//building data for server
		string username = GameManager.Instance.skAPIHandler.Username;
		string gameVersion = GameManager.Instance.currentGameVersion;
		string platform = SystemInfo.operatingSystem.ToString ();
		string deviceModel = SystemInfo.deviceType.ToString ();

		// The timestamp is cut to whole units by the int cast, e.g. 1712.9 becomes 1712.
		string totalData = "<url><![CDATA[events/add?name="+eventName+"&deviceOs="+platform+"&appVersion="+gameVersion+"&deviceType="+deviceModel+
				"&udid="+SessionDb.DB.userInfo.udid+"&userName="+username+"&ts="+( (int) timestamp).ToString()+"&sessionStartTs="
				+sessionStartTimestamp+"&lat=&longi=&countryName="+location;

		string data =  string.Empty;
		
		// Parameters are appended as &key=value in Hashtable enumeration order, which is not the
		// insertion order. A null table adds nothing.
		if (eventInfo != null) {
			foreach (DictionaryEntry datakey in eventInfo) {
				data = data+"&"+datakey.Key+"="+datakey.Value;
			}
		}
		
		totalData = totalData+data+"]]></url>";
		totalEventsData += totalData;
		
		// The count includes the record just added, so the batch is sent once 20 or more records
		// are buffered.
		if(getNumberOfEntriesAvailableInFile() >= maxSavedEventsList)
		{
			sendEventDetailsToServer();
		}
	}

	/// <summary>
	/// Sends the event details to server.
	/// </summary>
	private void sendEventDetailsToServer()
	{
		if(string.IsNullOrEmpty(totalEventsData) || !string.IsNullOrEmpty(tempEventsData))
			return;

		// The batch moves to tempEventsData before sending. Events logged during the upload
		// collect separately and are not sent twice.
		tempEventsData = totalEventsData;
		totalEventsData = string.Empty;

		string sendData = "<root>"+tempEventsData+"</root>";
		uploadAnalyticsDataToSK(UTF8Encoding.UTF8.GetBytes(sendData), this);

	}

	private IEnumerator SetTimeOutForDataUpload (Action callback)
	{
		yield return new WaitForSeconds( SKConstants.REQUEST_TIMEOUT );
		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// Uploads the analytics data to PELBEZA.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="skAnalyticInstanse">PELBEZA analytic instanse.</param>
	public void uploadAnalyticsDataToSK(byte[] data, SKAnalytics skAnalyticInstanse)
	{
		GameManager.Instance.StartCoroutine (uploadAnalyticsData (SKConstants.AnalyticsUrl, data, skAnalyticInstanse));
	}
	
	/// <summary>
	/// Uploads the analytics data.
	/// </summary>
	/// <returns>The analytics data.</returns>
	/// <param name="url">URL.</param>
	/// <param name="data">Data.</param>
	/// <param name="skAnalyticInstanse">PELBEZA analytic instanse.</param>
	private IEnumerator uploadAnalyticsData(string url, byte[] data, SKAnalytics skAnalyticInstanse)
	{
		WWW www = new WWW(url, data);

		// A timer of SKConstants.REQUEST_TIMEOUT seconds runs alongside the request. If it fires
		// first, it disposes the request and resolves the batch itself.
		timeOutCoroutine = GameManager.Instance.StartCoroutine (SetTimeOutForDataUpload (() => {
			if (www != null) {
				www.Dispose();
				www = null;
				AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE.Failed);
			}

			return;

		}));

		yield return www;

		// Stopping the timer on completion keeps the batch from being resolved a second time.
		if (timeOutCoroutine != null) {
			GameManager.Instance.StopCoroutine (timeOutCoroutine);
		}

		timeOutCoroutine = null;

		if (www.error == null) {
			// A transport success is not enough: the response body must also pass IsAPISuccess, or
			// the batch is re-queued.
			if (SKApiHandler.IsAPISuccess(www.text)) {
				AnalyticsDataUploadStatusCallBack (SERVER_REQUEST_RESPONSE.Success);
			} else {
				AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE.Failed);
			}
		} else {
			AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE.Failed);
		}
		
		
		www.Dispose ();
		www = null;
	}
	
	/// <summary>
	/// Analytics data upload status call back.
	/// </summary>
	/// <param name="status">Status.</param>
	public void AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE status)
	{
		if(status == SERVER_REQUEST_RESPONSE.Success)
		{
			tempEventsData = string.Empty;
		}
		else
		{
			// The failed batch goes back ahead of anything logged since, keeping the original
			// order: temp "A" plus total "B" gives "AB".
			totalEventsData = tempEventsData+totalEventsData;
			tempEventsData = string.Empty;
		}
	}
	
	/// <summary>
	/// The file ends up holding the memory buffer followed by the previously saved records. Nothing
	/// is written when both are empty.
	/// </summary>
	public void movePendingDataToMainFile()
	{
		//get pending data
		if(File.Exists(xmlDataPath))
		{
			totalEventsData += File.ReadAllText (xmlDataPath);
		}
		
		if(totalEventsData.Length >=1)
		{
			//delete pending data
			File.Delete (xmlDataPath);
			//resave it
			File.WriteAllText (xmlDataPath, totalEventsData);
		}
	}

	/// <summary>
	/// Any records already in memory are replaced, not merged, by the file contents, and the file
	/// is then deleted.
	/// </summary>
	public void GetPendingEventDataFromFile()
	{
		//get pending data
		if(File.Exists(xmlDataPath))
		{
			totalEventsData = File.ReadAllText (xmlDataPath);
			
			//delete pending data
			File.Delete (xmlDataPath);
		}
	}

	/// <summary>
	/// Counts non-overlapping "&lt;url&gt;" tags in the memory buffer, e.g.
	/// "&lt;url&gt;a&lt;/url&gt;&lt;url&gt;b&lt;/url&gt;" gives 2.
	/// </summary>
	private int getNumberOfEntriesAvailableInFile()
	{
		string completeDataString = totalEventsData;
		string subString = "<url>";
		int count = 0;
		int index = completeDataString.IndexOf(subString, 0);
		while(index!=-1)
		{
			index = completeDataString.IndexOf(subString, index+subString.Length);
			count++;
		}
		return count;
	}

	/// <summary>
	/// Failed takes the value 2.
	/// </summary>
	public enum SERVER_REQUEST_RESPONSE
	{
		Success = 1,
		Failed,
	};  	
}

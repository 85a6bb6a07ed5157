#pragma warning disable

using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using MiniJSON;

public class SessionSyncHandler : MonoBehaviour
{
    private int usergameLevel = 1;
    private int userSessionsCount = -1;
    private string profileName = string.Empty;

    private Coroutine timeOutCoroutine = null;

    private OnSyncCompletion callBackOnSyncProcessCompletion = null;

    private bool isUserExists;
    private bool isSessionExists;
	public float amountPurchased=0.0f;

    private string l_UserID = string.Empty;
    public bool IsValidSession()
    {
        if (this.isUserExists == true && this.isSessionExists == true && this.usergameLevel >= 2)
        {
            return true;
        }
        return false;
    }
    //Check If the current session is Valid and take desicion on Game Launch
    public void CheckForSessionSyncOptions(string gameCenterID, OnSyncCompletion _callBack)
    {
        this.callBackOnSyncProcessCompletion = _callBack;

        // then first we have to reset usergamelevel. sessionscount and profileName
        this.usergameLevel = 1;
        this.userSessionsCount = -1;
        this.profileName = string.Empty;

        if (!Utility.IsInternetAvailable())
        {
            if (this.callBackOnSyncProcessCompletion != null)
            {
                this.callBackOnSyncProcessCompletion(false);
            }
            return;
        }

        if (string.IsNullOrEmpty(gameCenterID))
        {
            if (this.callBackOnSyncProcessCompletion != null)
            {
                this.callBackOnSyncProcessCompletion(false);
            }
            return;
        }

        string currentThirdPartyId = SessionDb.DB.userInfo.thirdPartyUDId;

        if (string.IsNullOrEmpty(currentThirdPartyId))
        {
            this.CheeckForUserExistancy(gameCenterID, false);
            return;
        }

        if (currentThirdPartyId != gameCenterID)
        {
            this.CheeckForUserExistancy(gameCenterID, true);
            return;
        }

        if (this.callBackOnSyncProcessCompletion != null)
        {
            this.callBackOnSyncProcessCompletion(false);
        }
    }

    //Analytics
    void AddSessionAnalytics()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        int isGameCenter = -1;

#if UNITY_IOS
        isGameCenter = Social.localUser.authenticated == true ? 1 : 0;
#elif UNITY_ANDROID
        isGameCenter = 0;

#endif

        if (isGameCenter > -1)
        {
            parameters.Add("isGameCenter", isGameCenter);

            if (SessionDb.DB != null)
            {
                parameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                parameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            }
            AnalyticsManager.FireAnalyticsEvent("Session_Sync", parameters);
        }
    }

    //Sync New Session
    private void CheeckForUserExistancy(string gameCenterID, bool isCurrentSessionSyncedToGC)
    {
        StartCoroutine(this.CheckForUserInSk(gameCenterID, delegate (bool userExists, string profileName, string skUDID) {

            if (!userExists)
            {
                if (!isCurrentSessionSyncedToGC)
                {
                    StartCoroutine(this.UpdateUserIdWithThirdPartyUDID(SessionDb.DB.userInfo.udid, gameCenterID, delegate (bool status, string pName, string skUdid)
                    {
                        SessionDb.DB.userInfo.thirdPartyUDId = gameCenterID;
                        SessionDb.DB.userInfo.defaultProfileName = pName;
                        SessionDb.DB.userInfo.skUDID = skUdid;
                        UserInfo.SaveToFile(SessionDb.DB.userInfo);

                        var isDataResetRequired = PlayerPrefs.GetInt("isDataResetRequired");
                        if (isDataResetRequired.Equals(1))
                        {
                            PlayerPrefs.SetInt("dataReset", 0);
                            SessionDb.DB.dataReset = false;
                        }

                        if (PlayerPrefs.GetInt("dataReset").Equals(0) && SessionDb.DB.dataReset == false && GameManager.Instance.gameResetUpdateAlertView != null)
                        {

                            l_UserID = SessionDb.DB.userInfo.thirdPartyUDId;
                            GameManager.Instance.gameResetUpdateAlertView.SetActive(true);
                            GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().OnAcceptCallback += this.DataResetCallback;
							GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().iapAmount=Mathf.CeilToInt(amountPurchased);
                            GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().DataEnable();
                        }
                        else
                        {
                            if (this.callBackOnSyncProcessCompletion != null)
                                this.callBackOnSyncProcessCompletion(false);

                            this.AddSessionAnalytics();
                        }
                    }));
                }
                else
                {
                    // Check With the CurremtUser Id is exist or not.
                    // if it exist then load the session of currentUser
                    // if not create fresh session with google id - show tutorial
                    string devUdid = WWW.EscapeURL(SessionDb.DB.userInfo.udid);
                    StartCoroutine(this.CheckForUserInSk(devUdid, delegate (bool status, string pName, string skUdid) {
                        if (status == true)
                        {
                            if (this.IsValidSession() == true)
                            {
                                var isDataResetRequired = PlayerPrefs.GetInt("isDataResetRequired");
                                if (isDataResetRequired.Equals(1))
                                {
                                    PlayerPrefs.SetInt("dataReset", 0);
                                    SessionDb.DB.dataReset = false;
                                }

                                if (PlayerPrefs.GetInt("dataReset").Equals(0) && SessionDb.DB.dataReset == false && GameManager.Instance.gameResetUpdateAlertView != null)
                                {

                                    l_UserID = gameCenterID;
                                    GameManager.Instance.gameResetUpdateAlertView.SetActive(true);
                                    GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().OnAcceptCallback += this.DataResetCallback;
									GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().iapAmount=Mathf.CeilToInt(amountPurchased);
                                    GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().DataEnable();
                                }
                                else
                                {
                                    StartCoroutine(this.UpdateUserIdWithThirdPartyUDID(devUdid, gameCenterID, delegate (bool _status, string existUserProfileName, string existUserskUDID)
                                    {
                                        this.LoadGCSessionFromSk(gameCenterID, existUserProfileName, existUserskUDID);
                                    }));
                                }

                            }
                            else
                            {
                                StartCoroutine(this.UpdateUserIdWithThirdPartyUDID(devUdid, gameCenterID, delegate (bool _status, string existUserProfileName, string existUserskUDID) {
                                    this.LoadGCSessionFromSk(gameCenterID, existUserProfileName, existUserskUDID);
                                }));
                            }
                        }
                        else
                        {
                            this.CreateFreshSession(gameCenterID);
                            this.AddSessionAnalytics();
                        }
                    }));
                }
                return;
            }

            if (this.IsValidSession() == true)
            {

                var isDataResetRequired = PlayerPrefs.GetInt("isDataResetRequired");
                if (isDataResetRequired.Equals(1))
                {
                    PlayerPrefs.SetInt("dataReset", 0);
                    SessionDb.DB.dataReset = false;
                }

                if (PlayerPrefs.GetInt("dataReset").Equals(0) && SessionDb.DB.dataReset == false && GameManager.Instance.gameResetUpdateAlertView != null)
                {

                    l_UserID = gameCenterID;
                    GameManager.Instance.gameResetUpdateAlertView.SetActive(true);
                    GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().OnAcceptCallback += this.DataResetCallback;
					GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().iapAmount=Mathf.CeilToInt(amountPurchased);
                    GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().DataEnable();
                }
                else
                {
                    this.LoadGCSessionFromSk(gameCenterID, this.profileName, skUDID);
                }


            }
            else
            {
                this.LoadGCSessionFromSk(gameCenterID, this.profileName, skUDID);
            }

            return;
        }));
    }

    public void CreateFreshSession(string newID)
    {

        this.StartCoroutine(this.UpdateUserIdWithThirdPartyUDID(newID, string.Empty, delegate (bool status, string profileName, string skUDID) {
            GameManager.Instance.RefreshUserSession();

            // Load Default Values and Capap
            SessionDb.DB.LoadHUDDefaultValues();

            // Mark Tutorial completed
            SessionDb.DB.GetTutorialSession().groupCompleted = 1;

            // created fresh session
            SessionDb.DB.userInfo.sessionNumber = 1;
            SessionDb.DB.userInfo.thirdPartyUDId = newID; // this will be either gamecenter id or fbid
            SessionDb.DB.userInfo.skUDID = skUDID;
            SessionDb.DB.userInfo.defaultProfileName = profileName;
            UserInfo.SaveToFile(SessionDb.DB.userInfo);

            // then upload new session
            StartCoroutine(SKApiHandler.Instance.UploadUserSession(false, null));

            this.LaunchGameWithUpdatedSession(newID);
        }));
    }

    private void LoadGCSessionFromSk(string newID, string profileName, string skUDID)
    {

        GameManager.Instance.RefreshUserSession();

        // update correct values
        SessionDb.DB.userInfo.sessionNumber = this.userSessionsCount;
        SessionDb.DB.userInfo.userGameLevel = this.usergameLevel;
        SessionDb.DB.ProfileName = profileName;
        SessionDb.DB.userInfo.thirdPartyUDId = newID;
        SessionDb.DB.userInfo.skUDID = skUDID;
        UserInfo.SaveToFile(SessionDb.DB.userInfo);

        // then download new session
        this.StartCoroutine(SKApiHandler.Instance.DownloadingSession(delegate (bool status)
        {
            this.LaunchGameWithUpdatedSession(newID);
        }));
    }


    private void LaunchGameWithUpdatedSession(string newID)
    {
        SessionDb.DB.ReadSessionFile();
        if (this.callBackOnSyncProcessCompletion != null)
        {
            this.callBackOnSyncProcessCompletion(true);
        }
    }


    /// <summary>
    /// Checks for User In Sk.
    /// </summary>
    /// <returns>The for user in sk.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="callBack">Call back.</param>
    private System.Collections.IEnumerator CheckForUserInSk(string userId, Action<bool, string, string> callBack)
    {
        string url = SKConstants.UrlPrefix + "/game-info/latest-version." + SKConstants.FILE_FORMAT;
        url += "?username=" + userId + "&skUDID=";
        url += "&useridfa=" + "&doNotCheckUDID=1";
        WWW www = new WWW(url);
              
        if (timeOutCoroutine != null)
            StopCoroutine(timeOutCoroutine);
        

        timeOutCoroutine = null;
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, callBack));
        yield return www;
        if (www != null)
        {
            if (timeOutCoroutine != null)
                StopCoroutine(timeOutCoroutine);

            timeOutCoroutine = null;

            if (string.IsNullOrEmpty(www.error) && SKApiHandler.IsAPISuccess(www.text))
            {
                Dictionary<string, object> deserializedData = Json.Deserialize(www.text) as Dictionary<string, object>;

                this.isUserExists = Convert.ToBoolean(deserializedData["isLogin"]);
                this.isSessionExists = Convert.ToBoolean(deserializedData["isUserSessionExists"]);
                string amountText = deserializedData["amountPurchased"].ToString();
                float.TryParse(amountText, out amountPurchased);
                this.usergameLevel = Convert.ToInt16(deserializedData["level"]);

                if (userId != SessionDb.DB.userInfo.udid)
                {
                    if (deserializedData.ContainsKey("sessionCount"))
                        this.userSessionsCount = Convert.ToInt32(deserializedData["sessionCount"]);

                    this.usergameLevel = Convert.ToInt16(deserializedData["level"]);
                    this.profileName = deserializedData["name"] as string;
                }

                if (this.isUserExists == true)
                {
                    if (this.isSessionExists == true)
                    {
                        if (callBack != null)
                        {
                            callBack(true, deserializedData["name"] as string, deserializedData["skUDID"] as string);
                        }
                    }
                    else
                    {
                        //Corrupted data means level is not updated, Delete user created new Session

                        StartCoroutine(DeleteUser(userId, (bool status) => {
                            if (callBack != null)
                            {
                                callBack(false, string.Empty, string.Empty);
                            }
                        }));
                    }
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack(false, string.Empty, string.Empty);
                    }
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/game-info/latest-version.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/game-info/latest-version.");

                if (this.callBackOnSyncProcessCompletion != null)
                {
                    this.callBackOnSyncProcessCompletion(false);
                }
            }

            if (www != null)
            {
                www.Dispose();
            }
            www = null;
        }
        else
        {
            if (callBackOnSyncProcessCompletion != null)
            {
                callBackOnSyncProcessCompletion(false);
            }
        }
    }

    private System.Collections.IEnumerator UpdateUserIdWithThirdPartyUDID(string currentId, string updatedId, Action<bool, string, string> callBack)
    {
        string url = null;

        url = SKConstants.UrlPrefix + "/users/login." + SKConstants.FILE_FORMAT;
		url += "?username=" + currentId + "&deviceId=" + SessionDb.DB.userInfo.udid + "&facebookId=" + updatedId;
        url += "&platform=" + WWW.EscapeURL("Android");
        WWW www = new WWW(url);

        if (timeOutCoroutine != null)
            StopCoroutine(timeOutCoroutine);

        timeOutCoroutine = null;
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, callBack));
        yield return www;
        if (www != null)
        {
            if (timeOutCoroutine != null)
                StopCoroutine(timeOutCoroutine);

            timeOutCoroutine = null;

            if (string.IsNullOrEmpty(www.error) && SKApiHandler.IsAPISuccess(www.text))
            {
                Dictionary<string, object> deserializedData = Json.Deserialize(www.text) as Dictionary<string, object>;
                Dictionary<string, object> userDet = deserializedData["userDet"] as Dictionary<string, object>;

                if (www != null)
                {
                    www.Dispose();
                }
                www = null;

                if (callBack != null)
                {
                    callBack(true, userDet["name"] as string, userDet["skUDID"] as string);
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/login.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/login");

                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                if (this.callBackOnSyncProcessCompletion != null)
                {
                    this.callBackOnSyncProcessCompletion(false);
                }
            }
        }
        else
        {
            if (this.callBackOnSyncProcessCompletion != null)
            {
                this.callBackOnSyncProcessCompletion(false);
            }
        }
    }

    private System.Collections.IEnumerator DeleteUser(string userID, Action<bool> callBack)
    {
        string url = null;

        url = SKConstants.UrlPrefix + "/users/delete." + SKConstants.FILE_FORMAT;
        url += "?username=" + userID + "&skUDID=";
        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error) && SKApiHandler.IsAPISuccess(www.text))
        {
            if (callBack != null)
            {
                callBack(true);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/delete.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "users/delete.");
            if (callBack != null)
            {
                callBack(true);
            }
        }
    }

    private System.Collections.IEnumerator SetTimeOutForRequest(WWW www, Action<bool> callBack)
    {
        yield return new WaitForSeconds(SKConstants.REQUEST_TIMEOUT);

        if (www != null)
        {
            www.Dispose();
            www = null;
        }

        if (this.callBackOnSyncProcessCompletion != null)
        {
            this.callBackOnSyncProcessCompletion(false);
        }
    }

    private System.Collections.IEnumerator SetTimeOutForRequest(WWW www, Action<bool, string, string> callBack)
    {
        yield return new WaitForSeconds(SKConstants.REQUEST_TIMEOUT);

        if (www != null)
        {
            www.Dispose();
            www = null;
        }

        if (this.callBackOnSyncProcessCompletion != null)
        {
            this.callBackOnSyncProcessCompletion(false);
        }
    }

    //DataReset Callback
    private void DataResetCallback(bool isReset)
    {
        StartCoroutine(DeleteUserandData(l_UserID, delegate (bool obj)
        {

            if (obj)
            {
                SessionDb.DB.dataReset = true;
                PlayerPrefs.SetInt("dataReset", 1);

                SessionDb.DB.isCompensationRequired = true;
                PlayerPrefs.SetInt("isCompensationRequired", 1);
                if (amountPurchased > 0)
                {
                    PlayerPrefs.SetInt("IapCredits", Mathf.CeilToInt(amountPurchased));
					PlayerPrefs.SetInt ("isIAPConversion",1);
					SessionDb.DB.isIAPConversion = true;
                    SessionDb.DB.IapCredits = Mathf.CeilToInt(amountPurchased);
                }

                GameManager.Instance.alertController.ShowCommonAlert(LocalizationManager.Instance.GetText("alertTitle"), LocalizationManager.Instance.GetText("resetAccept"), AlertType.ResetGame);
                AlertView alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
                alert.AlertDismissAction += QuitandLaunch;
            }
            else if (this.callBackOnSyncProcessCompletion != null)
            {
                this.callBackOnSyncProcessCompletion(false);
            }
        }));
    }
    private System.Collections.IEnumerator DeleteUserandData(string userID, Action<bool> callback)
    {

        string url = null;

        url = SKConstants.UrlPrefix + "/users/delete." + SKConstants.FILE_FORMAT;
        url += "?username=" + userID + "&skUDID=" + SessionDb.DB.userInfo.skUDID;
        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
        {
            Directory.Delete(Application.persistentDataPath, true);
            PlayerPrefs.DeleteAll();

            if (Directory.Exists(Utility.DataPathWithDirectory("ServerDB")))
            {
                Directory.Delete(Utility.DataPathWithDirectory("ServerDB"), true);
                File.Delete(Utility.DataPathWithDirectory("LocalDB") + "/UserBasicInfo" + SKConstants.FILE_FORMAT_TALSAREL_ME);
            }

            if (File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME))
            {
                File.Delete(Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME);
            }

            if (callback != null)
            {
                callback(true);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/delete.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/delete.");
            if (callback != null)
            {
                callback(false);
            }
        }



    }
    public bool IsSuccess(string status)
    {
        string statusPattern = "\"status\":\"success\"";
        if (status.Contains(statusPattern)) { return true; }
        else { return false; }
    }





    void QuitandLaunch(bool isQuit)
    {
        if (isQuit)
        {
            Application.Quit();
        }
    }
}

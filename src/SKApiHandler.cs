using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using MiniJSON;
using UnityEngine.Advertisements;
using Facebook.Unity;


public delegate void OnSkUserSessionOperationsCompletion();
public class SKApiHandler : MonoBehaviour
{
    private static string s_RequestSuccessString = "\"status\":\"success\"";
    private OnSkUserSessionOperationsCompletion callBack;


    public bool isUserExists;
    public bool isSessionExists;
    private string serverGameInfoVersion = "0";
    public float amountPurchased;
    public int serverSessionCount;
    public int sessionSaveCountFromServer;
    public int manuallyModified;
    public string serverDeviceID = string.Empty;
    public int serverLevel;
    UnityEngine.Coroutine timeOutCoroutine;

    AlertView alert;
    APIStatus currentlyFailedRequest;
    System.Action pendingSupportMail;

    public static SKApiHandler m_sharedInstance;
    public static SKApiHandler Instance
    {
        get
        {
            if (m_sharedInstance == null)
            {
                m_sharedInstance = GameManager.Instance.skAPIHandler;
            }
            return m_sharedInstance;
        }
    }
    private void OnDestroy()
    {
        callBack = null;
        if (timeOutCoroutine != null)
        {
            StopCoroutine(timeOutCoroutine);
        }
        timeOutCoroutine = null;
    }

    public string Username
    {
        get
        {
            if (SessionDb.DB.userInfo != null)
            {
                if (!string.IsNullOrEmpty(SessionDb.DB.userInfo.thirdPartyUDId))
                {
                    return SessionDb.DB.userInfo.thirdPartyUDId;
                }
                else if (!string.IsNullOrEmpty(SessionDb.DB.userInfo.udid))
                {
                    return SessionDb.DB.userInfo.udid;
                }
            }
            return string.Empty;
        }
    }
    public bool IsValidSession()
    {
        if (isUserExists && isSessionExists && serverLevel >= 2)
            return true;
        else return false;
    }
    public string GetSKUDID()
    {
        if (SessionDb.DB.userInfo != null)
        {
            return SessionDb.DB.userInfo.skUDID;
        }
        else
        {
            return string.Empty;
        }
    }
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
    }

    #region SK API Handling Methods

    private void LoadBasicUserDetailsFromSession()
    {

    }

    public void ProcessSkOperations(OnSkUserSessionOperationsCompletion _callBack)
    {
        callBack = _callBack;
        GetCurrentUserDetails();
    }

    public void GetCurrentUserDetails()
    {
        if (Utility.IsInternetAvailable())
        {
            StartCoroutine(InitUserDetailsAPI());
        }
        else
        {
            if (GameManager.Instance.CanPlayOffline())
            {
                ReadGameInfo();
                SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
            }
            else
            {
                currentlyFailedRequest = APIStatus.USER_DETAILS_FAILED;
                SKStatusCallback(APIStatus.NO_INTERNET);
            }
        }
    }

    IEnumerator InitUserDetailsAPI()
    {
        string idfa;

        idfa = string.Empty;

        string url = SKConstants.UrlPrefix + "/game-info/latest-version." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID + "&useridfa=" + idfa;
        WWW www = new WWW(url);

        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.USER_DETAILS_FAILED));
        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                Dictionary<string, object> userDetails = Json.Deserialize(www.text) as Dictionary<string, object>;

                #region User Details

                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;

                isUserExists = Convert.ToBoolean(userDetails["isLogin"]);
                if (userDetails.ContainsKey("skUDID"))
                {
                    if (SessionDb.DB != null)
                    {
                        SessionDb.DB.userInfo.skUDID = Convert.ToString(userDetails["skUDID"]);
                        if (SessionDb.DB.gameStartTime == 0)
                        {
                            SessionDb.DB.gameStartTime = Convert.ToInt32(userDetails["ts"]);
                        }
                    }
                }
                serverGameInfoVersion = Convert.ToString(userDetails["version"]);
                isSessionExists = Convert.ToBoolean(userDetails["isUserSessionExists"]);
                manuallyModified = Convert.ToInt32(userDetails["manuallyModified"]);
                string value = userDetails["amountPurchased"].ToString();
                float.TryParse(value, out amountPurchased);
                serverLevel = Convert.ToInt16(userDetails["level"]);

                if (userDetails.ContainsKey("sessionCount"))
                {
                    serverSessionCount = Convert.ToInt32(userDetails["sessionCount"]);
                }
                if (userDetails.ContainsKey("sessionSaveCount"))
                {
                    sessionSaveCountFromServer = Convert.ToInt32(userDetails["sessionSaveCount"]);
                }
                ServerTimer.Instance.ServerStartupTime = Convert.ToInt32(userDetails["ts"]);
                if (isUserExists)
                {
                    PlayerPrefs.SetInt("isDataResetRequired", 0);
                    if (!PlayerPrefs.HasKey("dataReset"))
                    {
                        PlayerPrefs.SetInt("dataReset", 0);
                    }
                    int value1 = PlayerPrefs.GetInt("dataReset");
                    if (value1.Equals(0) && !SessionDb.DB.dataReset && GameManager.Instance.gameResetUpdateAlertView != null)
                    {
                        GameManager.Instance.gameResetUpdateAlertView.SetActive(true);
                        GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().OnAcceptCallback += DataResetCallback;
                        GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().iapAmount = Mathf.CeilToInt(amountPurchased);
                        GameManager.Instance.gameResetUpdateAlertView.GetComponent<GameResetUpdate>().DataEnable();
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.USER_DETAILS_SUCCESS);
                        CheckAndDownloadGameInfo();
                    }
                }
                else
                {
                    int dataResetValue = PlayerPrefs.GetInt("dataReset");
                    if (dataResetValue.Equals(0) && PlayerPrefs.GetInt("isDataResetRequired").Equals(0))
                    {
                        PlayerPrefs.SetInt("isDataResetRequired", 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("isDataResetRequired", 0);
                    }
                    AddUser();
                }

                #endregion
            }
            else
            {
				GameManager.Instance.FailedUrl = "/game-info/latest-version.";
				GameManager.Instance.APIErrorDescription = www.error;
				GameManager.Instance.UpdateErrorDescription(www.error, "/game-info/latest-version.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                string processError = www.error;
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                SKStatusCallback(APIStatus.USER_DETAILS_FAILED, processError, "/game-info/latest-version.");
            }
        }
    }


    void DataResetCallback(bool isReset)
    {
        StartCoroutine(DeleteUserandData((bool obj) => { if (obj) { 
                    
                SessionDb.DB.dataReset = true;
                PlayerPrefs.SetInt("dataReset", 1); 
                SessionDb.DB.isCompensationRequired = true;
                PlayerPrefs.SetInt("isCompensationRequired", 1);
                if (amountPurchased > 0)
                {
                    PlayerPrefs.SetInt("IapCredits", Mathf.CeilToInt(amountPurchased));
                    PlayerPrefs.SetInt("isIAPConversion", 1);
                    SessionDb.DB.isIAPConversion = true;
                    SessionDb.DB.IapCredits = Mathf.CeilToInt(amountPurchased);
                }
                GameManager.Instance.alertController.ShowCommonAlert(LocalizationManager.Instance.GetText("alertTitle")
                    ,LocalizationManager.Instance.GetText("resetAccept"), AlertType.ResetGame);
                AlertView view = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
                view.AlertDismissAction += QuitandLaunch;
            } else { currentlyFailedRequest = APIStatus.USER_DETAILS_FAILED; SKStatusCallback(APIStatus.NO_INTERNET); } }));
    }
    void QuitandLaunch(bool isQuit)
    {
        if (isQuit)
        {
            Application.Quit();
        }
    }
    IEnumerator DeleteUserandData(System.Action<bool> callback)
    {
        string url = null;
        url = SKConstants.UrlPrefix + "/users/delete." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID;
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
        {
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
                callback.Invoke(true);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/delete.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/delete.");
            if (callback != null)
            {
                callback.Invoke(false);
            }
        }
    }
    #region Add User

    public void AddUser()
    {
        if (!PlayerPrefs.HasKey("v0.9.12"))
        {
            PlayerPrefs.SetString("v0.9.12", "true");
        }
        if (Utility.IsInternetAvailable())
        {
            StartCoroutine(AddingUser());
        }
        else
        {
            currentlyFailedRequest = APIStatus.ADD_USER_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    IEnumerator AddingUser()
    {
        string url = null;
        SessionDb.DB.userInfo.udid = string.Empty;

        url = SKConstants.UrlPrefix + "/users/login." + SKConstants.FILE_FORMAT + "?username=" + Username + "&deviceId=" + "" + "&facebookId=" + WWW.EscapeURL(string.Empty) + "&installAppVersion=" + GameManager.Instance.currentGameVersion + "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel);
        url += "&platform="+ WWW.EscapeURL ("Android");
        WWW www = new WWW(url);

        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.ADD_USER_FAILED));
        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                Dictionary<string, object> addUserResponse = Json.Deserialize(www.text) as Dictionary<string, object>;
                Dictionary<string, object> userData = addUserResponse["userDet"] as Dictionary<string, object>;
                SessionDb.DB.DefaultProfileName = userData["name"] as string;
                SessionDb.DB.userInfo.udid = userData["uid"] as string;
                SessionDb.DB.userInfo.skUDID = userData["skUDID"] as string;
                SessionDb.DB.userInfo.bucketName = userData["bucketName"] as string;
                SessionDb.DB.userInfo.bucketCode = userData["bucketCode"] as string;
                addUserResponse = null;

                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                SessionDb.DB.dataReset = true;
                PlayerPrefs.SetInt("dataReset", 1);
                int dataReset = PlayerPrefs.GetInt("dataReset");
                if (dataReset.Equals(1))
                {
                    SessionDb.DB.dataReset = true;
                    int iapConversion = PlayerPrefs.GetInt("isIAPConversion");
                    if (iapConversion.Equals(1))
                    {
                        SessionDb.DB.isIAPConversion = true;
                    }
                    else
                    {
                        SessionDb.DB.isIAPConversion = false;
                    }
                    int isCompensationRequired = PlayerPrefs.GetInt("isCompensationRequired");
                    if (isCompensationRequired.Equals(1))
                    {
                        SessionDb.DB.isCompensationRequired = true;
                    }
                    else
                    {
                        SessionDb.DB.isCompensationRequired = false;
                        PlayerPrefs.SetInt("isIAPConversion", 0);
                    }

                    int iapCredits = PlayerPrefs.GetInt("IapCredits");
                    if (iapCredits.Equals(-1) || PlayerPrefs.GetInt("IapCredits").Equals(0))
                    {
                        PlayerPrefs.SetInt("IapCredits", -1);
                        SessionDb.DB.IapCredits = PlayerPrefs.GetInt("IapCredits");
                    }
                    else
                    {
                        SessionDb.DB.IapCredits = PlayerPrefs.GetInt("IapCredits");
                    }
                }
                SKStatusCallback(APIStatus.ADD_USER_SUCCESS);
            }
            else
            {
				GameManager.Instance.FailedUrl = "/users/login.";
				GameManager.Instance.APIErrorDescription = www.error;
				GameManager.Instance.UpdateErrorDescription(www.error, "/users/login.");
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                SKStatusCallback(APIStatus.ADD_USER_FAILED);
            }
        }
    }

    #endregion

    #region GameInfo API
    /* Downloads the game info from server save to Resources */
    public void DownloadGameInfo()
    {
        if (Utility.IsInternetAvailable())
        {
            StartCoroutine(DownloadingGameInfo());
        }
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_GAMEINFO_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    private void CheckAndDownloadGameInfo()
    {
        if (File.Exists(Utility.DataPathWithDirectory("GameInfo") + "/GameInfo" + SKConstants.FILE_FORMAT_TALSAREL_ME))
        {
            if (GameManager.Instance != null && GameManager.Instance.ABTesting)
            {
                DownloadGameInfo();
                LocalizationManager.Instance.ChangePreviousLanguage();
            }
            else
            {
                if (serverGameInfoVersion != SessionDb.DB.userInfo.gameInfoVersion || LocalizationManager.Instance.IsLanguageChanged())
                {
                    DownloadGameInfo();
                    LocalizationManager.Instance.ChangePreviousLanguage();
                }
                else
                {
                    ReadGameInfo();
                    CheckAndDownloadSession();
                }
            }
        }
        else
        {
            DownloadGameInfo();
        }
    }

    private IEnumerator DownloadingGameInfo()
    {
        string url = string.Empty;

        if (GameManager.Instance != null && GameManager.Instance.ABTesting)
        {
            string lang = LocalizationManager.Instance.GetServerLanguage();
            if (string.IsNullOrEmpty(GameManager.Instance.ABGameCode))
            {
                string apiVal = PlayerPrefs.GetString("ABGAMECODE");
                if (string.IsNullOrEmpty(apiVal))
                    url = "https://api.example/api/v1/" + SessionDb.DB.userInfo.bucketCode + "/game-info/downloadGameInfo.json?language=" + lang;
                else
                    url = "https://api.example/api/v1/" + apiVal + "/game-info/downloadGameInfo.json?language=" + lang;
            }
            else
            {
                string bucketCode = GameManager.Instance.ABGameCode;
                url = "https://api.example/api/v1/" + bucketCode + "/game-info/downloadGameInfo.json?language=" + lang;
            }
        }
        else
        {
            url = SKConstants.UrlPrefix + "/game-info/download." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID;
            string lang = LocalizationManager.Instance.GetServerLanguage();
            if (lang != "English")
                url += "&language=" + lang;
        }
        



        WWW www = new WWW(url);


        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.DOWNLOAD_GAMEINFO_FAILED));
        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Utility.DataPathWithDirectory("Zip") + "/gameInfo.zip", www.bytes);
                if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/gameInfo.zip"))
                {
                    yield return StartCoroutine(UnzipFile(Utility.DataPathWithDirectory("Zip") + "/gameInfo.zip",
                        Utility.DataPathWithDirectory("GameInfo/")));

                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                    {
                        www.Dispose();
                    }
                    www = null;
                    SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_SUCCESS);
                }
                else
                {
                    Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                    {
                        www.Dispose();
                    }
                    www = null;
                    SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_FAILED);
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/game-info/download.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/game-info/download.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_FAILED);
            }
        }
    }

    void RefineGameInfo()
    {
        GameManager.Instance.skGameDatahandler.CreateDatabase();
        DownloadAssets();
    }
    void ReadGameInfo()
    {
        if (!File.Exists(Utility.DataPathWithDirectory("GameInfo") + "/GameInfo" + SKConstants.FILE_FORMAT_TALSAREL_ME))
        {
            TextAsset data = Resources.Load<TextAsset>("LocalGameInfo/GameInfo");
            FileEncryptor.Write(Utility.DataPathWithDirectory("GameInfo") + "/GameInfo" + SKConstants.FILE_FORMAT_TALSAREL_ME, data.text);
            RefineGameInfo();
        }
        else
        {
            RefineGameInfo();
        }
    }
    #endregion

    void UploadSessionForFirstTime(System.Action<bool> FirstTimeUploadSessionAction = null)
    {
        StartCoroutine(UploadUserSession(true, FirstTimeUploadSessionAction));
    }
    #region User Session API
    private void DownloadUserSession()
    {
        if (Utility.IsInternetAvailable())
        {
            StartCoroutine(DownloadingSession());
        }
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_SESSION_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    private void CheckAndDownloadSession()
    {
        if (isSessionExists)
        {
            if (manuallyModified != 0)
            {
                DownloadUserSession();
            }
            else if (!File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME))
            {
                DownloadUserSession();
            }
            else if (serverLevel > SessionDb.DB.userInfo.userGameLevel)
            {
                DownloadUserSession();
            }
            else if (serverLevel == SessionDb.DB.userInfo.userGameLevel && serverSessionCount > SessionDb.DB.userInfo.sessionNumber)
            {
                DownloadUserSession();
            }
            else if (serverLevel == SessionDb.DB.userInfo.userGameLevel && serverSessionCount == SessionDb.DB.userInfo.sessionNumber &&
                sessionSaveCountFromServer > SessionDb.DB.userInfo.sessionSaveNumber)
            {
                DownloadUserSession();
            }
            else
            {
                SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
            }
        }
        else
        {
            SessionDb.DB.LoadHUDDefaultValues();
            int dataResetValue = PlayerPrefs.GetInt("dataReset");
            if (dataResetValue.Equals(1))
            {
                SessionDb.DB.dataReset = true;
                SessionDb.DB.IapCredits = PlayerPrefs.GetInt("IapCredits");
                int iapConversion = PlayerPrefs.GetInt("isIAPConversion");
                if (iapConversion.Equals(1))
                {
                    SessionDb.DB.isIAPConversion = true;
                }
                else
                {
                    SessionDb.DB.isIAPConversion = false;
                }

                int isCompensationRequired = PlayerPrefs.GetInt("isCompensationRequired");
                if (isCompensationRequired.Equals(1))
                {
                    SessionDb.DB.isCompensationRequired = true;
                }
                else
                {
                    SessionDb.DB.isCompensationRequired = false;
                }

            }
            UploadSessionForFirstTime((bool obj) =>
            {
                if (obj)
                {
                    SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
                }
                else
                {
                    currentlyFailedRequest = APIStatus.UPLOAD_SESSION_FAILED;
                    SKStatusCallback(APIStatus.NO_INTERNET);
                }
            });
        }
    }

    public IEnumerator GetPvPNames(Action<List<PvPNameInfo>, List<PvPNameInfo>, List<PvPNameInfo>> callBack = null)
    {
        List<PvPNameInfo> pnInfo = new List<PvPNameInfo>();
        List<PvPNameInfo> mnInfo = new List<PvPNameInfo>();
        List<PvPNameInfo> lnInfo = new List<PvPNameInfo>();

        string url = string.Empty;
        if (!File.Exists(Utility.DataPathWithDirectory("PvP") + "/PvPNames" + SKConstants.FILE_FORMAT_TALSAREL_ME))
        {
            url = SKConstants.UrlPrefix + "/users/getPvpNameList." + SKConstants.FILE_FORMAT;
            WWW www = new WWW(url);
            timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.PVP_USER_NAMES_LIST_FAILED));
            yield return www;
            StopCoroutine(timeOutCoroutine);
            if (www != null)
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    FileEncryptor.Write(Utility.DataPathWithDirectory("PvP") + "/PvPNames" + SKConstants.FILE_FORMAT_TALSAREL_ME, www.text);
                }
                else
                {
                    GameManager.Instance.FailedUrl = "/users/getPvpNameList.";
                    GameManager.Instance.APIErrorDescription = www.error;
                    GameManager.Instance.UpdateErrorDescription(www.error, "/users/getPvpNameList.");
                }
            }

            if (www != null && string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
            {
                Dictionary<string, object> listOfNames = Json.Deserialize(www.text) as Dictionary<string, object>;

                if (listOfNames != null && listOfNames.ContainsKey("names"))
                {
                    Dictionary<string, object> pvpNames = listOfNames["names"] as Dictionary<string, object>;

                    List<object> prifixesList = pvpNames["prefixNames"] as List<object>;
                    List<object> firstList = pvpNames["firstNames"] as List<object>;
                    List<object> lastList = pvpNames["lastNames"] as List<object>;

                    Dictionary<string, object> itemInfo = null;
                    prifixesList.ForEach((object item) =>
                        {
                            itemInfo = item as Dictionary<string, object>;
                            PvPNameInfo pvpInfo = new PvPNameInfo();
                            pvpInfo.nameId = Convert.ToString(itemInfo["pnId"]);
                            pvpInfo.pvpName = Convert.ToString(itemInfo["prefix"]);
                            pnInfo.Add(pvpInfo);
                        });
                    Dictionary<string, object> mItemInfo = null;
                    firstList.ForEach((object item) =>
                        {
                            mItemInfo = item as Dictionary<string, object>;
                            PvPNameInfo pvpInfo = new PvPNameInfo();
                            pvpInfo.nameId = Convert.ToString(mItemInfo["fnId"]);
                            pvpInfo.pvpName = Convert.ToString(mItemInfo["firstname"]);
                            mnInfo.Add(pvpInfo);

                        });
                    Dictionary<string, object> lItemInfo = null;
                    lastList.ForEach((object item) =>
                        {
                            lItemInfo = item as Dictionary<string, object>;
                            PvPNameInfo pvpInfo = new PvPNameInfo();
                            pvpInfo.nameId = Convert.ToString(lItemInfo["lnId"]);
                            pvpInfo.pvpName = Convert.ToString(lItemInfo["lastname"]);
                            lnInfo.Add(pvpInfo);

                        });
                }
            }

        }
        else
        {
            url = FileEncryptor.Read(Utility.DataPathWithDirectory("PvP") + "/PvPNames" + SKConstants.FILE_FORMAT_TALSAREL_ME);
            yield return null;
            Dictionary<string, object> listOfNames = Json.Deserialize(url) as Dictionary<string, object>;
            Dictionary<string, object> pvpNames = listOfNames["names"] as Dictionary<string, object>;

            List<object> prifixesList = pvpNames["prefixNames"] as List<object>;
            List<object> firstList = pvpNames["firstNames"] as List<object>;
            List<object> lastList = pvpNames["lastNames"] as List<object>;

            Dictionary<string, object> itemInfo = null;
            prifixesList.ForEach((object item) =>
                {
                    itemInfo = item as Dictionary<string, object>;
                    PvPNameInfo pvpInfo = new PvPNameInfo();
                    pvpInfo.nameId = Convert.ToString(itemInfo["pnId"]);
                    pvpInfo.pvpName = Convert.ToString(itemInfo["prefix"]);
                    pnInfo.Add(pvpInfo);
                });
            Dictionary<string, object> mItemInfo = null;
            firstList.ForEach((object item) =>
                {
                    mItemInfo = item as Dictionary<string, object>;
                    PvPNameInfo pvpInfo = new PvPNameInfo();
                    pvpInfo.nameId = Convert.ToString(mItemInfo["fnId"]);
                    pvpInfo.pvpName = Convert.ToString(mItemInfo["firstname"]);
                    mnInfo.Add(pvpInfo);

                });
            Dictionary<string, object> lItemInfo = null;
            lastList.ForEach((object item) =>
                {
                    lItemInfo = item as Dictionary<string, object>;
                    PvPNameInfo pvpInfo = new PvPNameInfo();
                    pvpInfo.nameId = Convert.ToString(lItemInfo["lnId"]);
                    pvpInfo.pvpName = Convert.ToString(lItemInfo["lastname"]);
                    lnInfo.Add(pvpInfo);
                });
        }

        callBack.Invoke(pnInfo, mnInfo, lnInfo);
    }

    public IEnumerator DownlodingPvPNames()
    {
        string url = SKConstants.UrlPrefix + "/users/getPvpNameList." + SKConstants.FILE_FORMAT;
        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.PVP_USER_NAMES_LIST_FAILED));
        yield return www;
        StopCoroutine(timeOutCoroutine);
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                FileEncryptor.Write(Utility.DataPathWithDirectory("PvP") + "/PvPNames" + SKConstants.FILE_FORMAT_TALSAREL_ME, www.text);
                SessionDb.DB.playerNameTs = GameDb.DB.masterValues.playerNameTs;
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/getPvpNameList.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/getPvpNameList.");
            }
        }
    }

    public IEnumerator GetRandomNameIndex(Action<int, int, int> callBack = null)
    {
        string url = SKConstants.UrlPrefix + "/users/getPvpUserName." + SKConstants.FILE_FORMAT + "?username=" + Username;
        int pnId = 0;//pn
        int fnId = 0;//fn
        int lnId = 0;//ln


        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.PVP_NAME_INDEX_FAILED));
        yield return www;

        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                Dictionary<string, object> pvpNames = Json.Deserialize(www.text) as Dictionary<string, object>;

                if (pvpNames != null)
                {
                    if (pvpNames["pnId"] != null)
                    {
                        pnId = int.Parse(Convert.ToString(pvpNames["pnId"]));
                    }
                    if (pvpNames["fnId"] != null)
                    {
                        fnId = int.Parse(Convert.ToString(pvpNames["fnId"]));
                    }
                    if (pvpNames["lnId"] != null)
                    {
                        lnId = int.Parse(Convert.ToString(pvpNames["lnId"]));
                    }
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/getPvpUserName.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/getPvpUserName.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
            }
        }
        callBack.Invoke(pnId, fnId, lnId);
    }

    public IEnumerator UploadPvPName(int pnID, int fnID, int lnId, Action<string> callback = null)
    {
        string url = SKConstants.UrlPrefix + "/users/savePvpUserName." + SKConstants.FILE_FORMAT +
            "?pnId=" + pnID + "&fnId=" + fnID + "&lnId=" + lnId + "&username=" + Username;

        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.PVP_SAVE_NAME_FAILED));
        yield return www;

        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                Dictionary<string, object> pvpNames = Json.Deserialize(www.text) as Dictionary<string, object>;

                if (pvpNames != null)
                {
                    if (pvpNames["playerName"] != null)
                    {
                        SessionDb.DB.profileName = pvpNames["playerName"] as string;
                    }
                }
            }
        }
        callback.Invoke(SessionDb.DB.profileName);
        Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
    }

    public IEnumerator DownloadingSession(Action<bool> callBack = null)
    {
        string url = SKConstants.UrlPrefix + "/users/get-static-session." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID;

        WWW www = new WWW(url);

        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.DOWNLOAD_SESSION_FAILED));
        yield return www;

        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Utility.DataPathWithDirectory("Zip") + "/Session.zip", www.bytes);

                if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Session.zip"))
                {
                    yield return StartCoroutine(UnzipFile(Utility.DataPathWithDirectory("Zip") + "/Session.zip",
                        Utility.DataPathWithDirectory("ServerDB/")));
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                    {
                        www.Dispose();
                    }
                    www = null;
                    if (callBack != null)
                    {
                        callBack.Invoke(true);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_SESSION_SUCESS);
                        SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
                    }
                }
                else
                {
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                    {
                        www.Dispose();
                    }
                    www = null;
                    if (callBack != null)
                    {
                        callBack.Invoke(false);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_SESSION_FAILED);
                    }
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/get-static-session.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/get-static-session.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                if (callBack != null)
                {
                    callBack.Invoke(false);
                }
                else
                {
                    SKStatusCallback(APIStatus.DOWNLOAD_SESSION_FAILED);
                }
            }
        }
    }

    string GetURLStringForSessionUpload()
    {
        string url = SKConstants.UrlPrefix + "/users/add-static-session." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID;
        string deviceName = SystemInfo.deviceName;

        if (string.IsNullOrEmpty(deviceName) || deviceName.Equals("<unknown>"))
        {
            deviceName = SystemInfo.deviceModel;
        }

        int agegateStatus;
        var sessionDBInstance = SessionDb.DB;
        agegateStatus = sessionDBInstance != null && sessionDBInstance.underAge ? 1 : 0;

        string currentSessionStatus = "E01-B01";
        int heroesCollected = 0;
        if (sessionDBInstance != null)
        {
            int currentEN = sessionDBInstance.GetCurrentEpisodeIndex();//Currunt EN
            int BN = sessionDBInstance.GetFinishedLevelsInEpisode(currentEN - 1) + 1;//Currunt BN
            currentSessionStatus = "E" + currentEN.ToString();
            if (currentEN < 10)
            {
                currentSessionStatus = "E0" + currentEN.ToString();
            }
            if (BN < 10)
            {
                currentSessionStatus += "-B0" + BN.ToString();
            }
            else
            {
                currentSessionStatus += "-B" + BN.ToString();
            }

            heroesCollected = sessionDBInstance.GetAllCharacters().Length - 1;
        }

        url = url + "&name=" + WWW.EscapeURL(Convert.ToString(sessionDBInstance.profileName))
            + "&score=" + WWW.EscapeURL(Utility.GetCharacterXp("o615", true).ToString())//score
            + "&level=" + WWW.EscapeURL(Utility.GetCharacterLevel("o615", true).ToString())//level
            + "&points=" + WWW.EscapeURL(Utility.GetCharacterXp("o615", true).ToString())
            + "&coins=" + WWW.EscapeURL(SessionDb.DB.currency.Get(CurrencyType.Coins).ToString())//coins
            + "&gems=" + WWW.EscapeURL(SessionDb.DB.currency.Get(CurrencyType.Gems).ToString())//cash
            + "&actualAge=" + SessionDb.DB.userAge
            + "&heroesCollected=" + heroesCollected/*heroes collected*/
            + "&gemsSpent=" + SessionDb.DB.gemsSpent/*gems spent*/
            + "&adsRewarded=" + SessionDb.DB.adsRewardedCounter
            + "&deviceName=" + WWW.EscapeURL(deviceName)
            + "&appVersion=" + WWW.EscapeURL(GameManager.Instance.currentGameVersion)
            + "&fbname=" + WWW.EscapeURL(string.Empty)
            + "&facebookId=" + WWW.EscapeURL(string.Empty)
            + "&facebooknm=" + WWW.EscapeURL(string.Empty)
            + "&sessionCount=" + SessionDb.DB.userInfo.sessionNumber
            + "&sessionSaveCount=" + SessionDb.DB.userInfo.sessionSaveNumber
            + "&udid=" + SessionDb.DB.userInfo.udid
            + "&idfa=" + SessionDb.DB.userInfo.idfa
            + "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel)
            + "&language=" + WWW.EscapeURL(LocalizationManager.Instance.GetCurrentLanguage())
            + "&agegate=" + agegateStatus
            + "&currentState=" + WWW.EscapeURL(currentSessionStatus);
        return url;
    }

    string GetURLStringForStringSessionUpload(bool isBackupRequired = false)
    {
        string url = null;
        url = SKConstants.UrlPrefix + "/users/saveSession." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID;
        string deviceName = SystemInfo.deviceName;
        if (string.IsNullOrEmpty(deviceName) || deviceName.Equals("<unknown>"))
        {
            deviceName = SystemInfo.deviceModel;
        }
        url += "&deviceName=" + WWW.EscapeURL(deviceName)
            + "&appVersion=" + WWW.EscapeURL(GameManager.Instance.currentGameVersion)
            + "&fbname=" + WWW.EscapeURL(string.Empty)
                + "&facebookId=" + WWW.EscapeURL(string.Empty)
            + "&facebooknm=" + WWW.EscapeURL(string.Empty)
            + "&sessionCount=" + SessionDb.DB.userInfo.sessionNumber
            + "&sessionSaveCount=" + SessionDb.DB.userInfo.sessionSaveNumber
            + "&udid=" + SessionDb.DB.userInfo.udid
            + "&idfa=" + SessionDb.DB.userInfo.idfa
            + "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel)
            + "&sessionData=" + SessionDb.DB.ToJson(true)
            + "&backupRequired=" + isBackupRequired;
        return url;
    }

    void SaveAndZipTheSessionFiles()
    {
        SessionDb.DB.Write();
        ZipUtil.Zip(Utility.DataPathWithDirectory("Zip") + "/Session.zip",
            new string[]
            {
                Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME,
            });
    }

    // Method used for App Pause Scenario.
    public void SaveOffline()
    {
        SessionDb.DB.Write();
    }

    private IEnumerator SaveOfflineCoroutine()
    {
        SessionDb.DB.Write();
        yield return null;
    }

    private IEnumerator WaitForRequest(UnityEngine.WWW www)
    {
        yield return www;

        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && Instance.IsSuccess(www.text))
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                SKStatusCallback(APIStatus.UPLOAD_SESSION_SUCCESS);
            }
            yield return new WaitForSeconds(10);
        }
    }

    public void UploadingSessionWithoutCoroutine(bool isBackupRequired = false)
    {
        SaveAndZipTheSessionFiles();

        WWWForm form = new WWWForm();
        if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Session.zip"))
        {
            form.AddBinaryData("staticFile", File.ReadAllBytes(Utility.DataPathWithDirectory("Zip") + "/Session.zip"), "GameSession.zip");
        }

        string url = GetURLStringForSessionUpload();
        UnityEngine.WWW www = new UnityEngine.WWW(url, form);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.UPLOAD_SESSION_FAILED));
        StartCoroutine(WaitForRequest(www));
    }

    public IEnumerator UploadUserSession(bool isBackupRequired = false, System.Action<bool> action = null)
    {
        SaveAndZipTheSessionFiles();

        WWWForm form = new WWWForm();
        if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Session.zip"))
        {
            form.AddBinaryData("staticFile", File.ReadAllBytes(Utility.DataPathWithDirectory("Zip") + "/Session.zip"), "GameSession.zip");
        }

        string url = GetURLStringForSessionUpload();
        WWW www = new WWW(url, form);

        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.UPLOAD_SESSION_FAILED));
        yield return www;

        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                SKStatusCallback(APIStatus.UPLOAD_SESSION_SUCCESS);
                if (action != null)
                    action.Invoke(true);
            }
            else
            {
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/add-static-session.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                SKStatusCallback(APIStatus.UPLOAD_SESSION_FAILED);
                if (action != null)
                    action.Invoke(false);
            }
        }
    }

    void OnGameSceneLoadingStart()
    {
        SessionDb.DB.userInfo.idfa = string.Empty;
        SessionDb.DB.userInfo.sessionNumber = SessionDb.DB.userInfo.sessionNumber + 1;
        SessionDb.DB.userInfo.sessionSaveNumber = 0;
        SessionDb.DB.userInfo.gameLaunchTimeStamp = ServerTimer.Instance.ServerStartupTime.ToString();
        SessionDb.DB.userInfo.gameVersion = GameManager.Instance.currentGameVersion;
        SessionDb.DB.userInfo.userGameLevel = (int)Utility.GetCharacterLevel("o615", true);
        UserInfo.SaveToFile(SessionDb.DB.userInfo);
    }
    #endregion

    #region Error Handling

    void ShowErrorMessage(string title, string message)
    {
        GameManager.Instance.alertController.ShowCommonAlert(title, message, AlertType.TryAgainAlert);
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
        alert.AlertDismissAction += TryAgainAction;
    }

    void TryAgainAction(bool status)
    {
        if (alert != null)
        {
            alert.AlertDismissAction -= TryAgainAction;
            alert = null;
        }
        RetryForTheFailedRequest();
    }

    void RetryForTheFailedRequest()
    {
        switch (currentlyFailedRequest)
        {
            case APIStatus.USER_DETAILS_FAILED:
                GetCurrentUserDetails();
                break;
            case APIStatus.ADD_USER_FAILED:
                AddUser();
                break;
            case APIStatus.DOWNLOAD_GAMEINFO_FAILED:
                DownloadGameInfo();
                break;
            case APIStatus.DOWNLOAD_SESSION_FAILED:
                DownloadUserSession();
                break;
            case APIStatus.UPLOAD_SESSION_FAILED:
                CheckAndDownloadSession();
                break;
            case APIStatus.SEND_SUPPORT_MAIL_FAILED:
                if (pendingSupportMail != null)
                {
                    pendingSupportMail.Invoke();
                }
                break;
        }
    }
    #endregion

    private void SKStatusCallback(APIStatus status, string message = null, string url = null)
    {
        switch (status)
        {
            case APIStatus.USER_DETAILS_SUCCESS:
                if (SessionDb.DB.userInfo != null)
                    UserInfo.SaveToFile(SessionDb.DB.userInfo);
                break;
            case APIStatus.USER_DETAILS_FAILED:
                /* Loop back to userdetails */
				currentlyFailedRequest = APIStatus.USER_DETAILS_FAILED;
				Dictionary<string,object> analyticsDict = new Dictionary<string, object> ();
				analyticsDict.Add ("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
				analyticsDict.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				analyticsDict.Add("errorMessage", message);
				analyticsDict.Add("url", url);
				if(SessionDb.DB != null){
					analyticsDict.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					analyticsDict.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}
				AnalyticsManager.FireAnalyticsEvent ("No_Internet", analyticsDict);
                GetCurrentUserDetails();
                break;
            case APIStatus.ADD_USER_SUCCESS:
                CheckAndDownloadGameInfo();
                break;
            case APIStatus.ADD_USER_FAILED:
				currentlyFailedRequest = APIStatus.ADD_USER_FAILED;
				Dictionary<string,object> addUserFailedDict = new Dictionary<string, object> ();
				addUserFailedDict.Add ("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
				addUserFailedDict.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				addUserFailedDict.Add("errorMessage", message);
				addUserFailedDict.Add("url", url);
				if(SessionDb.DB != null){
					addUserFailedDict.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					addUserFailedDict.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}
				AnalyticsManager.FireAnalyticsEvent ("No_Internet", addUserFailedDict);
                AddUser();
                break;
            case APIStatus.DOWNLOAD_GAMEINFO_SUCCESS:
                SessionDb.DB.userInfo.gameInfoVersion = serverGameInfoVersion;
                RefineGameInfo();
                CheckAndDownloadSession();
                break;
            case APIStatus.DOWNLOAD_GAMEINFO_FAILED:
				currentlyFailedRequest = APIStatus.DOWNLOAD_GAMEINFO_FAILED;
				Dictionary<string,object> gameDownloadFailed = new Dictionary<string, object> ();
				gameDownloadFailed.Add ("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
				gameDownloadFailed.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				gameDownloadFailed.Add("errorMessage", message);
				gameDownloadFailed.Add("url", url);
				if(SessionDb.DB != null){
					gameDownloadFailed.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					gameDownloadFailed.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}
				AnalyticsManager.FireAnalyticsEvent ("No_Internet", gameDownloadFailed);
                CheckAndDownloadGameInfo();
                break;
            case APIStatus.UPLOAD_SESSION_SUCCESS:
                break;
            case APIStatus.UPLOAD_SESSION_FAILED:
                break;
            case APIStatus.DOWNLOAD_SESSION_SUCESS:
                SessionDb.DB.userInfo.sessionNumber = serverSessionCount;
                break;
            case APIStatus.DOWNLOAD_SESSION_FAILED:
				currentlyFailedRequest = APIStatus.DOWNLOAD_SESSION_FAILED;
				Dictionary<string,object> sessionDownloadFailed = new Dictionary<string, object> ();
				sessionDownloadFailed.Add ("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
				sessionDownloadFailed.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				sessionDownloadFailed.Add("errorMessage", message);
				sessionDownloadFailed.Add("url", url);
				if(SessionDb.DB != null){
					sessionDownloadFailed.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					sessionDownloadFailed.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}
				AnalyticsManager.FireAnalyticsEvent ("No_Internet", sessionDownloadFailed);
                DownloadUserSession();
                break;
            case APIStatus.NO_INTERNET:
                ShowErrorMessage(LocalizationManager.Instance.GetText("noInternet"), LocalizationManager.Instance.GetText("noInternetDescription"));
				Dictionary<string,object> noInternetDict = new Dictionary<string, object> ();
				noInternetDict.Add ("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
				noInternetDict.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				AnalyticsManager.FireAnalyticsEvent ("No_Internet", noInternetDict);
                break;
            case APIStatus.READYTO_LAUNCH_GAME:
                // Add Server Version Checking in DataBase before entering game.
                if (CheckIfGameNotAllowedOnLaunch())
                    return;

                SessionDb.DB.ReadSessionFile();
                OnGameSceneLoadingStart();
                if (callBack != null)
                {
                    callBack.Invoke();
                }
                break;
        }
    }

    #region Download Session Assets
    private void DownloadAssets()
    {
        string os = string.Empty;

#if UNITY_ANDROID
        os = "Andriod";
#endif

#if UNITY_IOS
        os = "iOS";
#endif
        if (GameDb.DB != null)
        {
            List<UnityAssets> unityAssets = new List<UnityAssets>();

            unityAssets = GameDb.DB.unityAssets;
            for (int i = 0; i < unityAssets.Count; i++)
            {
                string assetType = unityAssets[i].unityAsset_AssetType;
                if (assetType.Equals(os))
                {
                    string type = unityAssets[i].unityAsset_Type;

                    Assets.Bundle bundle = new Assets.Bundle();
                    bundle.Path = unityAssets[i].unityAsset_HdUrl;
                    bundle.Version = int.Parse(unityAssets[i].unityAsset_lastReset);
                    bundle.Priority = int.Parse(unityAssets[i].unityAsset_DownloadPriority);

                    Assets.Instance.ProcessAssetBundle(type, bundle);
                }
            }
            Assets.Instance.DownloadingAssetBundles();
        }
    }
    #endregion

    public IEnumerator ZipFile(string outputZipFilePath, string[] filesToZip)
    {
        ZipUtil.Zip(outputZipFilePath, filesToZip);
        yield return true;
    }

    public IEnumerator UnzipFile(string filePath, string outputUnzipPath)
    {
        ZipUtil.Unzip(filePath, outputUnzipPath);
        DirectoryInfo dir = new DirectoryInfo(outputUnzipPath);
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            if (file.Name.Contains(".json"))
            {
                FileEncryptor.Write(outputUnzipPath + file.Name.Split('.')[0] + SKConstants.FILE_FORMAT_TALSAREL_ME, File.ReadAllText(outputUnzipPath + file.Name));
                File.Delete(outputUnzipPath + file.Name);
            }
        }
        File.Delete(filePath);
        yield return null;
    }

    public void DeleteUser()
    {
        PlayerPrefs.DeleteAll();
        StartCoroutine(DeletingUser());
    }

    IEnumerator DeletingUser()
    {
        string url = null;
        url = SKConstants.UrlPrefix + "/users/delete." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID;
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
        {
            if (File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME))
            {
                File.Delete(Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME);
            }
            Application.Quit();
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/delete.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/delete.");
        }
    }
    public void SendSupportMail(string emailId, string subject, string description, int complainType = 0, System.Action<bool> callBack = null)
    {//topicId

        if (SessionDb.DB.underAge)
        {
            emailId = "underage@mail.example";
        }

        if (Utility.IsInternetAvailable())
        {
            StartCoroutine(SendingSupportMail(emailId, subject, description, complainType, callBack));
        }
        else
        {
            pendingSupportMail = () => SendSupportMail(emailId, subject, description, complainType, callBack);
            currentlyFailedRequest = APIStatus.SEND_SUPPORT_MAIL_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    public IEnumerator SendingSupportMail(string emailId, string subject, string description, int complainType = 0, System.Action<bool> callBack = null)//topicId
    {
        SessionDb sessionDB = SessionDb.DB;
        GameManager gameManager = GameManager.Instance;
        string defaultUserName = string.Empty;
		string udidName = string.Empty;
        string playerName = string.Empty;
		string bucketName = string.Empty;
		string bucketCode = string.Empty;
		int currentEpisodeIndex = 1;
		int currentBattleIndex = 1;
		int level = 1;
		int score = 0;
		int coins = 0;
		int gems = 0;


        if (sessionDB != null)
        {
            currentEpisodeIndex = sessionDB.GetCurrentEpisodeIndex();//Currunt EN
            currentBattleIndex = sessionDB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;//Currunt BN
            defaultUserName = sessionDB.DefaultProfileName;
            if (string.IsNullOrEmpty(defaultUserName))
            {
                defaultUserName = sessionDB.userInfo.skUDID;
            }
            if (sessionDB.userInfo != null)
            {
                udidName = sessionDB.userInfo.udid;
            }
            playerName = sessionDB.profileName;
            level = (int)Utility.GetCharacterLevel("o615", true);
            score = Utility.GetCharacterXp("o615", true);
			coins = sessionDB.currency.Get(CurrencyType.Coins);
			gems = sessionDB.currency.Get(CurrencyType.Gems);

			if(sessionDB.userInfo.bucketCode != GameDb.DB.masterValues.bucketCode || sessionDB.userInfo.bucketName != GameDb.DB.masterValues.bucketName){
				if(GameDb.DB != null && GameDb.DB.masterValues != null){
					sessionDB.userInfo.bucketCode = GameDb.DB.masterValues.bucketCode;
					sessionDB.userInfo.bucketName = GameDb.DB.masterValues.bucketName;
				}
			}
			bucketName = sessionDB.userInfo.bucketName;
			bucketCode = sessionDB.userInfo.bucketCode;
        }
        string countryName = string.Empty;
        if (Globals.Instance != null)
        {
            countryName = Globals.Instance.userCountry;
        }
        string gameVersion = string.Empty;
        if (gameManager != null)
        {
            gameVersion = gameManager.currentGameVersion;
        }

        string devOS = SystemInfo.operatingSystem + "";
        if (string.IsNullOrEmpty(devOS))
        {
            devOS = "Android";
        }
        string deviceName = SystemInfo.deviceName;
        if (string.IsNullOrEmpty(deviceName) || deviceName.Equals("<unknown>"))
        {
            deviceName = SystemInfo.deviceModel;
        }
        string url = SKConstants.UrlPrefix + "/support/send." + SKConstants.FILE_FORMAT + "?username=" + Username
            + "&udid=" + udidName
            + "&name=" + WWW.EscapeURL(playerName)
            + "&email=" + WWW.EscapeURL(emailId)
            + "&deviceOS=" + WWW.EscapeURL(devOS)
            + "&topicId=" + complainType
            + "&subject=" + subject
            + "&description=" + WWW.EscapeURL(description)
            + "&appVersion=" + gameVersion
            + "&level=" + level
            + "&countryName=" + countryName
            + "&episodeName=" + currentEpisodeIndex
            + "&currentBattleName=" + currentBattleIndex
            + "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel)
            + "&displayName=" + WWW.EscapeURL(deviceName)
			+ "&score=" + score
			+ "&coins=" + coins
			+ "&cash=" + gems
			+ "&bucketName=" + WWW.EscapeURL(bucketName)
			+ "&bucketCode=" + bucketCode;

        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.SEND_SUPPORT_MAIL_FAILED));
        yield return www;

        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                if (callBack != null)
                {
                    callBack.Invoke(true);
                }
                else
                {
                    SKStatusCallback(APIStatus.SEND_SUPPORT_MAIL_SUCCESS);
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/support/send.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/support/send.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                {
                    www.Dispose();
                }
                www = null;
                if (callBack != null)
                {
                    callBack.Invoke(false);
                }
                else
                {
                    SKStatusCallback(APIStatus.SEND_SUPPORT_MAIL_FAILED);
                }
            }
        }
    }

    public bool IsSuccess(string status)
    {
        bool result = status.Contains(s_RequestSuccessString);
        return result;
    }

    public static bool IsAPISuccess(string status)
    {
        bool result = status.Contains(s_RequestSuccessString);
        return result;
    }

    private bool CheckIfGameNotAllowedOnLaunch()
    {
        MasterValuesInfo masterInfo = GameManager.Instance.gameDb.masterValues;
        if (!masterInfo.supportedVersions.Contains(GameManager.Instance.currentGameVersion))
        {
            AlertType updateType = AlertType.UpdateAlert;
            string title = "Update Required!";
            string msg = "Please download the latest version available in the Store.";

            if (masterInfo.enableServerDown)
            {
                title = masterInfo.serverDownTitle;
                msg = masterInfo.serverDownMsg;
                updateType = AlertType.TryAgainAlert;
            }
            else
            {
                msg = masterInfo.forceUpdateMsg;
                updateType = AlertType.UpdateAlert;
            }
            GameManager.Instance.alertController.ShowCommonAlert(title, msg, updateType);
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
            alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
            alert.AlertDismissAction += GameBlockCallBack;

            GameManager.Instance.canDoGamePauseOpertaions = true;

            return true;
        }
        return false;
    }

    private void GameBlockCallBack(bool status)
    {
        MasterValuesInfo masterInfo = GameManager.Instance.gameDb.masterValues;

        if (masterInfo.enableServerDown)
        {
            CheckIfGameNotAllowedOnLaunch();
        }
        else
        {
            Dictionary<string,object> analyticsDict = new Dictionary<string, object> ();
			analyticsDict.Add ("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
			if(SessionDb.DB != null){
				analyticsDict.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				analyticsDict.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			}
            AnalyticsManager.FireAnalyticsEvent ("Force_Update_Tap", analyticsDict);

            Application.OpenURL(masterInfo.storeRedirectLink);
        }
    }

    IEnumerator SetTimeOutForRequest(UnityEngine.WWW www, APIStatus status, System.Action<bool> callback = null)
    {
        yield return new WaitForSeconds(SKConstants.REQUEST_TIMEOUT);

        if (www != null)
        {
            www.Dispose();
            www = null;
            switch (status)
            {
                case APIStatus.USER_DETAILS_FAILED:
                    SKStatusCallback(APIStatus.USER_DETAILS_FAILED);
                    break;
                case APIStatus.ADD_USER_FAILED:
                    SKStatusCallback(APIStatus.ADD_USER_FAILED);
                    break;
                case APIStatus.DOWNLOAD_GAMEINFO_FAILED:
                    SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_FAILED);
                    break;
                case APIStatus.DOWNLOAD_SESSION_FAILED:
                    SKStatusCallback(APIStatus.DOWNLOAD_SESSION_FAILED);
                    break;
                case APIStatus.SEND_SUPPORT_MAIL_FAILED:
                    SKStatusCallback(APIStatus.SEND_SUPPORT_MAIL_FAILED);
                    break;
                case APIStatus.NONE:
                    {
                        if (callback != null)
                        {
                            callback.Invoke(false);
                        }
                        callBack = null;
                        break;
                    }
            }
        }
    }

    #region CheckForUpdatesFromSK

    public IEnumerator CheckForUpdatesFromSkOnGameActive(Action<bool> callBack)
    {
        string url = SKConstants.UrlPrefix + "/game-info/latest-version." + SKConstants.FILE_FORMAT + "?username=" + Username + "&skUDID=" + SessionDb.DB.userInfo.skUDID + "&useridfa=";

        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.NONE, callBack));
        yield return www;

        if (www != null)
        {
            StopCoroutine(timeOutCoroutine);
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                Dictionary<string, object> userDetails = Json.Deserialize(www.text) as Dictionary<string, object>;

                string gameInfoVersion = Convert.ToString(userDetails["version"]);
                int manuallyModified = Convert.ToInt32(userDetails["manuallyModified"]);
                int level = Convert.ToInt16(userDetails["level"]);
                int servernSessionCount = 0;
                int serverSessionSaveCount = 0;
                if (userDetails.ContainsKey("sessionCount"))
                {
                    servernSessionCount = Convert.ToInt32(userDetails["sessionCount"]);
                }
                if (userDetails.ContainsKey("sessionSaveCount"))
                {
                    serverSessionSaveCount = Convert.ToInt32(userDetails["sessionSaveCount"]);
                }
                bool isSessionExists = Convert.ToBoolean(userDetails["isUserSessionExists"]);
                ServerTimer.Instance.ServerStartupTime = Convert.ToInt32(userDetails["ts"]);

                if (gameInfoVersion != SessionDb.DB.userInfo.gameInfoVersion)
                {
                    if (callBack != null)
                    {
                        callBack.Invoke(true);
                    }
                    callBack = null;
                }
                else if (isSessionExists)
                {
                    bool downloadRequired;
                    if (manuallyModified != 0)
                    {
                        downloadRequired = true;
                    }
                    else if (!File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME))
                    {
                        downloadRequired = true;
                    }
                    else if (level > SessionDb.DB.userInfo.userGameLevel)
                    {
                        downloadRequired = true;
                    }
                    else if (level == SessionDb.DB.userInfo.userGameLevel && servernSessionCount > SessionDb.DB.userInfo.sessionNumber)
                    {
                        downloadRequired = true;
                    }
                    else if (level == SessionDb.DB.userInfo.userGameLevel && servernSessionCount == SessionDb.DB.userInfo.sessionNumber &&
                            serverSessionSaveCount > SessionDb.DB.userInfo.sessionSaveNumber)
                    {
                        downloadRequired = true;
                    }
                    else
                    {
                        downloadRequired = false;
                    }

                    if (downloadRequired)
                    {
                        if (callBack != null)
                        {
                            callBack.Invoke(true);
                        }
                        callBack = null;
                    }
                    else
                    {
                        if (callBack != null)
                        {
                            callBack.Invoke(false);
                        }
                        callBack = null;
                    }
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack.Invoke(false);
                    }
                    callBack = null;
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/game-info/latest-version.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/game-info/latest-version.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);

                if (callBack != null)
                {
                    callBack.Invoke(false);
                }
                callBack = null;
            }
        }
        else
        {
            if (callBack != null)
            {
                callBack.Invoke(false);
            }
            callBack = null;
        }
    }
    #endregion


    #region Facebook login related changes
    IEnumerator UpdateUserIdWithSKName(string currentId, string updatedId, APIStatus apiStatus, System.Action<bool> callBack)
    {
        if (string.IsNullOrEmpty(SessionDb.DB.userInfo.thirdPartyUDId) && updatedId != SessionDb.DB.userInfo.udid)
        {
            string url = null;
            url = SKConstants.UrlPrefix + "/users/login." + SKConstants.FILE_FORMAT + "?username=" + currentId + "&deviceId=" + SessionDb.DB.userInfo.udid + "&facebookId=" + updatedId;
            url += "&platform="+ WWW.EscapeURL ("Android");
            WWW www = new WWW(url);

            if (timeOutCoroutine != null)
            {
                StopCoroutine(timeOutCoroutine);
            }
            timeOutCoroutine = null;
            timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, apiStatus, callBack));
            yield return www;

            if (www != null)
            {
                if (timeOutCoroutine != null)
                {
                    StopCoroutine(timeOutCoroutine);
                }
                timeOutCoroutine = null;
                if (string.IsNullOrEmpty(www.error) && IsAPISuccess(www.text))
                {
                    /* success */
                    if (www != null)
                    {
                        www.Dispose();
                    }
                    www = null;
                    if (callBack != null)
                    {
                        callBack.Invoke(true);
                    }
                }
                else
                {
                    Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                    if (www != null)
                    {
                        www.Dispose();
                    }
                    www = null;
                    if (callBack != null)
                    {
                        callBack.Invoke(false);
                    }
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/login.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/login.");
                if (callBack != null)
                {
                    callBack.Invoke(false);
                }
            }
        }
        else
        {
            if (callBack != null)
            {
                callBack.Invoke(false);
            }
        }
    }
    #endregion
    #endregion
}

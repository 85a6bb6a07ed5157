/*
 * Player and session profile that converts to and from WyrmTale JSON and is kept on disk as that
 * JSON's serialized text. LoadFromFile reads the file from the LocalDB data directory and casts it
 * back, falling back to a fresh default instance when no file exists. SaveToFile writes to the
 * same path, replacing whatever was there. Both build the path the same way, so a change to one
 * must be made in the other.
 */
using System;
using UnityEngine;
using WyrmTale;
using System.IO;
[System.Serializable]
public class UserInfo {
	
	#region Variable declaration.
	public string thirdPartyUDId;
	public string skUDID;
	public string profileName;
	public string gameVersion;
    public string gameInfoVersion;
	public string gameLaunchTimeStamp;
	public string idfa;
	public int sessionNumber;
	public int sessionSaveNumber;
	public int userGameLevel;
    public string defaultProfileName;
    public string udid;
    public string bucketName;
    public string bucketCode;
	
	#endregion	

	/// <summary>
	/// idfa is the only field not set here; SetDeafults gives it an empty string and is called by
	/// the explicit conversion and by LoadFromFile's fallback.
	/// </summary>
	public UserInfo ()
	{
        thirdPartyUDId = string.Empty;
        skUDID = string.Empty;
        profileName = string.Empty;
        gameVersion = string.Empty;
        gameInfoVersion = string.Empty;
        gameLaunchTimeStamp = string.Empty;
        sessionNumber = 0;
        sessionSaveNumber = 0;
        // A new user starts at game level 1 rather than 0.
        userGameLevel = 1;
        defaultProfileName = string.Empty;
        udid = string.Empty;
        bucketName = string.Empty;
        bucketCode = string.Empty;
	}
	
    private void SetDeafults()
    {  
        idfa = string.Empty;
	}
    
    #region  TO Json   
    
    /// <summary>
    /// Every field, idfa included, is written under a key named after the field, and the explicit
    /// conversion below reads back the same keys.
    /// </summary>
    public static implicit operator WyrmTale.JSON(UserInfo Rhs)
    {
    
        WyrmTale.JSON JSONToReturn = new WyrmTale.JSON();
        JSONToReturn["thirdPartyUDId"] = Rhs.thirdPartyUDId;//string
        JSONToReturn["skUDID"] = Rhs.skUDID;
        JSONToReturn["idfa"] = Rhs.idfa;
        JSONToReturn["profileName"] = Rhs.profileName;
        JSONToReturn["gameVersion"] = Rhs.gameVersion;
        JSONToReturn["gameInfoVersion"] = Rhs.gameInfoVersion;
        JSONToReturn["gameLaunchTimeStamp"] = Rhs.gameLaunchTimeStamp;

		JSONToReturn["sessionNumber"] = Rhs.sessionNumber;
		JSONToReturn["sessionSaveNumber"] = Rhs.sessionSaveNumber;
		JSONToReturn["userGameLevel"] = Rhs.userGameLevel;
		JSONToReturn["defaultProfileName"]= Rhs.defaultProfileName;
		JSONToReturn ["udid"] = Rhs.udid;
        JSONToReturn["bucketName"] = Rhs.bucketName;
        JSONToReturn["bucketCode"] = Rhs.bucketCode;
        return JSONToReturn;
    }
    #endregion 

    #region FromJson
    public static explicit operator UserInfo(WyrmTale.JSON Rhs)
    {
        UserInfo ObjectToReturn = new UserInfo();
        ObjectToReturn.SetDeafults();
        
        ObjectToReturn.thirdPartyUDId = Rhs.ToString("thirdPartyUDId");
        ObjectToReturn.skUDID = Rhs.ToString("skUDID");
        ObjectToReturn.idfa = Rhs.ToString("idfa"); 
        ObjectToReturn.profileName = Rhs.ToString("profileName"); 
        ObjectToReturn.gameVersion = Rhs.ToString("gameVersion");
        ObjectToReturn.gameInfoVersion = Rhs.ToString("gameInfoVersion");
        ObjectToReturn.gameLaunchTimeStamp = Rhs.ToString("gameLaunchTimeStamp"); 

		ObjectToReturn.sessionNumber = Rhs.ToInt("sessionNumber");
		ObjectToReturn.sessionSaveNumber = Rhs.ToInt("sessionSaveNumber");
		ObjectToReturn.userGameLevel = Rhs.ToInt("userGameLevel");
		ObjectToReturn.defaultProfileName = Rhs.ToString("defaultProfileName");
		ObjectToReturn.udid = Rhs.ToString ("udid");
        ObjectToReturn.bucketName = Rhs.ToString("bucketName");
        ObjectToReturn.bucketCode = Rhs.ToString("bucketCode");
        
        return ObjectToReturn;
    }
    #endregion

	public static UserInfo LoadFromFile()
	{
		UserInfo UserInfoRet = null;


		string sFilePath = Utility.DataPathWithDirectory("LocalDB") + "/UserBasicInfo" + SKConstants.FILE_FORMAT_YESGNO_ME;
		if(File.Exists(sFilePath))
		{		    
            string sWyrmTaleString = File.ReadAllText(sFilePath);
            WyrmTale.JSON joWyrmTale = new WyrmTale.JSON();
            joWyrmTale.serialized = sWyrmTaleString;
            
            // The cast always returns a new UserInfo, so UserInfoRet stays null only when the file
            // does not exist.
            UserInfoRet = (UserInfo)joWyrmTale;            
		}

        if(UserInfoRet == null)
        {
            UserInfoRet = new UserInfo();
            UserInfoRet.SetDeafults();
        }

	    return UserInfoRet;	    
	}

	public static void SaveToFile(UserInfo model)
	{
		string sFilePath = Utility.DataPathWithDirectory("LocalDB") + "/UserBasicInfo" + SKConstants.FILE_FORMAT_YESGNO_ME;
        // The implicit conversion above turns the model into WyrmTale JSON before its serialized
        // text is written.
        WyrmTale.JSON joWyrmTale = model;			
		string sWyrmTale= joWyrmTale.serialized;
		File.WriteAllText(sFilePath, sWyrmTale);
	}


}

/*
 * Describes downloadable asset bundles and converts them to and from WyrmTale JSON so that a list
 * of pending bundles can be persisted. AssetBundleModel maps one bundle field by field.
 * AssetBundlesList wraps a list of them under the "PendingAssets" key and reads or writes it as
 * one file in the LocalDB directory through FileEncryptor. Loading returns an empty list when no
 * file exists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

public class AssetBundleModel
{
    public string bundleName;
    public string path;
    public string timeStamp;
    public string ID;
    public int priority;
    public bool forceDownload;
    public bool cacheAssestOnLaunch;
    public bool assetDownloaded;

    public AssetBundleModel()
    {
        bundleName = string.Empty;
        path = string.Empty;
        timeStamp = string.Empty;
        ID = string.Empty;
        priority = 0;
        forceDownload = false;
        assetDownloaded = false;
        cacheAssestOnLaunch = false;
    }

    /// <summary>
    /// Each field is stored under a key spelled like the field; the explicit cast below reads the
    /// same keys back, so a key renamed on one side only breaks the round trip.
    /// </summary>
    public static implicit operator JSON(AssetBundleModel Rhs)
    {
        JSON Lhs = new JSON();

        Lhs["bundleName"] = Rhs.bundleName;
        Lhs["path"] = Rhs.path;
        Lhs["timeStamp"] = Rhs.timeStamp;
        Lhs["ID"] = Rhs.ID;
        Lhs["priority"] = Rhs.priority;
        Lhs["forceDownload"] = Rhs.forceDownload;
        Lhs["assetDownloaded"] = Rhs.assetDownloaded;
        Lhs["cacheAssestOnLaunch"] = Rhs.cacheAssestOnLaunch;

        return (Lhs);
    }

    public static explicit operator AssetBundleModel(JSON Rhs)
    {
        AssetBundleModel Lhs = new AssetBundleModel();

        Lhs.bundleName = Rhs.ToString("bundleName");
        Lhs.path = Rhs.ToString("path");
        Lhs.timeStamp = Rhs.ToString("timeStamp");
        Lhs.ID = Rhs.ToString("ID");
        Lhs.priority = Rhs.ToInt("priority");
        Lhs.forceDownload = Rhs.ToBoolean("forceDownload");
        Lhs.assetDownloaded = Rhs.ToBoolean("assetDownloaded");
        Lhs.cacheAssestOnLaunch = Rhs.ToBoolean("cacheAssestOnLaunch");

        return (Lhs);
    }

    /// <summary>
    /// Converts each element in order, so the result has the same length and order as the input.
    /// </summary>
    public static AssetBundleModel[] Array(JSON[] Rhs)
    {
        List<AssetBundleModel> Lhs = new List<AssetBundleModel>();

        for (int i = 0; i < Rhs.Length; ++i)
        {
            Lhs.Add((AssetBundleModel)Rhs[i]);
        }

        return (Lhs.ToArray());
    }
}

public class AssetBundlesList
{
    public List<AssetBundleModel> list;
    
    public AssetBundlesList()
    {
        this.list = new List<AssetBundleModel>();
    }

    /// <summary>
    /// Sizes a JSON array to the list and fills it slot by slot, each assignment going through the
    /// implicit AssetBundleModel conversion.
    /// </summary>
    public static implicit operator JSON(AssetBundlesList Rhs)
    {
        JSON Lhs = new JSON();
        Lhs["PendingAssets"] = new JSON[Rhs.list.Count];

        for (int i = 0; i < Rhs.list.Count; ++i)
        {
            (Lhs["PendingAssets"] as JSON[])[i] = Rhs.list[i];
        }

        return (Lhs);
    }

    public static explicit operator AssetBundlesList(JSON Rhs)
    {
        AssetBundlesList Lhs = new AssetBundlesList();

        // The PendingAssets array is fetched again on each pass, in both the condition and the
        // body.
        for (int i = 0; i < Rhs.ToArray<JSON>("PendingAssets").Length; ++i)
        {

            AssetBundleModel testMission = (AssetBundleModel)Rhs.ToArray<JSON>("PendingAssets")[i];
            Lhs.list.Add(testMission);
        }

        return (Lhs);
    }


    public static AssetBundlesList[] Array(JSON[] Rhs)
    {
        List<AssetBundlesList> Lhs = new List<AssetBundlesList>();

        for (int i = 0; i < Rhs.Length; ++i)
        {
            Lhs.Add((AssetBundlesList)Rhs[i]);
        }

        return (Lhs.ToArray());
    }

    /// <summary>
    /// Builds the same path as SaveToFile, so a saved list is found again on the next load.
    /// </summary>
    public static AssetBundlesList LoadFromFile()
    {
        AssetBundlesList Lhs = null;
        string path = Utility.DataPathWithDirectory("LocalDB") + "/AssetBundlesInfo" + SKConstants.FILE_FORMAT_YESGNO_ME;
        if (File.Exists(path))
        {
            string text = FileEncryptor.Read(path);
            JSON Rhs = new JSON();
            Rhs.serialized = text;
            Lhs = (AssetBundlesList)Rhs;
        }
        // Lhs is still null here only when the file was missing.
        if (Lhs == null)
        {
            Lhs = new AssetBundlesList();
        }
        return (Lhs);
    }

    public static void SaveToFile(AssetBundlesList model)
    {
        string path = Utility.DataPathWithDirectory("LocalDB") + "/AssetBundlesInfo" + SKConstants.FILE_FORMAT_YESGNO_ME;
        // The cast runs the implicit operator above, so every bundle is nested under
        // PendingAssets.
        JSON json = (JSON)model;
        string data = json.serialized;
        FileEncryptor.Write(path, data);
    }
}

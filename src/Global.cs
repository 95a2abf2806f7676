/*
 * Holds static settings shared across scenes: file and server locations, the button, reset and
 * lock objects registered by name, and the status label. SetStateText writes the label and records
 * RealtimeSinceStartup as the time the text was shown. init asks SetLoader to load when a dataset
 * folder exists and completes DataPath.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;


public class Global : MonoBehaviour
{
    /// <summary>
    /// Built once when the class is first used, from ServerUrl.base_url.
    /// </summary>
    public static string URL = ServerUrl.base_url + "ltf/ltf.jsp" ;
    public static string ModelPrePath = "file://";
    public static string AtlasName = "TTFAtlas.unity3d";
    public static string DirectoryDataSet = "TTFDirector.xml";
    public static string DataFileName = "data.db3";

    public static Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> ResetBtn = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> Lockobj = new Dictionary<string, GameObject>();
    public static bool isFirstTime = false;
    public static UILabel StateLabel;

    public static float TextShownTime;
    public static float RealtimeSinceStartup;
    public static string DataPath;

    public static string DataSetsPath;
	public static string DownloadPath;
    public static string SDHomePath;
    public static string PreSetPath;

    /// <summary>
    /// used to set the text tempory
    /// </summary>
    /// <param name="str"></param>
    public static void SetStateText(string str)
    {
        StateLabel.text = str;
        TextShownTime = RealtimeSinceStartup;
    }
    /// <summary>
    /// used to report bugs
    /// </summary>
    /// <param name="str"></param>
    public static void ErrorReport(string str)
    {
        StateLabel.text = str;
        SetStateText(str);
    }
    /// <summary>
    /// 初始化全局静态变量
    /// </summary>
    public static void init()
    {
       
        // Looks for a folder named after the loading database under DataSetsPath.
        string path = DataSetsPath + UpdateThread.LoadingDataBaseName;       

        if (Directory.Exists(path))
        {
            SetLoader.NeedLoad = true;
        }
        // Each call appends the file name again, so DataPath must hold only the folder before the
        // single call.
        DataPath += DataFileName;      
    }

   
}

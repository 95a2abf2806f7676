/*
 * Sets the Global data paths at startup. The Windows editor uses a fixed local folder; Android
 * uses external storage and extracts Data.zip when the data home folder is missing. The static
 * LoadingArBook stores the book name and ID in UpdateThread, then loads LoadingScene
 * asynchronously.
 */
using UnityEngine;  
using System.IO;  
using System;  
using LitJson;  

public class InitializeResource : MonoBehaviour
{
	AsyncOperation async; //这个是异步操作引用，可以读取进度等
	void Awake(){

	}
	void Start()  
	{  
		Screen.orientation = ScreenOrientation.Landscape;//屏幕的方向是横屏

		string ini_path = "E:\\\\Unityproject";
		if (Application.platform == RuntimePlatform.WindowsEditor) {

			Global.DownloadPath=ini_path+"\\Data\\Downloads\\";
			Global.DataSetsPath=ini_path+"\\Data\\Datasets\\";
			Global.DataPath=ini_path+"\\Data\\Database\\";
			Global.SDHomePath=ini_path+"\\Data\\";
			Global.PreSetPath=ini_path+"\\Data\\PreSets\\";
			Global.ModelPrePath="file:///";

		}
		if (Application.platform == RuntimePlatform.Android) {

			String SDCardDir=Speak.GetExternalStoragePath();
			string datapath = SDCardDir + "/AIBUSHISHU/AiBuShiShu";
			Global.DownloadPath=datapath+"/Data/Downloads/";
			Global.DataSetsPath=datapath+"/Data/Datasets/";
			Global.DataPath=datapath+"/Data/Database/";
			Global.SDHomePath=datapath+"/Data/";
			Global.PreSetPath=datapath+"/Data/PreSets/";
			Global.ModelPrePath="file:///";
		}


		//若程序的文件目录不存在，则需要copy文件数据库以及解压媒体文件至下载文件夹
		if (!Directory.Exists(Global.SDHomePath)) {
			// Extraction is tried only on Android, and any failure is swallowed.
			if(Application.platform == RuntimePlatform.Android){
				try {
						Speak.unCompress ("Data.zip","AIBUSHISHU/AiBuShiShu");
				}catch (Exception ex){
					
					
				}
			}
		}
		// Runs after both platform branches and turns DataPath from a folder into the database
		// file path. On other platforms it appends to whatever DataPath already held.
		Global.DataPath=Global.DataPath+Global.DataFileName;

	}  

	/// <summary>
	/// AR的图书，传进书的ID以及书的名称，进入本脚本之前需要先去更新数据库，得到书的ID，因为资源在一个数据库里面
	/// </summary>
	/// <param name="bookid">Bookid.</param>
	/// <param name="bookName">Book name.</param>
	public static void LoadingArBook(string bookid, string bookName)
	{
		//根据书的名称进入自己的数据库
		UpdateThread.LoadingDataBaseName=bookName;
		//根据书的id下载内容
		UpdateThread.BookID=bookid;
		//加载界面
		Application.LoadLevelAsync("LoadingScene");
	}

}

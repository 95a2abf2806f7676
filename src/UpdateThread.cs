/*
 * Runs a book's resource update screen: it checks the server, posts the book ID, and from the JSON
 * reply queues downloads of files not yet recorded locally. Update then starts and watches these
 * downloads one at a time, unzipping or moving each finished file and recording it through
 * SQLiteKit, while a slideshow of images fetched from the server plays. When nothing is left to
 * do, or the server can't be reached, LoadingSceneSync loads the AR scene behind a smoothed
 * progress bar. Escape, before that point, stops the downloads and returns to the UI scene. The
 * file also holds a small Android bridge and static event helpers.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using LitJson;
using UnityEngine;
using System.Collections.Generic;
public class UpdateThread : MonoBehaviour
{
	public UILabel label;
	public UILabel showLog;
	public GameObject ProgressBar;
	private float DisplayProgress;
	public AsyncOperation AsyncOpera;
	private float ActualProgress;
	/// <summary>
	/// Milliseconds, used as the HttpWebRequest timeout in checkNetwork.
	/// </summary>
	private int NetWorkTimeout = 5000;
	public static string LoadingDataBaseName;
	/// <summary>
	/// Must be set before Start, which copies it into the bookid form map; the value "7" switches
	/// the image folder and the return flag.
	/// </summary>
	public static string BookID;
	Dictionary<string,string> bookid =new Dictionary<string,string> ();
	private bool isShowProgressBar=true;
	private string Introduce_Image_Url = "http://www.bookstore.example/app/jsp/";
	#region 下载或更新进度信息
	bool NETWORKSTATE = false;
	HttpWebRequest request = null;
	HttpWebResponse response = null;
	private long remoteVersion;
	private long localVersion;
	private int updateFileCount;
	private string jsonstr;
	/// <summary>
	/// One entry per server file; a null entry means that file needs no download, and Update skips
	/// it.
	/// </summary>
	private Download[] dfiles;
	private string[] downloadFiles;//为要下载的文件的名称String='0.doc'
	private int downloadsCount;//要下载的文件个数integer=3
	/// <summary>
	/// Index of the file being handled; it advances only after a file is finished or skipped, so
	/// downloads run strictly one at a time.
	/// </summary>
	private int currentDown;//当时正要现在的文件的id
	private int versionCheckFrames;
	private float lastCheckTime = 0;//上次检查文件更新的时间
	/// <summary>
	/// Static and reset in Start; the first Update clears it and calls prepareUpdate, so the update
	/// check runs once per visit to this screen.
	/// </summary>
	public static bool NEEDUPDATE = true;
	public CardType cardType;
	private int cardID;
	#endregion
	private bool isFindUpdate = false;
	/// <summary>
	/// Cleared when scene loading begins, which both disables Escape and keeps Update from starting
	/// LoadingSceneSync a second time.
	/// </summary>
	private bool isCancelEnable = true;

	public UILabel LoadingProgress;
	/// <summary>
	/// Grows by one per slideshow step; ChangeIntroduceImage takes it modulo the image count.
	/// </summary>
	private int Introduce_Index=0;
	/// <summary>
	/// Set only after every introduction image has loaded; Update turns it into a repeating
	/// five-second slideshow and then clears it.
	/// </summary>
	private bool Change_Intro_Flag=false;
	public GameObject Pre_Introduce_Image;
	private GameObject[] Introduce_Images;
	private int Introduce_Image_Count=0;
	public GameObject Flowers;
	// Use this for initialization
	private void Awake()
	{  
		Global.init();
	}
	private void Start ()
	{
		bookid.Add ("book_id", BookID);
		isFindUpdate = false;
		//初始化进度条
		ProgressBar.GetComponent<UISlider>().sliderValue=0;
		NEEDUPDATE = true;
	}
	// Update is called once per frame  
	void Update ()
	{
		//检测用户输入
		if (isCancelEnable && Input.GetKeyUp (KeyCode.Escape)) {      
			// Escape stops every download that was created, loads the UI scene and sets a return
			// flag chosen by BookID.
			if (dfiles!=null) {        
				for (int i=0; i<dfiles.Length; i++) {                 
					if (dfiles[i]!=null) {               
						Debug.Log ("stop downloading thread..........................");
						dfiles [i].Stop ();     
					}    
				}          
			}             
			Application.LoadLevelAsync("UIScene");
			if(UpdateThread.BookID=="7")
			{
				GlobalBuffer.SaoQianReturn=true;
			}else{
			GlobalBuffer.ArReturn = true;
			}
		}
		//加载场景进度
		if (AsyncOpera != null) {
			// While a scene loads, the bar and label follow the smoothed DisplayProgress, so 0.57
			// shows as 57%.
			ProgressBar.GetComponent<UISlider> ().sliderValue = DisplayProgress;
			LoadingProgress.text=((int)(DisplayProgress*100)).ToString()+"%";			
		}
		if (NEEDUPDATE) {
			NEEDUPDATE = false;
			prepareUpdate ();
		}
		if (NETWORKSTATE) {
			// Until the server reply arrives downloadsCount is 0, so only the frame counter in the
			// else branch runs.
			if (downloadsCount > 0 && (currentDown < downloadsCount)) {
				
				// A null entry means the file is already current; skipping it costs one frame.
				if (dfiles [currentDown] == null) {
								currentDown++;
							}
							else if (!(dfiles [currentDown]).isStarted) {
								(dfiles [currentDown]).Start ();
							} else {
								// The slideshow and the bar are started only once some download is
								// actually running.
								if(Change_Intro_Flag)
					{
						InvokeRepeating("ChangeIntroduceImage",0f,5f);
						Change_Intro_Flag=false;
					}
					if(isShowProgressBar)
					{
						ProgressBar.SetActive(true);
						isShowProgressBar=false;
					}
					
									label.text = "已完成:" + dfiles [currentDown].FinishedRate + "%  下载速度：" + dfiles [currentDown].SpeedStr;
					ProgressBar.GetComponent<UISlider>().sliderValue=dfiles[currentDown].FinishedRate/100f;
									
									Debug.Log ("发现更新，正在下载第：" + (currentDown + 1) + "/" + downloadsCount + "个文件 " + 
							                   (dfiles [currentDown]).FinishedRate + "%");
									// A file is processed once it reports 100% and finish; if
									// finish is still false, the same index is checked again next
									// frame.
									if (dfiles [currentDown].FinishedRate >= 100) {
										isFindUpdate = false;
										if ((dfiles [currentDown]).finish) {
											dfiles [currentDown].Stop ();
											SQLiteKit.finishDownLoad (downloadFiles [currentDown]);
											// Zip files are unpacked from their download location
											// into DataSetsPath; other files are moved into
											// PreSetPath, replacing any existing copy. Success is
											// recorded in SQLiteKit, and unFinish marks a failed
											// step.
											if (dfiles [currentDown].Filename.Contains (".zip")) {
												label.text="正在解压缩资源文件 请稍等";
									Debug.Log ("正在解压缩第" + (currentDown + 1) + "个文件 ");
									try {
										UnZip.unzipFile (dfiles [currentDown].Filename, 
										                 Global.DataSetsPath);
										SQLiteKit.finishUnzip (downloadFiles [currentDown]);
									} catch (Exception e) {
										Debug.LogError (e);
										DeviceUtil.ToastMessage ("解压缩资源文件时发生错误，请稍后重新下载");
										SQLiteKit.unFinish (downloadFiles [currentDown]);
									}
								} else {
									try {
										if (File.Exists (Global.PreSetPath + downloadFiles [currentDown])) {
											File.Replace (dfiles [currentDown].Filename, Global.PreSetPath + downloadFiles [currentDown], null);
										} else {
											File.Move (dfiles [currentDown].Filename, Global.PreSetPath + downloadFiles [currentDown]);
										}
										SQLiteKit.finishReplace (downloadFiles [currentDown]);
									} catch (Exception e) {
										SQLiteKit.unFinish (downloadFiles [currentDown]);
									}
								}
								// Advances even when unpacking or moving failed, so one bad file
								// does not hold up the queue.
								currentDown += 1;

							}
						}

					}
							}
			else if (currentDown == downloadsCount) {
				// After the last file the scene load starts; because LoadingSceneSync clears
				// isCancelEnable at once, this start happens only once.
				if (downloadsCount != 0 && isCancelEnable) {
					StartCoroutine (LoadingSceneSync ("ARTarget"));
				}
				versionCheckFrames++;
				// Every 35 frames updateLocalVersionInfo is asked; a true result sets
				// downloadsCount to -1, which takes Update out of both branches.
				if (versionCheckFrames == 35) {
					versionCheckFrames = 0;
					if ((downloadsCount!=0) && (updateLocalVersionInfo ())) {
						downloadsCount = -1;
					}
				} 
			}
		
		}

		checkStateText ();
	}
	
	/// <summary>
	/// Fetches Introduce_Image_Count numbered PNGs one after another from the folder chosen by
	/// BookID, placing each as a child at a fixed local position. Any failed fetch shows a toast
	/// and stops, leaving Change_Intro_Flag false so the slideshow never starts.
	/// </summary>
	private IEnumerator LoadIntroduceImages()
	{
		if(Introduce_Image_Count==0)
		{
			yield break;
		}
		Introduce_Images=new GameObject[Introduce_Image_Count];	
		if(BookID!="7")
		{
		for(int i=0;i<Introduce_Image_Count;i++)
		{
			// File numbers are 1-based: index 0 loads image number 1.
			WWW www=new WWW(Introduce_Image_Url+"tuse/tuse"+(i+1)+".png");
			yield return www;
			if(www.isDone&&www.error==null)
			{
				Introduce_Images[i]=Instantiate(Pre_Introduce_Image) as GameObject;
				Introduce_Images[i].GetComponent<UITexture>().mainTexture=www.texture;
				
				Introduce_Images[i].transform.parent=this.gameObject.transform;
				Introduce_Images[i].transform.localPosition=new Vector3(0,27f,0f);
				Introduce_Images[i].transform.localScale=new Vector3(1f,1f,1f);
			}else{
				DeviceUtil.ToastMessage("加载图片时发生错误，请检查您的网络是否畅通！");
				yield break;
			}
		}
		}else if(BookID=="7")
		{
						for(int i=0;i<Introduce_Image_Count;i++)
						{
							WWW www=new WWW(Introduce_Image_Url+"saoqian/saoqian"+(i+1)+".png");
							Debug.Log ("..................................................................saoqiantupian..."+(i+1));
							yield return www;
							if(www.isDone && www.error==null)
							{
								Introduce_Images[i]=Instantiate(Pre_Introduce_Image) as GameObject;
								Introduce_Images[i].GetComponent<UITexture>().mainTexture=www.texture;
								Introduce_Images[i].transform.parent=this.gameObject.transform;
								Introduce_Images[i].transform.localPosition=new Vector3(0,27f,0f);
								Introduce_Images[i].transform.localScale=new Vector3(1f,1f,1f);
								Debug.Log ("..................................................................saoqiantupian..."+(i+1) +"end");
							}
							else{
								DeviceUtil.ToastMessage("加载图片时发生错误，请检查您的网络是否畅通！");
								yield break;
							}
						}
						
						
						
		}
		Change_Intro_Flag=true;
		yield return 0;
	}
	
	
	/// <summary>
	/// Shows image k and hides the one before it, wrapping around: with 3 images the steps give k =
	/// 0, 1, 2, 0, and at k = 0 image 2 is hidden. Every slot is filled, because the flag that
	/// starts this is raised only after all images load.
	/// </summary>
	private void ChangeIntroduceImage()
	{
		int k=Introduce_Index%(Introduce_Image_Count);
		Debug.Log("this.Introduce_Image_Count:..........."+Introduce_Image_Count);
		Debug.Log("k...................................:"+k);
		Debug.Log("this.Introduce_images[k]==null"+(Introduce_Images[k]==null?"yes":"no"));
		Introduce_Images[k].SetActive(true);
		if(k==0)
		{
			if(Introduce_Images[Introduce_Image_Count-1].activeInHierarchy)
			   Introduce_Images[Introduce_Image_Count-1].SetActive(false);
		}else{
			if(Introduce_Images[k-1].activeInHierarchy)
			   Introduce_Images[k-1].SetActive(false);
		}
		Introduce_Index++;
	}
	private void CloseIntroduce()
	{
		// Returns early when no images were created; otherwise hides each one that was.
		if(Introduce_Images==null)
			return;
		if(Introduce_Images.Length==0)
			return;
		for(int i=0;i<Introduce_Images.Length;i++)
		{
			if(Introduce_Images[i]!=null)
			{
				Introduce_Images[i].SetActive(false);
			}
		}
	}
	/// <summary>
	/// Reports whether a GET to Url gets a response within NetWorkTimeout; any exception, including
	/// an HTTP error status, counts as offline. The call blocks the current frame while it waits.
	/// </summary>
	public bool checkNetwork (string Url)
	{
		try {
						request = (HttpWebRequest)WebRequest.Create (Url);
						request.Timeout = NetWorkTimeout;
						request.Method = "GET";
						response = (HttpWebResponse)request.GetResponse ();
						response.Close ();
				} catch (Exception ex) {
						UnityEngine.Debug.Log (ex.ToString ());
						return false;
				}              
				return true;
		}
		/// <summary>
		/// Resets downloadsCount, then either goes straight to the AR scene with a toast when
		/// offline, or starts PostBookID to fetch the file list.
		/// </summary>
		public void prepareUpdate ()
		{    
				downloadsCount = 0;
				NETWORKSTATE = checkNetwork (Global.URL);
				if (!NETWORKSTATE) {
					//跳转到AR扫描场景
					SetLoader.NeedLoad=true;
				StartCoroutine(LoadingSceneSync("ARTarget"));
					DeviceUtil.ToastMessage ("无法连接到服务器，将无法自动更新，请检查您的网络设置");
						Debug.Log ("无法连接到服务器，将无法自动更新，请检查您的网络设置。");
			}
		else{
			StartCoroutine(PostBookID(bookid));
		}
	}
	/// <summary>
	/// Posts book_id to Global.URL and expects a JSON array with one object per file; an error or
	/// an empty reply falls back to loading the AR scene.
	/// </summary>
	private IEnumerator PostBookID(Dictionary<string,string> bookid)
	{
		//create the http post form
		WWWForm book = new WWWForm ();
		//add the book's id
		book.AddField ("book_id", bookid ["book_id"]);
		//notice here's SERVERURL
		WWW www = new WWW (Global.URL, book);
		//wait for the response
		yield return www;
		if (www.error != null) {
			DeviceUtil.ToastMessage ("无法连接到服务器，将无法自动更新，请检查您的网络设置");
			StartCoroutine (LoadingSceneSync ("ARTarget"));
			yield break;
		}
		if (string.IsNullOrEmpty (www.text)) {
			DeviceUtil.ToastMessage ("无法连接到服务器，将无法自动更新，请检查您的网络设置");
			StartCoroutine (LoadingSceneSync ("ARTarget"));
			yield break;
		}
		JsonData jd = JsonMapper.ToObject (www.text);
		// All arrays are sized and filled within this single coroutine step, so Update never sees
		// a partly built list.
		downloadFiles = new string[jd.Count];
		downloadsCount = downloadFiles.Length;
		dfiles = new Download[downloadsCount];
		int count = 0;
		bool loadimagehasstarted=false;
		for (int i=0; i<jd.Count; i++) {
			DownFileModel fileModel = new DownFileModel(); //定义 下载文件模型fileModel
			fileModel.version = jd [i] ["versions"].ToString ();
			fileModel.filetype = jd [i] ["filetype"].ToString ();
			fileModel.tagname = jd [i] ["abbrbook_name"].ToString ();
			fileModel.fileurl = jd [i] ["fileurl"].ToString ();
			fileModel.arName=jd[i]["ar_name"].ToString ();
			Debug.Log("----------->"+fileModel.fileurl);
			// Only the first entry's num field sets the slideshow image count.
			if(!loadimagehasstarted)
			{
				Introduce_Image_Count=int.Parse((string)jd[i]["num"]);
				StartCoroutine(LoadIntroduceImages());
				loadimagehasstarted=true;
			}
			// "1" is checked before "2", so a type containing both becomes a .zip; a type with
			// neither leaves the name null.
			if(fileModel.filetype.Contains("1"))
			{
				downloadFiles [i] = fileModel.tagname + ".zip";
			}
			else if(fileModel.filetype.Contains("2"))
			{
				downloadFiles [i] = fileModel.tagname + ".unity3d";
			}
			// Both target names must resolve inside their base folders; a file that fails this
			// check is treated as already present and is never downloaded.
			bool namesInside = IsInsideFolder (Global.PreSetPath, downloadFiles [i])
				&& IsInsideFolder (Global.DownloadPath, fileModel.tagname + ".zip.tfg");
			// downloadExists checks by name, version and AR name whether the file is already
			// recorded; if it is not, leftover partial files for the tag are deleted before a new
			// Download is made.
			if (namesInside && !SQLiteKit.downloadExists (downloadFiles [i], long.Parse (fileModel.version),fileModel.arName)) {
				if (File.Exists (Global.DownloadPath + fileModel.tagname+ ".zip.tfg")) {
					File.Delete (Global.DownloadPath + fileModel.tagname+ ".zip.cfg");
					File.Delete (Global.DownloadPath + fileModel.tagname+ ".zip.tfg");
				}
				dfiles [i] = new Download (fileModel.fileurl);
				dfiles [i].DirectoryName = Global.DownloadPath;
			} else {
				dfiles [i] = null;
				count++;
				// When every entry was skipped, the AR scene loads directly from here.
				if (count >= jd.Count) {
					StartCoroutine (LoadingSceneSync ("ARTarget"));
				}
			}
		}
	}

	/// <summary>
	/// Resolves baseDir plus name and checks, with ordinal comparison, that the result starts with
	/// the resolved baseDir plus a trailing separator. baseDir is joined without a separator, so it
	/// must end with one: "/d/pre" + "x" gives "/d/prex", which fails against "/d/pre/". A name
	/// like "../x" also fails, a null or empty name passes, and any path error returns false.
	/// </summary>
	private static bool IsInsideFolder (string baseDir, string name)
	{
		if (string.IsNullOrEmpty (name)) {
			return true;
		}
		try {
			string root = Path.GetFullPath (string.IsNullOrEmpty (baseDir) ? "." : baseDir);
			if (!root.EndsWith (Path.DirectorySeparatorChar.ToString ())) {
				root += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath ((baseDir ?? string.Empty) + name);
			return full.StartsWith (root, StringComparison.Ordinal);
		} catch (Exception) {
			return false;
		}
	}

	/// <summary>  
	/// 异步加载场景  
	/// </summary>  
	/// <returns>The scene async.</returns>  
	/// <param name="scene_name">Scene_name.</param>  
	private IEnumerator LoadingSceneSync (string scene_name)
	{
		// Disables Escape, cancels the slideshow invoke and hides its images before the bar is
		// shown.
		isCancelEnable = false;
		ProgressBar.SetActive(true);
		CancelInvoke();
		CloseIntroduce();
		Flowers.SetActive(true);
		ProgressBar.GetComponent<UISlider> ().sliderValue = 0;
		label.text="资源加载中,请稍后";
		DisplayProgress = 0;
		AsyncOpera = Application.LoadLevelAsync (scene_name);
		// With activation held back, progress stops at 0.9; DisplayProgress climbs 0.01 per frame
		// toward it and then on to 1, so the bar takes at least about 100 frames before the scene
		// may switch.
		AsyncOpera.allowSceneActivation = false;  
		while (AsyncOpera.progress < 0.9f) {  
			ActualProgress = AsyncOpera.progress; 
			while (ActualProgress  > DisplayProgress) {  
				DisplayProgress += 0.01f;  
				yield return 0;
			}  
			yield return 0;
		}  
		ActualProgress = 1f;  
		while (ActualProgress > DisplayProgress) {  
			DisplayProgress += 0.01f;  
			yield return 0;  
		}     
		AsyncOpera.allowSceneActivation = true;  
	}

	private bool updateLocalVersionInfo ()
	{
		return false;
	}
	private void checkUNUnzipedFiles ()
	{ 
		// Unpacks every zip recorded as finished and not deleted from DownloadPath into
		// DataSetsPath, then marks it unzipped; a file that throws is skipped.
		ArrayList result = SQLiteKit.arrayQuery ("downloadfiles", "fname", " where isfinished=1 and isdeleted=0 and fname like '%.zip'");
		if (result.Count > 0) {
			foreach (string[] info in result) {
				try {
					Debug.Log("----------->"+Global.DownloadPath + info [0]+"----------"+Global.DataSetsPath);
					UnZip.unzipFile (Global.DownloadPath + info [0], 
					                 Global.DataSetsPath);
					SQLiteKit.finishUnzip (info [0]);
				} catch (Exception e) {
                      
				} 
			}
		}
	}

	//显示清除状态文本
	private void checkStateText ()
	{  
		if (Global.RealtimeSinceStartup - Global.TextShownTime > 4f) {
		}
	}

	void OnApplicationQuit ()
	{
		// Stops any download still held; a downloadsCount of 0 or -1 runs no iterations.
		for (int i=0; i<downloadsCount; i++) {
			if (dfiles [i] != null) {
				dfiles [i].Stop ();
			}
		}
	}
}
public class GetAndroidReturn : MonoBehaviour
{
     /// <summary>
     /// Only logs a status line through NGUIDebug; arg is not used.
     /// </summary>
     void OnExtractJarFinish (string arg)
	{          
		NGUIDebug.Log ("环境配置中 请耐心等待。。。");  
	}
}
/// <summary>
/// android 底层类
/// </summary>
public class Speak : MonoBehaviour
{
	/// <summary>
	/// The current Android activity, set in Awake; it stays null on other platforms, and the static
	/// helpers need Awake to have run first.
	/// </summary>
	public static AndroidJavaObject jo;
	
	// Use this for initialization
	void Awake ()
	{
        jo = null;
		if (Application.platform == RuntimePlatform.Android) {    
			Debug.Log ("Get Android Object------------------->");
			// UnityPlayer.currentActivity is the usual way to reach the running activity from
			// Unity.
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");        
			if (jo == null) {
				Debug.Log ("get android java object null");
			}
		}      
	}

	//解压拓展文件    
	public static void unCompress (string sourceFile, string targetPath)
	{       
        // Outside Android nothing happens; a failed Java call, or a null jo, is caught and logged.
        if (Application.platform == RuntimePlatform.Android) {    
            try { 
                jo.Call("unCompress", sourceFile, targetPath);                    
            } catch (Exception ex) {
                Debug.LogError(ex.ToString());                
            }
            
        }
	}

	public static string GetExternalStoragePath ()
	{     
		// Stays empty off Android or when the Java call fails.
		string sdcarddir = string.Empty;
		if (Application.platform == RuntimePlatform.Android) {
			               
			try {
				sdcarddir = jo.Call<string> ("getExternalStoragePath");            
			} catch (Exception ex) {
				Debug.LogError (ex.ToString ());    
			}       
		}     
		return sdcarddir;   
	}

}
#region 事件类
/// <summary>
/// Static relay: any code can raise these events, and each raise method does nothing when no one
/// has subscribed.
/// </summary>
public class StaticHelper : MonoBehaviour
{
	#region
	public static event FoundTargetHandler foundTargetEvent;
	public static event MissTargetHandler missTargetEvent;
	public static event StringResetOneHandler stringResetOneEvent;
	#endregion
	/// <summary>
	/// 发现目标.
	/// </summary>
	public static void FoundTarget ()
	{
		if (foundTargetEvent != null) {
			foundTargetEvent ();
		}
	}
	/// <summary>
	///丢失目标.
	/// </summary>
	public static void MissTarget ()
	{
		if (missTargetEvent != null) {
			missTargetEvent ();
		}
	}
	public static void StringResetOne ()
	{
		if (stringResetOneEvent != null) {
			stringResetOneEvent ();
		}
	}
	/// <summary>
	/// Measures distance in the XZ plane only: (0,5,0) to (3,-2,4) gives 5.
	/// </summary>
	public static float DistanceIgnoringY (Vector3 origin, Vector3 target)
	{
		Vector2 originXZ = new Vector2 (origin.x, origin.z);
		Vector2 targetXZ = new Vector2 (target.x, target.z);
		return Vector2.Distance (originXZ, targetXZ);
	}

}
#endregion

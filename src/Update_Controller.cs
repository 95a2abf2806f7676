/*
 * Downloads the new application package into a folder on external storage and installs it when
 * done, showing progress on a slider. Through IDownload, the callbacks only store the progress and
 * a finished flag. Update turns those into slider movement and the install step. Closing stops an
 * active download and destroys the whole dialog.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Update_Controller 版本更新逻辑控制.
/// </summary>

public class Update_Controller : MonoBehaviour ,IDownload{

    public GameObject Close;
	public GameObject ProgressBar;	
	private Download download;
	private float download_progress;
	public static string target_path;
	private bool install_apk=false;
	
	void Start () {
	
		target_path=Speak.GetExternalStoragePath()+"/RALNEVIK/";
		
		Debug.Log("开始"+target_path);
		
		UIEventListener.Get (Close).onClick = CloseDownload;
		
		//删除历史文件
		if(Directory.Exists(target_path))
		{
		    // Every file already in the target folder is deleted, so only this run's package
		    // remains. CreateDirectory below then builds any missing folders.
		    string[] file_array=Directory.GetFiles(target_path);

		    if(file_array!=null)
		    {   
		        for(int i=0;i<file_array.Length;i++)
		        {
		            
		            File.Delete(file_array[i]);
		        
		           Debug.Log("delete single file------------->");
		        }//end for
		        
		    }//end if
		
		}//end




		//创建多级目录
		Directory.CreateDirectory(target_path);


		// The package URL joins the base address with the version name. The handler is registered
		// before Start, so callbacks from the start of the download reach this object.
		download=new Download(ServerUrl.base_url+"apk_download/welvelia"+GlobalBuffer.New_Version_Name+".apk");

		download.DirectoryName=target_path;
		download.RegisterEventHandler(this);//注册受委托人
		download.Start();
		
	}//end start
	

	
	void Update () {
		
		// FinishedRate is read as a percentage, so 45 moves the slider to 0.45.
		ProgressBar.GetComponent<UISlider>().value=download_progress/100;
		
		//下载完进入安装程序
		if(install_apk){
		
   			// Destroying the parent removes the dialog, and this object with it, at the end of
   			// this frame. That ends these Update calls, so the install step runs once.
   			Destroy(this.gameObject.transform.parent.gameObject);
		
			download.UnregisterEventHandler(this);
			download.Stop();

			DeviceUtil.InstallApk(download.Filename);
		
		}
	
	}//end update
	
	
	/// <summary>
	/// Closes the download.
	/// </summary>
	/// <param name="bn">Bn.</param>
	void CloseDownload(GameObject bn){
	
		
		if (download == null) {
			Destroy(this.gameObject.transform.parent.gameObject);
			return;
		}

	    if(download.isStarted){
	    
			download.Stop();
			download.UnregisterEventHandler(this);
	    }

        		
		Destroy(this.gameObject.transform.parent.gameObject);
	
	}//end
	

	public void OnConnected(Download download){
	
		Debug.Log("资源连接成功");
	
	}//end
	
	/// <summary>
	/// Raises the progress event.
	/// </summary>
	/// <param name="download">Download.</param>
	public void OnProgress(Download download){
	  
	  	Debug.Log(download.FinishedRate+"-------->");
	  
	    download_progress=download.FinishedRate;
		
	}
	
	
	public void OnSpeed(Download download){
		
		}
	
	
	public void OnFinished(Download download){
	
	    Debug.Log("下载完成");
	    
	    Debug.Log(download.Filename);
		
		install_apk=true;
	}
	
	
	/// <summary>
	/// Raises the exception event.
	/// </summary>
	/// <param name="download">Download.</param>
	/// <param name="e">E.</param>
	public void OnException (Download download, System.Exception e)
	{
		// A failure only shows a toast; the download is not stopped and the dialog stays open.
		Debug.Log ("下载失败");
		DeviceUtil.ToastMessage("下载失败了....");
	}
}//end class

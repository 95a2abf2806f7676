/*
 * Downloads the 3D vehicle APK for the version named in GlobalBuffer and installs it when done.
 * Start disables the detail page's buttons, empties the target folder and starts a Download with
 * this object registered for callbacks. The callbacks only set download_progress and install_apk.
 * Update reads them each frame to move the slider and, once the download finishes, to hide this
 * object, stop the download and launch installation.
 */
using System;
using System.IO;
using UnityEngine;

public class n3DVehicle_Update_Controller:MonoBehaviour,IDownload
{

	public n3DVehicleDetails_UI_Controller vehicle_controller;
	public GameObject ProgressBar;
	
	private Download download;
	private float download_progress;
	
	public static string target_path;
	
	private String n3dvehicle_download_url="http://downloads.example/3dvehicleApk/3dvehicle";//服务器路径缺少版本
	
	private bool install_apk;
	// Use this for initialization
	void Start () {
		vehicle_controller.DisableButtonsFunction();
		target_path=Speak.GetExternalStoragePath() + "/WELVELIA/Download/3DVehicle/";
		Debug.Log("开始"+target_path);
		// Only files directly inside the folder are deleted, so older APKs are removed before the
		// new one is written there.
		if(Directory.Exists(target_path))//如果存在这个文件夹
		{
			string[] path_names=Directory.GetFiles(target_path);
			if(path_names!=null){
				for(int i=0;i<path_names.Length;i++){
					File.Delete(path_names[i]);
					Debug.Log("delete single file------------->");
				}	
			}	
		}
		
		Directory.CreateDirectory(target_path);
		download=new Download(n3dvehicle_download_url+GlobalBuffer.n3DVehicle_Version_Name+".apk");
		download.DirectoryName=target_path;
		download.RegisterEventHandler(this);
		download.Start();
	}
	
	// Update is called once per frame
	void Update () {
		// FinishedRate is treated as a percent, so 50 becomes a slider value of 0.5.
		ProgressBar.GetComponent<UISlider>().value=download_progress/100;
		if(install_apk){
			this.gameObject.SetActive(false);
			download.UnregisterEventHandler(this);
			download.Stop();
			DeviceUtil.InstallApk(download.Filename);
		}
	}
	

	
	//关闭下载
	void CloseDownload(GameObject bn){
		// With no download yet, it just hides. Otherwise a started download is stopped and
		// unregistered before the buttons are re-enabled.
		if(download==null){
			this.gameObject.SetActive(false);
			return;
		}
		if(download.isStarted){
			download.Stop();	
			download.UnregisterEventHandler(this);
		}
		this.gameObject.SetActive(false);
		vehicle_controller.EnableButtonsFunction();
	}
	
	
	public void OnConnected(Download download){
		Debug.Log("资源连接成功");	
	}
	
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
		vehicle_controller.EnableButtonsFunction();
	}
	
	public void OnException(Download download,Exception e){
		Debug.Log("下载失败");
		DeviceUtil.ToastMessage("下载失败了....");
		vehicle_controller.EnableButtonsFunction();
	}
}

/*
 * Downloads the 3D dinosaur APK named by GlobalBuffer.n3DDinosaur_Version_Name and hands it to the
 * installer, showing progress on a slider. Start runs once: it disables the details screen's
 * buttons, clears and recreates the download folder, then starts a Download with this object as
 * handler. The callbacks store progress and an install flag, and Update turns them into slider
 * movement and the install. Closing destroys the parent object, so a later download needs a new
 * instance.
 */
using UnityEngine;
using System;
using System.Security.Cryptography.X509Certificates;

using System.IO;
using LitJson;

public class n3DDinosaur_Update_Controller : MonoBehaviour, IDownload {
    public n3DDinosaurDetails_UI_Controller dinosaur_controller;//界面控制器
	
	public GameObject ProgressBar;
	
	private Download download;
	
	private float download_progress = 0;
	
	/// <summary>
	/// Static and shared by all instances, so the last Start decides its value.
	/// </summary>
	public static string target_path;
	
	private bool install_apk = false;

    private string n3ddinosaur_download_url = "http://downloads.example/3ddinosaurApk/3ddinosaur";
	
	
	void Start () {
		//关闭页面后不可用
		dinosaur_controller.DisableButtonsFunction ();

		//删除原先文件
        target_path = Speak.GetExternalStoragePath() + "/WELVELIA/Download/3DDinosaur/";
		Debug.Log ("开始"+target_path);

		// Only top-level files are removed; subfolders inside the folder survive.
		if (Directory.Exists (target_path)) {
			string[] filenames = Directory.GetFiles (target_path);
			
			if (filenames != null ) {
				for (int i=0; i<filenames.Length; i++) {
					File.Delete (filenames [i]);
					Debug.Log ("delete single file------------->");
				}
			}
			

		}
		
		//重建文件
		Directory.CreateDirectory (target_path);

        // The URL is the base, the version name and .apk, so version name 4 gives
        // .../3ddinosaur4.apk.
        download = new Download(n3ddinosaur_download_url+GlobalBuffer.n3DDinosaur_Version_Name +".apk");
		
		download.DirectoryName = target_path;
		
		download.RegisterEventHandler (this);
		
		download.Start ();
			
	}
	void Update () {
		// Converts 0-100 progress to the slider's 0-1 range, so 30 becomes 0.3.
		ProgressBar.GetComponent<UISlider>().value = download_progress / 100;
				
		if (install_apk) {
            // Deactivating stops later Update calls, so the unregister, stop and install happen
            // once.
            this.gameObject.SetActive(false);
			 
			download.UnregisterEventHandler (this);
			download.Stop();
			
			DeviceUtil.InstallApk(download.Filename);
		}
		
	}
	
	
	/// <summary>
	/// When no download exists it destroys the parent and returns without re-enabling the buttons;
	/// otherwise it stops any running download first.
	/// </summary>
	void CloseDownload(GameObject bn)
	{
		if (download == null) {
			Destroy (this.gameObject.transform.parent.gameObject);
			return;
		}
		if (download.isStarted) {
			download.Stop();
			download.UnregisterEventHandler (this);
		}
		
		Destroy (this.gameObject.transform.parent.gameObject);
		
		dinosaur_controller.EnableButtonsFunction ();
		
	}
	
	public void OnConnected(Download download)
	{
		Debug.Log("资源连接成功");
	}
	
	public void OnProgress(Download download)
	{
		Debug.Log(download.FinishedRate+"-------->");
		download_progress = download.FinishedRate;
	}
	
	public void OnSpeed(Download download)
	{
	}
	
	/// <summary>
	/// Sets the flag so that Update performs the install in the main loop.
	/// </summary>
	public void OnFinished(Download download)
	{
		Debug.Log("下载完成");
		Debug.Log(download.Filename);
		install_apk = true;
		dinosaur_controller.EnableButtonsFunction ();
	}
	
	/// <summary>
	/// Shows a toast and restores the buttons; the screen and the Download object stay as they are.
	/// </summary>
	public void OnException(Download download, Exception e)
	{
		Debug.Log("下载失败");
		
		DeviceUtil.ToastMessage("下载失败了....");
		
		dinosaur_controller.EnableButtonsFunction ();
		 
	}
	
}

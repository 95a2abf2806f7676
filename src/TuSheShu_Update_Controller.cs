/*
 * Downloads the coloring-book APK for the version in GlobalBuffer.TuSeShu_Version_Name and hands
 * it to the installer, showing progress on a slider. Start disables the details screen's buttons,
 * empties and recreates the download folder, then starts a Download with this object as its event
 * handler. The callbacks only record state, a progress value and an install flag, and Update reads
 * that state each frame to drive the slider and the install. The buttons are enabled again on
 * finish, on failure, or on close once a download exists.
 */
using UnityEngine;
using System;
using System.Security.Cryptography.X509Certificates;

using System.IO;
using LitJson;

public class TuSheShu_Update_Controller : MonoBehaviour, IDownload {
	public ColoringBookDetails_UI_Controller ColoringBookController;//绘本界面控制器
	
	public GameObject ProgressBar;
	
	private Download download;
	
	private float download_progress = 0;
	
	/// <summary>
	/// Static, so every instance shares it and the controller that started last sets its value.
	/// </summary>
	public static string target_path;
	
	private bool install_apk = false;

    private string coloring_book_download_url = "http://downloads.example/tuseshuApk/tuseshu";
	
	
	void Start () {
		//关闭页面后不可用
		ColoringBookController.DisableButtonsFunction ();

		//删除原先文件
		target_path = Speak.GetExternalStoragePath () + "/WELVELIA/Download/TuSeShu/";
		Debug.Log ("开始"+target_path);

		// Only files directly inside the folder are deleted; any subfolders are left in place.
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

		// The URL is the base, then the version name, then .apk; version name 5 gives
		// .../tuseshu5.apk.
		download = new Download (coloring_book_download_url+GlobalBuffer.TuSeShu_Version_Name +".apk");
		
		download.DirectoryName = target_path;
		
		download.RegisterEventHandler (this);
		
		download.Start ();
			
	}
	void Update () {
		// download_progress uses a 0-100 scale, and dividing by 100 maps it to the slider's 0-1
		// range, so 45 becomes 0.45.
		ProgressBar.GetComponent<UISlider>().value = download_progress / 100;
				
		if (install_apk) {
			// Deactivating the object stops further Update calls, so the install below runs only
			// once.
			this.gameObject.SetActive(false);
			
			download.UnregisterEventHandler (this);
			download.Stop();
			
			DeviceUtil.InstallApk(download.Filename);
		}
		
	}
	
	
	/// <summary>
	/// Destroys the parent object, not only this one; when no download was ever created it returns
	/// before re-enabling the buttons.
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
		
		ColoringBookController.EnableButtonsFunction ();
		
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
	
	public void OnFinished(Download download)
	{
		Debug.Log("下载完成");
		Debug.Log(download.Filename);
		install_apk = true;
		ColoringBookController.EnableButtonsFunction ();
	}
	
	/// <summary>
	/// Failure only notifies the user and restores the buttons; the screen stays open with the bar
	/// at its last value.
	/// </summary>
	public void OnException(Download download, Exception e)
	{
		Debug.Log("下载失败");
		
		DeviceUtil.ToastMessage("下载失败了....");
		
		ColoringBookController.EnableButtonsFunction ();
		 
	}
	
}

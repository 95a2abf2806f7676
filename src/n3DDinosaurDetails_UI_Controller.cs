/*
 * Runs the details page for a separate 3D dinosaur app. If that app is installed, the open button
 * launches it. Otherwise the page fetches the latest version name, then installs a matching
 * downloaded package or shows the progress bar object. The version name and a checked flag are
 * kept in GlobalBuffer, so they outlive this page and later visits skip the request. The public
 * Enable and Disable button functions toggle the click listeners and Escape handling together.
 */
using UnityEngine;
using System.Collections;
using System.IO;

using LitJson;

/// <summary>
/// 3D dinosaur details page controller.
/// </summary>

public class n3DDinosaurDetails_UI_Controller : MonoBehaviour {

	public GameObject Btn_Return;
	
	public GameObject Btn_OpenOrDownload;
	
	public GameObject Btn_BuyBooks;
	
	public GameObject Update_Progress_Bar;

	public GameObject Prefab_HomePage;
	
	
	private bool isCheckingUpdate=false;
	
	void Start () {
	
	
	            GameObject UI_Root = GameObject.FindGameObjectWithTag ("UI_Root");
	   
	            Btn_Return.GetComponent<UISprite> ().SetAnchor(UI_Root);
	           
	            AddWidgetsListener();
	
	
	}//end start
	

	void AddWidgetsListener()
	{
		// Assigning with = replaces any handler already there, so re-enabling after a removal
		// never leaves two handlers on one button.
		UIEventListener.Get (Btn_Return).onClick = ClickReturn;
		
		UIEventListener.Get (Btn_OpenOrDownload).onClick = ClickOpenOrDownload;
		
		UIEventListener.Get (Btn_BuyBooks).onClick = ClickBuyBooks;
		

	}//end

	
	void RemoveWidgetsListener()
	{
        UIEventListener.Get (Btn_Return).onClick -= ClickReturn;
		
		UIEventListener.Get (Btn_BuyBooks).onClick -=ClickBuyBooks;

		UIEventListener.Get (Btn_OpenOrDownload).onClick -= ClickOpenOrDownload;
	}//end
	
	/// <summary>
	/// Clicks the return.
	/// </summary>
	/// <param name="obj">Object.</param>
	void ClickReturn(GameObject obj){
	
	    Destroy(this.gameObject);
	
	    Instantiate(Prefab_HomePage);
	
	}
	
	
	void ClickOpenOrDownload(GameObject obj){
	
	       Debug.Log("..................openordownload");
	
		   // The install check uses the app's package name. When the app is present, a named
		   // activity of that app is launched instead of downloading.
		   if(DeviceUtil.HasInstalled("com.ralnevik.ndinosaur"))
		   {	   
		        DeviceUtil.OpenAnotherAPP("com.ralnevik.ndinosaur","com.ralnevik.ndinosaur.ui.FromARActivity");
	       }//end if
	       else
	       {
		   
		        DeviceUtil.ToastMessage("检测到您尚未安装，当前应用即将开始下载！！");
		
		       //进度条，表示下载进度
		        Check3DDinosaurUpdate();

	       }//end else

	}//end
	

	void ClickBuyBooks(GameObject obj){
	   
	   DeviceUtil.OpenTaoBao("http://item.taobao.com/item.htm?id=00000000000");
	   
	}
	
	void Update () {
	
			// Escape is honoured only while no update check is marked as running, the same state
			// in which the click handlers are attached.
			if(!isCheckingUpdate)
			{
				if(Input.GetKeyUp(KeyCode.Escape)){

					ClickReturn(Btn_Return);
				}
			}//end if
	}//end update
	
	/// <summary>
	/// Enables the buttons function.
	/// </summary>
	public void EnableButtonsFunction(){
	
	    isCheckingUpdate=false;
	
	    AddWidgetsListener();
	
	}
	
	/// <summary>
	/// Disables the buttons function.
	/// </summary>
	public void DisableButtonsFunction(){
	
	    isCheckingUpdate=true;
	
	    RemoveWidgetsListener();
	
	}

	#region Version Update
	
	/// <summary>
	/// Checks the 3D dinosaur version.
	/// </summary>
	private void Check3DDinosaurUpdate(){
	
	    // A request is made only if no check has completed or the cached version name is empty.
	    // Otherwise the stored name decides which package file to look for.
	    if(!GlobalBuffer.HasChecked3DDinosaurVersion||GlobalBuffer.n3DDinosaur_Version_Name==string.Empty){
		
		       StartCoroutine(CheckNewVersion());
		    
		    
		}
		else{
		
		     // The file name is the prefix plus the version name; for example, version 2.0 gives
		     // 3ddinosaur2.0.apk.
		     if(File.Exists(Speak.GetExternalStoragePath()+"/WELVELIA/Download/3DDinosaur/3ddinosaur"+GlobalBuffer.n3DDinosaur_Version_Name+".apk")){
		      
		             DeviceUtil.InstallApk(Speak.GetExternalStoragePath()+"/WELVELIA/Download/3DDinosaur/3ddinosaur"+GlobalBuffer.n3DDinosaur_Version_Name+".apk");
		      
		      }
		      else{
		      
		          Update_Progress_Bar.SetActive(true);
		      
		      }//end else

		}//end else
	}

/// <summary>
/// Checks the new version.
/// </summary>
/// <returns>The new version.</returns>

private IEnumerator CheckNewVersion(){

	WWW www=new WWW(ServerUrl.base_url+ServerUrl.check_3ddinosaur_url);

	yield return www;

	// A network error leaves HasChecked3DDinosaurVersion unchanged, so the next click retries the
	// request.
	if(www.error!=null){
	
		DeviceUtil.ToastMessage("请检测网络状况！！");
	    
		yield break;
	}

	       Debug.Log("check update result = "+www.text);
	       JsonData json_result = JsonMapper.ToObject(www.text);

	       // version_name must be a JSON string, since the cast throws on any other type, and in
	       // that case the checked flag is not set.
	       GlobalBuffer.n3DDinosaur_Version_Name=(string)json_result["version_name"];
	
	       GlobalBuffer.HasChecked3DDinosaurVersion = true;
	       
	       //去下载
	       
	       if(File.Exists(Speak.GetExternalStoragePath()+"/WELVELIA/Download/3DDinosaur/3ddinosaur"+GlobalBuffer.n3DDinosaur_Version_Name+".apk")){
	       
	                DeviceUtil.InstallApk(Speak.GetExternalStoragePath()+"/WELVELIA/Download/3DDinosaur/3ddinosaur"+GlobalBuffer.n3DDinosaur_Version_Name+".apk");
	           
	           yield break;
	       
	       }//end if
	       
	       
	       // Reached only when no package exists for the fetched version; showing the bar is the
	       // last step of this check.
	       Update_Progress_Bar.SetActive(true);
	      	   
	       Debug.Log(".................................................................to the bottom.....");
	       
	       yield return 1;
	
	     

}//end
 
 #endregion

}//end class

/*
 * Shows the new-version prompt. It anchors to the UI root and prints the version notes. Its later
 * button closes the prompt, and its now button installs a downloaded package or starts the
 * download.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// UpdateWindow_UI_Controller 更新提示窗口的逻辑控制类.
/// </summary>

public class UpdateWindow_UI_Controller : MonoBehaviour {

	public GameObject After;
	
	public GameObject Now;
	
	public GameObject DownloadDialog;
	
	public GameObject VerInfo;
	
	void Start () {
	
		GameObject UI_Root = GameObject.FindGameObjectWithTag ("UI_Root");
		GetComponent<UITexture> ().SetAnchor(UI_Root);

		// Each @ in the stored notes becomes a line break, so "a@b" shows as two lines.
		VerInfo.GetComponent<UILabel>().text=GlobalBuffer.New_Version_Info.Replace("@","\n");
		
		// The static path is set here so that UpdateNow can look for an already downloaded package
		// before any Update_Controller assigns it.
		Update_Controller.target_path=Speak.GetExternalStoragePath()+"/RALNEVIK/";
		
	    InitWidgets();

	}//end start
	
	
	void Update () {
	
	
	
	
	}//end update
	
	
	
	void InitWidgets(){
	
	    UIEventListener.Get(After).onClick=UpdateAfterwards;
     	UIEventListener.Get(Now).onClick=UpdateNow;
	
	}
	
	
	void UpdateAfterwards(GameObject bn){
	
	     Destroy(this.gameObject);
	
	}//end
	
	
	void UpdateNow(GameObject bn){
	
		if(File.Exists (Update_Controller.target_path+"/welvelia"+ GlobalBuffer.New_Version_Name+".apk")){

			DeviceUtil.InstallApk(Update_Controller.target_path+"welvelia"+ GlobalBuffer.New_Version_Name+".apk");
	
		}
		else{

        
		    Now.gameObject.transform.parent.gameObject.SetActive(false);
	
		    DownloadDialog.SetActive(true);
		}
	
	}//end
	
	
}//end class

/*
 * Drives the settings page. Start anchors the back button to the UI root and binds each button to
 * a handler, and Update maps Escape to the same return path as the back button. The handlers
 * delete cached images, open device pages through DeviceUtil, enable the update checker, or
 * replace this page with a new home page.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Setting_UI_Controller setting UI界面的逻辑控制类.
/// </summary>

public class Setting_UI_Controller : MonoBehaviour {

	public GameObject About_Us;
	
	public GameObject Clear_Cache;
	
	public GameObject Legal_Notice;
	
	public GameObject Check_Update;
	
	public CheckUpdate Check_Update_Controller;
	
	public GameObject Back;
	
	
	public GameObject HomePage_UI;
	
	void Start () {
	
		GameObject UI_Root=GameObject.FindGameObjectWithTag("UI_Root");
		Back.GetComponent<UISprite> ().SetAnchor(UI_Root);

	    
	    InitWidgetsListener();

	}//end start
	
	
	void InitWidgetsListener(){
	
	        UIEventListener.Get(About_Us).onClick=AboutUsListener;
	         
	        UIEventListener.Get(Clear_Cache).onClick=ClearCacheListener;
		 
	        UIEventListener.Get(Legal_Notice).onClick=LegalNoticeListener;
	          
	        UIEventListener.Get(Check_Update).onClick=CheckUpdateListener;

		    UIEventListener.Get(Back).onClick=ReturnToHomePage;

	}
	
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		
		if(Input.GetKeyUp(KeyCode.Escape)){
		    
		    // Escape is ignored while an object tagged Update exists, so the key does not tear
		    // down this page under an open update window.
		    if(GameObject.FindGameObjectWithTag("Update")!=null){
		        return;
		    }
		    
		    ReturnToHomePage(null);
		}
	
	}//end update
	
	
	/// <summary>
	/// Opens the about us page.
	/// </summary>
	/// <param name="bn">Bn.</param>
	void AboutUsListener(GameObject bn){
	
	          DeviceUtil.OpenAboutUs();
	
	}//end aboutus
	
	
	/// <summary>
	/// Clears the cache.
	/// </summary>
	/// <param name="bn">Bn.</param>
	void ClearCacheListener(GameObject bn){

		// Directory.GetFiles lists only the files directly inside ImageCache, so subfolders
		// survive. The downloaded-files activity opens whether or not the folder existed.
		if (Directory.Exists (Application.persistentDataPath + "/ImageCache"))
		{
		    string[] file_array=Directory.GetFiles(Application.persistentDataPath + "/ImageCache/");
		        
		    for(int i=0;i<file_array.Length;i++)
		    {
		        Debug.Log(file_array[i]+"----------------->");
			    
			     File.Delete(file_array[i]);
		    
		    }//end for
		    
			Debug.Log ("clear cache -------------------->");
		
		}//end if
	  
        Debug.Log("open clear ------------------------>");
        
	    DeviceUtil.GoToDownloadedActivity();
	
	}//end clear cache
	

	
	/// <summary>
	/// Clears the cache.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void ClearCache(GameObject obj)
	{
        DeviceUtil.ToastMessage("清理缓存成功！");
		
	}
	
	
	/// <summary>
	/// Opens the legal notice.
	/// </summary>
	/// <param name="bn">Bn.</param>
	void LegalNoticeListener(GameObject bn){
		
		string file="file:///android_asset/legal_notice.html";
		
		DeviceUtil.GoToWebDisplayer(true,file,"","","","");

	}//end
	

	/// <summary>
	/// Checks the update listener.
	/// </summary>
	/// <param name="bn">Bn.</param>
	void CheckUpdateListener(GameObject bn){
	
	    // Only enables the assigned CheckUpdate component; nothing here waits for or reads a
	    // result.
	    Check_Update_Controller.enabled=true;

	}//end
	
	
	/// <summary>
	/// Returns to home page.
	/// </summary>
	/// <param name="bn">Bn.</param>
	void ReturnToHomePage(GameObject bn){
	
	    // Destroy takes effect at the end of the frame, so the lines below still run. The new home
	    // page is parented under UI_Root, and its scale is reset because setting transform.parent
	    // keeps the world scale.
	    Destroy(this.gameObject);
	
	    GameObject go_HomePage_UI=(GameObject)GameObject.Instantiate(HomePage_UI);
	
	    GameObject UI_Root=GameObject.FindGameObjectWithTag("UI_Root");
	
	    go_HomePage_UI.transform.parent=UI_Root.transform;
	    
	    go_HomePage_UI.transform.localScale=new Vector3(1,1,1);
	
	}//end
}//end class Setting_UI_Controller

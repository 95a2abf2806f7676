/*
 * Runs the trial-edition details page. Start anchors the return button and binds three buttons,
 * and Escape acts like the return button. Returning replaces this page with a fresh home-page
 * instance, while opening the trial edition records the book type in GlobalBuffer before handing
 * off to InitializeResource.
 */
using UnityEngine;

public class TrailEditionDetails_UI_Controller : MonoBehaviour {

    public GameObject Btn_OpenTrailEdition;
    
    public GameObject Btn_ShowImages;
    
    public GameObject Btn_Return;

    public GameObject Prefab_HomePage;
    
	// Use this for initialization
	void Start () {
	
	        GameObject UI_Root=GameObject.FindGameObjectWithTag("UI_Root");
	        
	        Btn_Return.GetComponent<UISprite>().SetAnchor(UI_Root);

            InitWidgetsListener();
	}
	
	void InitWidgetsListener(){
	
	    UIEventListener.Get(Btn_OpenTrailEdition).onClick=ClickOpenTrailEdition;
	    
	    UIEventListener.Get(Btn_ShowImages).onClick=ClickShowImages;
	    
	    UIEventListener.Get(Btn_Return).onClick=ClickReturn;
	}
	

	/// <summary>
	/// Clicks the return.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void ClickReturn(GameObject obj){
	
	  Debug.Log("Click......................ClickReturn");
	  
	  Destroy(this.gameObject);
	  
	  Instantiate(Prefab_HomePage);
	  
	}
	
	/// <summary>
	/// Clicks the open trail edition.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void ClickOpenTrailEdition(GameObject obj){
	
	    Debug.Log("Click......................ClickOpenTrailEdition");
	    
	    // The type is stored before loading starts, so the global value is already set when
	    // LoadingArBook runs.
	    GlobalBuffer.ArBookType="TrailEdition";
	    
	    Destroy(this.gameObject);
	    
	    InitializeResource.LoadingArBook("6","TiYan");

	}//end
	
	/// <summary>
	/// Clicks the show images.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void ClickShowImages(GameObject obj){
	
	    Debug.Log("Click......................ClickShowImages");
	    
		// Opens the web displayer on the trial-edition address, passing the current user's id and
		// a trailedition label.
		DeviceUtil.GoToWebDisplayer(true,ServerUrl.base_url+ServerUrl.trailedition_url,UserInformation.GetInstance().user_id,"trailedition","","");

	}//end
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
	
		if(Input.GetKeyUp(KeyCode.Escape)){
		
		   ClickReturn(Btn_Return);
		
		}
	
	}//end update
}//end class TrailEditionDetails_UI_Controller

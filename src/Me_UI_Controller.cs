/*
 * Runs the personal page. On Start it sets the camera colour, anchors the return button and
 * background to the object tagged UI_Root, downloads the avatar from UserInformation.avatar_url
 * and wires the buttons. Return or Escape rebuilds the home page; the avatar opens the change-info
 * screen; the message, favorite and activity buttons open web pages through
 * DeviceUtil.GoToWebDisplayer with the current user id. Each screen change destroys this object
 * and instantiates the next prefab.
 */
using UnityEngine;
using System.Collections;

public class Me_UI_Controller : MonoBehaviour {

	public GameObject Btn_Return;
	public GameObject Btn_Avatar_Img;
	public GameObject Btn_Message;
	public GameObject Btn_Favorite;
	public GameObject Btn_Activity;
	
	public GameObject ChangeMyInfoPrefab;
	public GameObject HomePage_UI;
	public GameObject Background;
	
	// Use this for initialization
	void Start () {
		
		Camera.main.backgroundColor 
			= new Color(255f/255f, 253f/255f, 229f/255f);
		
		GameObject uiRoot = GameObject.FindGameObjectWithTag("UI_Root");
		Btn_Return.GetComponent<UISprite>().SetAnchor(uiRoot);
		Background.GetComponent<UISprite>().SetAnchor(uiRoot);
			
		
		InitContent ();
		
		AddWidgetsListener();
	}
	
	//==============Initial functions======================//
	
	private void InitContent () {
		SetAvatarImg(UserInformation.GetInstance().avatar_url);
	}
	
	private void SetAvatarImg (string path) {
		
		// A null or empty URL skips the download and leaves the avatar texture as it is in the
		// prefab.
		if(path == string.Empty || path == null) {
			return;
		}
		
		Debug.Log("ME UI head img = " + UserInformation.GetInstance().avatar_url);
		StartCoroutine(RequestAvatarImg(path));
	}
	
	private IEnumerator RequestAvatarImg (string path) {
		
		WWW www = new WWW (path);
		
		yield return www;
		
		// On failure only a toast is shown; the previous texture stays.
		if(www.isDone && www.error == null) {
			Debug.Log(www.text);
			Btn_Avatar_Img.GetComponent<UITexture>().mainTexture = www.texture;
		}
		else {
			Debug.Log("头像出问题了"+www.error);
			DeviceUtil.ToastMessage("网络好像出问题了，头像没法显示了 ");
		}
	}
	
	
	//widget listener
	
	private void AddWidgetsListener() {
		
		UIEventListener.Get(Btn_Return).onClick = GoBack;
		UIEventListener.Get(Btn_Avatar_Img).onClick = GoToChangeInfoPage;
		UIEventListener.Get(Btn_Message).onClick = GoToMyMessage;
		UIEventListener.Get(Btn_Favorite).onClick = GoToMyFavorite;
		UIEventListener.Get(Btn_Activity).onClick = GoToMyActivity;
	}
	
	private void GoBack (GameObject obj) {
		Destroy(gameObject);
		GameObject homePage = (GameObject)Instantiate(HomePage_UI);
		
		GameObject uiRoot = GameObject.FindGameObjectWithTag("UI_Root");
		homePage.transform.parent = uiRoot.transform;
		// Reparenting keeps the world scale, so local scale is reset to 1 under UI_Root.
		homePage.transform.localScale = new Vector3(1f,1f,1f);
	}
	
	private void GoToChangeInfoPage (GameObject obj) {
		Destroy(gameObject);
		// The new screen's controller is stored in AndroidReceiver.ChangeInfoController.
		AndroidReceiver.ChangeInfoController = (Instantiate(ChangeMyInfoPrefab) as GameObject).GetComponent<ChangeInfo_UI_Controller>();
	}
	
	private void GoToMyMessage (GameObject obj) {
		// The three web buttons differ only in the endpoint and the tag string passed; the other
		// flags are the same.
		DeviceUtil.GoToWebDisplayer(false, 
			ServerUrl.base_url+ServerUrl.my_message,
			UserInformation.GetInstance().user_id,
			"xiaoxi", 
			string.Empty, 
			string.Empty);
	}
	
	private void GoToMyFavorite (GameObject obj) {
		DeviceUtil.GoToWebDisplayer( false, 
			ServerUrl.base_url+ServerUrl.my_collect,
			UserInformation.GetInstance().user_id,
			"shoucang", 
			string.Empty, 
			string.Empty);
	}
	
	private void GoToMyActivity (GameObject obj) {
		DeviceUtil.GoToWebDisplayer( false, 
			ServerUrl.base_url+ServerUrl.my_activity,
			UserInformation.GetInstance().user_id,
			"huodong", 
			string.Empty, 
			string.Empty);
	}
	
	//===================================ToOver=============================================//
	
	void Update() {
		if(Input.GetKeyUp(KeyCode.Escape)){
			// Escape acts like the return button; GoBack ignores its argument, so null is passed.
			GoBack(null);
		}
	}
	
}

/*
 * Shows the guide until its third page is pressed, then swaps to the login UI and records
 * guide_close in PlayerPrefs.
 */
using UnityEngine;

public class Guide_UI_Controller : MonoBehaviour {

	//attach this to guide ui
	public GameObject Third_Guide;
	
	public GameObject Login_UI;
	
	// Use this for initialization
	void Start () {
		UIEventListener.Get(Third_Guide).onPress=GoToLogin;
	}
	
	//press and checked is good
	
	private void GoToLogin(GameObject bn,bool state){
		// onPress fires on both press and release; only the press, where state is true, leaves the
		// guide.
		if(state){
			Destroy(this.gameObject);
			GameObject login=(GameObject)Instantiate(Login_UI);
			AndroidReceiver.LoginController=login.GetComponent<Login_UI_Controller>();
			PlayerPrefs.SetInt("guide_close",1);
			//必须立即存储，因为有可能在隐藏App后台后接收退出广播
			PlayerPrefs.Save();
		}
	}
}

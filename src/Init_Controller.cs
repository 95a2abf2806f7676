using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using Vuforia;
/// <summary>
/// Start screen: returning from the money-scan or trial screens goes straight to home; otherwise it
/// opens the AR book page after any other AR book; otherwise it shows the guide on first run or login
/// after that.
/// </summary>
public class Init_Controller : MonoBehaviour {
	
	public GameObject  Login_UI,Guide_UI,AR_book_UI,HomePage_UI;
	// Use this for initialization
	void Start () {
		//screen model
		Screen.orientation=ScreenOrientation.Portrait;
		if(GlobalBuffer.SaoQianReturn||GlobalBuffer.TiYanReturn)
		{
			// The home screen is parented here at scale 1 because reparenting under an NGUI root
			// can otherwise leave it scaled wrong.
			GameObject hp=(GameObject)Instantiate(HomePage_UI);
			hp.transform.parent=gameObject.transform;
			hp.transform.localScale=new Vector3(1,1,1);
		    // Both return flags are cleared so that the next normal start shows login or the guide
		    // again.
		    GlobalBuffer.SaoQianReturn=false;
			GlobalBuffer.TiYanReturn=false;
			Debug.Log("***************>");
		}
		else if(GlobalBuffer.ArReturn)
		{
			GameObject ab=(GameObject)Instantiate(AR_book_UI);
			ab.transform.parent=gameObject.transform;
			ab.transform.localScale=new Vector3(1,1,1);
			GlobalBuffer.ArReturn=false;
		}
		else
		GoToLoginOrGuide ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	private void  GoToLoginOrGuide()
	{
		// The "guide_close" key existing is the only sign the guide was finished; its value is
		// never read.
		if(!PlayerPrefs.HasKey("guide_close"))
		{
			Instantiate(Guide_UI);
		}
	    else
		{
			GameObject login=(GameObject)Instantiate(Login_UI);
			// Registered so Android callbacks can reach the login screen.
			AndroidReceiver.LoginController=login.GetComponent<Login_UI_Controller>();
		}
	}
}

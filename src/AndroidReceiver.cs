/*
 * Forwards native device callbacks to the UI controllers held in its static fields, which are set
 * elsewhere. A null field means that page is absent, and its update is skipped. Login callbacks
 * pick a commit coroutine by platform name, while birthday and avatar results go to the two info
 * pages.
 */
using UnityEngine;

public class AndroidReceiver : MonoBehaviour {

	public static Login_UI_Controller LoginController;
	public static PerfectInfo_UI_Controller PerfectInfoController;
	public static ChangeInfo_UI_Controller ChangeInfoController;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}


	/// <summary>
	/// User fields come from LoginUtil, not from the argument. Platform names other than the two
	/// cases are ignored, and LoginController must be set before either case arrives.
	/// </summary>
	void AuthorLoginComplete(string plat_name){
	
	
		string user_id;
		string user_nickname;
		string user_head_img;
	
		LoginUtil.GetUserInformation(out user_id,out user_nickname,out user_head_img);
	
		Debug.Log ("-------------->"+plat_name+"  "+user_id+"  "+user_nickname+"  "+user_head_img);
		
		
		switch(plat_name)
		{
		
		    case "QQ":StartCoroutine(LoginController.QQLoginCommit(user_id, user_nickname, user_head_img));break;
		    
		    case "SinaWeibo":StartCoroutine(LoginController.WeiBoLoginCommit(user_id, user_nickname, user_head_img));break;
		    
		}
	
	}//end
	
	
	/// <summary>
	/// The argument is unused: the date is read from BirthdayUtil and joined with hyphens, with no
	/// padding added here. Only the completion page also keeps it in Input_Birthday.
	/// </summary>
	void BirthdayChangedComplete(string result){
	
		string year;
		string month;
		string day;
	
		BirthdayUtil.GetBirthDay(out year,out month,out day);
		
		if(PerfectInfoController!=null){
		   
		   PerfectInfoController.Input_Birthday=year+"-"+month+"-"+day;
		   
		   PerfectInfoController.Label_Birthday.GetComponent<UILabel>().text=PerfectInfoController.Input_Birthday;
		}
		
		if(ChangeInfoController!=null){
		
		    ChangeInfoController.Label_Birthday.GetComponent<UILabel>().text=year+"-"+month+"-"+day;
		
		}
		
		if(PerfectInfoController!=null){
		
		    Debug.Log("PerfectInfoController.Input_Birthday:"+PerfectInfoController.Input_Birthday);
		}
			
	    Debug.Log("------------>"+year+"-"+month+"-"+day);
	}


	void AvataChangeComplete(string avatar_path){
	
			Debug.Log("avatar_path:...................................."+avatar_path);
	
			if(PerfectInfoController!=null){
	
				   PerfectInfoController.AssignIcon(avatar_path);
			}
			
			
			if(ChangeInfoController!=null){
			
			 ChangeInfoController.AssignIcon(avatar_path);
			
			}
	}

}//end class

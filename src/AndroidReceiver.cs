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


	void AuthorLoginComplete(string plat_name){
	
	
		string returnCode;
		string user_id;
		string figure;
	
		LoginUtil.GetUserInformation(out returnCode,out user_id,out figure);
	
		Debug.Log ("-------------->"+plat_name+"  "+returnCode+"  "+user_id+"  "+figure);
		
		
		switch(plat_name)
		{
		
		    case "QQ":StartCoroutine(LoginController.QQLoginCommit(returnCode, user_id, figure));break;
		    
		    case "SinaWeibo":StartCoroutine(LoginController.WeiBoLoginCommit(returnCode, user_id, figure));break;
		    
		}
	
	}//end
	
	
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


	void AvataChangeComplete(string avata_path){
	
			Debug.Log("avata_path:...................................."+avata_path);
	
			if(PerfectInfoController!=null){
	
				   PerfectInfoController.AssignIcon(avata_path);
			}
			
			
			if(ChangeInfoController!=null){
			
			 ChangeInfoController.AssignIcon(avata_path);
			
			}
	}

}//end class

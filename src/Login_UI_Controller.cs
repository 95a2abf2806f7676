/*
 * Runs the login screen. On Start it tries an automatic login from the saved PlayerPrefs login
 * type, fills in a just-registered user name and wires the buttons. Account logins post typed or
 * saved credentials through JaltaViaLoginCommit, while the QQ and Weibo buttons hand off to
 * LoginUtil; QQLoginCommit and WeiBoLoginCommit post third-party profile data. Every server reply
 * reaches ParseLoginResult, which records the login type, fills the UserInformation singleton and
 * replaces this screen with either the info-completion screen or the home page. The PlayerPrefs
 * keys login_type, user_name and user_password are also cleared by Register and by
 * PerfectInfo_UI_Controller.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class Login_UI_Controller : MonoBehaviour {

	/// <summary>
	/// Values stored under the PlayerPrefs key login_type and reused by PerfectInfo_UI_Controller's
	/// switch, so they must stay distinct and unchanged between app runs.
	/// </summary>
	public const int JALTAVIA_LOGIN_TYPE = 0;
	public const int QQ_LOGIN_TYPE = 1;
	public const int WEIBO_LOGIN_TYPE = 2;
	
	public GameObject Bn_JaltaVia_Login;
	public GameObject Bn_QQ_Login;
	public GameObject Bn_WeiBo_Login;
	public GameObject Input_UserName;
	public GameObject Input_Password;
	public GameObject Bn_Register;
	public GameObject Register_UI;
	public GameObject HomePage_UI;
	public GameObject PerfectInfo_UI;
	
	// Use this for initialization
	void Start () {
		
		Camera.main.backgroundColor = new Color(214f/255f,235f/255f,168f/255f);
	
		// Runs before the name prefill and listener setup; a saved login type starts a request at
		// once, so ParseLoginResult may replace this screen before the user touches anything.
		AutoLogin();
		
		// Register_UI_Controller sets this after a successful registration; clearing it right away
		// makes the prefill happen only once.
		if(GlobalBuffer.REGISTER_USER_NAME.Length != 0) {
			Input_UserName.GetComponent<UIInput>().value = GlobalBuffer.REGISTER_USER_NAME;
			GlobalBuffer.REGISTER_USER_NAME = string.Empty; 
		}
		
		AddWidgetListener ();
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Input.GetKeyUp(KeyCode.Escape)) {
			DeviceUtil.showExitDialog();
		}
	
	}
	
	/*functions*/
	
	private void AutoLogin() {
		
		// Without a saved type the user logs in by hand; a saved value other than 0, 1 or 2
		// matches no case and also does nothing.
		if(!PlayerPrefs.HasKey("login_type")) {
			Debug.Log("there is no login_type");
			return;
		}
		
		Debug.Log ("login_type exsists");
		
		int save_login_type = PlayerPrefs.GetInt("login_type");
		
		switch(save_login_type) {
		
		case JALTAVIA_LOGIN_TYPE:
			// Replays the credentials saved by RecordLoginType; unlike JaltaViaLogin, no length
			// checks are done here, and a missing key reads as an empty string.
			string save_user_name = PlayerPrefs.GetString("user_name");
			string save_user_password = PlayerPrefs.GetString("user_password");
			Debug.Log("user_name == " + save_user_name);
			StartCoroutine(JaltaViaLoginCommit(save_user_name,save_user_password));
			break;
		
		case QQ_LOGIN_TYPE:
			LoginUtil.QQ_Login();
			break;
			
		case WEIBO_LOGIN_TYPE:
			LoginUtil.WeiBo_Login();
			break;
		}
	}
	
	private void AddWidgetListener () {
		UIEventListener.Get(Bn_JaltaVia_Login).onClick = JaltaViaLogin;
		UIEventListener.Get(Bn_QQ_Login).onClick = QQLogin;
		UIEventListener.Get(Bn_WeiBo_Login).onClick = WeiBoLogin;
		UIEventListener.Get(Bn_Register).onClick = Register;
	}
	
	
	/// <summary>
	/// Forgets the saved login so the next login screen will not auto-login; only the account type
	/// stores credentials, so only it deletes three keys.
	/// </summary>
	private void Register (GameObject bn) {
	
		//clear the login message
		switch (PlayerPrefs.GetInt("login_type")) {
		
		case JALTAVIA_LOGIN_TYPE: 
				PlayerPrefs.DeleteKey("login_type");
				PlayerPrefs.DeleteKey("user_name");
				PlayerPrefs.DeleteKey("user_password");
				break;
		
		case QQ_LOGIN_TYPE:
				PlayerPrefs.DeleteKey("login_type");
				break;
				
		case WEIBO_LOGIN_TYPE:
				PlayerPrefs.DeleteKey("login_type");
				break;
				
		default: break;
		}
		//clear login message
		
		Destroy(gameObject);
		Instantiate(Register_UI);
	}
	
	
	/*JaltaVia Login*/
	
	private void JaltaViaLogin(GameObject bn) {
	
		string user_name = Input_UserName.GetComponent<UIInput>().value;
		string password = Input_Password.GetComponent<UIInput>().value;
	
		// An empty name or a password under 6 characters shows a toast and sends no request.
		if(user_name.Length == 0) {
			DeviceUtil.ToastMessage("用户名不能为空");
			return;
		}
		
		if(password.Length < 6) {
			DeviceUtil.ToastMessage("密码长度不能小于6");
			return;
		}
		
		StartCoroutine(JaltaViaLoginCommit(user_name, password));
		
	}
	
	/// <summary>
	/// Posts user_name and user_password as a form to the login endpoint; a network error closes
	/// the loading dialog and stops, otherwise ParseLoginResult closes it and reads the JSON reply.
	/// </summary>
	public IEnumerator JaltaViaLoginCommit(string user_name, string password) {
	
		// loading dialog
		DeviceUtil.ShowLoadingDialog("正在登录，请稍后");
		
		//form
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("user_name",user_name);
		wwwform.AddField("user_password",password);
		
		//www
		WWW www = new WWW(ServerUrl.base_url + ServerUrl.login_commit, wwwform);
		
		yield return www;
		
		if(www.error != null) {
			DeviceUtil.ToastMessage("请求服务器超时");
			DeviceUtil.CloseLoadingDialog();
			yield break;
		}
		
		ParseLoginResult(JALTAVIA_LOGIN_TYPE,www.text);
	}
	
	/*Third Part Login*/
	
	private void QQLogin (GameObject bn) {
		LoginUtil.QQ_Login ();
	}
	
	private void WeiBoLogin (GameObject bn) {
		LoginUtil.WeiBo_Login ();
	}
	
	/// <summary>
	/// Posts the third-party user id, nickname and head image value to the QQ login endpoint, with
	/// the same dialog and error handling as JaltaViaLoginCommit.
	/// </summary>
	public IEnumerator QQLoginCommit (string user_id,string user_nickname,string user_head_img) {
		// loading dialog
		DeviceUtil.ShowLoadingDialog("正在登录，请稍后");
		
		//form
		WWWForm www_form = new WWWForm();
		www_form.AddField("user_id",user_id);
		www_form.AddField("user_nickname",user_nickname);
		www_form.AddField("user_head_img",user_head_img);
		
		WWW www = new WWW(ServerUrl.base_url + ServerUrl.qq_login_commit,www_form);
		
		yield return www;
		
		if(www.error != null) {
			Debug.Log(www.error);
			DeviceUtil.ToastMessage("请求服务器超时");
			DeviceUtil.CloseLoadingDialog();
			yield break;
		}
		
		ParseLoginResult(QQ_LOGIN_TYPE,www.text);
	}
	
	/// <summary>
	/// Same as QQLoginCommit except for the endpoint, sina_login_commit, and the login type passed
	/// on.
	/// </summary>
	public IEnumerator WeiBoLoginCommit (string user_id,string user_nickname,string user_head_img) {
		// loading dialog
		DeviceUtil.ShowLoadingDialog("正在登录，请稍后");
		
		//form
		WWWForm www_form = new WWWForm();
		www_form.AddField("user_id",user_id);
		www_form.AddField("user_nickname",user_nickname);
		www_form.AddField("user_head_img",user_head_img);
		
		WWW www = new WWW(ServerUrl.base_url + ServerUrl.sina_login_commit,www_form);
		
		yield return www;
		
		if(www.error != null) {
			Debug.Log(www.error);
			DeviceUtil.ToastMessage("请求服务器超时");
			DeviceUtil.CloseLoadingDialog();
			yield break;
		}
		
		ParseLoginResult(WEIBO_LOGIN_TYPE,www.text);
	}
	
	/*login_common*/
	
	private void RecordLoginType (int login_type) {
		
		Debug.Log("record login type");
		
		// AutoLogin reads this key on the next start.
		PlayerPrefs.SetInt("login_type", login_type);
		
		if(login_type == JALTAVIA_LOGIN_TYPE) {
			
			// Credentials come from the input fields, not from the request, so during an
			// auto-login the fields are usually empty and the previously saved name and password
			// are left as they were.
			string saveName = Input_UserName.GetComponent<UIInput>().value;
			string savePassword = Input_Password.GetComponent<UIInput>().value;
			
			if(saveName.Length != 0 && savePassword.Length != 0) {
				PlayerPrefs.SetString("user_name",saveName);
				PlayerPrefs.SetString("user_password",savePassword);
				
			}/*if*/
		}
		
		// Writes the changed keys to disk now, so they survive an app kill.
		PlayerPrefs.Save();
		
		Debug.Log ("record login type successful");
		
	}
	
	private void ParseLoginResult (int login_type, string result) {
		
		// Closed first so the dialog goes away on both the failure and success paths.
		DeviceUtil.CloseLoadingDialog();
	
		Debug.Log(result);
		
		JsonData result_json = JsonMapper.ToObject(result);
		
		// Only the exact value "f" counts as failure; any other value is treated as success.
		if((string)result_json["login_status"] == "f") {
			DeviceUtil.ToastMessage("登录失败");
			return;
		}
		
		//Record login type
		RecordLoginType(login_type);
		
		//Loading user_info
		UserInformation.GetInstance().user_id = (string)result_json["user_id"];
		UserInformation.GetInstance().nick_name = (string)result_json["user_nickname"];
		UserInformation.GetInstance().avatar_url = (string)result_json["user_head_img"];
		
		Debug.Log("user_head_img = " + UserInformation.GetInstance().avatar_url);
		
		JsonData permission_json = result_json["ar_permission"]; 
		
		/*check if user perfect his information before*/
		Debug.Log ("check perfect info");
		// When perfect_info is "t" the user must finish their profile: gender and birth fields are
		// not read, and the new controller is registered in AndroidReceiver.PerfectInfoController.
		if((string)result_json["perfect_info"] == "t") {
			//in order to catch the error message
			try {
				// Any exception from the screen swap is only logged, and the method returns either
				// way.
				Destroy(gameObject);
				AndroidReceiver.PerfectInfoController = 
					((GameObject)Instantiate(PerfectInfo_UI)).GetComponent<PerfectInfo_UI_Controller>();
			}
			catch (System.Exception ex) {
				Debug.Log (ex.Message);
			}
			return;
		}
		
		/*if perfect_info == "f" parse user info ----------------------->*/
		Debug.Log("parse user info --------------->");
		// Reached only when perfect_info is not "t"; these fields are then expected in the reply.
		UserInformation.GetInstance().gender = (string)result_json["user_gender"];
		UserInformation.GetInstance().birth_year = (string)result_json["user_year"];
		UserInformation.GetInstance().birth_month= (string)result_json["user_month"];
		UserInformation.GetInstance().birth_day  = (string)result_json["user_day"];
		
		/*go to home page */
		Debug.Log ("go to home page --------------->");
		Destroy(gameObject);
		GameObject homePage = (GameObject)Instantiate(HomePage_UI);
		
		
		GameObject uiRoot = GameObject.FindGameObjectWithTag("UI_Root");
		// Assigning transform.parent keeps the world scale, so localScale is reset to 1 to match
		// the UI_Root space.
		homePage.transform.parent = uiRoot.transform;
		homePage.transform.localScale = new Vector3(1f,1f,1f);
		return;
	}
}

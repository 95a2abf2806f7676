/*
 * Runs the registration screen. When the user name field loses focus, the name is checked with the
 * server; pressing commit checks the passwords locally and sets Is_Password_Qualified. Update
 * starts RegisterCommit only once both flags agree, then resets them. A successful registration
 * saves the name in GlobalBuffer for the login screen to fill in and returns to login.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class Register_UI_Controller : MonoBehaviour {

	public GameObject Input_UserName;
	public GameObject Input_Password;
	public GameObject Input_PasswordConfirm;
	
	public GameObject Bn_RegisterCommit;
	
	private bool Is_Password_Qualified;
	
	/// <summary>
	/// Starts true so nothing can be committed until the server reports the name as free.
	/// </summary>
	private bool Is_UserName_Repeated = true;
	
	public GameObject Bn_Return;
	
	public GameObject Login_UI;
	
	public GameObject UserName_Qualitied;
	
	// Use this for initialization
	void Start () {
		AddWidgetsListener();
	}
	
	// Update is called once per frame
	void Update () {
		//check the password qualified
		if(Is_Password_Qualified && !Is_UserName_Repeated) {
			StartCoroutine(RegisterCommit());
			Is_Password_Qualified = false;
			Is_UserName_Repeated = true;
		}
		
		if(Input.GetKeyUp(KeyCode.Escape)) {
			BackToLogin();
		}
	}
	
	private IEnumerator RegisterCommit () {
		
		DeviceUtil.ShowLoadingDialog("正在提交，请稍后");
		
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("user_name",Input_UserName.GetComponent<UIInput>().value);
		wwwform.AddField("user_password",Input_Password.GetComponent<UIInput>().value);
		
		WWW www = new WWW(ServerUrl.base_url+ServerUrl.register_commit,wwwform);
		
		yield return www;
		
		DeviceUtil.CloseLoadingDialog();
		
		if(www.error != null) {
			DeviceUtil.CloseLoadingDialog();
			DeviceUtil.ToastMessage("请求服务器超时");
			yield break;
		}
		
		ParseRegisterResult(www.text);	
	}
	
	private void ParseRegisterResult(string result) {
		
		DeviceUtil.CloseLoadingDialog();
		
		JsonData result_json = JsonMapper.ToObject(result);
		
		if((string)result_json["register_status"] == "f") {
			DeviceUtil.ToastMessage("注册失败");
			return;
		}
		
		// Read from the input field when the reply arrives; Login_UI_Controller shows it once and
		// clears it.
		GlobalBuffer.REGISTER_USER_NAME = Input_UserName.GetComponent<UIInput>().value;
		
		DeviceUtil.ToastMessage("注册成功");
		BackToLogin();
		
	}
	
	private void AddWidgetsListener() {
		UIEventListener.Get(Bn_RegisterCommit).onClick = RegisterCommitListener;
		UIEventListener.Get(Input_UserName).onSelect = CheckUserNameListener;
		UIEventListener.Get(Bn_Return).onClick = BackToLoginUIListener;
	}
	
	private void BackToLoginUIListener (GameObject bn) {
		BackToLogin();
	}
	
	private void BackToLogin () {
		Destroy(gameObject);
		// The new login controller is registered in AndroidReceiver.LoginController.
		AndroidReceiver.LoginController = ((GameObject)Instantiate(Login_UI)).GetComponent<Login_UI_Controller>();
	}
	
	private void RegisterCommitListener (GameObject bn) {
		
		if(Input_UserName.GetComponent<UIInput>().value.Length == 0) {
			DeviceUtil.ToastMessage("用户名不能为空");
			return;
		}
		
		if(Input_Password.GetComponent<UIInput>().value.Length < 6) {
			DeviceUtil.ToastMessage("密码长度至少为6");
			return;
		}
		
		if(Input_Password.GetComponent<UIInput>().value !=
		  Input_PasswordConfirm.GetComponent<UIInput>().value) {
			DeviceUtil.ToastMessage("两次输入的密码不一致"); 
			return;
		}
		
		Is_Password_Qualified = true;
		
	}

	private void CheckUserNameListener (GameObject input,bool state) {
		
		// Any change of focus cancels the previous result and hides the indicator; a new check
		// runs only when focus is lost and the field is not empty.
		Is_UserName_Repeated = true;
		UserName_Qualitied.SetActive(false);
		
		if(!state) {
			if(input.GetComponent<UIInput>().value.Length == 0) {
				return;
			}
			
			StartCoroutine(CheckUserName(input.GetComponent<UIInput>().value));
			
		}
	}
	
	private IEnumerator CheckUserName (string user_name) {
		
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("user_name",user_name);
		
		WWW www = new WWW(ServerUrl.base_url+ServerUrl.check_user_name,
			wwwform);
		
		yield return www;
		
		
		
		// On a network error the name stays marked as repeated, so no commit can start.
		if(www.error != null) {
			Debug.Log (www.error);
			DeviceUtil.ToastMessage("请求服务器超时");
			yield break;
		}
		
		ParseCheckUserNameResult(www.text);
		
	}
	
	private void ParseCheckUserNameResult (string result) {
		JsonData result_json = JsonMapper.ToObject(result);
		
		// Only "t" means the name is taken; any other value marks it free and shows the indicator.
		if((string)result_json["is_repeated"] == "t") {
			//repeated
			Is_UserName_Repeated = true;
			DeviceUtil.ToastMessage("该账号已被注册");
		}
		else {
			Is_UserName_Repeated = false;
			UserName_Qualitied.SetActive(true);
		}
	}
}

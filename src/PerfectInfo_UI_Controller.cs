/*
 * Collects a nickname, gender and birthday for an account whose login reply had perfect_info "t",
 * posts them, and on success copies them into UserInformation and opens the home page. Gender is
 * changed through the public ChangeGenderToMale and ChangeGenderToFemale, and the birthday through
 * the public Input_Birthday string, which this class only reads. AssignIcon loads a local image
 * file, shows it and uploads it as PNG. Return or Escape clears the saved login and
 * UserInformation and goes back to the login screen.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class PerfectInfo_UI_Controller : MonoBehaviour {

	public GameObject Avatar_Img;
	public GameObject Input_NickName;
	public GameObject Btn_Birthday;
	public GameObject Label_Birthday;
	public GameObject Btn_Save;
	public GameObject Btn_Return;
	
	public GameObject Login_UI;
	public GameObject HomePage_UI;
	
	private string NickName = string.Empty;
	/// <summary>
	/// Default used if neither gender method is called before saving.
	/// </summary>
	private string Gender = "male";
	
	/// <summary>
	/// Expected as three '-'-separated parts in year, month, day order; SaveUserInfo only checks
	/// that it is not empty.
	/// </summary>
	public string Input_Birthday = string.Empty;
	
	// Use this for initialization
	void Start () {
		InitWidgetsListener();
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Input.GetKeyUp(KeyCode.Escape)) {
			// Escape acts like the return button.
			ReturnToLogin(gameObject);
		}
	
	}
	
	private void InitWidgetsListener () {
		UIEventListener.Get(Avatar_Img).onClick = ChangeAvatar;
		UIEventListener.Get(Btn_Birthday).onClick = ChangeBirthday;
		UIEventListener.Get(Btn_Save).onClick = SaveUserInfo;
		UIEventListener.Get(Btn_Return).onClick = ReturnToLogin;
	}
	
	/// <summary>
	/// Clears the saved login the same way Login_UI_Controller.Register does, so the login screen
	/// will not auto-login back into this unfinished account.
	/// </summary>
	private void ReturnToLogin (GameObject obj) {
	
		//clear user login history
		switch (PlayerPrefs.GetInt("login_type")) {
		
		case Login_UI_Controller.JALTAVIA_LOGIN_TYPE: 
				PlayerPrefs.DeleteKey("login_type");
				PlayerPrefs.DeleteKey("user_name");
				PlayerPrefs.DeleteKey("user_password");
				break;
		
		case Login_UI_Controller.QQ_LOGIN_TYPE:
				PlayerPrefs.DeleteKey("login_type");
				break;
				
		case Login_UI_Controller.WEIBO_LOGIN_TYPE:
				PlayerPrefs.DeleteKey("login_type");
				break;
				
		default: break;
		}
		
		//reset the userinfomation
		UserInformation.Reset();
		
		Destroy (gameObject);
		// The new login controller is registered in AndroidReceiver.LoginController.
		AndroidReceiver.LoginController = ((GameObject)Instantiate(Login_UI)).GetComponent<Login_UI_Controller>();
	}
	
	private void SaveUserInfo (GameObject obj) {
	
		// Stored in a field because SaveUserInfoStart and HandlePerfectResult read it later, after
		// the coroutine resumes.
		NickName = Input_NickName.GetComponent<UIInput>().value;
		Debug.Log ("nickname"+NickName+"............................................");
		
		if(NickName == null || NickName == string.Empty) {
			DeviceUtil.ToastMessage("宝宝昵称忘写了！");
			return;
		}
		if(Input_Birthday == string.Empty) {
			DeviceUtil.ToastMessage("输入宝宝的生日吧！");
			return;
		}
		
		//Commit to server
		StartCoroutine(SaveUserInfoStart());
	}
	
	
	/*save user info to the server*/
	
	private IEnumerator SaveUserInfoStart () {
		
		WWWForm wwwform = new WWWForm();
		// The user id comes from the earlier login reply; the birthday parts come from
		// GetElementFromBirthday.
		wwwform.AddField("user_id",UserInformation.GetInstance().user_id);
		wwwform.AddField("user_nickname",NickName);
		wwwform.AddField("user_gender",Gender);
		
		wwwform.AddField("user_year",GetElementFromBirthday(Input_Birthday,0));
		wwwform.AddField("user_month",GetElementFromBirthday(Input_Birthday,1));
		wwwform.AddField("user_day",GetElementFromBirthday(Input_Birthday,2));
		
		WWW www = new WWW(ServerUrl.base_url+ServerUrl.perfect_user_info,wwwform);
		
		Debug.Log ("address:........."+ServerUrl.base_url+ServerUrl.perfect_user_info);
		
		yield return www;
		
		// No loading dialog is used here, so a network error only shows a toast and the screen
		// stays.
		if(www.error != null) {
			DeviceUtil.ToastMessage("请求服务器超时");
			yield break;
		}
		
		HandlePerfectResult(www.text);
	}
	
	private void HandlePerfectResult (string result) {
		
		JsonData result_json = JsonMapper.ToObject(result);
		
		// UserInformation is updated only after a successful commit, so a failed one leaves it
		// unchanged.
		if((string)result_json["commit_status"] == "f") {
			DeviceUtil.ToastMessage("请求服务器失败了，请再试一次吧！");
			return;
		}
		
		DeviceUtil.ToastMessage("操作成功了，您将得到更好的服务！");
		
		UserInformation.GetInstance().nick_name = NickName;
		UserInformation.GetInstance().gender = Gender;
		
		UserInformation.GetInstance().birth_year = Input_Birthday.Split('-')[0];
		UserInformation.GetInstance().birth_month = Input_Birthday.Split('-')[1];
		UserInformation.GetInstance().birth_day = Input_Birthday.Split('-')[2];
		
		Destroy(gameObject);
		GameObject homePage = (GameObject)Instantiate(HomePage_UI);
		var uiRoot = GameObject.FindGameObjectWithTag("UI_Root");
		homePage.transform.parent = uiRoot.transform;
		homePage.transform.localScale = new Vector3(1f,1f,1f);
	}
	
	/// <summary>
	/// Index 0 gives the year, 1 the month and 2 the day, counted from the split on '-'.
	/// </summary>
	private string GetElementFromBirthday(string birthday, int num) {
		
		string[] divide_item = birthday.Split('-');
		return divide_item[num];
	}
	
	//pop up a list to choose birthday
	
	private void ChangeBirthday (GameObject obj) {
		BirthdayUtil.ShowChangeBirthdayDialog();
	}
	
	/* change gender by the survey function*/
	
	public void ChangeGenderToMale () {
		Gender = "male";
		Debug.Log ("ChangeGenderTo:" + Gender);
	}
	
	public void ChangeGenderToFemale () {
		Gender = "female";
		Debug.Log ("ChangeGenderTo:" + Gender);
	}
	
	private void ChangeAvatar (GameObject avatar) {
		
		DeviceUtil.ToastMessage("该功能暂时无法使用...");

	}

	public void AssignIcon(string path){
		if(path == null || path == string.Empty) {
			return;
		}
	
		StartCoroutine(AssignIconStart(path));
		
	}
	
	public IEnumerator AssignIconStart (string path) {
		WWW www_icon = new WWW("file://" + path);
		
		Debug.Log (path + "---------------->");
		
		yield return www_icon;
		
		// If the file cannot be read, nothing happens and no toast is shown.
		if(www_icon.isDone && www_icon.error == null) {
			Debug.Log ("read avatar complete --------------->1");
			
			var tex = www_icon.texture;
			
			Debug.Log ("read avatar complete --------------->2");
			
			Avatar_Img.GetComponent<UITexture>().mainTexture = tex;
			
			//修改
			Debug.Log ("==========================执行替换====================================");

			WWWForm wwwform = new WWWForm();
			wwwform.AddField("user_id",UserInformation.GetInstance().user_id);

			// The decoded texture is re-encoded as PNG, so the upload is PNG whatever the source
			// file's format.
			byte[] bytes = tex.EncodeToPNG();
			wwwform.AddBinaryData("user_head_img",bytes);
			WWW www = new WWW(ServerUrl.base_url + ServerUrl.upload_icon_url, wwwform);
			yield return www;

			if (www.isDone && www.error == null)
			{
				HandleAssignIconResult(www.text);
			}
			else
			{
				DeviceUtil.ToastMessage("请求服务器失败了，请再试一次吧！");
			}
		}
	}
	
	public void HandleAssignIconResult (string result) {
		
		JsonData result_json = JsonMapper.ToObject(result);
		
		if((string)result_json["commit_status"] == "f") {
			DeviceUtil.ToastMessage("请求服务器失败了，请再试一次吧！");
			return;
		}
		
		DeviceUtil.ToastMessage("头像替换成功，看起来很漂亮哦！");
		
		// The server's stored head image value replaces avatar_url, which Me_UI_Controller
		// downloads later.
		UserInformation.GetInstance().avatar_url = (string)result_json["user_head_img"];
	}
}

/*
 * Edits the baby profile held in UserInformation. Start fills the avatar, nickname, birthday label
 * and gender toggles from the stored values, then hooks the buttons. Gender is tracked in a
 * private field that the public toggle callbacks update. The birthday label text doubles as the
 * stored birthday in year-month-day form and is later split on '-'. Saving posts the fields and
 * writes them back into UserInformation only after a reply whose commit_status is not "f", then
 * returns to the Me page. AssignIcon loads a local image path, shows it and uploads it as PNG.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class ChangeInfo_UI_Controller : MonoBehaviour {
	//下面的控件只有最后保存时更新
	
	public GameObject Avatar_Img;

	public GameObject Input_NickName;//宝宝昵称
	//生日的获得方式变了
	public GameObject Btn_Birthday;
	public GameObject Label_Birthday;
	//宝宝性别
	private string Gender="male";//or female
	//save and return 
	public GameObject Btn_Save;
	public GameObject Btn_Return;
	//Return destination
	public GameObject MeUIPrefab;
	//宝宝性别选项
	public GameObject Btn_Male;
	public GameObject Btn_Female;
	//退出账号
	public GameObject Btn_Logout;
	public GameObject LoginPrefab;
	//Login controller
	public GameObject Login_UI;
	
	
	// Use this for initialization
	void Start () {
		// Color takes floats in 0-1, so each 0-255 component is divided by 255f; for example,
		// 214/255f is about 0.839.
		Camera.main.backgroundColor=new Color(214/255f,235/255f,168/255f);
		GameObject ui_root=GameObject.FindGameObjectWithTag("UI_Root");
		Btn_Return.GetComponent<UISprite>().SetAnchor(ui_root);
		InitContent();//初始化控件的显示
		InitWidgetsListener();
	}
	
	private void InitContent(){
		SetGender(UserInformation.GetInstance().gender);
		SetAvatarImg(UserInformation.GetInstance().avatar_url);
		SetNickName(UserInformation.GetInstance().nick_name);
		SetBirthday(UserInformation.GetInstance().birth_year,UserInformation.GetInstance().birth_month,UserInformation.GetInstance().birth_day);
	}
	
	
	private void SetAvatarImg(string path){
		if(path==string.Empty||path==null)return;
		StartCoroutine(RequestAvatarImg(path));
	}
	
	/// <summary>
	/// On any load error the current texture is kept and only a toast is shown.
	/// </summary>
	private IEnumerator RequestAvatarImg(string path){
		WWW www=new WWW(path);
		yield return www;
		if(www.isDone&&www.error==null){
			Avatar_Img.GetComponent<UITexture>().mainTexture=www.texture;
		}else{
			DeviceUtil.ToastMessage("网络好像出问题了，头像没法显示了 ");
		}
	}
	
	private void SetBirthday(string year,string month,string day){
		// If any part is missing, the label is cleared, and SaveUserInfo then treats the birthday
		// as absent and refuses to save.
		if(year==string.Empty||year==null||month==string.Empty||month==null||day==string.Empty||day==null){
			Label_Birthday.GetComponent<UILabel>().text=string.Empty;
			return;
		}
		// The parts are joined as given, without padding; year "2012", month "5" and day "3" give
		// "2012-5-3".
		Label_Birthday.GetComponent<UILabel>().text=year+"-"+month+"-"+day;
	}
	
	private void SetNickName(string nickname){
		if(nickname==string.Empty||nickname==null){
			Input_NickName.GetComponent<UIInput>().value=string.Empty;
			return;
		}
		Input_NickName.GetComponent<UIInput>().value=nickname;
	}
	
	private void SetGender(string gender){
		if(gender==string.Empty||gender==null){
			//by default
			
			return;
		}
		if(gender=="male"){
			Debug.Log("gender change to:  male");
			Gender=gender;
			Btn_Male.GetComponent<UIToggle>().value=true;
			Btn_Female.GetComponent<UIToggle>().value=false;
			return;
		}
		if(gender=="female"){
			Debug.Log("gender initialize to:");
			Gender=gender;
			Btn_Male.GetComponent<UIToggle>().value=false;
			Btn_Female.GetComponent<UIToggle>().value=true;
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.Escape)){//按下返回键
			ReturnToMe(this.gameObject);
		}
	}
	private void InitWidgetsListener(){
		UIEventListener.Get(Avatar_Img).onClick=ChangeAvatar;
		//Age is not listened
		UIEventListener.Get(Btn_Birthday).onClick=ChangeBirthday;
		//Gender is listened by onToggle
		UIEventListener.Get(Btn_Save).onClick=SaveUserInfo;
		UIEventListener.Get(Btn_Return).onClick=ReturnToMe;
		UIEventListener.Get(Btn_Logout).onClick=ClickLogout;
	}
	
	/// <summary>
	/// The stored login type picks what to clear. JALTAVIA_LOGIN_TYPE also drops the saved user
	/// name and password, while the QQ and WEIBO types drop only login_type. A type matching no
	/// case clears nothing, but the profile is still reset.
	/// </summary>
	private void ClickLogout(GameObject obj){
		//Clear
		int type=PlayerPrefs.GetInt("login_type");
		switch(type){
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
		default:
			break;
		}
		UserInformation.Reset();
		Destroy(this.gameObject);
		GameObject login=(GameObject)Instantiate(Login_UI);
		// The new login controller is registered with AndroidReceiver, as Guide_UI_Controller also
		// does.
		AndroidReceiver.LoginController=login.GetComponent<Login_UI_Controller>();
	}
	
	private void ReturnToMe(GameObject obj){
		Destroy(this.gameObject);
		Instantiate(MeUIPrefab);
		
	}
	
	
	// 将宝宝的信息上传至服务器 
	private void SaveUserInfo(GameObject obj){
		Debug.Log("...............save.................................");
		
		string nick_name=Input_NickName.GetComponent<UIInput>().value;
		Debug.Log("nickname"+nick_name+"............................................");
		// Validation reads the current widgets rather than the stored profile, so nothing is sent
		// until both the nickname and the birthday label are filled.
		if(nick_name==null||nick_name==string.Empty){
			DeviceUtil.ToastMessage("宝宝昵称忘写了！");
			return;
		}
		if(Label_Birthday.GetComponent<UILabel>().text==string.Empty){
			DeviceUtil.ToastMessage("输入宝宝的生日吧！");
			return;
		}
		StartCoroutine(SaveUserInfoStart());
	}
	
	private IEnumerator SaveUserInfoStart(){
		WWWForm wwwform=new WWWForm();
		wwwform.AddField("user_id",UserInformation.GetInstance().user_id);
		wwwform.AddField("user_nickname",Input_NickName.GetComponent<UIInput>().value);
		wwwform.AddField("user_gender",Gender);
		//generate this elements from birthday 
		string birthday=Label_Birthday.GetComponent<UILabel>().text;//year-month-day 
		// Each call splits the label again; "2012-5-3" yields "2012", "5" and "3" for indices 0, 1
		// and 2.
		wwwform.AddField("user_year",GetElementFromBirthday(birthday,0));
		wwwform.AddField("user_month",GetElementFromBirthday(birthday,1));
		wwwform.AddField("user_day",GetElementFromBirthday(birthday,2));
		WWW www=new WWW(ServerUrl.base_url+ServerUrl.perfect_user_info,wwwform);
		Debug.Log("address:........."+ServerUrl.base_url+ServerUrl.perfect_user_info);
		yield return www;
		// Only a transport error is caught here; the reply text is parsed as JSON by
		// HandlePerfectResult.
		if(www.error!=null){
			DeviceUtil.ToastMessage("请求服务器超时");
			yield break;
		}
		HandlePerfectResult(www.text);
	}
	
	private void HandlePerfectResult(string result){
		JsonData json_result=JsonMapper.ToObject(result);
		
		// Any commit_status other than "f" is treated as success.
		if((string)json_result["commit_status"]=="f"){
			DeviceUtil.ToastMessage("请求服务器失败了，请再试一次吧！");
			return;
			
		}
		DeviceUtil.ToastMessage("操作成功了，您将得到更好的服务！");
		//将数据保存至本地
		UserInformation.GetInstance().nick_name=Input_NickName.GetComponent<UIInput>().value;
		UserInformation.GetInstance().gender=Gender;
		string birthday=Label_Birthday.GetComponent<UILabel>().text;
		UserInformation.GetInstance().birth_year=birthday.Split('-')[0];
		UserInformation.GetInstance().birth_month=birthday.Split('-')[1];
		UserInformation.GetInstance().birth_day=birthday.Split('-')[2];
		//return to Me
		ReturnToMe(this.gameObject);
	}
	
	private string GetElementFromBirthday(string birthday,int num){
		string[] array=birthday.Split('-');
		return array[num];
	}
	
	//显示日期控件
	private void ChangeBirthday(GameObject obj){
		//Controlled by birthday util
		BirthdayUtil.ShowChangeBirthdayDialog();
	}
	
	/// <summary>
	/// This only changes the Gender field, which is sent on the next save.
	/// </summary>
	public void ChangeGenderToMale(){
		
		Gender="male";
		Debug.Log("ChangeGenderTo:"+Gender);
	}
	
	public void ChangeGenderToFemale(){
		Gender="female";
		Debug.Log("ChangeGenderTo:"+Gender);
	}
	
	private void ChangeAvatar(GameObject avatar){
		DeviceUtil.ToastMessage("该功能暂时无法使用...");
	}
	
	public void AssignIcon(string path){
		if(path==null||path==string.Empty){
			return;
		}
		StartCoroutine(AssignIconStart(path));
		
	}
	
	public IEnumerator AssignIconStart(string path){
		WWW www =new WWW("file://"+path);
		yield return www;
		if(www.isDone&&www.error==null){
			
			Texture2D tex=www.texture;
			Avatar_Img.GetComponent<UITexture>().mainTexture=tex;//替换用户头像
			Debug.Log("==========================执行替换====================================");
			
			//发出http请求
			WWWForm wwwform=new WWWForm();
			wwwform.AddField("user_id",UserInformation.GetInstance().user_id);
			// The texture is re-encoded as PNG for upload, and the avatar is already shown locally
			// before the server answers.
			wwwform.AddBinaryData("user_head_img",tex.EncodeToPNG());
			
			WWW www1=new WWW(ServerUrl.base_url+ServerUrl.upload_icon_url,wwwform);
			yield return www1;
			if(www1.isDone&&www1.error==null){
				HandleAssignIconResult(www1.text);
			}else{
				DeviceUtil.ToastMessage("请求服务器失败了，请再试一次吧！");
			}
		}
	}
	
	public void HandleAssignIconResult(string result){
		JsonData json_result= JsonMapper.ToObject(result);
		if((string)json_result["commit_status"]=="f"){
			DeviceUtil.ToastMessage("请求服务器失败了，请再试一次吧！");
			return;
		}
		DeviceUtil.ToastMessage("头像替换成功，看起来很漂亮哦！");
		//保存这个头像按钮
		UserInformation.GetInstance().avatar_url=(string)json_result["user_head_img"];
	}
	
	
	
}

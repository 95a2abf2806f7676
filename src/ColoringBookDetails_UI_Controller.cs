/*
 * Runs the coloring book detail page with return, open-or-download and buy buttons. Opening
 * launches the companion app if it is installed. Otherwise the latest version name is fetched once
 * per run into GlobalBuffer: an already downloaded APK for that version is installed, and a
 * missing one activates Update_Progress_Bar. DisableButtonsFunction and EnableButtonsFunction are
 * public so the download flow can detach and re-attach the listeners and block Escape while it
 * runs.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.IO;

public class ColoringBookDetails_UI_Controller : MonoBehaviour {

	public GameObject Btn_Return;
	public GameObject Btn_OpenOrDownload;//增加下载过程
	public GameObject Btn_BuyBooks;
	
	//更新下载进度条
	public GameObject Update_Progress_Bar;
	//return to Homepage
	public GameObject Prefab_HomePage;
	
	/// <summary>
	/// While this is true, Escape is ignored and the button listeners are detached.
	/// </summary>
	private bool isCheckingUpdate;//检测更新中，再次点击无效
	// Use this for initialization
	void Start () {
		GameObject uiroot=GameObject.FindGameObjectWithTag("UI_Root");
		Btn_Return.GetComponent<UISprite>().SetAnchor(uiroot);
		//监听点击事件
		AddWidgetsListener();
	}
	
	private void AddWidgetsListener(){
		UIEventListener.Get(Btn_Return).onClick=ClickReturn;
		UIEventListener.Get(Btn_OpenOrDownload).onClick=ClickOpenOrDownload;
		UIEventListener.Get(Btn_BuyBooks).onClick=ClickBuyBooks;
	}
	
	private void RemoveWidgetsListener(){
		// Uses -= so only these handlers are removed; AddWidgetsListener assigns with =, so
		// repeated calls still leave one handler per button.
		UIEventListener.Get(Btn_Return).onClick-=ClickReturn;
		UIEventListener.Get(Btn_BuyBooks).onClick-=ClickBuyBooks;
		UIEventListener.Get(Btn_OpenOrDownload).onClick-=ClickOpenOrDownload;
	}
	
	
	private void ClickReturn(GameObject obj){
		Destroy(this.gameObject);
		Instantiate(Prefab_HomePage);
	}
	
	
	private void ClickOpenOrDownload(GameObject obj){
		Debug.Log("..................openordownload");
		//检测是否安装了"涂色书"应用,若安装则直接打开涂色书应用
		if(DeviceUtil.HasInstalled("com.ralnevik.tuseshu")){
			DeviceUtil.OpenAnotherAPP("com.ralnevik.tuseshu","com.ralnevik.tuseshu.ui.FromARActivity");
		}else{
			DeviceUtil.ToastMessage("检测到您尚未安装，当前应用即将开始下载！！");
			//检测是否是最新的涂色书应用版本，如果不是，则提示下载进度条
			//否则检测本地涂色书应用是否已经存在，如果存在，提示安装，如果不役那个存在，提示下载
			CheckColoringBookUpdate();
		}
	}
	
	private void ClickBuyBooks(GameObject obj){
		//打开淘宝，进入购买界面
		DeviceUtil.OpenTaoBao("http://item.taobao.com/item.htm?id=00000000000");
	}
	
	// Update is called once per frame
	void Update () {
		if(!isCheckingUpdate&&Input.GetKeyUp(KeyCode.Escape)){
			ClickReturn(Btn_Return);
		}
	}
	
	public void EnableButtonsFunction(){
		isCheckingUpdate=false;//可以操作
		AddWidgetsListener();//继续监听
	}
	
	public void DisableButtonsFunction(){
		isCheckingUpdate=true;//禁止操作
		RemoveWidgetsListener();//解除监听
	}
	
	private void CheckColoringBookUpdate(){
		// A version is fetched if none was checked this run or the cached name is empty. Otherwise
		// the APK path is built from the cached name, so name "1.2" gives
		// .../TuSeShu/tuseshu1.2.apk.
		if(!GlobalBuffer.HasCheckedTuSeShuVersion||GlobalBuffer.TuSeShu_Version_Name==string.Empty){
			//如果还没检测版本信息，则需要请求版本信息。特别规定:每次启动应用仅且检查一次
			StartCoroutine(CheckNewVersion());
		}else if(File.Exists(Speak.GetExternalStoragePath()+"/WELVELIA/Download/TuSeShu/tuseshu"+GlobalBuffer.TuSeShu_Version_Name+".apk")){
			//若检测到已经下载，提示安装
			DeviceUtil.InstallApk(Speak.GetExternalStoragePath()+"/WELVELIA/Download/TuSeShu/tuseshu"+GlobalBuffer.TuSeShu_Version_Name+".apk");
		}else{
			Update_Progress_Bar.SetActive(true);
		}
	}
	
	private IEnumerator CheckNewVersion(){
		WWW www=new WWW(ServerUrl.base_url+ServerUrl.check_coloring_book_url);
		yield return www;
		// On a network error nothing is cached, so the next click requests the version again.
		if(www.error!=null){
			DeviceUtil.ToastMessage("请检测网络状况！！");
			yield break;
		}
		Debug.Log("check update result = "+www.text);
		JsonData json_result=JsonMapper.ToObject(www.text);
		GlobalBuffer.TuSeShu_Version_Name=(string)json_result["version_name"];
		GlobalBuffer.HasCheckedTuSeShuVersion=true;
		if(File.Exists(Speak.GetExternalStoragePath()+"/WELVELIA/Download/TuSeShu/tuseshu"+GlobalBuffer.TuSeShu_Version_Name+".apk")){
			DeviceUtil.InstallApk(Speak.GetExternalStoragePath()+"/WELVELIA/Download/TuSeShu/tuseshu"+GlobalBuffer.TuSeShu_Version_Name+".apk");
		}else{
			Update_Progress_Bar.SetActive(true);
			Debug.Log(".................................................................to the bottom.....");
			yield return 1;
		}
	}
}

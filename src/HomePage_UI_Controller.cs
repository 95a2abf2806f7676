/*
 * Builds the home menu and routes each menu tap to its feature. Start sets portrait orientation
 * and the background colour, and anchors the pendant sprite to the UI root. It adds a CheckUpdate
 * component only on the first visit in a run, then attaches a click handler to every menu widget.
 * Most handlers start a coroutine that posts a click statistic, then either replace this page with
 * a prefab, hand off to the AR book loader, or open a web page while the home page stays. The
 * Escape key opens the exit dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using Vuforia;
public class HomePage_UI_Controller : MonoBehaviour {
	public GameObject  SaoQian,TrailEdition,PicBook,SoundBook,ColoringBook,Dinosaur,Animal,Vehicle,Find,Setting,Me;
	public  GameObject Prefab_ColoringBookPage,Prefab_TrailEditionDetails,Prefab_3DDinosaurDetails,Prefab_3DAnimalDetails,Prefab_3DVehicleDetails,Prefab_Setting_UI,Prefab_Me_UI;
	public GameObject UpdateWindow;
	public GameObject bellow;//UI根节点下的挂件
	// Use this for initialization
	void Start () {

		//第一步，设置方向
		Screen.orientation=ScreenOrientation.Portrait;
		
		//第二步，添加背景颜色
		Camera.main.backgroundColor=new Color(255.0f/255.0f, 253.0f/255.0f, 229.0f/255.0f);
		//第三步，添加挂件到root节点
		GameObject root=GameObject.FindGameObjectWithTag("UI_Root");
		// SetAnchor ties the pendant's placement to the object tagged UI_Root instead of to this
		// page, so it stays positioned against the root's layout.
		bellow.GetComponent<UISprite>().SetAnchor(root);
		//检查更新
	
		if(!GlobalBuffer.Checked_Version)//只在程序启动第一次检测更新
		{
			// GlobalBuffer.Checked_Version outlives this page, so rebuilding the home page later
			// in the same run does not add a second update check.
			CheckUpdate cu=  this.gameObject.AddComponent<CheckUpdate>();
			// The dialog must be assigned here, because CheckUpdate gets its prompt window only
			// from this page.
			cu.Update_Dialog=UpdateWindow;//设置每次更新的提示框
			GlobalBuffer.Checked_Version=true;
		}
		//第四步，初始化挂件事件监听
		InitWidgetsListener();
	}

	/// <summary>
	/// Posts one click statistic; failures are only logged and never block navigation. The time
	/// uses "HH", a 24-hour clock, so 2 PM sends "14".
	/// </summary>
	private IEnumerator CommitClickInfo(string classify_id,string classify_name)
	{
		  
		    // The user id and nickname come from the shared UserInformation instance at the moment
		    // of the click, not from any value stored on this page.
		    WWWForm form=new WWWForm();
		    form.AddField("user_id",UserInformation.GetInstance().user_id);
		    form.AddField("user_name",UserInformation.GetInstance().nick_name);
		    form.AddField("classify_id",classify_id);
		    form.AddField("classify_name",classify_name);
		    form.AddField("user_time",DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
			WWW www=new WWW(ServerUrl.base_url+ServerUrl.upload_click_info,form);
		    Debug.Log("url:..............."+ServerUrl.base_url+ServerUrl.upload_click_info);
		    Debug.Log("form:.............."+classify_id+".................."+classify_name);
		  
		    // Yielding the WWW suspends the coroutine until the request finishes, so the error
		    // check below sees the final result.
		    yield return www;
			if(www.error!=null)
			    Debug.Log("统计信息时发生错误："+www.error);
			else
				Debug.Log("提交统计信息成功！");
	}

    private void  InitWidgetsListener()
	{
		// Each menu widget gets exactly one handler; assigning onClick replaces any handler set
		// earlier on the same listener.
		UIEventListener.Get (SaoQian).onClick=GoToSaoQian;
		UIEventListener.Get (TrailEdition).onClick=GoToTrailEdition;
		UIEventListener.Get (PicBook).onClick=GoToPicBookReading;
		UIEventListener.Get (SoundBook).onClick=GoToSoundBook;
		UIEventListener.Get (ColoringBook).onClick=GoToColoringBook;
		UIEventListener.Get(Dinosaur).onClick=GoTo3DDinosaur;
		UIEventListener.Get (Animal).onClick=GoTo3DAnimal;
		UIEventListener.Get (Vehicle).onClick=GoTo3DVehicle;
		UIEventListener.Get (Find).onClick=GoToFind;
		UIEventListener.Get (Setting).onClick=GoToSettingUI;
		UIEventListener.Get (Me).onClick=GoToMeUI;
	}

	private  void GoTo3DDinosaur(GameObject obj)
	{
		//提交统计信息
		StartCoroutine( CommitClickInfo("10","3D恐龙"));

		Debug.Log ("goto 3ddinosaur..............");
		// Destroy takes effect at the end of the frame, so the Instantiate below still runs in
		// this call and the new page replaces this one.
		Destroy(this.gameObject);
		Instantiate(Prefab_3DDinosaurDetails);
	}

	private void GoTo3DAnimal(GameObject obj)
	{
		Debug.Log ("goto 3danimal..................");
		//提交统计信息
		StartCoroutine( CommitClickInfo("11","3D动物"));

		Destroy(this.gameObject);
		Instantiate(Prefab_3DAnimalDetails);
	}

	/// <summary>
	/// Only shows a toast and stays on the home page; no statistic is posted for this item.
	/// </summary>
	private void GoTo3DVehicle(GameObject obj)
	{
		DeviceUtil.ToastMessage ("尊敬的用户，3D交通工具即将推出，敬请期待！！");
		Debug.Log ("goto 3dvehicle...................");
	}
	//去扫钱
	private void GoToSaoQian(GameObject bn)
	{
		//提交统计信息
		StartCoroutine( CommitClickInfo("7","扫钱"));

		// The money-scan mode is stored in GlobalBuffer.ArBookType before the page goes away, and
		// ItemDetail_UI_Controller reads the same field.
		GlobalBuffer.ArBookType="SaoQian";
		Destroy(this.gameObject);
		InitializeResource.LoadingArBook ("7", "SaoQian");
	}
    
	//去我的东西
	private void GoToMeUI(GameObject bn)
	{
		// The Me and Setting pages post no click statistic.
		Destroy(this.gameObject);
		Instantiate(Prefab_Me_UI);
	}
	
	//去设置
	private void GoToSettingUI(GameObject bn)
	{
		Destroy(this.gameObject);
		Instantiate(Prefab_Setting_UI);
	}
	
	//去试用版
	private void GoToTrailEdition(GameObject bn)
	{
		//提交统计信息
		StartCoroutine( CommitClickInfo("9","试用版"));
		Destroy(this.gameObject);
		Instantiate(Prefab_TrailEditionDetails);
	}
	
	//去绘本
	private  void GoToPicBookReading(GameObject bn)
	{
		//提交统计信息
		StartCoroutine( CommitClickInfo("3","绘本"));
		// The web displayer opens over this page without destroying it; the category tag and id
		// are passed along with the user id.
		DeviceUtil.GoToWebDisplayer (false,ServerUrl.base_url+ServerUrl.picbook_read, UserInformation.GetInstance().user_id,"huiben","3",string.Empty);
	}
	//去有声书
	private void GoToSoundBook(GameObject bn)
	{
			//提交统计信息
		    StartCoroutine( CommitClickInfo("5","有声书"));
		    DeviceUtil.GoToWebDisplayer (false,ServerUrl.base_url+ServerUrl.sound_periodical, UserInformation.GetInstance().user_id,"youshenghuiben","5",string.Empty);
	}
	//去发现
	private void GoToFind(GameObject bn)
	{
		Debug.Log (UserInformation.GetInstance ().birth_year + "--------------->");
		// Find passes an empty category id and sends the user's birth year as the last argument,
		// and it posts no click statistic.
		DeviceUtil.GoToWebDisplayer (false,ServerUrl.base_url+ServerUrl.find, UserInformation.GetInstance().user_id,"faxian",string.Empty, UserInformation.GetInstance ().birth_year);
	}
	//去涂色书
	private void GoToColoringBook(GameObject bn)
	{
		//提交统计信息
		StartCoroutine(CommitClickInfo("9","涂色书"));

		Destroy(this.gameObject);
		Instantiate(Prefab_ColoringBookPage);

	} 
	void Update () {
		// On Android the back button reports as KeyCode.Escape, so pressing back on the home page
		// asks whether to exit.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			DeviceUtil.showExitDialog();
		}
	}



}

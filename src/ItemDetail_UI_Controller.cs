/*
 * Shows the details of one AR book and takes a delivery order for it. Start fetches the book's
 * JSON using GlobalBuffer.ArBookType. InitContent fills the title, icon, text and price, and
 * RefreshGUILayout loads up to three pictures in sequence and stacks them, resizing the scroll
 * panel to fit. The province, city and region pickers share three name-to-id dictionaries and one
 * popup instance: each click closes the open popup, then either shows the cached list or fetches a
 * new one. A city list is only refetched when the selected province changes, and a region list
 * when the selected city changes. ConfirmOrder validates the form, posts it, and on success either
 * stays on this page for a free book or moves to the payment page.
 */
using UnityEngine;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using System.Collections.Generic;


public class ItemDetail_UI_Controller : MonoBehaviour {
	
    /// <summary>
    /// Holds ar_type from the details response; the picture URLs and the order form both use it.
    /// </summary>
    private string CurrentType;
	
	public GameObject 	Label_Title,
						Label_Introduction,
						Tex_Icon;
	public GameObject[] Tex_Introduction;
	public GameObject 	Label_Exp, 
						Label_Price, 
						Input_Name, 
						Label_Province, 
						Label_City, 
						Label_Country, 
						Input_Address_Road, 
						Input_PhoneNum,
						Btn_Return,
						Btn_Province,
						Btn_City,
						Btn_Country,
						Btn_Open,
						Btn_ConfirmOrder;
	
	public GameObject ConfirmPayPagePrefab,ARBookPagePrefab;
	
	public GameObject BillInfo;//账单，这专为适配
	public GameObject BigPanel;
	
	/// <summary>
	/// Each buffer maps a display name to its server id, as filled by ParseJson; a picked label
	/// text is the lookup key for the next level's request.
	/// </summary>
	public Dictionary<string,string> Buffer_Province_List=new Dictionary<string, string>();
	public Dictionary<string,string> Buffer_City_List=new Dictionary<string, string>();
	/// <summary>
	/// Remembers which province the city buffer was last requested for, so ClickCity refetches only
	/// when the province label differs.
	/// </summary>
	string CurrentCitiesInProvince=string.Empty;
	public Dictionary<string,string> Buffer_Country_List=new Dictionary<string, string>();
	string CurrentCountriesInCity=string.Empty;
	string FirstProvinceId=string.Empty,FirstCityId=string.Empty;

	/// <summary>
	/// The single open popup; ClosePopupList destroys it before another is opened, so at most one
	/// picker list is shown at a time.
	/// </summary>
	private GameObject MyPopupListInstance;
	private GameObject[] labellist;
	void Start () {

		GameObject root=GameObject.FindGameObjectWithTag("UI_Root");
		Btn_Return.GetComponent<UISprite>().SetAnchor(root);
		
		AddWidgetsListener();
		// The book type is appended as the ar_type query parameter, so this page depends on
		// GlobalBuffer.ArBookType being set before it is created.
		StartCoroutine(GetARDetails(ServerUrl.base_url + ServerUrl.get_arbook_details_url + "?ar_type=" + GlobalBuffer.ArBookType));
	}

	private IEnumerator GetARDetails(string path)
	{
		DeviceUtil.ShowLoadingDialog ("玩命加载中......");	
		Debug.Log ("path:" + path);
		WWW www = new WWW (path);
		yield return www;
		DeviceUtil.CloseLoadingDialog ();
		if (www.isDone && www.error == null) {
			InitContent(www.text);
			Debug.Log("www.text:"+www.text);
		} else {
			InitContent(www.text);
			Debug.Log("www.error:"+www.error);
			DeviceUtil.ToastMessage("服务器忙死了，再试一次吧！");
		}

	}
	
	private void AddWidgetsListener()
	{
		UIEventListener.Get (Btn_Return).onClick = ClickReturn;
		UIEventListener.Get (Btn_ConfirmOrder).onClick=ConfirmOrder;
		UIEventListener.Get (Btn_Open).onClick = ClickOpen;
		UIEventListener.Get (Btn_Province).onClick = ClickProvince;
		UIEventListener.Get (Btn_City).onClick = ClickCity;
		UIEventListener.Get (Btn_Country).onClick = ClickCountry;
	}

	private void InitContent(string ardetails)
	{
		// A null or empty body, or text that is not valid JSON, only shows a toast and leaves the
		// page's widgets unchanged.
		if (ardetails == null || ardetails == string.Empty) {
			DeviceUtil.ToastMessage ("页面好像发生错误了，再试一次吧！！");
			return;
		}
		JsonData jd = null;
		try {
			jd = JsonMapper.ToObject (ardetails);
		} catch (JsonException) {
			DeviceUtil.ToastMessage ("读取服务器数据发生错误，再试一次吧！！");
			return;
		}

		// The direct string casts assume ar_type, ar_name, introduce and price are all present as
		// JSON strings in the response.
		CurrentType = (string)jd ["ar_type"];
		string name = (string)jd ["ar_name"];
		string arname = CurrentType;
		AsyncImageLoader.getInstance ().setAsyncImage (ServerUrl.base_url + "AR/"+arname+"/icon/"+arname+".jpg",Tex_Icon.GetComponent<UITexture> ());
		//获取图片
		Debug.Log("refresh guilayout......................");
		// The three introduction textures are laid out by index 0 to 2, so Tex_Introduction needs
		// at least three entries.
		StartCoroutine(RefreshGUILayout(Tex_Introduction[0].GetComponent<UITexture>(),Tex_Introduction[1].GetComponent<UITexture>(),Tex_Introduction[2].GetComponent<UITexture>()));
		Label_Introduction.GetComponent<UILabel>().text=(string)jd["introduce"];
		
		//获得价格
		Label_Price.GetComponent<UILabel>().text=(string)jd["price"];
	
	}

	/// <summary>
	/// Loads pic/1.jpg, then 2.jpg, then 3.jpg, each only after the one before succeeds. If any of
	/// them fails, the later pictures and the bill and panel resize are skipped.
	/// </summary>
	private IEnumerator RefreshGUILayout(UITexture tex1,UITexture tex2,UITexture tex3)
	{

		string imgurl=ServerUrl.base_url+"AR/"+CurrentType+"/pic/";

		Debug.Log ("imgurl.............:" + imgurl);
		WWW www1=new WWW(imgurl+"1.jpg");
		yield return www1;
		if(www1.isDone && www1.error==null)
		{
			Texture2D image1=www1.texture;
			tex1.mainTexture=image1;
			// Height keeps the image's aspect ratio at the widget's width, using integer division.
			// For example, width 700 with a 1400×1000 image gives 700*1000/1400 = 500, and the
			// centre then sits at y = -282-250 = -532.
			tex1.height=tex1.width*image1.height/image1.width;
			tex1.gameObject.transform.localPosition=new Vector3(0,-282-tex1.height/2,0);
			WWW www2=new WWW(imgurl+"2.jpg");
			yield return www2;
			if(www2.isDone && www2.error==null)
			{
				Texture2D image2=www2.texture;
				tex2.mainTexture=image2;
				tex2.height=tex2.width*image2.height/image2.width;
				// Each later picture is placed 30 units below the bottom edge of the one above it,
				// measured from the fixed top offset of 282.
				tex2.gameObject.transform.localPosition=new Vector3(0,-282-tex1.height-30-tex2.height/2,0);
				WWW www3=new WWW(imgurl+"3.jpg");
				yield return www3;
				if(www3.isDone && www3.error==null)
				{
					Texture2D image3=www3.texture;
					tex3.mainTexture=image3;
					tex3.height=tex3.width*image3.height/image3.width;
					tex3.gameObject.transform.localPosition=new Vector3(0,-282-tex1.height-30-tex2.height-30-tex3.height/2);
					BillInfo.transform.localPosition=new Vector3(0,-282-tex1.height-30-tex2.height-30-tex3.height-100);
					Debug.Log("height:......................"+(-282-tex1.height-30-tex2.height-30-tex3.height-100));
					// Example: heights 500, 400 and 300 give 850+500+30+400+30+300+360 = 2470. The
					// center is then -(1235-550) = -685, so the clip region's top stays 550 above
					// the origin as the panel grows.
					int panelheight=850+tex1.height+30+tex2.height+30+tex3.height+360;
					Debug.Log("panelheight................................."+panelheight);
					int panelcenter=-(panelheight/2-550);
					Debug.Log("panelcenter................................."+panelcenter);
					BigPanel.GetComponent<UIPanel>().baseClipRegion=new Vector4(0,panelcenter,728,panelheight);
				}
			}
		}
		else
		{
			Debug.Log("www.error......................."+www1.error);
		}


	}
	
	private void ClickConfirmOrder(GameObject obj)
	{
		DeviceUtil.OpenTaoBao ("http://item.taobao.com/item.htm?spm=a230r.1.14.18.ieTd4n&id=44081341900&ns=1&abbucket=3&_u=928v7tk2adc0#detail");

	}
	
	private void ClickOpenOrDownload(GameObject obj)
	{
		Debug.Log (".........................ClickOpenOrDownload");
	} 
	
	private void ClickOpen(GameObject obj)
	{
		//首先，关闭popuplist
		ClosePopupList ();

		Destroy(this.gameObject);
		// Maps each graffiti book type to its loader id and scene name. Any other type destroys
		// this page without starting a load.
		if (GlobalBuffer.ArBookType == "graffiti_one") {
			InitializeResource.LoadingArBook ("1","XiaoBanUp");
		} else if (GlobalBuffer.ArBookType == "graffiti_two") {
			InitializeResource.LoadingArBook ("2","XiaoBanDown");
		} else if (GlobalBuffer.ArBookType == "graffiti_three") {
			InitializeResource.LoadingArBook ("3","ZhongBanUp");
		} else if (GlobalBuffer.ArBookType == "graffiti_four") {
			InitializeResource.LoadingArBook ("4","ZhongBanDown");
		} else if (GlobalBuffer.ArBookType == "graffiti_five") {
			InitializeResource.LoadingArBook ("5","DaBan");
		} 
	}
	
	private void ClickReturn(GameObject obj)
	{
		ClosePopupList ();
		Destroy (this.gameObject);
		// The AR book page is parented under UI_Root with unit scale, so NGUI lays it out like the
		// page it replaces.
		GameObject arbook = (GameObject)Instantiate (ARBookPagePrefab);
		GameObject root=GameObject.FindGameObjectWithTag("UI_Root");
		arbook.transform.parent = root.transform;
		arbook.transform.localScale = new Vector3 (1,1,1);
		
	}
	
	private void ClickProvince(GameObject obj)
	{
		//关闭popuplist
		ClosePopupList ();
		if (Buffer_Province_List.Count == 0) {
			Debug.Log("this.Buffer_P)rovince_List.Count==0");
			StartCoroutine(UpdateAreaInfo(ServerUrl.base_url + ServerUrl.request_province_url,
			                              Buffer_Province_List,
			                              Btn_Province,
			                              "province"));

		} else {

			Btn_Province.GetComponent<PopListButton>().AddPopupList(Buffer_Province_List,out MyPopupListInstance,out labellist);
		}
	}
	private void ClickCity(GameObject obj)
	{
		//首先，关闭popuplist
		ClosePopupList ();

		string curpro = Label_Province.GetComponent<UILabel> ().text;

		// The "省" check catches the province placeholder, so the user must pick a province before
		// any city request is made.
		if (curpro == string.Empty || curpro == "省" || curpro == null) {
			Label_City.GetComponent<UILabel>().text=string.Empty;
			DeviceUtil.ToastMessage("请先选择省！！");
			return;
		}
		if (Buffer_City_List.Count == 0 || curpro != CurrentCitiesInProvince) {

			string pro_id = string.Empty;
			// If the label text is not a key in the province buffer, the request falls back to
			// FirstProvinceId.
			if(!Buffer_Province_List.TryGetValue(curpro,out pro_id))
		    {
				pro_id=FirstProvinceId;
			}
			StartCoroutine(UpdateAreaInfo(ServerUrl.base_url + ServerUrl.request_city_url + "?province_id=" + pro_id,
			                              Buffer_City_List,
			                              Btn_City,
			                              "city"));
			// This is set before the fetch ends; a failed fetch empties the list, so the next click
			// fetches it again.
			CurrentCitiesInProvince = curpro;
		} else {
			Btn_City.GetComponent<PopListButton>().AddPopupList(Buffer_City_List,out MyPopupListInstance,out labellist);
		}

	}
	private void ClickCountry(GameObject obj)
	{
		//首先，关闭popuplist
		ClosePopupList ();

		string curcity = Label_City.GetComponent<UILabel> ().text;
		if (curcity == string.Empty || curcity == "市" || curcity == null) {
			Label_Country.GetComponent<UILabel>().text=string.Empty;
			DeviceUtil.ToastMessage("请先选择市！！");
			return;
		}
		// The same cache rule as for cities applies here: regions are refetched when the buffer is
		// empty or the city label changed.
		if (Buffer_Country_List.Count == 0||curcity!=CurrentCountriesInCity) {
			string cit_id = string.Empty;
			if(!Buffer_City_List.TryGetValue(curcity,out cit_id))
			{
				cit_id=FirstCityId;
			}
			StartCoroutine(UpdateAreaInfo(ServerUrl.base_url + ServerUrl.request_country_url + "?city_id=" + cit_id,
			                              Buffer_Country_List,
			                              Btn_Country,
			                              "region"));
			CurrentCountriesInCity=curcity;
		} else {
			Btn_Country.GetComponent<PopListButton>().AddPopupList(Buffer_Country_List,out MyPopupListInstance,out labellist);
		}



	}

	/// <summary>
	/// Shared loader for all three pickers. The keyword selects both the JSON array and its name
	/// and id field prefixes, for example "city" reads city_name and city_id.
	/// </summary>
	private IEnumerator UpdateAreaInfo(string url,Dictionary<string,string> dic,GameObject Btn,string keyword)
	{
		Debug.Log ("request url:" + url);
		WWW www = new WWW (url);
		yield return www;
		if (www.isDone && www.error == null) {
			Debug.Log ("www.text:" + www.text);
			ParseJson (www.text, dic,keyword);
			Debug.Log ("Dictionary:" + dic);
			Debug.Log("count:"+dic.Count);
			
			// The popup opens only after the response is parsed, so the picker shows the latest
			// list; a popup opened meanwhile is closed first.
			ClosePopupList ();
			Btn.GetComponent<PopListButton>().AddPopupList(dic,out MyPopupListInstance,out labellist);
		} else {
			Debug.Log ("www.error" + www.error);
			// Clearing the buffer on failure makes the next click fetch again, even if the
			// province or city marker already matches.
			dic.Clear ();
			DeviceUtil.ToastMessage("服务器繁忙，再试一次吧！！");
		}
    }
	
	private bool CheckContent()
	{
		//首先，关闭popuplist
		ClosePopupList ();
		Debug.Log ("CheckContent");
		// Name, street and phone are required. An empty city or region, or one still showing its
		// placeholder, is only blanked and does not block the order.
		if (Input_Name.GetComponent<UIInput>().value == string.Empty) {
			DeviceUtil.ToastMessage("姓名忘写了！");
			return false;
		}
		
		string pro = Label_Province.GetComponent<UILabel> ().text;
		
		string cit = Label_City.GetComponent<UILabel> ().text;
		if (cit == string.Empty || cit == "市" ||cit==null) {
			Label_City.GetComponent<UILabel> ().text = string.Empty;
		}
		
		string region = Label_Country.GetComponent<UILabel> ().text;
		if (region == string.Empty || region == "区" ||region==null) {

			Label_Country.GetComponent<UILabel> ().text=string.Empty;
		}
		
		string street = Input_Address_Road.GetComponent<UIInput> ().value;
		if (street == string.Empty || street == "街道"||street==null) {
			DeviceUtil.ToastMessage("请确认详细的收货地址！");
			return false;
		}
		
		string phone =	Input_PhoneNum.GetComponent<UIInput> ().value;
		if (phone == string.Empty || phone == null) {
			DeviceUtil.ToastMessage("请确认您的电话号码！");
			return false;
		}
		Debug.Log ("CheckContent");
		return true;
	}
	
	private void ConfirmOrder(GameObject obj)
	{
		if (!CheckContent ()) {
			return;
		}
	    
		WWWForm form = new WWWForm ();
		form.AddField ("ar_type", CurrentType);
		//每一项都要包含一个user_id属性
		JsonData jd = new JsonData ();

		Debug.Log (".................................................");
		jd ["user_id"]=UserInformation.GetInstance().user_id;
		jd ["name"]=UserInformation.GetInstance().Name=Input_Name.GetComponent<UIInput>().value;
		Debug.Log (".................................................");
		jd ["province"] =UserInformation.GetInstance(). Address_Province=Label_Province.GetComponent<UILabel> ().text;
		jd ["city"] =UserInformation.GetInstance().Address_City=Label_City.GetComponent<UILabel> ().text;
		jd ["region"] =UserInformation.GetInstance().Address_Region=Label_Country.GetComponent<UILabel> ().text;
		jd ["street"] =UserInformation.GetInstance().Address_Road=Input_Address_Road.GetComponent<UIInput> ().value;
		jd ["mobile_phone"] =UserInformation.GetInstance().PhoneNum=Input_PhoneNum.GetComponent<UIInput> ().value;
		// user_info is serialized at this point, so the ar_type and price added to jd below are
		// not in the posted JSON. They only reach GlobalBuffer.ARType and GlobalBuffer.Price.
		form.AddField ("user_info", jd.ToJson ());
		Debug.Log ("order_json:" + jd.ToJson ());
		jd ["ar_type"] =GlobalBuffer.ARType=CurrentType;
		jd["price"]=GlobalBuffer.Price=Label_Price.GetComponent<UILabel>().text;
		Debug.Log("............"+(string)jd["price"]);
		StartCoroutine (ConfirmOrderStart (form));
	}
	
	private IEnumerator ConfirmOrderStart(WWWForm form)
	{
		WWW www = new WWW (ServerUrl.base_url + ServerUrl.confirm_order_url, form);
		Debug.Log ("confirmorder:" + ServerUrl.base_url + ServerUrl.confirm_order_url);
		yield return www;
		if (www.isDone && www.error == null) {
			Debug.Log ("order_www.text:" + www.text);
			JsonData jd=JsonMapper.ToObject(www.text);
			// The server marks success with status "t"; any other status shows a retry toast and
			// stays on this page.
			if("t"==(string)jd["status"])
			{
				// A price label of exactly "0.00" counts as free: the user is told they can try
				// it, and no payment page is opened.
				if(GlobalBuffer.Price=="0.00")
				{
				   DeviceUtil.ToastMessage("订单提交成功，您现在可以免费体验了哦");
				}
				else 
				{
				    Destroy(this.gameObject);
				    Instantiate(ConfirmPayPagePrefab);
				}
			}
			else
			{
				Debug.Log("order_status:"+(string)jd["status"]);
				DeviceUtil.ToastMessage("您的订单好像有问题，请再试一次吧！");
			}
			
		} else {
			Debug.Log ("order_www.error:" + www.error);
			DeviceUtil.ToastMessage("服务器连接失败了，请再试一次吧！");
		}
	}
	
	void Update()

	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			// Back on Android reports as Escape and does the same as the return button, passing
			// null because ClickReturn ignores its argument.
			ClickReturn(null);
		}
	}
	
	private void ParseJson(string json,Dictionary<string,string> dic,string keyword)
	{
       
        // The dictionary is cleared before parsing, so if the keyword's value is not an array it
        // ends up empty. A duplicate name in the array makes Dictionary.Add throw.
        dic.Clear();
		JsonData jd = JsonMapper.ToObject (json);
		JsonData js = jd [keyword];
		if (!js.IsArray) {
			return;
		}

		for (int i=0; i<js.Count; i++) {
			
			JsonData j = js[i];
		    dic.Add((string)j[keyword+"_name"],(string)j[keyword+"_id"]);
		}
	}
	
	private void ClosePopupList()
	{

		Destroy (MyPopupListInstance);

		labellist = null;
	}

	private IEnumerator updateProvinceBuffer(string url,Dictionary<string,string> dic)
	{
		
		WWW www=new WWW(url);
		yield return www;
		if(www.isDone && www.error==null)
		{
			ParseJson(www.text,dic,"province");
			string pro=Label_Province.GetComponent<UILabel>().text;
			// A province is picked automatically only when the label is empty or still the
			// placeholder. The city and region are then filled in cascade.
			if(pro==string.Empty || pro==null || pro == "省")
			{
				Label_Province.GetComponent<UILabel>().text=GetRandomValueFromDic(Buffer_Province_List);
				UpdateCityAndRegionBuffer();
			}
		}
    }



	public void UpdateProvinceBuffer()
	{
		StartCoroutine(updateProvinceBuffer(ServerUrl.base_url + ServerUrl.request_province_url,Buffer_Province_List));
    }



	private string GetRandomValueFromDic(Dictionary<string,string> dic)
	{
		return GetRandomValueFromDic (dic,0);
	}
	/// <summary>
	/// count is never changed in the loop, so with idx 0 this returns the first key in the
	/// dictionary's enumeration order, or an empty string when the dictionary is empty.
	/// </summary>
	private string GetRandomValueFromDic(Dictionary<string,string> dic,int idx)
	{
		string val=string.Empty;
		int count=0;
		foreach (string key in dic.Keys) {
			if(count==idx)
			{
				val=key;
				break;
			}

		}
		return val;
	}

	public void UpdateCountryBuffer()
	{
		Debug.Log ("_________________________UpdateCountryBuffer____________________");
		StartCoroutine (updateCountryBuffer());
	}

	private IEnumerator updateCountryBuffer()
	{
		string cit_id=string.Empty;
		Debug.Log ("......................................................");
		// Nothing is requested unless the current city label is a key in the city buffer.
		if(Buffer_City_List.TryGetValue(Label_City.GetComponent<UILabel>().text,out cit_id))
		{
			Debug.Log(ServerUrl.base_url + ServerUrl.request_country_url + "?city_id" + cit_id);
			WWW www2=new WWW(ServerUrl.base_url + ServerUrl.request_country_url + "?city_id=" + cit_id);
			yield return www2;
			Debug.Log("www2"+www2.text);
			Debug.Log("www2:"+www2.error);
			if(www2.isDone && www2.error==null)
			{
				ParseJson(www2.text,Buffer_Country_List,"region");
				Label_Country.GetComponent<UILabel>().text=GetRandomValueFromDic(Buffer_Country_List);
			}
		}
    
	}

	
   public void UpdateCityAndRegionBuffer()
   {
		StartCoroutine (updateCityAndRegionBuffer());
   }
   
   /// <summary>
   /// Fills city and then region from the current province label. An empty city list blanks both
   /// labels, so a stale region is not left behind.
   /// </summary>
   private IEnumerator updateCityAndRegionBuffer()
   {
      string pro_id=string.Empty;
	   if(Buffer_Province_List.TryGetValue(Label_Province.GetComponent<UILabel>().text,out pro_id))
	   {
		  WWW www = new WWW (ServerUrl.base_url + ServerUrl.request_city_url + "?province_id=" + pro_id);
		  yield return www;
		  if (www.isDone && www.error == null) {
			ParseJson(www.text,Buffer_City_List,"city");
			if(Buffer_City_List.Count>0)
			{
			   Label_City.GetComponent<UILabel>().text=GetRandomValueFromDic(Buffer_City_List);

			   string cit_id=string.Empty;

				if(Buffer_City_List.TryGetValue(Label_City.GetComponent<UILabel>().text,out cit_id))
				{
			      WWW www2=new WWW(ServerUrl.base_url + ServerUrl.request_country_url + "?city_id=" + cit_id);
			      yield return www2;
				  if(www2.isDone && www2.error==null)
				  {
					  ParseJson(www2.text,Buffer_Country_List,"region");
					  Label_Country.GetComponent<UILabel>().text=GetRandomValueFromDic(Buffer_Country_List);
				  }
		        }
           }
			else
		   {
				Label_City.GetComponent<UILabel>().text=string.Empty;
				Label_Country.GetComponent<UILabel>().text=string.Empty;
			}
		}



	  }


   	
   }
   
   
}

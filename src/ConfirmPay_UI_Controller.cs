/*
 * Shows the order confirmation. It anchors the return button, fills the name, phone, address and
 * price labels from UserInformation and GlobalBuffer, then hooks the pay buttons. If the stored
 * name is empty, it shows a toast and goes straight back to the item details page before any pay
 * listener is attached. Paying reads the values back from the labels, so what is shown is what
 * gets sent.
 */
using UnityEngine;
using LitJson;

public class ConfirmPay_UI_Controller : MonoBehaviour {

	///ConfirmUI的显示
	private string current_type;
	public GameObject Label_Name;
	
	public GameObject Label_PhoneNum;
	
	public GameObject Label_Address;
	
	public GameObject Label_Price;

	public GameObject Btn_Return;
	//将显示
	public GameObject Btn_PayType;
	
	public GameObject Btn_Pay;
	
	public GameObject ItemDetailsPagePrefab;
	
	// Use this for initialization
	void Start () {
		InitSpace();
		//在启动时初始化控件的内容
		InitContent();
	}
	
	//适配屏幕
	private void InitSpace(){
		GameObject ui_root=GameObject.FindGameObjectWithTag("UI_Root");
		Btn_Return.GetComponent<UISprite>().SetAnchor(ui_root);
	}
	
	private void InitContent(){
		UIEventListener.Get(Btn_Return).onClick=ClickReturn;
		if(UserInformation.GetInstance().Name==null||UserInformation.GetInstance().Name==string.Empty){
			DeviceUtil.ToastMessage("页面发生错误了,请返回再试一下吧！");
			ClickReturn(Btn_Return);
			return;
		}
		Label_Name.GetComponent<UILabel>().text=UserInformation.GetInstance().Name;
		Label_PhoneNum.GetComponent<UILabel>().text=UserInformation.GetInstance().PhoneNum;
		// The address is the province, city, region and road strings concatenated with no
		// separator.
		Label_Address.GetComponent<UILabel>().text=
			UserInformation.GetInstance().Address_Province
			+UserInformation.GetInstance().Address_City
			+UserInformation.GetInstance().Address_Region
			+UserInformation.GetInstance().Address_Road;
		Label_Price.GetComponent<UILabel>().text=GlobalBuffer.Price;
		//传入值--面码与AR支付一致
		current_type=GlobalBuffer.ARType;
		UIEventListener.Get(Btn_PayType).onClick=ClickPayType;
		UIEventListener.Get(Btn_Pay).onClick=ClickPay;
	}
	//点击Btn_Return返回"收货人信息"页
	private void ClickReturn(GameObject obj){
		Destroy(this.gameObject);
		Instantiate(ItemDetailsPagePrefab);
	}
	
	private void ClickPayType(GameObject obj){
		
	}
	//进入支付
	private void ClickPay(GameObject obj){
		string id= UserInformation.GetInstance().user_id;
		string name=Label_Name.GetComponent<UILabel>().text;
		string address=Label_Address.GetComponent<UILabel>().text;
		string phone_num=Label_PhoneNum.GetComponent<UILabel>().text;
		string type=current_type;
		string price= Label_Price.GetComponent<UILabel>().text;
		DeviceUtil.Pay(id,address,phone_num,type,price,name);
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
}

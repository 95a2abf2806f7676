/*
 * Each time this component is enabled, it posts the current version code to the update endpoint.
 * If "update" is "t", it stores the new version name and info in GlobalBuffer and instantiates
 * Update_Dialog; otherwise it shows a toast. Every path disables the component, so enabling it
 * again runs a fresh check.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class CheckUpdate : MonoBehaviour {
	
	public GameObject Update_Dialog;
	void OnEnable(){
		StartCoroutine(CheckNewVersion());
	}
	
	
	private IEnumerator CheckNewVersion(){
		WWWForm form=new WWWForm();
		form.AddField("version_code",GlobalBuffer.Version_Code.ToString());
		WWW www=new WWW(ServerUrl.base_url+ServerUrl.check_update,form);
		yield return www;
		if(www.error!=null){
			DeviceUtil.ToastMessage("检查新版本超时");
			this.enabled=false;
			yield break;
		}
		Debug.Log("check update result = "+www.text);
		JsonData json_result=JsonMapper.ToObject(www.text);
		string update=(string) json_result["update"];
		if(update=="t"){
			GlobalBuffer.New_Version_Name=(string)json_result["version_name"];
			GlobalBuffer.New_Version_Info=(string)json_result["version_info"];
			Instantiate(Update_Dialog);
			this.enabled=false;
			yield return 1;
		}else{
			DeviceUtil.ToastMessage("亲,您的应用是最新的哦~"); 
			this.enabled=false;
		}
	}
	
	
	// Update is called once per frame
	void Update () {
	}
}

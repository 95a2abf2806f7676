/*
 * Captures the full screen into a texture shown on Tex_ShotScreen, then lets the user save it as a
 * JPEG or upload it and open a share dialog. Start wires the four buttons through UIEventListener,
 * and capture, save and share run as coroutines. Whether the preview object is active acts as the
 * state: capture is ignored while it shows, share requires it, and close hides it. Sharing uploads
 * the JPEG with the current user id, then picks the share page from GlobalBuffer.ArBookType.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using LitJson;

public class ShotScreen_Controller : MonoBehaviour {

	public GameObject Btn_ShotScreen;

	public GameObject Tex_ShotScreen;

	public GameObject Btn_Save;

	public GameObject Btn_Share;

	public GameObject Btn_Close;

    /// <summary>
    /// These URLs are built once, when the component is created, so later changes to
    /// ServerUrl.base_url do not reach them.
    /// </summary>
    string ImgUploadUrl = ServerUrl.base_url + "userinfo/addshareImg.jsp";

    string ShareUrl = ServerUrl.base_url + "userinfo/cs.jsp";

    string SaoQianShareUrl = ServerUrl.base_url + "userinfo/saoqian.jsp";
    
    void Start () {
		InitWidgetsListener();
	}


	void InitWidgetsListener () {
		UIEventListener.Get (Btn_ShotScreen).onClick = ClickShotScreen;
		UIEventListener.Get (Btn_Save).onClick = ClickSave;
		UIEventListener.Get (Btn_Share).onClick = ClickShare;
		UIEventListener.Get (Btn_Close).onClick = ClickClose;
		
	}

	void ClickShotScreen (GameObject obj) {
		// A second tap while the preview is showing is ignored, so the displayed capture is never
		// overwritten.
		if (Tex_ShotScreen.activeInHierarchy) {
			return;
		}
		
		StartCoroutine(ShotScreenStart(new Rect(0,0,Screen.width,Screen.height)));
	}

	private IEnumerator ShotScreenStart(Rect rect) {
		// RGB24 with no mipmaps, sized to the rect; a 1080x1920 screen gives a 1080x1920 texture.
		Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24,false);
       //等待渲染线程结束
        yield return new WaitForEndOfFrame();
        //读取屏幕像素信息并存储为纹理数据
        tex.ReadPixels(rect, 0, 0);
        // Apply pushes the pixels read on the CPU to the GPU; without it the UITexture would show
        // the texture's old contents.
        tex.Apply();

        // Yielding an ordinary object just waits one more frame before the preview is shown.
        yield return tex;
        Tex_ShotScreen.GetComponent<UITexture>().mainTexture = tex;
        Tex_ShotScreen.SetActive(true);
	}
    
	void ClickSave (GameObject obj) {
		// Unlike ClickShare, there is no visibility check here; whatever Texture2D the UITexture
		// currently holds gets saved.
		StartCoroutine(SaveTex((Texture2D)Tex_ShotScreen.GetComponent<UITexture>().mainTexture));
	}

	private IEnumerator SaveTex(Texture2D tex) {
        byte[] bytes = tex.EncodeToJPG();
        string savepath = string.Empty;
        // Android and the Windows editor write to fixed folders created on demand, and iOS writes
        // into persistentDataPath. The file name is the local time in yyyyMMddHHmmss form, 14
        // digits plus .jpg.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                savepath = "/storage/emulated/0/AIBUSHISHU/ScreenShot/";
                if (!Directory.Exists(savepath))
                {
                    Directory.CreateDirectory(savepath);
                }
                savepath = savepath + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
                break;
            case RuntimePlatform.WindowsEditor:
                savepath = "E:\\AIBUSHISHU\\ScreenShot\\";
                if (!Directory.Exists(savepath))
                {
                    Directory.CreateDirectory(savepath);
                }
                savepath = savepath + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
                break;
            case RuntimePlatform.IPhonePlayer:
                savepath = Application.persistentDataPath + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
                break;
        }

        // The write is synchronous and comes before the coroutine's only yield, so the whole save
        // finishes in the frame it starts.
        DeviceUtil.ToastMessage("正在保存图片...");
        File.WriteAllBytes(savepath, bytes);
        DeviceUtil.ToastMessage("图片保存成功!您可以在内存卡AIBUSHISHU\\ShotScreen目录中查找！");
        yield return 0;
	}
    
	void ClickShare (GameObject obj) {
		if (!Tex_ShotScreen.activeInHierarchy) {
			return;
		}

		StartCoroutine(ShareStart());
	}

	private IEnumerator ShareStart() {
        Texture2D tex = (Texture2D)Tex_ShotScreen.GetComponent<UITexture>().mainTexture;
        byte[] bytes = tex.EncodeToJPG();

        WWWForm form = new WWWForm();
        // user_id comes from the UserInformation singleton and travels as a text field beside the
        // JPEG bytes posted under user_head_img.
        form.AddField("user_id", UserInformation.GetInstance().user_id);
        form.AddBinaryData("user_head_img", bytes);
        
        Debug.Log(".................sharestart......................");
        WWW www = new WWW(ImgUploadUrl, form);

        yield return www;

        // The response body is parsed only when the request completed with no error; any error
        // shows the retry toast.
        if(www.isDone&&www.error==null)
        {
            Debug.Log("www.text:......................" + www.text);
            HandleImageUploadResult(www.text);
        }
        else
        {
            DeviceUtil.ToastMessage("分享失败了，再试一次吧！");
        }
	}

    private void HandleImageUploadResult(string txt)
    {
        // Expects JSON whose commit_status is "t" or "f"; on "t" it must also carry user_head_img
        // and imgid as strings, or the casts fail. Any other status shows nothing.
        JsonData jsonData = JsonMapper.ToObject(txt);

        if ((string)jsonData["commit_status"] == "f")
        {
            DeviceUtil.ToastMessage("分享失败了，再试一次吧！");
        }

        if ((string)jsonData["commit_status"] == "t")
        {
            string url = (string)jsonData["user_head_img"];
            string imgid = (string)jsonData["imgid"];

            // The SaoQian book type uses its own share page; both pages take the image id as a
            // query parameter, so imgid 42 gives cs.jsp?imgid=42.
            if (GlobalBuffer.ArBookType == "SaoQian")
            {
                DeviceUtil.ShowShare("爱不释书", "我在爱不释书分享了一张精美的图片，快来看看吧！", url, SaoQianShareUrl + "?imgid=" + imgid);
            }
            else
            {
                DeviceUtil.ShowShare("爱不释书", "我在爱不释书分享了一张精美的图片，快来看看吧！", url, ShareUrl + "?imgid=" + imgid);
            }
        }
    }
    
	void ClickClose (GameObject obj) {
		// Hiding the preview allows the next capture and makes Share do nothing.
		Tex_ShotScreen.SetActive (false);
	}

	void Update () {
	
	}
}

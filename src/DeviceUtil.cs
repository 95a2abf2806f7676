/*
 * Lets game code trigger native Android features by calling methods on the current Unity activity.
 * These cover toasts, checking for and launching apps, loading and exit dialogs, web and download
 * screens, APK installs, shop links, payment and sharing. Each method looks up currentActivity on
 * the UnityPlayer class again and calls a Java method by name with the given arguments. The
 * activity must therefore define a method with that exact name and matching parameter types. Only
 * HasInstalled returns a value.
 */
using UnityEngine;
/// <summary>
/// 设备工具类
/// </summary>
public class DeviceUtil {
	
	/// <summary>
	/// Created once for the process; only the activity reference is looked up on each call.
	/// </summary>
	private static AndroidJavaClass AJC_Unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	/// <summary>
	/// 弹出吐丝
	/// </summary>
	public static void ToastMessage(string message)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("toastMessage",message);
	}

	public static bool HasInstalled(string packageName)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		// Returns the boolean that the activity's hasInstalled method gives for this package name.
		return AJC_Activity.Call<bool>("hasInstalled",packageName);
	}
	//打开另一个APP
	public static void OpenAnotherAPP(string packageName, string className)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("lauchAnApp",packageName,className);
	}
	public static void ShowLoadingDialog(string message)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("showLoadingDialog",message);
	}
	public static void CloseLoadingDialog()
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("closeLoadingDialog");
	}
	public static void showExitDialog()
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("showExitDialog");
	}
	public static void ShowHeadChangeDialog()
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("showChangeHeadDialog");
	}


	public static void GoToWebDisplayer(bool direct_load, string url, string user_id, string web_name, string page_id, string birth_year)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		// The arguments go across in this order, one bool followed by five strings, so the Java
		// method's parameters must match that order and those types.
		AJC_Activity.Call("gotoWebActivity",direct_load, url, user_id, web_name, page_id, birth_year);
	}
	public static void GoToDownloadedActivity()
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("gotoDownloadedActivity");
	}
	public static void InstallApk(string path)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("installAPK",path);
	}
	public static void OpenAboutUs()
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("openAboutUs");
	}
	public static void OpenTaoBao(string url)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("openTaoBao",url);
	}
		public static void Pay(string user_id, string address, string phone, string ar_type, string price,string name)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		// Every order detail is passed as a string, price included, in the order user, address,
		// phone, type, price, name.
		AJC_Activity.Call("pay",user_id,address,phone,ar_type,price,name);
	}
	
	public static void ShowShare(string title, string content, string image_url, string url)
	{
		AndroidJavaObject AJC_Activity = AJC_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AJC_Activity.Call("showShare",title,content,image_url,url);
	}
}

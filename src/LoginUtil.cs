/*
 * Starts one of two logins through static methods on an Android helper object. Afterwards,
 * GetUserInformation reads the user id, nickname and head image value from that object's static
 * string fields.
 */
using UnityEngine;

public class LoginUtil{
	private static AndroidJavaObject AJC_Util = new AndroidJavaObject("com.ralnevik.welvelia.util.LoginUtil");
	public static void QQ_Login()
	{
		AJC_Util.CallStatic("QQ_Login");
	}
	
	public static void WeiBo_Login()
	{
		AJC_Util.CallStatic("WeiBo_Login");
	}
	
	public static void GetUserInformation(out string user_id, out string user_nickname, out string user_head_img)
	{
		user_id = AJC_Util.GetStatic<string>("user_id");
		user_nickname = AJC_Util.GetStatic<string>("user_nickname");
		user_head_img = AJC_Util.GetStatic<string>("user_head_img");
	}
}

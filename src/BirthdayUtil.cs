/*
 * Calls a static method on an Android helper object to open a birthday change dialog, and
 * GetBirthDay reads year, month and day back from that object's static string fields.
 */
using UnityEngine;
public class BirthdayUtil{
	private static AndroidJavaObject AJC_Util = new AndroidJavaObject("com.ralnevik.welvelia.util.BirthdayUtil");
	public static void ShowChangeBirthdayDialog()
	{
		AJC_Util.CallStatic("showBirthdayChangeDialog");
	}
	public static void GetBirthDay(out string year, out string month, out string day)
	{
		year = AJC_Util.GetStatic<string>("year");
		month = AJC_Util.GetStatic<string>("month");
		day = AJC_Util.GetStatic<string>("day");
	}
}

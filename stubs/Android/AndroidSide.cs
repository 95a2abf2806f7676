// Plain stand-in for the app's Java side (the UnityPlayer activity, LoginUtil and BirthdayUtil), by
// Java class name. Each call prints one line; sign-in, birthday and avatar answers come from the
// player's commands and reach the scene as messages to named objects, like UnitySendMessage. The
// billing call always answers unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public static class AndroidSide
{
	/// <summary>Packages that count as installed on the phone.</summary>
	public static readonly HashSet<string> Installed = new HashSet<string>();
	public static string StoragePath { get { return Path.Combine(Path.GetFullPath(Engine.DataFolder), "sdcard"); } }
	static string AssetsPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "assets"); } }

	public static void Register()
	{
		AndroidJavaObject.Classes["com.unity3d.player.UnityPlayer"] = new UnityPlayerClass();
		AndroidJavaObject.Classes["com.ralnevik.welvelia.util.LoginUtil"] = LoginUtil;
		AndroidJavaObject.Classes["com.ralnevik.welvelia.util.BirthdayUtil"] = BirthdayUtil;
	}

	static readonly StaticsClass LoginUtil = new StaticsClass("signin");
	static readonly StaticsClass BirthdayUtil = new StaticsClass("birthday");

	/// <summary>The platform's sign-in answered: its account reaches AndroidReceiver.</summary>
	public static void SignIn(string platform, string id, string nickname, string headImg)
	{
		LoginUtil.statics["user_id"] = id;
		LoginUtil.statics["user_nickname"] = nickname;
		LoginUtil.statics["user_head_img"] = headImg;
		Send("AndroidReceiver", "AuthorLoginComplete", platform);
	}

	public static void PickBirthday(string year, string month, string day)
	{
		BirthdayUtil.statics["year"] = year;
		BirthdayUtil.statics["month"] = month;
		BirthdayUtil.statics["day"] = day;
		Send("AndroidReceiver", "BirthdayChangedComplete", "ok");
	}

	public static void PickAvatar(string path) { Send("AndroidReceiver", "AvataChangeComplete", path); }

	/// <summary>Reaches the live object of that name, as UnitySendMessage does.</summary>
	public static void Send(string objectName, string method, string arg)
	{
		GameObject go = GameObject.Find(objectName);
		// The message is delivered at once, inside this call, while Unity's UnitySendMessage from
		// Java queues it for the main thread, so a handler there runs on a later frame.
		if (go != null) go.SendMessage(method, arg);
		else Console.WriteLine("[send] no object " + objectName);
	}

	static void Print(string line) { Console.WriteLine(line); }

	class StaticsClass : IJavaClass
	{
		readonly string label;
		internal readonly Dictionary<string, object> statics = new Dictionary<string, object>();
		public StaticsClass(string label) { this.label = label; }
		public object Call(string method, object[] args) { Print("[" + label + "] " + method + " opened"); return null; }
		public object GetStatic(string field) { object v; return statics.TryGetValue(field, out v) ? v : null; }
	}

	class UnityPlayerClass : IJavaClass
	{
		readonly Activity activity = new Activity();
		/// <summary>
		/// Every static call on this class fails here, though the real UnityPlayer class has static
		/// methods such as UnitySendMessage.
		/// </summary>
		public object Call(string method, object[] args) { throw new Exception("java.lang.NoSuchMethodError: " + method); }
		/// <summary>
		/// Any other static field gives null here, whereas reading a field a Java class lacks
		/// through Unity's AndroidJavaObject throws.
		/// </summary>
		public object GetStatic(string field) { return field == "currentActivity" ? activity : null; }
	}

	class Activity : IJavaClass
	{
		public object GetStatic(string field) { return null; }
		public object Call(string method, object[] a)
		{
			string all = string.Join(" ", a.Select(x => Convert.ToString(x)).ToArray());
			switch (method)
			{
				case "toastMessage": Print("[toast] " + a[0]); return null;
				case "hasInstalled": return Installed.Contains((string)a[0]);
				case "lauchAnApp": Print("[launch] " + all); return null;
				case "showLoadingDialog": Print("[loading] " + a[0]); return null;
				case "closeLoadingDialog": Print("[loading] closed"); return null;
				case "showExitDialog": Print("[exit] dialog"); return null;
				case "showChangeHeadDialog": Print("[avatar] dialog"); return null;
				case "gotoWebActivity": Print("[web] url " + all); return null;
				case "gotoDownloadedActivity": Print("[downloads] opened"); return null;
				case "installAPK": Print("[install] " + a[0]); return null;
				case "openAboutUs": Print("[about] opened"); return null;
				case "openTaoBao": Print("[shop] " + a[0]); return null;
				case "pay": Print("[pay] " + all + " unpaid"); return null;
				case "showShare": Print("[share] " + all); return null;
				case "getExternalStoragePath": Directory.CreateDirectory(StoragePath); return StoragePath;
				case "unCompress": UnCompress((string)a[0], (string)a[1]); return null;
			}
			throw new Exception("java.lang.NoSuchMethodError: " + method);
		}

		/// <summary>Extracts the app's asset into storage, then tells GetAndroidReturn.</summary>
		static void UnCompress(string file, string target)
		{
			new FastZip().ExtractZip(Path.Combine(AssetsPath, file), Path.Combine(StoragePath, target), null);
			Print("[unpack] " + file + " -> " + target);
			foreach (GameObject go in Engine.LiveObjects())
				foreach (Component c in go.GetComponents<MonoBehaviour>())
					if (c.GetType().Name == "GetAndroidReturn") Engine.Call(c, "OnExtractJarFinish", target);
		}
	}
}

// Stand-in for the Unity engine's WWW, WWWForm and Android bridge (plain stand-in). A WWW request
// runs synchronously, over HTTP (through WebRequest.DefaultWebProxy) or from a file:// path. The
// Android classes hand each call to a stand-in registered under its Java class name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, object>(fieldName, value ?? "")); }
		public void AddBinaryData(string fieldName, byte[] contents) { fields.Add(new KeyValuePair<string, object>(fieldName, contents)); }

		internal byte[] Body(out string contentType)
		{
			if (!fields.Exists(f => f.Value is byte[]))
			{
				contentType = "application/x-www-form-urlencoded";
				var parts = fields.ConvertAll(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString((string)f.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts.ToArray()));
			}
			string boundary = "----unityform" + Guid.NewGuid().ToString("N");
			contentType = "multipart/form-data; boundary=" + boundary;
			var ms = new MemoryStream();
			foreach (var f in fields)
			{
				bool binary = f.Value is byte[];
				string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"" +
					(binary ? "; filename=\"" + f.Key + ".dat\"\r\nContent-Type: application/octet-stream" : "") + "\r\n\r\n";
				Write(ms, Encoding.UTF8.GetBytes(head));
				Write(ms, binary ? (byte[])f.Value : Encoding.UTF8.GetBytes((string)f.Value));
				Write(ms, Encoding.UTF8.GetBytes("\r\n"));
			}
			Write(ms, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
			return ms.ToArray();
		}
		static void Write(Stream s, byte[] b) { s.Write(b, 0, b.Length); }
	}

	public class WWW : IDisposable
	{
		public string url;
		public byte[] bytes = new byte[0];
		public string error;
		public bool isDone;
		AssetBundle bundle;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file:")) ReadFile("/" + url.Substring(5).TrimStart('/'));
				else Request(form);
			}
			catch (Exception e) { error = e.Message; }
			isDone = true;
		}
		void ReadFile(string path)
		{
			if (File.Exists(path)) bytes = File.ReadAllBytes(path);
			else error = "Couldn't open file " + path;
		}
		void Request(WWWForm form)
		{
			var req = (HttpWebRequest)WebRequest.Create(url);
			req.Timeout = 10000;
			if (form != null)
			{
				string type;
				byte[] body = form.Body(out type);
				req.Method = "POST";
				req.ContentType = type;
				using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
			}
			HttpWebResponse resp;
			try { resp = (HttpWebResponse)req.GetResponse(); }
			catch (WebException e)
			{
				resp = e.Response as HttpWebResponse;
				if (resp == null) throw;
				error = (int)resp.StatusCode + " " + resp.StatusDescription;
			}
			using (resp)
			using (var ms = new MemoryStream())
			{
				resp.GetResponseStream().CopyTo(ms);
				bytes = ms.ToArray();
			}
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return error == null ? new Texture2D(bytes) : null; } }
		public AudioClip audioClip
		{
			get
			{
				if (error != null) return null;
				// The length comes from the byte count at one second per 16000 bytes, where Unity
				// decodes the clip; 32000 bytes give 2 seconds.
				return new AudioClip { name = Path.GetFileNameWithoutExtension(url), length = bytes.Length / 16000f };
			}
		}
		public AssetBundle assetBundle { get { if (bundle == null && error == null) bundle = new AssetBundle(bytes, url); return bundle; } }
		/// <summary>
		/// Does nothing, unlike Unity, where Dispose aborts the request and frees its data.
		/// </summary>
		public void Dispose() { }
	}

	/// <summary>A Java class of the app, answered by a stand-in.</summary>
	public interface IJavaClass
	{
		object Call(string method, object[] args);
		object GetStatic(string field);
	}

	public class AndroidJavaObject
	{
		/// <summary>The stand-ins for the app's Java classes, by class name.</summary>
		public static readonly Dictionary<string, IJavaClass> Classes = new Dictionary<string, IJavaClass>();
		readonly string className;
		readonly IJavaClass instance;

		/// <summary>
		/// The arguments are dropped, unlike Unity, which passes them to the Java constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		AndroidJavaObject(IJavaClass instance) { this.instance = instance; }

		IJavaClass Target
		{
			get
			{
				IJavaClass c;
				if (instance != null) return instance;
				if (Classes.TryGetValue(className, out c)) return c;
				throw new Exception("java.lang.ClassNotFoundException: " + className);
			}
		}
		public void Call(string methodName, params object[] args) { Target.Call(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)Target.Call(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Target.Call(methodName, args); }
		public T GetStatic<T>(string fieldName)
		{
			object v = Target.GetStatic(fieldName);
			if (v is IJavaClass) v = new AndroidJavaObject((IJavaClass)v);
			return (T)v;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

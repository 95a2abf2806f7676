// Small working replacement for the app's web server and the download hosts it names
// (downloads.example, www.bookstore.example), over HttpListener on this machine. It keeps what it is
// told (users, profiles, uploads, click statistics, orders), its port and the app version it offers
// in a file of its folder and answers from it. The books are the folders under content/books, sent
// as zips; pictures and packages are blank placeholders made on request. Requests for other hosts
// arrive through it as their HTTP proxy.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;

public class AppServer
{
	public class User
	{
		public string user_id, user_name, user_password, user_nickname = "", user_head_img = "", user_gender = "";
		public string user_year = "", user_month = "", user_day = "";
	}
	public class Click { public string user_id, user_name, classify_id, classify_name, user_time; }
	public class Order { public string ar_type, user_info; }
	public class State
	{
		public int next_id = 1000, port;
		/// <summary>The newest app version the server offers.</summary>
		public int version_code = 7;
		public string version_name = "2.3.0", version_info = "新增AR图书@修复已知问题";
		public List<User> users = new List<User>();
		public List<Click> clicks = new List<Click>();
		public List<Order> orders = new List<Order>();
	}

	public static readonly Dictionary<string, string> CompanionVersions = new Dictionary<string, string>
	{
		{ "zmqn/tuseshu.jsp", "1.0.2" }, { "zmqn/konglong_update01.jsp", "1.1.0" }, { "zmqn/dongwu/dongwu.jsp", "1.0.5" },
	};
	/// <summary>The books by id: folder name and title.</summary>
	public static readonly string[][] Books =
	{
		new[] { "1", "XiaoBanUp", "涂色书一" }, new[] { "2", "XiaoBanDown", "涂色书二" }, new[] { "3", "ZhongBanUp", "涂色书三" },
		new[] { "4", "ZhongBanDown", "涂色书四" }, new[] { "5", "DaBan", "涂色书五" }, new[] { "6", "TiYan", "试用版" }, new[] { "7", "SaoQian", "扫钱" },
	};
	static readonly string[][] Shop =
	{
		new[] { "graffiti_one", "涂色书一", "0.00" }, new[] { "graffiti_two", "涂色书二", "19.80" }, new[] { "graffiti_three", "涂色书三", "19.80" },
		new[] { "graffiti_four", "涂色书四", "29.80" }, new[] { "graffiti_five", "涂色书五", "39.80" },
	};
	static readonly string[][] Areas =
	{
		// kind, id, name, parent id
		new[] { "province", "11", "北京市", "" }, new[] { "province", "32", "江苏省", "" },
		new[] { "city", "1101", "北京市", "11" }, new[] { "city", "3201", "南京市", "32" }, new[] { "city", "3202", "无锡市", "32" },
		new[] { "region", "110101", "东城区", "1101" }, new[] { "region", "110102", "西城区", "1101" },
		new[] { "region", "320102", "玄武区", "3201" }, new[] { "region", "320205", "锡山区", "3202" },
	};

	readonly string folder;
	readonly string contentFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content");
	readonly object gate = new object();
	HttpListener listener;
	public State state;
	public int Port { get; private set; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/app/jsp/"; } }

	public AppServer(string folder)
	{
		this.folder = folder;
		string file = Path.Combine(folder, "server.json");
		state = File.Exists(file) ? JsonMapper.ToObject<State>(File.ReadAllText(file)) : new State();
	}

	/// <summary>Listens on the port it had (kept in its state), or on a free one of this machine when
	/// it had none or that one is taken.</summary>
	public void Start()
	{
		if (Port == 0) Port = state.port;
		try { Listen(); }
		catch (Exception)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Listen();
		}
		if (state.port != Port) { state.port = Port; Save(); }
		HttpListener l = listener;
		new Thread(() => Serve(l)) { IsBackground = true }.Start();
	}

	void Listen()
	{
		listener = new HttpListener();
		listener.Prefixes.Add("http://*:" + Port + "/");
		listener.Start();
	}

	public void Stop() { if (listener != null) { listener.Close(); listener = null; } }

	void Serve(HttpListener l)
	{
		while (l.IsListening)
		{
			HttpListenerContext ctx;
			// Closing the listener makes GetContext throw, which ends this serving thread.
			try { ctx = l.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
		}
	}

	void Save()
	{
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "server.json"), JsonMapper.ToJson(state));
	}

	void Handle(HttpListenerContext ctx)
	{
		try
		{
			Uri url = ctx.Request.Url;
			var form = ReadForm(ctx.Request);
			// Query-string values overwrite body fields of the same name.
			foreach (string key in ctx.Request.QueryString.AllKeys.Where(k => k != null)) form[key] = ctx.Request.QueryString[key];
			byte[] body;
			string type;
			// Requests run on pool threads, so routing holds one lock and state is read and
			// changed by one request at a time.
			lock (gate) body = Route(url.Host, url.AbsolutePath, ctx.Request.HttpMethod, form, out type);
			if (body == null) { ctx.Response.StatusCode = 404; body = Encoding.UTF8.GetBytes("not found"); type = "text/plain"; }
			Send(ctx, body, type);
		}
		catch (Exception e) { Console.Error.WriteLine("server: " + e.Message); try { ctx.Response.Abort(); } catch (Exception) { } }
	}

	static void Send(HttpListenerContext ctx, byte[] body, string type)
	{
		HttpListenerResponse r = ctx.Response;
		r.ContentType = type;
		r.AddHeader("Accept-Ranges", "bytes");
		int start = 0, end = body.Length - 1;
		// Only a single range of the form bytes=N- or bytes=N-M is served, and never on a 404 or
		// an empty body. For example, bytes=100- on a 300-byte body answers 206 with Content-Range
		// bytes 100-299/300 and 200 bytes, while a suffix range such as bytes=-500 does not match
		// and the whole body goes out with 200.
		Match m = Regex.Match(ctx.Request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
		if (m.Success && r.StatusCode == 200 && body.Length > 0)
		{
			start = Math.Min(int.Parse(m.Groups[1].Value), body.Length - 1);
			if (m.Groups[2].Value != "") end = Math.Min(int.Parse(m.Groups[2].Value), body.Length - 1);
			r.StatusCode = 206;
			r.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + body.Length);
		}
		r.ContentLength64 = end - start + 1;
		r.OutputStream.Write(body, start, end - start + 1);
		r.OutputStream.Close();
	}

	byte[] Route(string host, string path, string method, Dictionary<string, object> f, out string type)
	{
		type = "application/json; charset=utf-8";
		Match m;
		if (host == "downloads.example")
		{
			m = Regex.Match(path, @"^/(tuseshu|3ddinosaur|3danimal|3dvehicle)Apk/\1([^/]+)\.apk$");
			type = "application/vnd.android.package-archive";
			return m.Success ? Package(m.Groups[1].Value + m.Groups[2].Value) : null;
		}
		if (host == "www.bookstore.example")
		{
			m = Regex.Match(path, @"^/app/jsp/(tuse/tuse|saoqian/saoqian)(\d+)\.png$");
			type = "image/png";
			return m.Success ? Picture(640, 360 + 40 * int.Parse(m.Groups[2].Value), ImageFormat.Png) : null;
		}
		if (!path.StartsWith("/app/jsp/")) return null;
		string p = path.Substring("/app/jsp/".Length);
		switch (p)
		{
			case "userinfo/isUserName.jsp": return Json("is_repeated", FindByName(S(f, "user_name")) != null ? "t" : "f");
			case "userinfo/userRegister.jsp": return Register(S(f, "user_name"), S(f, "user_password"));
			case "userinfo/userLogin.jsp":
				User u = FindByName(S(f, "user_name"));
				return u == null || u.user_password != S(f, "user_password") ? Json("login_status", "f") : LoginAnswer(u);
			case "userinfo/qqLogin.jsp": return PlatformLogin("qq", f);
			case "userinfo/weiboLogin.jsp": return PlatformLogin("weibo", f);
			case "userinfo/addUserInfo.jsp": return AddUserInfo(f);
			case "userinfo/addHeadImg.jsp": return Upload(f, false);
			case "userinfo/addshareImg.jsp": return Upload(f, true);
			case "app/update_version.jsp":
				int code;
				if (!int.TryParse(S(f, "version_code"), out code) || code >= state.version_code) return Json("update", "f");
				return Json("update", "t", "version_name", state.version_name, "version_info", state.version_info);
			case "zmqn/tongji.jsp":
				state.clicks.Add(new Click { user_id = S(f, "user_id"), user_name = S(f, "user_name"), classify_id = S(f, "classify_id"), classify_name = S(f, "classify_name"), user_time = S(f, "user_time") });
				Save();
				return Json("status", "t");
			case "ltf/ltf.jsp": return method == "GET" && !f.ContainsKey("book_id") ? Encoding.UTF8.GetBytes("[]") : BookFiles(S(f, "book_id"));
			case "AR/ARBook.jsp":
				string[] item = Shop.FirstOrDefault(s => s[0] == S(f, "ar_type"));
				return item == null ? null : Json("ar_type", item[0], "ar_name", item[1], "introduce", item[1] + "：扫描图书，看画里的动物走出来。", "price", item[2]);
			case "AR/province.jsp": return AreaList("province", null);
			case "AR/city.jsp": return AreaList("city", S(f, "province_id"));
			case "AR/region.jsp": return AreaList("region", S(f, "city_id"));
			case "AR/AROrder.jsp": return AddOrder(f);
		}
		string version;
		if (CompanionVersions.TryGetValue(p, out version)) return Json("version_name", version);
		if ((m = Regex.Match(p, @"^apk_download/(welvelia[^/]+)\.apk$")).Success) { type = "application/vnd.android.package-archive"; return Package(m.Groups[1].Value); }
		if ((m = Regex.Match(p, @"^books/(\w+)\.zip$")).Success) { type = "application/zip"; return BookZip(m.Groups[1].Value); }
		if ((m = Regex.Match(p, @"^AR/(\w+)/icon/\1\.jpg$")).Success) { type = "image/jpeg"; return Picture(120, 120, ImageFormat.Jpeg); }
		if ((m = Regex.Match(p, @"^AR/(\w+)/pic/([123])\.jpg$")).Success) { type = "image/jpeg"; return Picture(700, 200 + 100 * int.Parse(m.Groups[2].Value), ImageFormat.Jpeg); }
		if ((m = Regex.Match(p, @"^uploads/(\d+\.png)$")).Success)
		{
			string file = Path.Combine(folder, "uploads", m.Groups[1].Value);
			type = "image/png";
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
		return null;
	}

	static string S(Dictionary<string, object> f, string key) { object v; return f.TryGetValue(key, out v) ? v as string ?? "" : ""; }
	static byte[] Json(params string[] kv)
	{
		var d = new JsonData();
		for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
		return Encoding.UTF8.GetBytes(d.ToJson());
	}
	User FindByName(string name) { return name == "" ? null : state.users.FirstOrDefault(u => u.user_name == name); }
	User FindById(string id) { return state.users.FirstOrDefault(u => u.user_id == id); }

	byte[] Register(string name, string password)
	{
		if (name == "" || FindByName(name) != null) return Json("register_status", "f");
		state.users.Add(new User { user_id = (state.next_id++).ToString(), user_name = name, user_password = password });
		Save();
		return Json("register_status", "t");
	}

	byte[] PlatformLogin(string platform, Dictionary<string, object> f)
	{
		string name = platform + ":" + S(f, "user_id");
		User u = FindByName(name);
		if (u == null)
		{
			u = new User { user_id = (state.next_id++).ToString(), user_name = name, user_password = "", user_nickname = S(f, "user_nickname"), user_head_img = S(f, "user_head_img") };
			state.users.Add(u);
			Save();
		}
		return LoginAnswer(u);
	}

	byte[] LoginAnswer(User u)
	{
		var d = new JsonData();
		d["login_status"] = "t";
		d["user_id"] = u.user_id;
		d["user_nickname"] = u.user_nickname;
		d["user_head_img"] = u.user_head_img;
		var perm = new JsonData();
		foreach (string k in new[] { "p_graffiti_one", "p_graffiti_two", "p_graffiti_three", "p_animal", "p_dinosaur", "p_traffic", "p_war", "p_rocket" })
			perm[k] = k == "p_graffiti_one" ? "t" : "f";
		d["ar_permission"] = perm;
		d["perfect_info"] = u.user_nickname == "" || u.user_year == "" ? "t" : "f";
		d["user_gender"] = u.user_gender;
		d["user_year"] = u.user_year;
		d["user_month"] = u.user_month;
		d["user_day"] = u.user_day;
		return Encoding.UTF8.GetBytes(d.ToJson());
	}

	byte[] AddUserInfo(Dictionary<string, object> f)
	{
		User u = FindById(S(f, "user_id"));
		if (u == null) return Json("commit_status", "f");
		u.user_nickname = S(f, "user_nickname");
		u.user_gender = S(f, "user_gender");
		u.user_year = S(f, "user_year");
		u.user_month = S(f, "user_month");
		u.user_day = S(f, "user_day");
		Save();
		return Json("commit_status", "t");
	}

	byte[] Upload(Dictionary<string, object> f, bool share)
	{
		var img = f.ContainsKey("user_head_img") ? f["user_head_img"] as byte[] : null;
		User u = FindById(S(f, "user_id"));
		if (img == null || (u == null && !share)) return Json("commit_status", "f");
		string id = (state.next_id++).ToString();
		Directory.CreateDirectory(Path.Combine(folder, "uploads"));
		File.WriteAllBytes(Path.Combine(folder, "uploads", id + ".png"), img);
		string url = BaseUrl + "uploads/" + id + ".png";
		if (!share) u.user_head_img = url;
		Save();
		return share ? Json("commit_status", "t", "user_head_img", url, "imgid", id) : Json("commit_status", "t", "user_head_img", url);
	}

	byte[] BookFiles(string id)
	{
		string[] book = Books.FirstOrDefault(b => b[0] == id);
		var list = new JsonData();
		list.SetJsonType(JsonType.Array);
		if (book != null && Directory.Exists(BookFolder(book[1])))
		{
			var e = new JsonData();
			e["versions"] = "1";
			e["filetype"] = "1";
			e["abbrbook_name"] = book[1];
			e["fileurl"] = BaseUrl + "books/" + book[1] + ".zip";
			e["ar_name"] = book[2];
			e["num"] = id == "7" ? "2" : "3";
			list.Add(e);
		}
		return Encoding.UTF8.GetBytes(list.ToJson());
	}

	string BookFolder(string name) { return Path.Combine(contentFolder, "books", name); }

	/// <summary>The book's folder as a zip; each folder is listed before the files in it.</summary>
	byte[] BookZip(string name)
	{
		string root = BookFolder(name);
		if (!Directory.Exists(root)) return null;
		var ms = new MemoryStream();
		using (var zip = new ZipOutputStream(ms) { IsStreamOwner = false })
			AddFolder(zip, root, name + "/");
		return ms.ToArray();
	}
	static void AddFolder(ZipOutputStream zip, string dir, string entry)
	{
		zip.PutNextEntry(new ZipEntry(entry));
		foreach (string file in Directory.GetFiles(dir).OrderBy(x => x))
		{
			zip.PutNextEntry(new ZipEntry(entry + Path.GetFileName(file)));
			byte[] b = File.ReadAllBytes(file);
			zip.Write(b, 0, b.Length);
		}
		foreach (string sub in Directory.GetDirectories(dir).OrderBy(x => x)) AddFolder(zip, sub, entry + Path.GetFileName(sub) + "/");
	}

	byte[] AreaList(string kind, string parent)
	{
		var list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (string[] a in Areas.Where(a => a[0] == kind && (parent == null || a[3] == parent)))
		{
			var e = new JsonData();
			e[kind + "_name"] = a[2];
			e[kind + "_id"] = a[1];
			list.Add(e);
		}
		var d = new JsonData();
		d[kind] = list;
		return Encoding.UTF8.GetBytes(d.ToJson());
	}

	byte[] AddOrder(Dictionary<string, object> f)
	{
		JsonData info;
		try { info = JsonMapper.ToObject(S(f, "user_info")); }
		catch (JsonException) { return Json("status", "f"); }
		string user = info.Keys.Contains("user_id") ? (string)info["user_id"] : "";
		string phone = info.Keys.Contains("mobile_phone") ? (string)info["mobile_phone"] : "";
		if (user == "" || phone == "") return Json("status", "f");
		state.orders.Add(new Order { ar_type = S(f, "ar_type"), user_info = S(f, "user_info") });
		Save();
		return Json("status", "t");
	}

	/// <summary>A placeholder package: its name over and over, about 300 KB.</summary>
	static byte[] Package(string name)
	{
		var sb = new StringBuilder();
		while (sb.Length < 300000) sb.Append("placeholder package ").Append(name).Append('\n');
		return Encoding.UTF8.GetBytes(sb.ToString());
	}

	/// <summary>A blank placeholder picture.</summary>
	static byte[] Picture(int width, int height, ImageFormat format)
	{
		using (var b = new Bitmap(width, height))
		using (var ms = new MemoryStream())
		{
			using (Graphics g = Graphics.FromImage(b)) g.Clear(System.Drawing.Color.White);
			b.Save(ms, format);
			return ms.ToArray();
		}
	}

	static Dictionary<string, object> ReadForm(HttpListenerRequest req)
	{
		var form = new Dictionary<string, object>();
		if (!req.HasEntityBody) return form;
		byte[] body;
		using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
		string ct = req.ContentType ?? "";
		int bi = ct.IndexOf("boundary=");
		if (bi < 0)
		{
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
			{
				int eq = pair.IndexOf('=');
				// A '+' becomes a space before unescaping, as application/x-www-form-urlencoded
				// requires, and a pair with no '=' or an empty name is dropped.
				if (eq > 0) form[Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			return form;
		}
		byte[] boundary = Encoding.ASCII.GetBytes("--" + ct.Substring(bi + 9).Trim('"'));
		int pos = IndexOf(body, boundary, 0);
		while (pos >= 0)
		{
			// Skips the boundary and the CRLF after it, and the part's headers end at the first
			// blank line.
			int headStart = pos + boundary.Length + 2;
			int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headStart);
			int next = IndexOf(body, boundary, headStart);
			if (headEnd < 0 || next < 0) break;
			string head = Encoding.UTF8.GetString(body, headStart, headEnd - headStart);
			string fieldName = Regex.Match(head, "name=\"([^\"]*)\"").Groups[1].Value;
			// The data stops two bytes before the next boundary, leaving out the CRLF that
			// precedes it. A part whose headers carry filename= is kept as bytes, any other as
			// UTF-8 text.
			var data = new byte[next - 2 - (headEnd + 4)];
			Array.Copy(body, headEnd + 4, data, 0, data.Length);
			form[fieldName] = head.Contains("filename=") ? (object)data : Encoding.UTF8.GetString(data);
			pos = next;
		}
		return form;
	}

	static int IndexOf(byte[] hay, byte[] needle, int from)
	{
		for (int i = from; i <= hay.Length - needle.Length; i++)
		{
			int j = 0;
			while (j < needle.Length && hay[i + j] == needle[j]) j++;
			if (j == needle.Length) return i;
		}
		return -1;
	}
}

/*
 * Checks that opening an AR book downloads its files, records them in the local SQLite table,
 * unpacks them and moves on to the ARTarget scene. It also checks how loading behaves offline, on
 * Escape, on an empty file list and on a bad archive. Lower-level tests drive the Download class
 * and the download records directly. Those tests use small local hosts that answer slowly, stop
 * partway through a block or serve a chosen list. Files() reads the private download array of the
 * UpdateThread component on the Loading object, so tests can observe and redirect the current
 * download.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>Job 15 (loading a book) and the first data and download records it rests on.</summary>
public class LoadingTests
{
	/// <summary>
	/// Root folder where the book data is unpacked on device storage. Paths built from it end in
	/// folder names with a trailing slash.
	/// </summary>
	static string DataRoot { get { return AndroidSide.StoragePath + "/AIBUSHISHU/AiBuShiShu/Data/"; } }
	/// <summary>
	/// Returns the private dfiles array from the Loading object's UpdateThread. The array can still
	/// be null before the file list has arrived.
	/// </summary>
	static Download[] Files() { return (Download[])typeof(UpdateThread).GetField("dfiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<UpdateThread>("Loading")); }

	[Fact]
	public void ABookIsDownloadedRecordedUnpackedAndOpenedAndNotFetchedTwice()
	{
		Home();
		Do("click SaoQian", "wait 0.1");
		Assert.Equal("LoadingScene", Engine.CurrentScene);
		Assert.Equal(DataRoot + "Database/data.db3", Global.DataPath);
		Assert.Equal(DataRoot + "Datasets/", Global.DataSetsPath);
		Assert.Contains("[unpack] Data.zip -> AIBUSHISHU/AiBuShiShu", Output);
		GameObject[] pictures = Engine.LiveObjects().Where(g => g.name == "IntroduceImage(Clone)").ToArray();
		// The two introduction pictures are shown while loading. Their heights, 400 and 440, tell
		// which images were used.
		Assert.Equal(new[] { 400, 440 }, pictures.Select(p => p.GetComponent<UITexture>().mainTexture.height));
		Until(() => Engine.CurrentScene == "ARTarget", 30);
		Assert.True(File.Exists(DataRoot + "Datasets/SaoQian/box/box3.unity3d"));
		// Once the book has been unpacked, the downloaded zip is removed.
		Assert.False(File.Exists(DataRoot + "Downloads/SaoQian.zip"));
		// The download row must read version 1, finished 1 and deleted 1, with the book's dataset
		// name and its AR name.
		Assert.Equal("1 1 1 SaoQian 扫钱", string.Join(" ", new[] { "version", "isfinished", "isdeleted", "dsname", "ar_name" }
			.Select(c => SQLiteKit.stringQuery("downloadfiles", c, "where fname='SaoQian.zip'"))));

		Do("key escape", "wait 0.1", "click SaoQian", "wait 0.1");
		// On the second opening, the one download slot stays empty, so nothing is fetched again.
		Assert.Null(Files().Single());
		Until(() => Engine.CurrentScene == "ARTarget");
	}

	[Fact]
	public void OfflineTheARSceneLoadsAtOnceAndEscapeCancelsLoading()
	{
		Home();
		// With the server stopped, the file-list request fails. The connection toast must appear
		// and the AR scene must still open. The server is restarted in the finally block, so later
		// tests find it running.
		Player.Server.Stop();
		try
		{
			Do("click TrailEdition", "wait 0.04", "click Btn_OpenTrailEdition", "wait 0.1");
			Assert.Contains("[toast] 无法连接到服务器，将无法自动更新，请检查您的网络设置", Output);
			Until(() => Engine.CurrentScene == "ARTarget");
		}
		finally { Player.Server.Start(); }
		// Escape pressed during the loading screen returns to the menu scene. The home page
		// appears a frame later.
		Do("key escape", "wait 0.1", "click SaoQian", "key escape", "wait 0.04");
		Assert.Equal("UIScene", Engine.CurrentScene);
		Do("wait 0.04");
		Assert.NotNull(Obj("HomePage(Clone)"));
	}

	[Fact]
	public void EscapeWhileABookIsDownloadingReturnsToTheMenus()
	{
		Home();
		Do("click TrailEdition", "wait 0.04", "click Btn_OpenTrailEdition");
		Download book = null;
		// Polls frame by frame, up to 100 frames, until the first download object exists. The `??
		// new Download[1]` covers the frames before the array itself has been created.
		for (int i = 0; i < 100 && book == null; i++) { Player.Wait(Engine.DeltaTime); book = (Files() ?? new Download[1])[0]; }
		// Once connected, the book's blocks go to a host that takes the request and never answers, so
		// the download is under way when Escape comes.
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		// The Connected handler swaps the URL to the silent host, so the block requests go there.
		book.Connected += (d, f, t) => d.Url = "http://" + silent.LocalEndpoint + "/TiYan.zip";
		try
		{
			Until(() => silent.Pending());
			// The extra wait lets the request reach the silent host, so the download counts as
			// started with no bytes done.
			Thread.Sleep(200);
			Assert.True(book.isStarted && !book.finish && book.FinishedLength == 0);
			// Escape runs on a background thread joined with a 10-second limit. If Escape blocks,
			// the test fails with the printed output instead of hanging the whole run.
			var escape = new Thread(() => Do("key escape", "wait 0.1")) { IsBackground = true };
			escape.Start();
			Assert.True(escape.Join(10000), "Escape hung the player; it printed:\n" + Output);
		}
		finally { silent.Stop(); }
		Until(() => Obj("ARBookPage(Clone)") != null);
	}

	[Fact]
	public void DownloadRecordsFollowTheirVersionAndFinish()
	{
		Fresh();
		// Unpacks the bundled data so that the SQLite database exists, then points the kit at it.
		Speak.unCompress("Data.zip", "AIBUSHISHU/AiBuShiShu");
		Global.DataPath = DataRoot + "Database/data.db3";
		// The first query for an unknown file adds its row, unfinished, and returns false. The
		// row's dsname for "Cards.v2.zip" then reads "Cards".
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		Assert.Equal("Cards", SQLiteKit.stringQuery("downloadfiles", "dsname", "where fname='Cards.v2.zip'"));
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		SQLiteKit.finishDownLoad("Cards.v2.zip");
		// A record counts as present only when it is finished and its version matches the version
		// asked for.
		Assert.True(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		SQLiteKit.unFinish("Cards.v2.zip");
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		SQLiteKit.finishDownLoad("Cards.v2.zip");
		// Asking with version 4 returns false. It also moves the row to version 4 and clears
		// isfinished, as the next two checks confirm.
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 4, "卡片"));
		Assert.Equal(4, SQLiteKit.longQuery("downloadfiles", "version", "where fname='Cards.v2.zip'"));
		Assert.Equal(0, SQLiteKit.longQuery("downloadfiles", "isfinished", "where fname='Cards.v2.zip'"));
		// All of these calls share a single row. No duplicate row is added.
		Assert.Single(SQLiteKit.arrayQuery("downloadfiles", "fname", ""));
	}

	[Fact]
	public void ADownloadFinishesAndStartsAgainOnRestart()
	{
		Fresh();
		var apk = new Download(Player.Server.BaseUrl + "apk_download/welvelia9.9.9.apk") { DirectoryName = Data + "/dl/" };
		int finished = 0;
		apk.Finished += d => finished++;
		apk.Start();
		Until(() => finished == 1);
		// The saved file's size must equal the length the server announced.
		Assert.Equal(apk.ContentLength, new FileInfo(apk.Filename).Length);
		// restart runs the whole download again, so Finished fires a second time.
		apk.restart();
		Until(() => finished == 2);
	}

	[Fact]
	public void AConnectionDroppedMidBlockFailsTheDownloadAndLeavesTheBlockToDo()
	{
		Fresh();
		// A host that sends half of a block's 40000 bytes, then resets the connection when told.
		var host = new TcpListener(IPAddress.Loopback, 0);
		host.Start();
		var drop = new ManualResetEvent(false);
		new Thread(() =>
		{
			// Serves exactly two connections. A request without a Range header gets a 200 response
			// with all 40000 zero bytes. A request with a Range header gets a 206 response with
			// 20000 bytes, then waits for drop.
			for (int i = 0; i < 2; i++)
				using (TcpClient c = host.AcceptTcpClient())
				{
					NetworkStream s = c.GetStream();
					var head = new StringBuilder();
					while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)s.ReadByte());
					bool block = head.ToString().Contains("Range:");
					byte[] answer = Encoding.ASCII.GetBytes((block ? "HTTP/1.1 206 Partial Content" : "HTTP/1.1 200 OK") + "\r\nContent-Length: 40000\r\nConnection: close\r\n\r\n");
					s.Write(answer, 0, answer.Length);
					s.Write(new byte[40000], 0, block ? 20000 : 40000);
					// A linger time of zero makes the close reset the connection instead of ending
					// it cleanly. Waiting on drop keeps the half-sent block open until the test
					// has checked its progress.
					if (block) { drop.WaitOne(20000); c.LingerState = new LingerOption(true, 0); }
				}
		}) { IsBackground = true }.Start();
		var cards = new Download("http://" + host.LocalEndpoint + "/cards.zip") { DirectoryName = Data + "/dl/" };
		System.Exception failed = null;
		bool finished = false;
		cards.Exception += (d, e) => failed = e;
		cards.Finished += d => finished = true;
		try
		{
			cards.Start();
			Until(() => cards.FinishedLength == 20000);
			// The ".cfg" file beside the download lists the one block to do, from byte 0 to byte
			// 39999.
			Assert.Equal("0,39999,0", File.ReadAllText(cards.Filename + ".cfg").Trim());
			drop.Set();
			Until(() => failed != null);
			// The short sleep gives a late Finished the chance to fire before the check that it
			// did not.
			Thread.Sleep(200);
			// The failed download never produces its final file.
			Assert.False(finished || File.Exists(cards.Filename));
		}
		finally { drop.Set(); host.Stop(); }
	}

	/// <summary>A host of this machine that answers each path with what answer gives for it.</summary>
	static HttpListener Host(System.Func<string, string> answer, out string url)
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		var host = new HttpListener();
		host.Prefixes.Add(url);
		host.Start();
		new Thread(() =>
		{
			for (HttpListenerContext c; (c = host.GetContext()) != null; )
				ThreadPool.QueueUserWorkItem(_ =>
				{
					byte[] body = Encoding.UTF8.GetBytes(answer(c.Request.Url.AbsolutePath));
					c.Response.ContentLength64 = body.Length;
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				});
		}) { IsBackground = true }.Start();
		return host;
	}

	/// <summary>
	/// Points Global.URL at the given file list for a single book load, then restores it even if
	/// loading throws.
	/// </summary>
	static void LoadBookFrom(string list)
	{
		string old = Global.URL;
		Global.URL = list;
		try { InitializeResource.LoadingArBook("6", "TiYan"); Do("wait 0.1"); }
		finally { Global.URL = old; }
	}

	[Fact]
	public void AnEmptyFileListStillOpensTheARScene()
	{
		Home();
		string url;
		// Every path gets an empty body, so the file list holds no files.
		HttpListener host = Host(path => "", out url);
		try { LoadBookFrom(url + "ltf.jsp"); }
		finally { host.Close(); }
		Until(() => Engine.CurrentScene == "ARTarget");
	}

	[Fact]
	public void ABookOfTwoFilesOpensOnceBothAreDoneAndABadArchiveIsReported()
	{
		Home();
		var second = new ManualResetEvent(false);
		// Template for one file-list entry. Doubled braces keep the JSON braces literal in
		// string.Format.
		string url = null, entry = "{{\"versions\":\"1\",\"filetype\":\"1\",\"abbrbook_name\":\"{0}\",\"fileurl\":\"{1}\",\"ar_name\":\"试用版\",\"num\":\"0\"}}";
		// Requests for /Cards.zip are held until second is set, then answered with text that is
		// not an archive. Any other path gets a two-entry list: TiYan from the player's server and
		// Cards from this host. The `&&` means only the Cards request waits. The lambda reads url
		// after Host has assigned it.
		HttpListener host = Host(path => path == "/Cards.zip" && second.WaitOne(30000) ? "not an archive" :
			"[" + string.Format(entry, "TiYan", Player.Server.BaseUrl + "books/TiYan.zip") + "," + string.Format(entry, "Cards", url + "Cards.zip") + "]", out url);
		try
		{
			LoadBookFrom(url + "ltf.jsp");
			Until(() => File.Exists(DataRoot + "Datasets/TiYan/TiYanset.xml"));
			// TiYan is already unpacked, but Cards is still held, so after three more seconds the
			// loading scene is still showing.
			Do("wait 3");
			Assert.Equal("LoadingScene", Engine.CurrentScene);
			second.Set();
			Until(() => Engine.CurrentScene == "ARTarget");
			// The bad Cards archive is reported in a toast, and the AR scene opens anyway.
			Assert.Contains("[toast] 解压缩资源文件时发生错误，请稍后重新下载", Output);
		}
		finally { second.Set(); host.Close(); }
	}
}

using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>Job 15 (loading a book) and the first data and download records it rests on.</summary>
public class LoadingTests
{
	static string DataRoot { get { return AndroidSide.StoragePath + "/AIBUSHISHU/AiBuShiShu/Data/"; } }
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
		Assert.Equal(new[] { 400, 440 }, pictures.Select(p => p.GetComponent<UITexture>().mainTexture.height));
		Until(() => Engine.CurrentScene == "ARTarget", 30);
		Assert.True(File.Exists(DataRoot + "Datasets/SaoQian/box/box3.unity3d"));
		Assert.False(File.Exists(DataRoot + "Downloads/SaoQian.zip"));
		Assert.Equal("1 1 1 SaoQian 扫钱", string.Join(" ", new[] { "version", "isfinished", "isdeleted", "dsname", "ar_name" }
			.Select(c => SQLiteKit.stringQuery("downloadfiles", c, "where fname='SaoQian.zip'"))));

		Do("key escape", "wait 0.1", "click SaoQian", "wait 0.1");
		Assert.Null(Files().Single());
		Until(() => Engine.CurrentScene == "ARTarget");
	}

	[Fact]
	public void OfflineTheARSceneLoadsAtOnceAndEscapeCancelsLoading()
	{
		Home();
		Player.Server.Stop();
		try
		{
			Do("click TrailEdition", "wait 0.04", "click Btn_OpenTrailEdition", "wait 0.1");
			Assert.Contains("[toast] 无法连接到服务器，将无法自动更新，请检查您的网络设置", Output);
			Until(() => Engine.CurrentScene == "ARTarget");
		}
		finally { Player.Server.Start(); }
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
		for (int i = 0; i < 100 && book == null; i++) { Player.Wait(Engine.DeltaTime); book = (Files() ?? new Download[1])[0]; }
		// Once connected, the book's blocks go to a host that takes the request and never answers, so
		// the download is under way when Escape comes.
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		book.Connected += (d, f, t) => d.Url = "http://" + silent.LocalEndpoint + "/TiYan.zip";
		try
		{
			Until(() => silent.Pending());
			Thread.Sleep(200);
			Assert.True(book.isStarted && !book.finish && book.FinishedLength == 0);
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
		Speak.unPress("Data.zip", "AIBUSHISHU/AiBuShiShu");
		Global.DataPath = DataRoot + "Database/data.db3";
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		Assert.Equal("Cards", SQLiteKit.stringQuery("downloadfiles", "dsname", "where fname='Cards.v2.zip'"));
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		SQLiteKit.finishDownLoad("Cards.v2.zip");
		Assert.True(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		SQLiteKit.unFinish("Cards.v2.zip");
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 3, "卡片"));
		SQLiteKit.finishDownLoad("Cards.v2.zip");
		Assert.False(SQLiteKit.downloadExists("Cards.v2.zip", 4, "卡片"));
		Assert.Equal(4, SQLiteKit.longQuery("downloadfiles", "version", "where fname='Cards.v2.zip'"));
		Assert.Equal(0, SQLiteKit.longQuery("downloadfiles", "isfinished", "where fname='Cards.v2.zip'"));
		Assert.Single(SQLiteKit.arrayQuery("downloadfiles", "fname", ""));
	}
}

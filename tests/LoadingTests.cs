using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>Job 15 (loading a book) and the first data and download records it rests on.</summary>
public class LoadingTests
{
	static string DataRoot { get { return AndroidSide.StoragePath + "/AIBUSHISHU/AiBuShiShu/Data/"; } }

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
		var files = (Download[])typeof(UpdateThread).GetField("dfiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<UpdateThread>("Loading"));
		Assert.Null(files.Single());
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

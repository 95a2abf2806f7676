/*
 * Drives the menu screens through the player's text commands and checks three things: the output
 * log, the objects on screen and the state kept by the test server. The flows covered are the
 * first-run guide, login, platform sign-in, registration, profile completion, the home sections,
 * settings, updates, companion app downloads, the trial page and the AR book product page. Most
 * tests start from Fresh() or Home(). Those that stop the server start it again in a finally
 * block, so later tests find it running.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>Jobs 1 to 14: the menu screens, driven through the player's commands.</summary>
public class MenuTests
{
	[Fact]
	public void StartShowsTheGuideFirstAndLoginAfterIt()
	{
		Fresh();
		Assert.NotNull(Obj("Guide(Clone)"));
		Do("press Third_Guide");
		Assert.NotNull(Obj("Login(Clone)"));
		// Closing the guide stores guide_close. After a restart that key skips the guide and goes
		// straight to login.
		Assert.True(PlayerPrefs.HasKey("guide_close"));
		Player.Quit();
		Restart();
		Assert.Null(Obj("Guide(Clone)"));
		Assert.NotNull(Obj("Login(Clone)"));
	}

	[Fact]
	public void LoginChecksItsInputRemembersTheAccountAndLogsInByItself()
	{
		Fresh();
		string name = Account();
		// Empty name, a password under 6 characters, a wrong password and then the right one are
		// tried in that order. Each case shows its own toast.
		Do("press Third_Guide", "click Bn_JaltaVia_Login");
		Assert.Contains("[toast] 用户名不能为空", Output);
		Do("type Input_UserName " + name, "type Input_Password short", "click Bn_JaltaVia_Login");
		Assert.Contains("[toast] 密码长度不能小于6", Output);
		Do("type Input_Password wrong12", "click Bn_JaltaVia_Login");
		Assert.Contains("[toast] 登录失败", Output);
		Do("type Input_Password secret1", "click Bn_JaltaVia_Login");
		Until(() => Obj("HomePage(Clone)") != null);
		Assert.Equal(name, PlayerPrefs.GetString("user_name"));
		Assert.Equal("Kid", UserInformation.GetInstance().nick_name);
		Player.Quit();
		// Clearing the cached user before restarting means the profile read below can only come
		// from the automatic login.
		UserInformation.Reset();
		Restart();
		Until(() => Obj("HomePage(Clone)") != null);
		Assert.Equal("2019", UserInformation.GetInstance().birth_year);
	}

	[Fact]
	public void ANewAccountGoesToProfileCompletion()
	{
		Fresh();
		string name = Account(complete: false);
		LogIn(name, "PerfectInfo(Clone)");
	}

	[Fact]
	public void PlatformSignInReachesTheServersPlatformLogin()
	{
		Fresh();
		Do("press Third_Guide", "click Bn_QQ_Login");
		Assert.Contains("[signin] QQ_Login opened", Output);
		// The signin command stands in for the platform's callback with an ID, a nickname and an
		// image URL.
		Do("signin QQ 778899 Bao http://img.example/a.png");
		Until(() => Obj("PerfectInfo(Clone)") != null);
		// The server names a platform user by its prefix plus the ID.
		AppServer.User u = Player.Server.state.users.Single(x => x.user_name == "qq:778899");
		Assert.Equal(u.user_id, UserInformation.GetInstance().user_id);
		// Login type 1 is stored for this first platform sign-in.
		Assert.Equal(1, PlayerPrefs.GetInt("login_type"));
		Do("click Btn_Return", "click Bn_WeiBo_Login", "signin SinaWeibo 5566 Wei img");
		Until(() => Obj("PerfectInfo(Clone)") != null);
		Assert.Contains(Player.Server.state.users, x => x.user_name == "weibo:5566");
	}

	[Fact]
	public void RegisterFlagsATakenNameRefusesMismatchAndReturnsToLoginWithTheName()
	{
		Fresh();
		string taken = Account();
		// A name already taken is flagged as soon as the field loses focus.
		Do("press Third_Guide", "click Bn_Register", "type Input_UserName " + taken, "deselect Input_UserName");
		Assert.Contains("[toast] 该账号已被注册", Output);
		string name = "new" + taken;
		Do("type Input_UserName " + name, "deselect Input_UserName");
		Assert.True(Obj("UserName_Qualitied").activeSelf);
		Do("type Input_Password secret1", "type Input_PasswordConfirm secret2", "click Bn_RegisterCommit");
		Assert.Contains("[toast] 两次输入的密码不一致", Output);
		Do("type Input_PasswordConfirm secret1", "click Bn_RegisterCommit", "wait 0.1");
		Assert.Contains("[toast] 注册成功", Output);
		// After registering, the login screen comes back with the new name already filled in.
		Assert.Equal(name, Get<UIInput>("Input_UserName").value);
		Assert.Contains(Player.Server.state.users, u => u.user_name == name && u.user_password == "secret1");
	}

	[Fact]
	public void ProfileCompletionChecksSavesUploadsTheAvatarAndReturnLogsOut()
	{
		Fresh();
		string name = Account(complete: false);
		LogIn(name, "PerfectInfo(Clone)");
		// Saving checks the nickname first and the birthday second, with one toast for each.
		Do("click Btn_Save");
		Assert.Contains("[toast] 宝宝昵称忘写了！", Output);
		Do("type Input_NickName Mimi", "click Btn_Save");
		Assert.Contains("[toast] 输入宝宝的生日吧！", Output);
		string picture = Path.Combine(Data, "me.png");
		// A 32×16 PNG is written, so the uploaded avatar can be recognised by its width.
		File.WriteAllBytes(picture, new Texture2D(32, 16, TextureFormat.RGB24, false).EncodeToPNG());
		Do("avatar " + picture, "wait 0.1");
		AppServer.User u = Player.Server.state.users.Single(x => x.user_name == name);
		// The upload is stored on the server and the user's head image path points under
		// /uploads/.
		Assert.Contains("/uploads/", u.user_head_img);
		Assert.Equal(32, Get<UITexture>("Avatar_Img").mainTexture.width);
		Do("birthday 2018 7 9", "click Btn_Female", "click Btn_Save");
		Until(() => Obj("HomePage(Clone)") != null);
		Assert.Equal(new[] { "Mimi", "female", "2018", "7", "9" }, new[] { u.user_nickname, u.user_gender, u.user_year, u.user_month, u.user_day });
	}

	[Fact]
	public void ReturnFromProfileCompletionLogsOut()
	{
		Fresh();
		string name = Account(complete: false);
		LogIn(name, "PerfectInfo(Clone)");
		Do("click Btn_Return");
		Assert.NotNull(Obj("Login(Clone)"));
		// Returning from profile completion logs out: the login type is removed and the user ID is
		// emptied.
		Assert.False(PlayerPrefs.HasKey("login_type"));
		Assert.Equal("", UserInformation.GetInstance().user_id);
	}

	[Fact]
	public void HomeOpensEachSectionCountsClicksAndAsksBeforeExit()
	{
		string name = Home();
		// Each entry lists a home button, the page it opens and the button that returns from that
		// page.
		foreach (var page in new[] { new[] { "TrailEdition", "TrialPage(Clone)", "Btn_Return" }, new[] { "Setting", "Setting(Clone)", "Back" },
			new[] { "Me", "Me(Clone)", "Btn_Return" }, new[] { "ColoringBook", "ColoringBook(Clone)", "Btn_Return" },
			new[] { "Dinosaur", "Dinosaur(Clone)", "Btn_Return" }, new[] { "Animal", "Animal(Clone)", "Btn_Return" } })
		{
			Do("click " + page[0], "wait 0.04");
			Assert.NotNull(Obj(page[1]));
			Do("click " + page[2], "wait 0.04");
			Assert.NotNull(Obj("HomePage(Clone)"));
		}
		// PicBook, SoundBook and Find open web addresses. Vehicle only shows a notice. Escape on
		// the home page opens the exit dialog.
		Do("click PicBook", "click SoundBook", "click Find", "click Vehicle", "key escape");
		Assert.Contains("[web] url False " + ServerUrl.base_url + "book/huiben.jsp", Output);
		Assert.Contains("[web] url False " + ServerUrl.base_url + "book/yshb.jsp", Output);
		Assert.Contains("[web] url False " + ServerUrl.base_url + "find/book_find.jsp", Output);
		Assert.Contains("即将推出", Output);
		Assert.Contains("[exit] dialog", Output);
		string id = UserInformation.GetInstance().user_id;
		// The server must have recorded exactly these classify IDs for this user, in this order.
		Assert.Equal(new[] { "9", "9", "10", "11", "3", "5" }, Player.Server.state.clicks.Where(c => c.user_id == id).Select(c => c.classify_id).ToArray());
	}

	[Fact]
	public void UpdateDialogDownloadsWithProgressAndAsksToInstall()
	{
		Home();
		// The update dialog appears on the home page with the release notes.
		Assert.Equal("新增AR图书\n修复已知问题", Label("VerInfo"));
		Do("click After", "wait 0.04");
		// After the dialog is dismissed, it stays closed.
		Assert.Null(Obj("UpdateDialog(Clone)"));

		// Clearing Checked_Version lets the version check run again when the user comes back from
		// Settings.
		GlobalBuffer.Checked_Version = false;
		Do("click Setting", "click Back", "wait 0.04", "click Now");
		Assert.True(Obj("DownloadDialog").activeSelf);
		// Choosing Now shows the download dialog and hides the choice panel.
		Assert.False(Obj("Panel").activeSelf);
		Until(() => Output.Contains("[install] "));
		string apk = AndroidSide.StoragePath + "/RALNEVIK/welvelia2.3.0.apk";
		Assert.Contains("[install] " + apk, Output);
		// The downloaded package must be larger than 256 KiB.
		Assert.True(new FileInfo(apk).Length > 256 * 1024);
		Assert.Null(Obj("UpdateDialog(Clone)"));
	}

	[Fact]
	public void SettingsButtonsDoWhatTheySay()
	{
		Home();
		// With version code 7, the update check ends in the up-to-date toast asserted below.
		GlobalBuffer.Version_Code = 7;
		string cache = Path.Combine(Application.persistentDataPath, "ImageCache");
		Directory.CreateDirectory(cache);
		File.WriteAllText(Path.Combine(cache, "123"), "picture");
		Do("click After", "click Setting", "click About_Us", "click Clear_Cache", "click Legal_Notice", "click Check_Update", "wait 0.1");
		Assert.Contains("[about] opened", Output);
		// Clear_Cache deletes the files in the image cache folder.
		Assert.Empty(Directory.GetFiles(cache));
		Assert.Contains("[downloads] opened", Output);
		Assert.Contains("[web] url True file:///android_asset/legal_notice.html", Output);
		Assert.Contains("[toast] 亲,您的应用是最新的哦~", Output);
		Do("key escape");
		Assert.NotNull(Obj("HomePage(Clone)"));
	}

	[Fact]
	public void MeShowsTheAvatarAndOpensItsPages()
	{
		Home();
		string picture = Path.Combine(Data, "face.png");
		File.WriteAllBytes(picture, new Texture2D(24, 24, TextureFormat.RGB24, false).EncodeToPNG());
		// The avatar is changed from the Me page's change-info screen using a 24-pixel picture.
		Do("click Me", "wait 0.04", "click Btn_Avatar_Img", "avatar " + picture, "wait 0.1", "click Btn_Return", "wait 0.04");
		Assert.Contains("[toast] 头像替换成功", Output);
		Assert.Equal(24, Get<UITexture>("Btn_Avatar_Img").mainTexture.width);
		Do("click Btn_Message", "click Btn_Favorite", "click Btn_Activity", "click Btn_Return");
		// The message page is opened with the user ID.
		Assert.Contains("zmqn/book_find.jsp " + UserInformation.GetInstance().user_id + " xiaoxi", Output);
		Assert.Contains("book/collect_huiben.jsp", Output);
		Assert.Contains("zmqn/wdhd.jsp", Output);
		Do("click Me", "wait 0.04", "click Btn_Avatar_Img", "wait 0.04");
		// Reopening the change-info screen shows the new avatar.
		Assert.Equal(24, Get<UITexture>("Avatar_Img").mainTexture.width);
	}

	[Fact]
	public void ChangeInfoShowsAndSavesTheProfileAndLogsOut()
	{
		string name = Home();
		Do("click Me", "wait 0.04", "click Btn_Avatar_Img", "wait 0.04");
		Assert.Equal("Kid", Get<UIInput>("Input_NickName").value);
		// The change-info screen is filled from the stored profile.
		Assert.Equal("2019-5-3", Label("Label_Birthday"));
		Assert.True(Get<UIToggle>("Btn_Male").value);
		Do("type Input_NickName Bobo", "birthday 2017 1 2", "click Btn_Female", "click Btn_Save", "wait 0.04");
		Assert.NotNull(Obj("Me(Clone)"));
		AppServer.User u = Player.Server.state.users.Single(x => x.user_name == name);
		Assert.Equal(new[] { "Bobo", "female", "2017", "1", "2" }, new[] { u.user_nickname, u.user_gender, u.user_year, u.user_month, u.user_day });
		Do("click Btn_Avatar_Img", "wait 0.04", "click Btn_Logout");
		Assert.NotNull(Obj("Login(Clone)"));
		// Logging out removes the saved user name.
		Assert.False(PlayerPrefs.HasKey("user_name"));
	}

	[Fact]
	public void CompanionAppOpensWhenInstalledElseDownloadsAndInstallsOnce()
	{
		Home();
		Do("click Dinosaur", "wait 0.04", "click Btn_BuyBooks");
		Assert.Contains("[shop] http://item.taobao.com", Output);
		// The companion app is not installed, so the button starts a download with its progress
		// bar and then asks to install.
		Do("click Btn_OpenOrDownload");
		Assert.True(Obj("Update_Progress_Bar").activeInHierarchy);
		Until(() => Output.Contains("[install] "));
		string apk = AndroidSide.StoragePath + "/WELVELIA/Download/3DDinosaur/3ddinosaur1.1.0.apk";
		Assert.Contains("[install] " + apk, Output);
		Assert.True(File.Exists(apk));
		Do("click Btn_Return", "wait 0.04", "click Dinosaur", "wait 0.04", "click Btn_OpenOrDownload");
		// A second press installs from the file already downloaded. It does not download again or
		// show the bar, so the install line appears twice.
		Assert.Equal(2, Output.Split('\n').Count(l => l == "[install] " + apk));
		Assert.False(Obj("Update_Progress_Bar").activeSelf);
		// Once the package is reported as installed, the button launches the app instead.
		Do("installed com.ralnevik.ndinosaur", "click Btn_OpenOrDownload");
		Assert.Contains("[launch] com.ralnevik.ndinosaur com.ralnevik.ndinosaur.ui.FromARActivity", Output);
	}

	[Fact]
	public void ACompanionDownloadThatFailedStartsAgainAfterItsBarIsClosed()
	{
		Home();
		Do("click Animal", "wait 0.04", "click Btn_OpenOrDownload");
		// Stopping the server partway through the download makes it fail with a toast.
		Player.Server.Stop();
		try { Until(() => Output.Contains("[toast] 下载失败了....")); }
		finally { Player.Server.Start(); }
		// Closing the bar and pressing the button again starts the download over, and this time it
		// reaches install.
		Do("click Close", "click Btn_OpenOrDownload");
		Until(() => Output.Contains("[install] " + AndroidSide.StoragePath + "/WELVELIA/Download/3DAnimal/3danimal1.0.5.apk"));
	}

	[Fact]
	public void TrialPageShowsImagesAndOpensTheTrialBook()
	{
		Home();
		Do("click TrailEdition", "wait 0.04", "click Btn_ShowImages", "click Btn_OpenTrailEdition", "wait 0.04");
		Assert.Contains("AR/3Dimage.jsp", Output);
		Assert.Equal("LoadingScene", Engine.CurrentScene);
		Assert.Equal("TiYan", UpdateThread.LoadingDataBaseName);
	}

	/// <summary>Logged in and back from a book, on the AR book page.</summary>
	static void ARBookPage()
	{
		Home();
		GlobalBuffer.ArReturn = true;
		Restart();
		Until(() => Obj("ARBookPage(Clone)") != null);
	}

	[Fact]
	public void ProductPageShowsDetailsFillsPickersAndOrdersToThePayPage()
	{
		ARBookPage();
		// wenhao is not on sale yet and only shows a toast. graffiti_two opens its detail page.
		Do("click wenhao", "click graffiti_two", "wait 0.1");
		Assert.Contains("[toast] 尚未推出，敬请期待~", Output);
		Assert.Equal("19.80", Label("Label_Price"));
		Assert.Equal(300, Get<UITexture>("Tex_Introduction1").mainTexture.height);
		// Picking a province fills in its first city and the first county of that city.
		Do("click Btn_Province", "wait 0.04", "click 01", "wait 0.04");
		Assert.Equal(new[] { "江苏省", "南京市", "玄武区" }, new[] { Label("Label_Province"), Label("Label_City"), Label("Label_Country") });
		// Picking a city refills only the county.
		Do("click Btn_City", "wait 0.04", "click 01", "wait 0.04");
		Assert.Equal(new[] { "无锡市", "锡山区" }, new[] { Label("Label_City"), Label("Label_Country") });
		Do("type Input_Name Wang", "type Input_Address_Road Road 1", "click Btn_ConfirmOrder");
		Assert.Contains("[toast] 请确认您的电话号码！", Output);
		// The phone number is required. With it filled in, the order reaches the server with the
		// product type.
		Do("type Input_PhoneNum 13800000000", "click Btn_ConfirmOrder", "wait 0.04");
		Assert.Contains(Player.Server.state.orders, o => o.ar_type == "graffiti_two" && o.user_info.Contains("13800000000"));
		Assert.Equal("江苏省无锡市锡山区Road 1", Label("Label_Address"));
		Do("click Btn_Pay");
		// The pay line lists, in order, the user ID, address, phone, product, price, name and the
		// unpaid state.
		Assert.Contains("[pay] " + UserInformation.GetInstance().user_id + " 江苏省无锡市锡山区Road 1 13800000000 graffiti_two 19.80 Wang unpaid", Output);
		Do("click Btn_Return", "wait 0.1", "click Btn_Open", "wait 0.04");
		// Back on the book page, Open loads the XiaoBanDown book.
		Assert.Equal("XiaoBanDown", UpdateThread.LoadingDataBaseName);
	}

	[Fact]
	public void ACityListThatFailedToComeIsFetchedAgain()
	{
		ARBookPage();
		Do("click graffiti_two", "wait 0.1", "click Btn_Province", "wait 0.04", "click 00", "wait 0.04");
		Assert.Equal("北京市", Label("Label_City"));
		Player.Server.Stop();
		// With the server down, the city list for the newly picked province cannot be fetched.
		try { Do("click Btn_Province", "wait 0.04", "click 01", "wait 0.04", "click Btn_City", "wait 0.04"); }
		finally { Player.Server.Start(); }
		Do("click Btn_City", "wait 0.04");
		// Opening the city picker again, with the server running, fetches the list. Its first
		// entry is that province's first city.
		Assert.Equal("南京市", Obj("00").GetComponentInChildren<UILabel>().text);
	}
}

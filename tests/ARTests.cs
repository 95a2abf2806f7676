/*
 * Each test opens one book on one card, steps it through scripted input and waits, and then checks
 * the scene's objects, animation clips, transforms and the "[audio] play" lines in Output. Timing
 * matters throughout: waits are set to the durations the assertions imply, and numeric checks use
 * xUnit decimal precision or ranges instead of exact values.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>Jobs 16 to 23: the AR scene on the books the server replacement serves.</summary>
public class ARTests
{
	/// <summary>
	/// Reads ARStage.MainActor again on every use, so it fails with a NullReferenceException while
	/// MainActor is null; the tests only read it while a card is found or the model is locked.
	/// </summary>
	static Transform Model { get { return ARStage.MainActor.MainModel.transform; } }
	/// <summary>
	/// GetComponent gives null for an object without an Animation, so this throws instead of
	/// returning false.
	/// </summary>
	static bool Playing(string obj, string clip) { return Obj(obj).GetComponent<Animation>().IsPlaying(clip); }

	[Fact]
	public void EnteringABookReadsItsCardsAndEscapeReturnsHome()
	{
		Book("6", "TiYan", "tiger");
		Assert.Equal(INTERACT.AND, ARStage.Actors["tiger"].interact);
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.Mode);
		GameObject card = Obj("tiger");
		Assert.NotNull(card.GetComponent<MyTrackableEventHandler>());
		Assert.Equal("tiger", card.GetComponent<SAI>().ActorName);
		// Escape from the TiYan book goes back to the home page; the next test checks that another
		// book goes back to the AR book page instead.
		Do("key escape", "wait 0.1");
		Assert.Empty(ARStage.Actors);
		Assert.Equal("UIScene", Engine.CurrentScene);
		Assert.NotNull(Obj("HomePage(Clone)"));
		Assert.False(GlobalBuffer.TiYanReturn);
	}

	[Fact]
	public void LeavingAnotherBookReturnsToTheARBookPage()
	{
		Book("2", "XiaoBanDown", "farm");
		Do("key escape", "wait 0.1");
		Assert.NotNull(Obj("ARBookPage(Clone)"));
		Assert.False(GlobalBuffer.ArReturn);
	}

	[Fact]
	public void AFoundCardLoadsItsModelAndALostOneUnloadsIt()
	{
		Book("6", "TiYan", "tiger");
		Assert.False(Obj("MenuRoot").activeSelf);
		Found("tiger");
		// The sounds are set after the card is found, so the test polls until the Chinese clip and
		// every finger event's sound are set before it checks the menu.
		Until(() => ARStage.MainActor.function.Chinese != null && ARStage.MainActor.fingerEvents.All(f => f.sound != null));
		Assert.Equal(Obj("tiger").transform, Model.parent);
		Assert.True(Obj("MenuRoot").activeSelf && Obj("Walk").activeSelf && Obj("Fire").activeSelf);
		Assert.False(Obj("Fly").activeSelf);
		Assert.True(Obj("tr_head").GetComponent<Collider>().enabled);
		SAI loader = Get<SAI>("tiger");
		// Turning the loader off and on while the card is tracked must not stop the lost event
		// below from unloading the model.
		loader.enabled = false;
		loader.enabled = true;
		Do("card tiger lost", "wait 0.04");
		Assert.Null(ARStage.MainActor);
		Assert.Null(Obj("tiger(Clone)"));
		Assert.False(Obj("MenuRoot").activeSelf || Obj("Walk").activeSelf);
	}

	[Fact]
	public void AModelThatFailsToLoadLeavesTheStageTillItsCardIsFoundAgain()
	{
		Book("6", "TiYan", "tiger");
		string model = Global.DataSetsPath + "TiYan/tiger/tiger.unity3d";
		// Moving the bundle away makes the load fail; once it is back, losing and finding the card
		// must load the model normally.
		File.Move(model, model + ".away");
		Do("card tiger found", "wait 0.1");
		Assert.Null(ARStage.MainActor);
		File.Move(model + ".away", model);
		Do("card tiger lost");
		Found("tiger");
	}

	[Fact]
	public void AnAnimalWalksToATapAndActsOnItsParts()
	{
		Book("6", "TiYan", "tiger");
		Found("tiger");
		Do("tap Ground", "wait 1");
		Assert.True(ARStage.hasTarget && Playing("tiger(Clone)", "WALK"));
		Do("wait 3");
		// One second of walking plus three of waiting, four in all, must end the walk at (100, 0,
		// 50), with the tiger on STANDBY and the target cleared.
		Assert.Equal(new Vector3(100, 0, 50), Model.position);
		Assert.True(Playing("tiger(Clone)", "STANDBY") && !ARStage.hasTarget);
		// Each entry gives the collider to tap, the clip it must start and the sound that must be
		// the last audio line, for example tr_head with JUMP and head.
		foreach (var part in new[] { new[] { "tr_head", "JUMP", "head" }, new[] { "tr_body", "SEAT", "body" }, new[] { "tr_butt", "LIE", "butt" }, new[] { "tr_tail", "ROLL", "tail" } })
		{
			Do("tap " + part[0]);
			Assert.True(Playing("tiger(Clone)", part[1]), part[0]);
			Assert.EndsWith("[audio] play " + part[2] + "\n", Output);
		}
		Do("pinch 100");
		// A pinch of 100 sets the scale to 1.7, and pinching 1000 and then 0 leaves it at 4.5,
		// both checked to three decimal places.
		Assert.Equal(1.7f, Model.localScale.x, 3);
		Do("pinch 1000", "pinch 0");
		Assert.Equal(4.5f, Model.localScale.x, 3);
		float yaw = Model.localEulerAngles.y;
		Do("drag 50");
		// A drag of 50 turns the yaw by minus 5 degrees, one degree for every ten units, checked
		// to one decimal place.
		Assert.Equal(yaw - 5f, Model.localEulerAngles.y, 1);
		Do("press Chinese", "release Chinese");
		Assert.Contains("[audio] play tiger_ch\n", Output);
		Do("press English", "release English");
		Assert.Contains("[audio] play tiger_en\n", Output);
	}

	[Fact]
	public void ActionButtonsActWhileHeld()
	{
		Book("6", "TiYan", "tiger");
		Found("tiger");
		Do("press Walk", "wait 0.1");
		Assert.True(Playing("tiger(Clone)", "WALK"));
		Do("release Walk", "press Howl");
		Assert.True(Playing("tiger(Clone)", "SOUND"));
		Assert.Contains("[audio] play Howl", Output);
		Do("press Up", "wait 1", "release Up");
		float y = Model.position.y;
		// One second of Up lifts the model by about 20 units, and the range 19 to 21.5 allows for
		// frame timing; half a second of Down must then drop it by 9 to 10.5, the same rate.
		Assert.InRange(y, 19f, 21.5f);
		Do("press Down", "wait 0.5", "release Down");
		Assert.InRange(Model.position.y, y - 10.5f, y - 9f);
		Do("press Left", "wait 1", "release Left");
		// One second of Left turns the yaw from 0 to 342, which is minus 18 degrees; one second of
		// Right must bring it back to a multiple of 360.
		Assert.Equal(342f, Model.localEulerAngles.y, 0);
		Do("press Right", "wait 1", "release Right");
		Assert.Equal(0f, Model.localEulerAngles.y % 360, 0);
		// Each pair gives a button and the clip its press must start, so Car must start A1; the
		// 2.1 second wait after each release separates the presses.
		foreach (var b in new[] { new[] { "Flight", "Flight" }, new[] { "Ship", "Ship" }, new[] { "Car", "A1" } })
		{
			Do("press " + b[0]);
			Assert.True(Playing("tiger(Clone)", b[1]), b[0]);
			Do("release " + b[0], "wait 2.1");
		}
		Do("press Fire");
		Assert.True(Obj("fireParticle").activeSelf && Playing("tiger(Clone)", "Fire"));
		Do("release Fire", "wait 1.1");
		Assert.False(Obj("fireParticle").activeSelf);
	}

	[Fact]
	public void AStepStoryRunsInOrderAndTheResetButtonRestartsIt()
	{
		Book("1", "XiaoBanUp", "bottle");
		Found("bottle");
		Until(() => ARStage.MainActor.function.Chinese != null && ARStage.MainActor.function.English != null);
		Do("wait 1.6");
		Assert.True(Obj("A1").activeSelf);
		Do("tap A2", "wait 0.1");
		Assert.Equal(0, ARStage.state);
		Do("tap A1");
		Assert.True(Obj("texiao").activeSelf);
		foreach (string step in new[] { "A2", "A3", "A4", "A5" })
		{
			// Tapping A2 before A1 left the state at 0, so steps advance only in order; each later
			// step appears 1.6 seconds after the one before and must be hidden 1.1 seconds after
			// its tap.
			Do("wait 1.6");
			Assert.True(Obj(step).activeSelf, step + " shows");
			Do("tap " + step, "wait 1.1");
			Assert.False(Obj(step).activeSelf, step + " hides after its tap");
		}
		Do("wait 1.5");
		Assert.Equal(5, ARStage.state);
		Assert.True(Obj("Reset").activeSelf);
		Assert.Contains("[audio] play end", Output);
		Do("press Reset");
		Assert.Equal(0, ARStage.state);
		Assert.False(Obj("Reset").activeSelf);
		Assert.True(Obj("A1").activeSelf);
		Assert.EndsWith("[audio] play 1step\n", Output);
	}

	[Fact]
	public void SceneStepsPlayOnTheirObjectAndReverseLater()
	{
		Book("2", "XiaoBanDown", "farm");
		Found("farm");
		Until(() => ARStage.MainActor.stepFingerEvents.All(s => s.stepSound != null));
		Assert.Contains("[audio] play song", Output);
		Do("tap one");
		Assert.True(Playing("windmill", "A1"));
		Assert.EndsWith("[audio] play one\n", Output);
		Do("wait 5.1");
		Assert.True(Playing("windmill", "A1R"));
		Do("tap four");
		Assert.True(Playing("cow", "A4"));
		Assert.EndsWith("[audio] play four\n", Output);
	}

	[Fact]
	public void ARandomBoxLoadsAVariantAndPlaysOnceAtATime()
	{
		Book("7", "SaoQian", "money");
		Found("money");
		Until(() => ARStage.MainActor.function.MachineSound != null);
		string variant = Model.name.Replace("(Clone)", "");
		Assert.Matches("^box[1-5]$", variant);
		Assert.Equal(variant, ARStage.MainActor.function.MachineSound.name);
		Assert.Contains("[audio] play say", Output);
		Do("tap box", "wait 1");
		Assert.True(Model.GetComponent<Animation>().IsPlaying("Action"));
		Do("tap box");
		// The second tap comes one second into Action, and a time of 1 to 1.1 shows that the clip
		// kept running instead of starting again from 0.
		Assert.InRange(Model.GetComponent<Animation>()["Action"].time, 1f, 1.1f);
	}

	[Fact]
	public void TheFirstRocketCountsDownLaunchesAndComesBack()
	{
		Book("3", "ZhongBanUp", "b1");
		Found("b1");
		Assert.False(Obj("Lock").activeSelf);
		Do("wait 0.1", "click Launch", "click Ready");
		Assert.True(Playing("fashetai", "t1"));
		Assert.Contains("[audio] play dajiqi", Output);
		// The 8.2 second wait comes after Ready; within 2.5 seconds of Launch the rocket is above
		// 50 units with smoke on, and 2.5 seconds later it is back within 0.1 of 0 with smoke off.
		Do("wait 8.2", "click Launch", "wait 2.5");
		Assert.True(Obj("huojian").transform.localPosition.y > 50);
		Assert.True(Obj("SmokeParticle").GetComponent<ParticleEmitter>().emit);
		Do("wait 2.5");
		Assert.InRange(Obj("huojian").transform.localPosition.y, -0.1f, 0.1f);
		Assert.False(Obj("SmokeParticle").GetComponent<ParticleEmitter>().emit);
	}

	[Fact]
	public void TheSecondRocketsStagesGoOnlyInOrder()
	{
		Book("3", "ZhongBanUp", "b2");
		Found("b2");
		// After the clicks Two, One and Three, the test expects DT released and moved to negative
		// z while 1ji stays kinematic; the full run Two to Five then frees er-01 and plays
		// zhankai.
		Do("wait 0.1", "click Two", "click One", "click Three", "wait 0.5");
		Assert.False(Obj("DT").GetComponent<Rigidbody>().isKinematic);
		Assert.True(Obj("DT").transform.localPosition.z < 0);
		Assert.True(Obj("1ji").GetComponent<Rigidbody>().isKinematic);
		Do("click Two", "click Three", "click Four", "click Five", "wait 3.6");
		Assert.False(Obj("er-01").GetComponent<Rigidbody>().isKinematic);
		Assert.True(Playing("shenzhou", "zhankai"));
		Assert.Contains("[audio] play zz", Output);
	}

	[Fact]
	public void TheStationTurnsWithTheCameraUntilAllFourPiecesTouch()
	{
		Book("4", "ZhongBanDown", "b3");
		Found("b3");
		// Two camera commands that differ only in their last value, 0 and then 30, turn the
		// station to a yaw of 93.2, checked to whole degrees; after all four pieces have entered,
		// a further turn must leave that yaw unchanged and success must play exactly once.
		Do("camera 5 0 0 0", "wait 0.1", "camera 5 0 0 30", "wait 0.04");
		float turned = Obj("tiangong1hao002").transform.localEulerAngles.y;
		Assert.Equal(93.2f, turned, 0);
		foreach (string piece in new[] { "one", "two", "three", "four" }) Do("collide tiangong1hao002 " + piece + " enter");
		Assert.False(Check.ok);
		Do("camera 5 0 0 60", "wait 0.04");
		Assert.Equal(turned, Obj("tiangong1hao002").transform.localEulerAngles.y, 1);
		Assert.Single(Regex.Matches(Output, @"\[audio\] play success\n"));
	}

	[Fact]
	public void TheReturnCapsuleComesDownWithItsEffectsAndSounds()
	{
		Book("4", "ZhongBanDown", "b4");
		Found("b4");
		Do("wait 0.1", "click Return", "wait 1");
		Assert.True(Obj("huo").GetComponent<ParticleSystem>().isPlaying);
		Assert.Contains("[audio] play 1", Output);
		Do("wait 9");
		// Ten seconds after Return the capsule is down to between -179 and -178 on y, and sounds
		// 2, 3 and 4 have each played.
		Assert.InRange(Obj("shenzhouchai3").transform.localPosition.y, -179f, -178f);
		foreach (string s in new[] { "2", "3", "4" }) Assert.Contains("[audio] play " + s + "\n", Output);
		Assert.True(Playing("pSphere1", "JLS") || Obj("pSphere1").GetComponent<Animation>()["JLS"].time == 0);
	}

	[Fact]
	public void LockKeepsTheModelUntilUnlockAndTheUIHidesAndTheManualShowsOncePerBook()
	{
		Book("6", "TiYan", "tiger");
		Assert.True(Obj("Tex_Manual_01").activeSelf);
		Do("click Btn_Manual_01", "click Btn_Manual_02", "click Btn_Manual_03");
		Assert.False(Obj("Tex_Manual_03").activeSelf);
		Found("tiger");
		Do("click OnLock");
		// Locking moves the model under CustomCamera at (-20, -1000, 4000) with scale 6000; a lost
		// card then leaves the clone in place until OffLock removes it.
		Assert.Equal(Obj("CustomCamera").transform, Model.parent);
		Assert.Equal(new Vector3(-20, -1000, 4000), Model.localPosition);
		Assert.Equal(6000f, Model.localScale.x, 1);
		Assert.False(Obj("ARGround").activeSelf);
		Do("card tiger lost", "wait 0.1");
		Assert.NotNull(Obj("tiger(Clone)"));
		Do("click OffLock", "wait 0.04");
		Assert.Null(Obj("tiger(Clone)"));
		Assert.True(Obj("ARGround").activeSelf && Obj("OnLock").activeSelf);
		Do("click HideUI");
		Assert.True(Obj("ShowUI").activeSelf && !Obj("HideUI").activeSelf);
		Do("click ShowUI");
		Assert.True(Obj("HideUI").activeSelf);
		Do("key escape", "wait 0.1");
		// The book is opened again without Book, to show that the manual does not come back for a
		// book that has already been seen.
		GlobalBuffer.ArBookType = "TiYan";
		InitializeResource.LoadingArBook("6", "TiYan");
		Until(() => Obj("Tex_Manual_01") != null);
		Assert.False(Obj("Tex_Manual_01").activeSelf);
	}

	[Fact]
	public void AScreenshotShowsSavesAndShares()
	{
		Book("6", "TiYan", "tiger");
		Do("click Btn_ShotScreen", "wait 0.1");
		Assert.True(Obj("Tex_ShotScreen").activeSelf);
		Assert.Equal(1280, Get<UITexture>("Tex_ShotScreen").mainTexture.width);
		string folder = "/storage/emulated/0/AIBUSHISHU/ScreenShot/";
		// The screenshot folder is an absolute device path, so the new file is found as the
		// difference between the listings taken before and after Save.
		string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
		Do("click Btn_Save", "wait 0.04");
		string shot = Directory.GetFiles(folder).Except(before).Single();
		// FF D8 is the JPEG start-of-image marker.
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(shot).Take(2).ToArray());
		File.Delete(shot);
		Do("click Btn_Share", "wait 0.04");
		// The dots in ServerUrl.base_url are escaped so that they match only literal dots in the
		// share line.
		Assert.Matches(@"\[share\] 爱不释书 \S+ http://127\.0\.0\.1:\d+/app/jsp/uploads/\d+\.png " + ServerUrl.base_url.Replace(".", @"\.") + @"userinfo/cs\.jsp\?imgid=\d+", Output);
		Do("click Btn_Close");
		Assert.False(Obj("Tex_ShotScreen").activeSelf);
	}
}

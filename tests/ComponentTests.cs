/*
 * Runs single components and small helpers inside a live scene and checks their effects over
 * simulated time. Most tests start from Fresh(), build objects with Make, and then advance the
 * player with Player.Wait or Do before asserting. Time-based checks bracket the expected moment
 * with a wait just before it and a wait just after it. The inventory tests share the Hero setup.
 * The AR loader test uses reflection to call a private method and clears the static actor table
 * before and after. The archive tests write real files under the temp folder, and the RAR test
 * changes the machine registry and restores it in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>Jobs 24 to 27: components, the inventory examples, the AR helpers and the library calls,
/// each in a running scene.</summary>
public class ComponentTests
{
	/// <summary>
	/// Creates a named object and adds each listed component type in the given order. Some
	/// components need a sibling that is already present, such as UILabel, so callers list that
	/// sibling first.
	/// </summary>
	static GameObject Make(string name, params System.Type[] components)
	{
		var go = new GameObject(name);
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	[Fact]
	public void DestroyParticleGoesAfterFourSeconds()
	{
		Fresh();
		GameObject fx = Make("fx", typeof(DestroyParticle));
		Player.Wait(3.9f);
		// Unity's bool conversion on an object reads false once the object is destroyed. This
		// check and the next therefore pin the self-destruction between 3.9 and 4.1 seconds.
		Assert.True(fx);
		Player.Wait(0.2f);
		Assert.False(fx);
	}

	[Fact]
	public void RotateControlTurnsFiftyDegreesASecondAndWraps()
	{
		Fresh();
		Transform target = Make("dial").transform;
		Make("rotor", typeof(RotateControl)).GetComponent<RotateControl>().targetRotate = target;
		Player.Wait(1f);
		// One second at a steady turn of 50 degrees gives about -50. The band of ±1 degree absorbs
		// the frame step.
		Assert.InRange(target.localEulerAngles.z, -51f, -49f);
		Player.Wait(6.3f);
		// After 7.3 seconds in total, 7.3 × 50 = 365 degrees have been turned. The reading must
		// lie between 340 and 360, so the angle has been brought back into that range rather than
		// left near -365.
		Assert.InRange(target.localEulerAngles.z, 340f, 360f);
	}

	[Fact]
	public void CircleMenuTurnsByItselfAndFollowsADrag()
	{
		Fresh();
		GameObject menu = Make("menu", typeof(Round_UI_Controller));
		Round_UI_Controller round = menu.GetComponent<Round_UI_Controller>();
		round.CircleMenuTransform = Make("circle").transform;
		Make("knob", typeof(Bn_Rotate_Controller)).GetComponent<Bn_Rotate_Controller>().Round_Controller = round;
		Player.Wait(1f);
		// With no input, the circle drifts about 5 degrees in one second. That proves it turns by
		// itself before any drag.
		Assert.InRange(round.CircleMenuTransform.localEulerAngles.z, -5.2f, -4.7f);
		// The pointer starts 100 pixels right of the screen centre, so the press is registered at
		// that spot.
		Input.mousePosition = new Vector3(Screen.width / 2f + 100, Screen.height / 2f, 0);
		Do("press knob");
		// The angle is read after the press, so only the drag and release count toward the change
		// checked below.
		float before = round.CircleMenuTransform.localEulerAngles.z;
		Input.mousePosition = new Vector3(Screen.width / 2f + 100, Screen.height / 2f + 100, 0);
		// The drag is delivered directly as an OnDrag message with a 100-pixel upward delta. The
		// pointer was moved first so that it agrees with that delta.
		Obj("knob").SendMessage("OnDrag", new Vector2(0, 100));
		Do("release knob", "wait 0.1");
		float after = round.CircleMenuTransform.localEulerAngles.z;
		// The drag must turn the menu by more than 50 degrees. The self-drift over 0.1 seconds is
		// far smaller than that, so it cannot satisfy the check alone. On failure, the message
		// shows the two angles.
		Assert.True(after - before > 50, before + " -> " + after);
	}

	[Fact]
	public void TestLabelFillsItsLabelAndResetTweenAlphaRestartsItsFade()
	{
		Fresh();
		Make("text", typeof(UILabel), typeof(TestLabel));
		GameObject fade = Make("fade", typeof(TweenAlpha));
		TweenAlpha tween = fade.GetComponent<TweenAlpha>();
		tween.from = 0;
		// The tween is disabled before ResetTweenAlpha is added. This shows that the reset
		// re-enables the tween, not the normal start-up.
		tween.enabled = false;
		fade.AddComponent<ResetTweenAlpha>();
		Player.Wait(1.1f);
		// TestLabel has filled its label with a line of 22 ones followed by a line that starts
		// with twos.
		Assert.StartsWith("1111111111111111111111\n2222", Label("text"));
		Assert.False(tween.enabled);
		Assert.Equal(1f, tween.value);
		fade.SetActive(false);
		fade.SetActive(true);
		// Turning the object off and on again re-enables the tween and rewinds its value to from,
		// which is 0.
		Assert.True(tween.enabled);
		Assert.Equal(0f, tween.value);
	}

	/// <summary>
	/// Builds a hero whose database holds one item: Sword, id16 1, in the weapon slot. The hero
	/// also has a weapon attachment point as a child and an InvEquipment added last. The sword
	/// model is made while PrefabMode is on, so only its clone should show up in the scene. The
	/// attachment point is returned through hand, so callers can inspect what gets attached.
	/// </summary>
	static InvEquipment Hero(out GameObject hand)
	{
		GameObject hero = Make("hero", typeof(InvDatabase));
		Engine.PrefabMode = true;
		GameObject sword = Make("Sword");
		Engine.PrefabMode = false;
		hero.GetComponent<InvDatabase>().items.Add(new InvBaseItem { id16 = 1, name = "Sword", slot = InvBaseItem.Slot.Weapon, attachment = sword });
		hand = Make("hand", typeof(InvAttachmentPoint));
		hand.transform.parent = hero.transform;
		hand.GetComponent<InvAttachmentPoint>().slot = InvBaseItem.Slot.Weapon;
		return hero.AddComponent<InvEquipment>();
	}

	[Fact]
	public void EquipItemsEquipsTheListedItemsAtTheirAttachmentPointsAndGoes()
	{
		Fresh();
		GameObject hand;
		InvEquipment eq = Hero(out hand);
		EquipItems equip = eq.gameObject.AddComponent<EquipItems>();
		// ID 99 is not in the database, so it is only reported in the output. ID 1 resolves to the
		// sword.
		equip.itemIDs = new[] { 99, 1 };
		Player.Wait(0.04f);
		Assert.Equal("Sword", eq.GetItem(InvBaseItem.Slot.Weapon).baseItem.name);
		// Equipping instantiates the item's attachment under the matching attachment point. The
		// Single check shows that exactly one clone was made.
		Assert.Equal("Sword(Clone)", hand.transform.Cast<Transform>().Single().name);
		// EquipItems removes itself once it has equipped its list.
		Assert.Null(eq.GetComponent<EquipItems>());
		Assert.Contains("Can't resolve the item ID of 99", Output);
	}

	[Fact]
	public void EquipRandomItemAndTheSlotsSwapItemsOnClick()
	{
		Fresh();
		GameObject hand;
		InvEquipment eq = Hero(out hand);
		Make("random", typeof(EquipRandomItem)).GetComponent<EquipRandomItem>().equipment = eq;
		// The database holds one item, so a random pick can only be the sword.
		Do("click random");
		InvGameItem sword = eq.GetItem(InvBaseItem.Slot.Weapon);
		Assert.Equal("Sword", sword.baseItem.name);
		UIItemStorage bag = Make("bag", typeof(UIItemStorage)).GetComponent<UIItemStorage>();
		UIStorageSlot bagSlot = Make("bagSlot", typeof(UILabel), typeof(UIStorageSlot)).GetComponent<UIStorageSlot>();
		bagSlot.storage = bag;
		bagSlot.label = bagSlot.GetComponent<UILabel>();
		UIEquipmentSlot weaponSlot = Make("weaponSlot", typeof(UILabel), typeof(UIEquipmentSlot)).GetComponent<UIEquipmentSlot>();
		weaponSlot.equipment = eq;
		weaponSlot.slot = InvBaseItem.Slot.Weapon;
		weaponSlot.label = weaponSlot.GetComponent<UILabel>();
		// The slots fill their labels on their own update, so a frame passes before the labels are
		// read.
		Do("wait 0.04");
		Assert.Equal(sword.name, Label("weaponSlot"));
		Assert.Equal("", Label("bagSlot"));
		// The first click lifts the sword out of the weapon slot. The second click drops it into
		// the bag slot.
		Do("click weaponSlot", "click bagSlot");
		Assert.Equal("", Label("weaponSlot"));
		Assert.Equal(sword.name, Label("bagSlot"));
		// The bag holds the same item instance at index 0, not a copy, and the equipment slot is
		// left empty.
		Assert.Same(sword, bag.GetItem(0));
		Assert.Null(eq.GetItem(InvBaseItem.Slot.Weapon));
	}

	[Fact]
	public void ARHelpersMaskTurnOffAndFollowTheirCard()
	{
		Fresh();
		// The masked object is built directly rather than through Make, so its mask material can
		// be set right after its renderer exists.
		var mask = new Material();
		GameObject masked = new GameObject("masked");
		masked.AddComponent<MeshRenderer>();
		masked.AddComponent<MaskOutBehaviour>().maskMaterial = mask;
		GameObject plane = Make("plane", typeof(MeshRenderer), typeof(MeshFilter), typeof(TurnOffBehaviour));
		GameObject word = Make("word", typeof(MeshRenderer));
		// TurnOffWordBehaviour should delete this child named Text together with the word's mesh
		// renderer.
		Make("Text").transform.parent = word.transform;
		word.AddComponent<TurnOffWordBehaviour>();
		GameObject card = Make("card", typeof(ImageTargetBehaviour), typeof(WireframeTrackableEventHandler));
		GameObject part = Make("part", typeof(MeshRenderer), typeof(Collider), typeof(WireframeBehaviour));
		part.transform.parent = card.transform;
		// One short wait lets each helper run its start-up work.
		Player.Wait(0.04f);
		// MaskOutBehaviour puts its mask material on the object's renderer as the shared material.
		Assert.Same(mask, masked.GetComponent<Renderer>().sharedMaterial);
		Assert.Null(plane.GetComponent<MeshRenderer>());
		Assert.Null(plane.GetComponent<MeshFilter>());
		Assert.Null(word.GetComponent<MeshRenderer>());
		Assert.Equal(0, word.transform.childCount);
		// A NOT_FOUND status from the card's trackable turns off the renderer, the collider and
		// the wireframe of each part under the card. DETECTED turns all three back on.
		card.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.NOT_FOUND);
		Assert.False(part.GetComponent<Renderer>().enabled || part.GetComponent<Collider>().enabled || part.GetComponent<WireframeBehaviour>().enabled);
		card.GetComponent<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.DETECTED);
		Assert.True(part.GetComponent<Renderer>().enabled && part.GetComponent<Collider>().enabled && part.GetComponent<WireframeBehaviour>().enabled);
	}

	[Fact]
	public void SetLoaderReadsActorsFingerEventsStepsAndPaths()
	{
		Fresh();
		// The trailing slash matters because the loader builds actor paths by appending to this
		// string.
		string dir = Path.Combine(Data, "ds") + "/";
		Directory.CreateDirectory(dir);
		// The cat actor sets every attribute the loader reads. The dog actor omits kind, finger
		// and state entries and names an otherPath and a mainModel, so the defaults and the
		// overrides can both be checked.
		File.WriteAllText(dir + "petsset.xml", "<actors><actor name=\"cat\" kind=\"ANIMAL\" stateNum=\"3\">" +
			"<finger action=\"JUMP\" type=\"TOUCH\" parts=\"HEAD,TAIL\" sound=\"x.mp3\"/>" +
			"<state step=\"A2\" type=\"TOUCH\" Position=\"ONE,THREE\" objName=\"door\" stepsound=\"s.mp3\" resetAni=\"true\"/>" +
			"<button>Walk</button></actor><actor name=\"dog\" interact=\"RADOM\" otherPath=\"pups\" mainModel=\"puppy\"/></actors>");
		// The trailing comma in parts leaves an empty body-part name, which the loader cannot
		// parse.
		File.WriteAllText(dir + "badset.xml", "<actors><actor name=\"eel\"><finger action=\"JUMP\" type=\"TOUCH\" parts=\"HEAD,\"/></actor></actors>");
		SetLoader loader = Make("loader").AddComponent<SetLoader>();
		// loadXML is private, so it is reached through reflection. Any exception it throws
		// therefore comes back wrapped in TargetInvocationException.
		MethodInfo loadXML = typeof(SetLoader).GetMethod("loadXML", BindingFlags.NonPublic | BindingFlags.Instance);
		// ARStage.Actors is static and shared between tests, so it is emptied before loading and
		// again at the end.
		ARStage.Actors.Clear();
		// Given the folder and "pets", the loader reads petsset.xml from that folder.
		loadXML.Invoke(loader, new object[] { dir, "pets" });
		ARActor cat = ARStage.Actors["cat"], dog = ARStage.Actors["dog"];
		Assert.Equal(new[] { PartOfBody.HEAD, PartOfBody.TAIL }, cat.fingerEvents[0].parts);
		Assert.Equal("x.mp3", cat.fingerEvents[0].soundName);
		ScenenStepFinerEvent step = cat.stepFingerEvents[0];
		Assert.Equal(new[] { PartOfScene.ONE, PartOfScene.THREE }, step.parts);
		Assert.True(step.step == ScenenStateStep.A2 && step.objName == "door" && step.stepSoundName == "s.mp3" && step.resetAni);
		// Without an interact attribute the actor defaults to AND. Without a mainModel, the model
		// name is the actor's own name.
		Assert.True(cat.interact == INTERACT.AND && cat.kind == KIND.ANIMAL && cat.stateAllNum == 3 && cat.mainModelName == "cat");
		Assert.Equal(dir + "cat/", cat.path);
		Assert.Equal(new object[] { "Walk" }, cat.buttons.ToArray());
		// otherPath replaces the actor name both in the path and as otherName.
		Assert.Equal(dir + "pups/", dog.path);
		Assert.Equal("pups", dog.otherName);
		Assert.Equal("puppy", dog.mainModelName);
		Assert.Throws<TargetInvocationException>(() => loadXML.Invoke(loader, new object[] { dir, "bad" }));
		// The failed load adds no actor, so no half-read eel stays in the table.
		Assert.False(ARStage.Actors.ContainsKey("eel"));
		ARStage.Actors.Clear();
	}

	/// <summary>
	/// Writes a zip file in dir with the given entries. Names ending in "/" become folder entries
	/// with no body. Every other entry holds the text "in " followed by its own name, so each
	/// unpacked file's content shows which entry it came from. The writer is disposed before
	/// returning, so the archive is complete on disk.
	/// </summary>
	static string ZipWith(string dir, string name, params string[] entries)
	{
		string file = Path.Combine(dir, name);
		using (var zip = new ZipOutputStream(File.Create(file)))
			foreach (string e in entries)
			{
				zip.PutNextEntry(new ZipEntry(e));
				if (!e.EndsWith("/")) { byte[] b = System.Text.Encoding.UTF8.GetBytes("in " + e); zip.Write(b, 0, b.Length); }
			}
		return file;
	}

	[Fact]
	public void UnzipFileUnpacksFoldersSkipsEntriesThatClimbOutAndDeletesTheArchive()
	{
		string dir = Path.Combine(Path.GetTempPath(), "unzip-test");
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		// An older b.txt that is longer than the new one is put in place first. An exact match
		// below then proves the file was overwritten completely, with no leftover tail.
		Directory.CreateDirectory(dir + "/out/top/sub");
		File.WriteAllText(dir + "/out/top/sub/b.txt", "an earlier and longer b.txt");
		// The "../evil.txt" entry would land one level above the output folder.
		string zip = ZipWith(dir, "book.zip", "top/", "top/a.txt", "top/sub/", "top/sub/b.txt", "../evil.txt");
		UnZip.unzipFile(zip, dir + "/out");
		Assert.Equal("in top/sub/b.txt", File.ReadAllText(dir + "/out/top/sub/b.txt"));
		Assert.True(File.Exists(dir + "/out/top/a.txt"));
		Assert.False(File.Exists(dir + "/evil.txt"));
		// The archive itself is deleted once it has been unpacked.
		Assert.False(File.Exists(zip));
	}

	[Fact]
	public void UnCompressRarRunsTheRegisteredToolAndCheckInstallSeesIt()
	{
		// The RAR helpers locate their tool through this App Paths registry key under
		// HKEY_LOCAL_MACHINE, so running this test needs rights to write there.
		const string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe";
		string dir = Path.Combine(Path.GetTempPath(), "rar-test");
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
		// The ".rar" file is really a zip. The registered tool placed beside the test binaries is
		// expected to unpack it.
		string archive = ZipWith(dir, "cards.rar", "cards/", "cards/c.txt");
		// The machine's current registration is saved so the finally block can put it back.
		object registered = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + key, "", null);
		Registry.LocalMachine.DeleteSubKeyTree(key, false);
		Assert.False(UnZip.CheckInstall());
		// With the key missing, unCompressRAR throws NullReferenceException instead of returning.
		Assert.Throws<System.NullReferenceException>(() => UnZip.unCompressRAR(dir, "cards.rar", dir + "/out"));
		try
		{
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
				k.SetValue("", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WinRAR.exe"));
			Assert.True(UnZip.CheckInstall());
			// On success, unCompressRAR returns the output folder it was given.
			Assert.Equal(dir + "/out", UnZip.unCompressRAR(dir, "cards.rar", dir + "/out"));
			Assert.Equal("in cards/c.txt", File.ReadAllText(dir + "/out/cards/c.txt"));
		}
		finally
		{
			// The machine's own registration, as the README asks for, is put back.
			Registry.LocalMachine.DeleteSubKeyTree(key, false);
			// The value is written back only if one existed before. Otherwise the key stays
			// deleted.
			if (registered != null) Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + key, "", registered);
		}
	}
}

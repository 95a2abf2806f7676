// The start (stands in for the Unity player and the editor's scene data): builds the three scenes
// that the code loads by name (UIScene, LoadingScene, ARTarget) and the prefabs of the menu screens.
// Each GameObject field that a controller reads becomes an object of that name carrying the widget the
// controller asks it for; prefab fields point at the prefab of the screen they name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>Sends a message to its target when clicked, as the toolkit's button message does.</summary>
public class ButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	/// <summary>
	/// Fires only on click and needs a target, while NGUI's UIButtonMessage can also fire on press,
	/// release or double click, falls back to its own object when target is empty and sends without
	/// requiring a receiver.
	/// </summary>
	void OnClick() { target.SendMessage(functionName, gameObject); }
}

public static class Scenes
{
	static Dictionary<string, GameObject> prefabs;

	public static void Register()
	{
		Engine.RegisterScene("UIScene", BuildUIScene);
		Engine.RegisterScene("LoadingScene", BuildLoadingScene);
		Engine.RegisterScene("ARTarget", BuildARTarget);
	}

	static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}
	static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

	/// <summary>The widget a controller asks a field's object for, by the field's name.</summary>
	static Type WidgetFor(string field)
	{
		if (field.StartsWith("Label_") || field == "VerInfo") return typeof(UILabel);
		if (field.StartsWith("Input_")) return typeof(UIInput);
		if (field.StartsWith("Tex_") || field.EndsWith("Avatar_Img")) return typeof(UITexture);
		if (field == "ProgressBar") return typeof(UISlider);
		if (field == "Btn_Male" || field == "Btn_Female") return typeof(UIToggle);
		if (field == "BigPanel") return typeof(UIPanel);
		return typeof(UISprite);
	}

	/// <summary>A screen: its root and controller, with its field objects.</summary>
	static T Page<T>(string name) where T : MonoBehaviour { return Fill(Obj(name, null).AddComponent<T>()); }

	/// <summary>Gives each empty GameObject field that is no prefab an object of that name.</summary>
	static T Fill<T>(T ctrl) where T : MonoBehaviour
	{
		// Only public single GameObject fields are filled, so fields Unity would also set from
		// scene data, such as private serialized ones, arrays or other component types, stay as
		// the controller leaves them.
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GameObject) && f.GetValue(ctrl) == null && !PrefabFields.ContainsKey(f.Name))
				f.SetValue(ctrl, Obj(f.Name, ctrl.transform, WidgetFor(f.Name)));
		return ctrl;
	}

	/// <summary>The prefab fields of the controllers and the screen each names.</summary>
	static readonly Dictionary<string, string> PrefabFields = new Dictionary<string, string>
	{
		{ "Login_UI", "Login" }, { "LoginPrefab", "Login" }, { "Guide_UI", "Guide" }, { "AR_book_UI", "ARBook" },
		{ "HomePage_UI", "Home" }, { "Prefab_HomePage", "Home" }, { "Register_UI", "Register" }, { "PerfectInfo_UI", "PerfectInfo" },
		{ "Prefab_ColoringBookPage", "ColoringBook" }, { "Prefab_TrailEditionDetails", "Trial" }, { "Prefab_3DDinosaurDetails", "Dinosaur" },
		{ "Prefab_3DAnimalDetails", "Animal" }, { "Prefab_3DVehicleDetails", "Vehicle" }, { "Prefab_Setting_UI", "Setting" },
		{ "Prefab_Me_UI", "Me" }, { "MeUIPrefab", "Me" }, { "UpdateWindow", "UpdateDialog" }, { "Update_Dialog", "UpdateDialog" },
		{ "ChangeMyInfoPrefab", "ChangeInfo" }, { "ArDetail_UI", "ItemDetail" }, { "ItemDetailsPagePrefab", "ItemDetail" },
		{ "ConfirmPayPagePrefab", "ConfirmPay" }, { "ARBookPagePrefab", "ARBook" },
	};

	static void Link(Component ctrl)
	{
		foreach (FieldInfo f in ctrl.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GameObject) && PrefabFields.ContainsKey(f.Name))
				f.SetValue(ctrl, prefabs[PrefabFields[f.Name]]);
	}

	static void GenderToggles(GameObject page, GameObject male, GameObject female)
	{
		foreach (var t in new[] { Tuple.Create(male, "ChangeGenderToMale"), Tuple.Create(female, "ChangeGenderToFemale") })
		{
			ButtonMessage m = t.Item1.AddComponent<ButtonMessage>();
			m.target = page;
			m.functionName = t.Item2;
		}
	}

	/// <summary>A companion app page with its download bar in a panel of its own.</summary>
	static void CompanionPage<TPage, TUpdate>(string name, string controllerField) where TPage : MonoBehaviour where TUpdate : MonoBehaviour
	{
		TPage page = Page<TPage>(name);
		GameObject panel = Obj("DownloadPanel", page.transform);
		GameObject bar = (GameObject)typeof(TPage).GetField("Update_Progress_Bar").GetValue(page);
		bar.transform.parent = panel.transform;
		Inactive(bar);
		TUpdate update = Fill(bar.AddComponent<TUpdate>());
		typeof(TUpdate).GetField(controllerField).SetValue(update, page);
		ButtonMessage close = Obj("Close", bar.transform, typeof(UISprite)).AddComponent<ButtonMessage>();
		close.target = bar;
		close.functionName = "CloseDownload";
		prefabs[name] = page.gameObject;
	}

	static void BuildPrefabs()
	{
		Engine.PrefabMode = true;
		prefabs = new Dictionary<string, GameObject>();
		try
		{
			prefabs["Guide"] = Page<Guide_UI_Controller>("Guide").gameObject;
			prefabs["Login"] = Page<Login_UI_Controller>("Login").gameObject;
			prefabs["Register"] = Page<Register_UI_Controller>("Register").gameObject;
			Inactive(prefabs["Register"].GetComponent<Register_UI_Controller>().UserName_Qualitied);
			PerfectInfo_UI_Controller perfect = Page<PerfectInfo_UI_Controller>("PerfectInfo");
			GenderToggles(perfect.gameObject, Obj("Btn_Male", perfect.transform, typeof(UIToggle)), Obj("Btn_Female", perfect.transform, typeof(UIToggle)));
			prefabs["PerfectInfo"] = perfect.gameObject;
			prefabs["Home"] = Page<HomePage_UI_Controller>("HomePage").gameObject;
			prefabs["Trial"] = Page<TrailEditionDetails_UI_Controller>("TrialPage").gameObject;
			Setting_UI_Controller setting = Page<Setting_UI_Controller>("Setting");
			setting.Check_Update_Controller = setting.gameObject.AddComponent<CheckUpdate>();
			setting.Check_Update_Controller.enabled = false;
			prefabs["Setting"] = setting.gameObject;
			prefabs["Me"] = Page<Me_UI_Controller>("Me").gameObject;
			ChangeInfo_UI_Controller change = Page<ChangeInfo_UI_Controller>("ChangeInfo");
			GenderToggles(change.gameObject, change.Btn_Male, change.Btn_Female);
			prefabs["ChangeInfo"] = change.gameObject;
			prefabs["ARBook"] = Page<ARPage_UI_Controller>("ARBookPage").gameObject;
			prefabs["ConfirmPay"] = Page<ConfirmPay_UI_Controller>("PayPage").gameObject;
			prefabs["ItemDetail"] = ProductPage();
			prefabs["UpdateDialog"] = UpdateDialog();
			CompanionPage<ColoringBookDetails_UI_Controller, TuSheShu_Update_Controller>("ColoringBook", "ColoringBookController");
			CompanionPage<n3DDinosaurDetails_UI_Controller, n3DDinosaur_Update_Controller>("Dinosaur", "dinosaur_controller");
			CompanionPage<n3DAnimalDetails_UI_Controller, n3DAnimal_Update_Controller>("Animal", "animal_controller");
			CompanionPage<n3DVehicleDetails_UI_Controller, n3DVehicle_Update_Controller>("Vehicle", "vehicle_controller");
			foreach (GameObject p in prefabs.Values.ToList())
				foreach (MonoBehaviour c in p.GetComponents<MonoBehaviour>()) Link(c);
		}
		finally { Engine.PrefabMode = false; }
	}

	static GameObject UpdateDialog()
	{
		GameObject root = Obj("UpdateDialog", null, typeof(UITexture));
		root.tag = "Update";
		GameObject panel = Obj("Panel", root.transform);
		UpdateWindow_UI_Controller ctrl = root.AddComponent<UpdateWindow_UI_Controller>();
		ctrl.After = Obj("After", panel.transform, typeof(UISprite));
		ctrl.Now = Obj("Now", panel.transform, typeof(UISprite));
		ctrl.VerInfo = Obj("VerInfo", panel.transform, typeof(UILabel));
		ctrl.DownloadDialog = Inactive(Obj("DownloadDialog", root.transform));
		Fill(ctrl.DownloadDialog.AddComponent<Update_Controller>());
		return root;
	}

	static GameObject ProductPage()
	{
		GameObject root = Obj("ProductPage", null);
		ItemDetail_UI_Controller ctrl = root.AddComponent<ItemDetail_UI_Controller>();
		// Fill handles no arrays, so the three introduction textures are made here before it runs.
		ctrl.Tex_Introduction = new[] { 1, 2, 3 }.Select(i => Obj("Tex_Introduction" + i, root.transform, typeof(UITexture))).ToArray();
		ctrl.BillInfo = Obj("BillInfo", root.transform);
		Fill(ctrl);
		GameObject popup = Obj("PopupList", null);
		Obj("Container", Obj("Scroll View", popup.transform).transform);
		GameObject item = Obj("Item", null, typeof(UILabel));
		var pickers = new[] { Tuple.Create(ctrl.Btn_Province, ctrl.Label_Province, "省", "UpdateCityAndRegionBuffer"),
			Tuple.Create(ctrl.Btn_City, ctrl.Label_City, "市", "UpdateCountryBuffer"), Tuple.Create(ctrl.Btn_Country, ctrl.Label_Country, "区", (string)null) };
		foreach (var p in pickers)
		{
			PopListButton list = p.Item1.AddComponent<PopListButton>();
			list.MyPopupList = popup;
			list.LabelInstance = item;
			list.showLabel = p.Item2.GetComponent<UILabel>();
			list.showLabel.text = p.Item3;
			if (p.Item4 != null) list.OnValueChange.Add(new EventDelegate(ctrl, p.Item4));
		}
		return root;
	}

	static void BuildUIScene()
	{
		// The prefabs dictionary is built only while it is still null, so a later load of this
		// scene reuses the same prefab objects.
		if (prefabs == null) BuildPrefabs();
		GameObject root = Obj("UI Root", null);
		root.tag = "UI_Root";
		Link(root.AddComponent<Init_Controller>());
		Obj("AndroidReceiver", null, typeof(AndroidReceiver), typeof(Speak));
		Obj("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
	}

	static void BuildLoadingScene()
	{
		Obj("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
		GameObject root = Obj("Loading", null);
		UpdateThread ut = root.AddComponent<UpdateThread>();
		ut.label = Obj("label", root.transform, typeof(UILabel)).GetComponent<UILabel>();
		ut.showLog = Obj("showLog", root.transform, typeof(UILabel)).GetComponent<UILabel>();
		ut.LoadingProgress = Obj("LoadingProgress", root.transform, typeof(UILabel)).GetComponent<UILabel>();
		ut.ProgressBar = Inactive(Obj("ProgressBar", root.transform, typeof(UISlider)));
		ut.Flowers = Inactive(Obj("Flowers", root.transform, typeof(UISprite)));
		Engine.PrefabMode = true;
		ut.Pre_Introduce_Image = Inactive(Obj("IntroduceImage", null, typeof(UITexture)));
		Engine.PrefabMode = false;
		root.AddComponent<InitializeResource>();
		Obj("Speak", null, typeof(Speak));
		Obj("GetAndroidReturn", null, typeof(GetAndroidReturn));
	}

	static GameObject[] Buttons(Transform parent, bool active, params string[] names)
	{
		return names.Select(n => { GameObject b = Obj(n, parent, typeof(UISprite)); b.SetActive(active); return b; }).ToArray();
	}

	static void BuildARTarget()
	{
		GameObject cam = Obj("ARCamera", null, typeof(Camera), typeof(AudioListener));
		cam.tag = "arcamera";
		GameObject arGround = Obj("ARGround", null);
		arGround.tag = "ARGround";
		GameObject ground = Obj("Ground", arGround.transform, typeof(Collider));
		ground.transform.localPosition = new Vector3(100, 0, 50);
		MainThread main = cam.AddComponent<MainThread>();
		main.Ground = ground;
		main.StateLabel = Obj("StateLabel", cam.transform, typeof(UILabel)).GetComponent<UILabel>();
		Obj("CustomCameraController", null).AddComponent<CustomCameraController>().ARCamera = cam;

		Transform ui = Obj("UI", null).transform;
		ButtonEvent be = ui.gameObject.AddComponent<ButtonEvent>();
		be.ResetButton = Inactive(Obj("Reset", ui, typeof(UISprite)));
		be.MenuRoot = Inactive(Obj("MenuRoot", ui));
		be.RemovableMenu = Obj("RemovableMenu", be.MenuRoot.transform, typeof(UISprite));
		be.LeftButtons = Buttons(be.RemovableMenu.transform, true, "Chinese", "English", "Description");
		be.RightButtons = Buttons(be.RemovableMenu.transform, false, "Walk", "Howl", "Fly", "Up", "Down", "Left", "Right", "Flight", "Ship", "Car", "Fire");
		be.LockGameObj = Obj("Lock", ui);
		be.OnLock = Obj("OnLock", be.LockGameObj.transform, typeof(UISprite));
		be.OffLock = Inactive(Obj("OffLock", be.LockGameObj.transform, typeof(UISprite)));
		be.HideUI = Obj("HideUI", ui, typeof(UISprite));
		be.ShowUI = Inactive(Obj("ShowUI", ui, typeof(UISprite)));
		be.CustomCamera = be.cusCamera = Inactive(Obj("CustomCamera", null, typeof(Camera)));
		be.LockLight = Inactive(Obj("LockLight", ui));
		be.ArLight = Obj("ArLight", ui);
		be.Tex_Manual_01 = Inactive(Obj("Tex_Manual_01", ui, typeof(UITexture)));
		be.Tex_Manual_02 = Inactive(Obj("Tex_Manual_02", ui, typeof(UITexture)));
		be.Tex_Manual_03 = Inactive(Obj("Tex_Manual_03", ui, typeof(UITexture)));
		be.Btn_Manual_01 = Obj("Btn_Manual_01", be.Tex_Manual_01.transform, typeof(UISprite));
		be.Btn_Manual_02 = Obj("Btn_Manual_02", be.Tex_Manual_02.transform, typeof(UISprite));
		be.Btn_Manual_03 = Obj("Btn_Manual_03", be.Tex_Manual_03.transform, typeof(UISprite));

		ShotScreen_Controller shot = ui.gameObject.AddComponent<ShotScreen_Controller>();
		shot.Tex_ShotScreen = Inactive(Obj("Tex_ShotScreen", ui, typeof(UITexture)));
		shot.Btn_ShotScreen = Obj("Btn_ShotScreen", ui, typeof(UISprite));
		shot.Btn_Save = Obj("Btn_Save", shot.Tex_ShotScreen.transform, typeof(UISprite));
		shot.Btn_Share = Obj("Btn_Share", shot.Tex_ShotScreen.transform, typeof(UISprite));
		shot.Btn_Close = Obj("Btn_Close", shot.Tex_ShotScreen.transform, typeof(UISprite));
		ui.gameObject.AddComponent<HJButtomEvent>().HJBtn = Buttons(ui, true, "Ready", "Launch", "One", "Two", "Three", "Four", "Five", "Return");
	}
}

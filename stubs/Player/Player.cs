// The start (stands in for the Unity player): starts the web server replacement on this machine,
// points the code at it (ServerUrl.base_url and the HTTP proxy), registers the Android stand-in and
// the scene builders, loads UIScene, then turns typed commands into frames, taps and clicks.
// Usage: Player.exe DATA_FOLDER, then one command a line on standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Player
{
	public static AppServer Server;

	static bool parked;
	[DllImport("libc")] static extern void _exit(int status);

	public static int Main(string[] args)
	{
		// Like the Unity player, log an exception from a script's own thread and go on: that thread
		// waits for good instead of ending the program.
		Thread main = Thread.CurrentThread;
		AppDomain.CurrentDomain.UnhandledException += (s, e) =>
		{
			Debug.LogError(e.ExceptionObject);
			if (Thread.CurrentThread == main) return;
			parked = true;
			Thread.Sleep(Timeout.Infinite);
		};
		Start(args.Length > 0 ? args[0] : "playerdata");
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Command(line);
		Quit();
		// The runtime's own end would wait for a parked thread for good.
		if (parked) _exit(0);
		return 0;
	}

	/// <summary>A new start of the player on that data folder.</summary>
	public static void Start(string dataFolder)
	{
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.DataFolder = Path.GetFullPath(dataFolder);
		Directory.CreateDirectory(Engine.DataFolder);
		if (Server == null)
		{
			Server = new AppServer(Path.Combine(Engine.DataFolder, "server"));
			Server.Start();
			// Every request goes to this one local server, either directly or with it as proxy, so
			// .NET's per-host connection limit (2 by default for client programs) is raised.
			ServicePointManager.DefaultConnectionLimit = 32;
		}
		ServerUrl.base_url = Server.BaseUrl;
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Server.Port + "/");
		AndroidSide.Register();
		Scenes.Register();
		Engine.Reset();
		Engine.LoadScene("UIScene");
		Wait(0.1f);
	}

	/// <summary>
	/// Only saves the preferences, so unlike a Unity player quitting, no script is sent
	/// OnApplicationQuit.
	/// </summary>
	public static void Quit() { PlayerPrefs.Save(); }

	static GameObject Live(string name)
	{
		GameObject go = Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		if (go == null) Console.WriteLine("[player] no object " + name);
		return go;
	}
	static GameObject WithComponent<T>() where T : class
	{
		return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.GetComponent<T>() != null);
	}

	/// <summary>Runs one command; each runs one frame, wait runs as many as its seconds take.</summary>
	public static void Command(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		GameObject go;
		switch (w[0])
		{
			case "click": if ((go = Live(w[1])) != null) go.SendMessage("OnClick"); break;
			case "press": if ((go = Live(w[1])) != null) go.SendMessage("OnPress", true); break;
			case "release": if ((go = Live(w[1])) != null) go.SendMessage("OnPress", false); break;
			case "select": if ((go = Live(w[1])) != null) go.SendMessage("OnSelect", true); break;
			case "deselect": if ((go = Live(w[1])) != null) go.SendMessage("OnSelect", false); break;
			case "type":
				if ((go = Live(w[1])) != null) go.GetComponent<UIInput>().value = string.Join(" ", w.Skip(2).ToArray());
				break;
			case "key": if (w[1] == "escape") Input.SetKeyUp(KeyCode.Escape); break;
			case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); return;
			case "show": Console.Write(Show()); return;
			case "signin": AndroidSide.SignIn(w[1], w[2], w[3], w.Length > 4 ? w[4] : ""); break;
			case "birthday": AndroidSide.PickBirthday(w[1], w[2], w[3]); break;
			case "avatar": AndroidSide.PickAvatar(string.Join(" ", w.Skip(1).ToArray())); break;
			case "installed": AndroidSide.Installed.Add(w[1]); break;
			case "card":
				TrackableBehaviour tb = Engine.LiveObjects().SelectMany(g => g.GetComponents<TrackableBehaviour>()).FirstOrDefault(t => t.TrackableName == w[1]);
				if (tb == null) Console.WriteLine("[player] no card " + w[1]);
				else tb.SetStatus(w[2] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
				break;
			case "tap":
				GameObject cc = WithComponent<CustomCameraController>();
				// The hit point is the object's own position, not a point found by a raycast onto
				// its collider.
				if ((go = Live(w[1])) != null && cc != null)
					cc.SendMessage("OnTap", new TapGesture { Selection = go, Hit = new RaycastHit { point = go.transform.position } });
				break;
			// All three phases, each with the same delta, arrive before this command's single
			// frame, where a real gesture spreads them over frames.
			case "pinch":
				foreach (ContinuousGesturePhase phase in new[] { ContinuousGesturePhase.Started, ContinuousGesturePhase.Updated, ContinuousGesturePhase.Ended })
					SendToStage("OnPinch", new PinchGesture { Phase = phase, Delta = float.Parse(w[1], CultureInfo.InvariantCulture) });
				break;
			case "drag":
				foreach (ContinuousGesturePhase phase in new[] { ContinuousGesturePhase.Started, ContinuousGesturePhase.Updated, ContinuousGesturePhase.Ended })
					SendToStage("OnDrag", new DragGesture { Phase = phase, DeltaMove = new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), 0) });
				break;
			case "camera":
				float[] v = w.Skip(1).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
				if ((go = GameObject.FindGameObjectWithTag("arcamera")) == null) Console.WriteLine("[player] no AR camera");
				else
				{
					go.transform.localPosition = new Vector3(v[0], v[1], v[2]);
					go.transform.localRotation = Quaternion.Euler(0, v[3], 0);
				}
				break;
			case "collide":
				GameObject other = Live(w[2]);
				if ((go = Live(w[1])) != null && other != null)
					go.SendMessage(w[3] == "enter" ? "OnCollisionEnter" : "OnCollisionExit", new Collision(other));
				break;
			default: Console.WriteLine("[player] unknown command " + w[0]); return;
		}
		Frame();
	}

	static void SendToStage(string message, object gesture)
	{
		GameObject stage = WithComponent<ARStage>();
		if (stage != null) stage.SendMessage(message, gesture);
	}

	static void Frame()
	{
		Engine.Frame();
		Thread.Sleep(1);
	}

	public static void Wait(float seconds)
	{
		// Rounds to whole frames, so a wait under half of Engine.DeltaTime runs none.
		for (int i = 0; i < Math.Round(seconds / Engine.DeltaTime); i++) Frame();
	}

	/// <summary>The live objects, indented by depth, with active state, texts, inputs and values.</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (GameObject go in Engine.LiveObjects())
		{
			int depth = 0;
			for (Transform t = go.transform.parent; t != null; t = t.parent) depth++;
			sb.Append(new string(' ', depth * 2)).Append(go.name);
			if (!go.activeSelf) sb.Append(" (inactive)");
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.text != "") sb.Append(" label=\"").Append(label.text).Append('"');
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) sb.Append(" input=\"").Append(input.value).Append('"');
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle != null) sb.Append(" toggle=").Append(toggle.value);
			UISlider slider = go.GetComponent<UISlider>();
			if (slider != null) sb.Append(" slider=").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture));
			UITexture tex = go.GetComponent<UITexture>();
			if (tex != null && tex.mainTexture != null) sb.Append(" texture=").Append(tex.mainTexture.width).Append('x').Append(tex.mainTexture.height);
			Animation anim = go.GetComponent<Animation>();
			if (anim != null && anim.isPlaying) sb.Append(" playing=").Append(string.Join(",", anim.states.Where(s => s.playing).Select(s => s.name).ToArray()));
			if (go.transform.localPosition != Vector3.zero) sb.Append(" pos=").Append(go.transform.localPosition);
			if (go.transform.localEulerAngles != Vector3.zero) sb.Append(" rot=").Append(go.transform.localEulerAngles);
			if (go.transform.localScale != Vector3.one) sb.Append(" scale=").Append(go.transform.localScale);
			sb.AppendLine();
		}
		return sb.ToString();
	}
}

// Stand-in for the Unity engine's platform services (plain stand-in): time, input set from outside
// for one frame, screen, application and scene loading, PlayerPrefs kept in a file of the data
// folder, and Debug writing to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return Engine.DeltaTime; } }
		public static float time { get { return Engine.now; } }
		/// <summary>
		/// Equals Time.time here, unlike Unity, where it counts real seconds apart from the game
		/// clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.now; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public TouchPhase phase; }

	public static class Input
	{
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly HashSet<int> buttonsUp = new HashSet<int>();
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get; set; }
		public static Touch touch;
		/// <summary>Marks a key as released in the coming frame.</summary>
		public static void SetKeyUp(KeyCode key) { keysUp.Add(key); }
		public static void SetMouseButtonUp(int button) { buttonsUp.Add(button); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }
		/// <summary>
		/// Ignores the index and always gives the single touch set from outside; Unity gives the
		/// touch at that index.
		/// </summary>
		public static Touch GetTouch(int index) { return touch; }
		internal static void EndFrame() { keysUp.Clear(); buttonsUp.Clear(); touchCount = 0; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class Screen
	{
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		static bool portrait { get { return orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown; } }
		/// <summary>
		/// Sizes are fixed by orientation, unlike Unity, which reports the real display size.
		/// </summary>
		public static int width { get { return portrait ? 720 : 1280; } }
		public static int height { get { return portrait ? 1280 : 720; } }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>
		/// Always Android, unlike Unity, which reports the platform it is running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get { return Path.Combine(Engine.DataFolder, "files"); } }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadSceneAsync(name); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string file { get { return Path.Combine(Engine.DataFolder, "playerprefs.txt"); } }

		/// <summary>Reads the prefs file of the data folder, as a new start of the player does.</summary>
		public static void Load()
		{
			values = new Dictionary<string, string>();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				int i = line.IndexOf('=');
				if (i > 0) values[line.Substring(0, i)] = Uri.UnescapeDataString(line.Substring(i + 1));
			}
		}
		public static void Save()
		{
			Directory.CreateDirectory(Engine.DataFolder);
			File.WriteAllLines(file, values.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)).ToArray());
		}
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static void SetFloat(string key, float value) { values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key) { int v; return values.ContainsKey(key) && int.TryParse(values[key], out v) ? v : 0; }
		public static float GetFloat(string key, float defaultValue)
		{
			float v;
			return values.ContainsKey(key) && float.TryParse(values[key], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}
		public static string GetString(string key) { return values.ContainsKey(key) ? values[key] : ""; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public int cullingMask = -1;
		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Engine.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
		/// <summary>There is no renderer: world x and y map straight onto the screen around its centre.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, p.z); }
	}
}

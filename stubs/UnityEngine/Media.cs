// Stand-in for the Unity engine's media and scene components (plain stand-in): textures from image
// bytes (System.Drawing), audio clips timed by their file size, audio sources, animations that advance
// with the frames, particles, rigidbodies under plain gravity, renderers, colliders, and asset
// bundles.
//
// Asset bundle format (the placeholder art's models are plain text, one object a line):
//   path [inactive] [component ...]
// The first line is the root; a path names its parents with '/'. Components:
//   anim:CLIP=SECONDS,CLIP=SECONDS   an Animation with those clips (the first is its default)
//   particle | emitter | rigidbody (kinematic, no gravity) | collider | renderer | audio
//   script:ClassName                 a project behaviour added by its class name
//   clip:FIELD=FILE                  that field of the object's behaviours set to the sound FILE
//                                    beside the bundle
// Lines starting with '#' are comments.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5, RGB24 = 3 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Bitmap bitmap;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { SetBitmap(new Bitmap(width, height)); }
		internal Texture2D(byte[] bytes)
		{
			try { using (var ms = new MemoryStream(bytes)) SetBitmap(new Bitmap(ms)); }
			catch (ArgumentException) { SetBitmap(new Bitmap(8, 8)); }
		}
		void SetBitmap(Bitmap b) { bitmap = b; width = b.Width; height = b.Height; }
		/// <summary>There is no renderer, so the screen reads as blank pixels.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public byte[] EncodeToPNG() { return Encode(ImageFormat.Png); }
		public byte[] EncodeToJPG() { return Encode(ImageFormat.Jpeg); }
		byte[] Encode(ImageFormat format)
		{
			using (var ms = new MemoryStream()) { bitmap.Save(ms, format); return ms.ToArray(); }
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds, from the file's size at 128 kbit/s.</summary>
		public float length;
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		bool playing;
		float startedAt;
		public bool isPlaying { get { return playing && clip != null && (loop || Engine.now - startedAt < clip.length); } }
		public void Play()
		{
			playing = true;
			startedAt = Engine.now;
			Debug.Log("[audio] play " + (clip != null ? clip.name : "nothing"));
		}
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	[Serializable]
	public class AnimationState
	{
		public string name;
		public float length;
		public float time;
		public float speed = 1f;
		public WrapMode wrapMode;
		public bool playing;
		public float normalizedTime { get { return length > 0 ? time / length : 1f; } }
	}

	public class Animation : Behaviour, ITicking
	{
		public List<AnimationState> states = new List<AnimationState>();
		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public bool isPlaying { get { return states.Any(s => s.playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }
		public bool Play() { return states.Count > 0 && Play(states[0].name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null) { Debug.Log("The animation state " + name + " could not be played because it couldn't be found"); return false; }
			foreach (AnimationState o in states) o.playing = false;
			s.playing = true;
			s.time = 0;
			return true;
		}
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }
		public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.playing = false; s.time = 0; } }
		public void Tick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states.Where(s => s.playing))
			{
				s.time += dt * s.speed;
				if (s.wrapMode != WrapMode.Loop && s.time >= s.length) { s.time = s.length; s.playing = false; }
			}
		}
	}

	public class ParticleSystem : Component
	{
		public bool playing = true;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class ParticleEmitter : Component { public bool emit = true; }

	public class Rigidbody : Component, ITicking
	{
		public bool useGravity;
		public bool isKinematic = true;
		Vector3 velocity;
		/// <summary>Plain gravity: a body that uses it and is not kinematic falls.</summary>
		public void Tick(float dt)
		{
			if (!useGravity || isKinematic) { velocity = Vector3.zero; return; }
			velocity += new Vector3(0, -9.81f, 0) * dt;
			transform.position += velocity * dt;
		}
	}

	public class Material : Object { }
	public class Font : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material[] sharedMaterials = new Material[1];
		public Material[] materials { get { return sharedMaterials; } }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { }
	public class Collider : Component { public bool enabled = true; }

	public class Collision
	{
		public GameObject gameObject;
		public Collision(GameObject other) { gameObject = other; }
	}

	public class AssetBundle : Object
	{
		public Object mainAsset;

		/// <summary>Builds the model that the bundle's text describes, as a prefab.</summary>
		internal AssetBundle(byte[] bytes, string url)
		{
			bool was = Engine.PrefabMode;
			Engine.PrefabMode = true;
			string folder = url.Substring(0, url.LastIndexOf('/') + 1);
			try
			{
				var made = new Dictionary<string, GameObject>();
				foreach (string raw in Encoding.UTF8.GetString(bytes).Split('\n'))
				{
					string[] parts = raw.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
					string path = parts[0];
					int slash = path.LastIndexOf('/');
					var go = new GameObject(path.Substring(slash + 1));
					if (slash >= 0) go.transform.parent = made[path.Substring(0, slash)].transform;
					else if (mainAsset == null) mainAsset = go;
					made[path] = go;
					foreach (string c in parts.Skip(1)) AddPart(go, c, folder);
				}
			}
			finally { Engine.PrefabMode = was; }
		}
		static void AddPart(GameObject go, string part, string folder)
		{
			if (part == "inactive") go.SetActive(false);
			else if (part == "particle") go.AddComponent<ParticleSystem>();
			else if (part == "emitter") go.AddComponent<ParticleEmitter>();
			else if (part == "rigidbody") go.AddComponent<Rigidbody>();
			else if (part == "collider") go.AddComponent<Collider>();
			else if (part == "renderer") go.AddComponent<MeshRenderer>();
			else if (part == "audio") go.AddComponent<AudioSource>();
			else if (part.StartsWith("script:")) go.AddComponent(part.Substring(7));
			else if (part.StartsWith("clip:"))
			{
				string[] kv = part.Substring(5).Split('=');
				AudioClip clip = new WWW(folder + kv[1]).audioClip;
				foreach (Component c in go.components)
				{
					System.Reflection.FieldInfo field = c.GetType().GetField(kv[0]);
					if (field != null) field.SetValue(c, clip);
				}
			}
			else if (part.StartsWith("anim:"))
			{
				Animation a = go.AddComponent<Animation>();
				foreach (string clip in part.Substring(5).Split(','))
				{
					string[] kv = clip.Split('=');
					a.states.Add(new AnimationState { name = kv[0], length = float.Parse(kv[1], System.Globalization.CultureInfo.InvariantCulture) });
				}
			}
			else Debug.LogError("asset bundle: unknown part " + part);
		}
		/// <summary>With true, the objects loaded from the bundle go too (not their instances).</summary>
		public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects && mainAsset) Destroy(mainAsset); }
	}
}

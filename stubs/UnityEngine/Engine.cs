// Stand-in for the Unity engine's player loop (plain stand-in): frames, script life (Awake, OnEnable,
// Start, Update, OnDisable, OnDestroy), coroutines, repeating invokes, end-of-frame destruction,
// scene loading through builders that the player registers, and cloning for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>While true, new GameObjects are prefabs: not in the scene until instantiated.</summary>
		public static bool PrefabMode;
		/// <summary>
		/// Every frame adds this fixed step to the clock, so time here depends only on how many
		/// frames have run. In Unity, deltaTime follows the real duration of each frame.
		/// </summary>
		public static float DeltaTime = 0.02f;
		public static int FrameCount;
		/// <summary>The player's data folder: storage, PlayerPrefs, persistentDataPath.</summary>
		public static string DataFolder = ".";
		internal static float now;
		static int suspend;
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();

		class InvokeEntry { public MonoBehaviour owner; public string method; public float next, rate; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static string CurrentScene { get; private set; }

		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

		public static IEnumerable<GameObject> LiveObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Walk(r.transform, list);
			return list;
		}
		static void Walk(Transform t, List<GameObject> list)
		{
			if (t.gameObject.destroyed) return;
			list.Add(t.gameObject);
			foreach (Transform c in t.children.ToArray()) Walk(c, list);
		}
		static IEnumerable<Behaviour> Behaviours(GameObject go)
		{
			var list = new List<GameObject>();
			Walk(go.transform, list);
			return list.SelectMany(g => g.components.OfType<Behaviour>()).ToList();
		}

		internal static Component Construct(Type type) { return (Component)Activator.CreateInstance(type, true); }

		/// <summary>Brings each behaviour under go in line with its object's state: Awake the first
		/// time the object is active, OnEnable and OnDisable as it starts or stops running.</summary>
		internal static void Refresh(GameObject go)
		{
			if (suspend > 0) return;
			foreach (Behaviour b in Behaviours(go))
			{
				if (b.destroyed) continue;
				bool active = b.gameObject.activeInHierarchy;
				if (active && !b.awoken) { b.awoken = true; Call(b, "Awake", null); }
				bool should = active && b.enabledValue;
				if (should && !b.running) { b.running = true; Call(b, "OnEnable", null); }
				else if (!should && b.running) { b.running = false; Call(b, "OnDisable", null); }
				if (!active) StopCoroutines(b as MonoBehaviour);
			}
		}

		public static object Call(Component c, string name, object arg)
		{
			string key = c.GetType().FullName + ":" + name;
			MethodInfo[] found;
			if (!methods.TryGetValue(key, out found))
			{
				var list = new List<MethodInfo>();
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1));
				methods[key] = found = list.ToArray();
			}
			MethodInfo m1 = found.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
			MethodInfo m0 = found.FirstOrDefault(m => m.GetParameters().Length == 0);
			MethodInfo mi = m1 ?? m0;
			if (mi == null) return null;
			try
			{
				object r = mi.Invoke(c, mi == m1 ? new[] { arg } : null);
				if (r is IEnumerator && c is MonoBehaviour) Engine.StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
				co.current = co.routine.Current;
				var wait = co.current as WaitForSeconds;
				co.resumeAt = wait != null ? now + wait.seconds : now;
				co.yieldFrame = FrameCount;
			}
			catch (Exception e) { Debug.LogError(e); co.done = true; }
		}
		static bool Ready(Coroutine co)
		{
			if (co.current is WaitForSeconds) return now >= co.resumeAt - 1e-4f;
			if (co.current is WWW) return ((WWW)co.current).isDone;
			if (co.current is Coroutine) return ((Coroutine)co.current).done;
			// Any other yielded value waits only until the next frame here. That includes
			// WaitForEndOfFrame, a nested IEnumerator and an AsyncOperation. Unity handles these
			// differently: it resumes after WaitForEndOfFrame later in the same frame, runs a
			// yielded IEnumerator as a nested coroutine, and waits on an AsyncOperation until it
			// is done.
			return FrameCount > co.yieldFrame;
		}
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (owner == null) return;
			foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner)) co.done = true;
		}
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, next = now + time, rate = rate });
		}
		internal static void CancelInvokes(MonoBehaviour owner) { invokes.RemoveAll(i => i.owner == (object)owner); }

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var go = o as GameObject;
			IEnumerable<Behaviour> list = go != null ? Behaviours(go) : (o is Behaviour ? new[] { (Behaviour)o } : new Behaviour[0]);
			foreach (Behaviour b in list)
			{
				if (b.running) { b.running = false; Call(b, "OnDisable", null); }
				if (b.awoken) Call(b, "OnDestroy", null);
				StopCoroutines(b as MonoBehaviour);
				CancelInvokes(b as MonoBehaviour);
			}
			if (go != null)
			{
				var all = new List<GameObject>();
				Walk(go.transform, all);
				foreach (GameObject g in all) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
				Transform p = go.transform.parent;
				if (p != null) p.children.Remove(go.transform); else RemoveRoot(go);
			}
			else if (o is Component)
			{
				((Component)o).gameObject.components.Remove((Component)o);
				o.destroyed = true;
			}
			else o.destroyed = true;
		}

		public static AsyncOperation LoadSceneAsync(string name)
		{
			var op = new AsyncOperation { scene = name };
			pending.Add(op);
			return op;
		}
		/// <summary>Replaces the scene's objects with the scene of that name, built by its builder.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject r in roots.ToArray()) DestroyNow(r);
			CurrentScene = name;
			suspend++;
			try { scenes[name](); }
			finally { suspend--; }
			foreach (GameObject r in roots.ToArray()) Refresh(r);
		}

		/// <summary>Runs one frame: Start, Update, coroutines, invokes, animation and physics, then
		/// destruction and a scene change that is due.</summary>
		public static void Frame()
		{
			FrameCount++;
			var live = LiveObjects().SelectMany(g => g.components.OfType<Behaviour>()).ToList();
			foreach (Behaviour b in live)
				if (b.running && !b.started && !b.destroyed) { b.started = true; Call(b, "Start", null); }
			foreach (Behaviour b in live)
				if (b.running && b.started && !b.destroyed) Call(b, "Update", null);
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co)) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (InvokeEntry i in invokes.ToArray())
				if (now >= i.next - 1e-4f)
				{
					if (i.owner && i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method, null);
					i.next += i.rate;
				}
			foreach (GameObject g in LiveObjects())
				if (g.activeInHierarchy)
					foreach (Component c in g.components) if (c is ITicking) ((ITicking)c).Tick(DeltaTime);
			now += DeltaTime;
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			// Only the first operation allowed to activate gets loaded, at the next frame at the
			// earliest. The rest of the pending list is cleared, and those operations never become
			// done. Unity instead goes on to load each queued scene.
			AsyncOperation due = pending.FirstOrDefault(p => p.allowSceneActivation);
			if (due != null)
			{
				pending.Clear();
				LoadScene(due.scene);
				due.isDone = true;
			}
			Input.EndFrame();
		}

		/// <summary>Unloads everything, as a new start of the player does.</summary>
		public static void Reset()
		{
			foreach (GameObject r in roots.ToArray()) DestroyNow(r);
			roots.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pending.Clear();
			Input.EndFrame();
			PlayerPrefs.Load();
		}

		internal static Object Clone(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy;
			suspend++;
			try
			{
				copy = CloneTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (var pair in map.ToList())
					if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			finally { suspend--; }
			Refresh(copy);
			return original is GameObject ? copy : map[original];
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, active = src.active };
			map[src] = g;
			Transform st = src.transform, gt = g.transform;
			map[st] = gt;
			gt.localPosition = st.localPosition;
			gt.localRotation = st.localRotation;
			if (st.localEulerAngles != st.localRotation.eulerAngles) gt.localEulerAngles = st.localEulerAngles;
			gt.localScale = st.localScale;
			foreach (Component c in src.components.Skip(1))
			{
				Component n = Construct(c.GetType());
				n.gameObjectRef = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in st.children) CloneTree(child.gameObject, map).transform.parent = gt;
			return g;
		}
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour) ((Behaviour)to).enabledValue = ((Behaviour)from).enabledValue;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
		}
		static bool Serializable(Type t)
		{
			// Any struct passes this check, while Unity serializes only its own built-in structs
			// and structs marked Serializable. So Instantiate here copies public struct fields
			// that Unity would not copy.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(IEnumerable).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsClass && t.IsSerializable && !t.IsAbstract;
		}
		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object) { Object o; return map.TryGetValue((Object)v, out o) ? o : v; }
			if (t.IsValueType || v is string) return v;
			if (t.IsArray)
			{
				var a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CloneValue(e, map));
				return n;
			}
			if (!Serializable(t)) return v;
			object copy = Activator.CreateInstance(t, true);
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, CloneValue(f.GetValue(v), map));
			return copy;
		}
	}

	/// <summary>A component the engine advances every frame (animation, physics).</summary>
	public interface ITicking { void Tick(float deltaTime); }

	public class AsyncOperation
	{
		internal string scene;
		public bool allowSceneActivation = true;
		public bool isDone;
		/// <summary>The builders make a scene at once, so loading stands at 0.9 until activation.</summary>
		public float progress { get { return isDone ? 1f : 0.9f; } }
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame { }
}

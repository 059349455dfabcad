// Stand-in for Unity's engine (UnityEngine): the host side (not Unity API): scenes, the frame loop, messages, coroutines, input feed, prefabs, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal const int Seed = 12345;
		public static float step = 1f / 30f;
		public static Vector3 mouse;
		public static bool quitRequested;

		internal static List<GameObject> all = new List<GameObject>();
		internal static List<GameObject> prefabs = new List<GameObject>();
		internal static List<GameObject> unborn = new List<GameObject>();
		internal static int hold, frameCount;
		internal static double time;
		internal static bool inFrame;
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int pendingLoad = -1;
		static readonly List<KeyValuePair<int, bool>> buttonEvents = new List<KeyValuePair<int, bool>>();
		static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>();
		internal static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static IEnumerable<GameObject> Objects { get { return all.ToArray(); } }

		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		public static void LoadFirstScene(string name) { Load(SceneIndex(name), false); }

		internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }

		internal static void RequestLoad(int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
			if (inFrame) pendingLoad = index; else Load(index, true);
		}

		static void Load(int index, bool notify)
		{
			if (index < 0) throw new ArgumentException("scene not registered");
			foreach (GameObject g in all.ToArray())
			{
				if (g.destroyed || g.transform.parentT != null || Kept(g)) continue;
				Rescue(g.transform);
				Kill(g);
			}
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index].Key;
			hold++;
			try { scenes[index].Value(); }
			finally { hold--; }
			Birth();
			if (!notify) return;
			foreach (Behaviour b in Behaviours(true)) Call(b, "OnLevelWasLoaded", null);
			foreach (Behaviour b in Behaviours(true)) Call(b, "OnLevelWasLoaded", index, 1);
		}

		static bool Kept(GameObject g) { return g.keep || (g.transform.parentT != null && Kept(g.transform.parentT.gameObject)); }

		static void Rescue(Transform t)
		{
			foreach (Transform c in t.children.ToArray())
				if (c.gameObject.keep) c.SetParent(null); else Rescue(c);
		}

		public static GameObject MakePrefab(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				GameObject g = t.gameObject;
				g.prefab = true;
				prefabs.Add(g);
				g.born = false;
				all.Remove(g);
				unborn.Remove(g);
			}
			return go;
		}

		internal static void Birth()
		{
			if (hold > 0 || unborn.Count == 0) return;
			List<GameObject> list = unborn;
			unborn = new List<GameObject>();
			foreach (GameObject g in list) g.born = true;
			foreach (GameObject g in list)
				foreach (Component c in g.comps.ToArray())
					if (g.Live) Wake(c);
		}

		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b) || b.awoken) return;
			b.awoken = true;
			Call(b, "Awake", null);
			if (b.enabled && b.gameObject.Live && !b.destroyed) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.onEnabled) return;
			b.onEnabled = true;
			Call(b, "OnEnable", null);
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.onEnabled) return;
			b.onEnabled = false;
			Call(b, "OnDisable", null);
		}

		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (g.born && !g.destroyed && g.activeInHierarchy != was) Propagate(g, !was);
		}

		static void Propagate(GameObject g, bool on, bool root = true)
		{
			if (!root && !g.activeSelfF) return;
			foreach (Component c in g.comps.ToArray())
			{
				if (g.destroyed || g.activeInHierarchy != on) return;
				if (!(c is Behaviour b)) continue;
				if (on) { if (!b.awoken) Wake(b); else if (b.enabled) Enable(b); }
				else
				{
					Disable(b);
					if (b is MonoBehaviour m) m.StopAllCoroutines();
				}
			}
			foreach (Transform t in g.transform.children.ToArray()) Propagate(t.gameObject, on, false);
		}

		static void Kill(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
			foreach (Component c in g.comps.ToArray()) KillComponent(c);
			g.destroyed = true;
			if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
			all.Remove(g);
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour b && b.awoken)
			{
				Disable(b);
				Call(b, "OnDestroy", null);
			}
			if (c is MonoBehaviour m) m.StopAllCoroutines();
			c.destroyed = true;
		}

		internal static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] q = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in q)
				{
					if (o is GameObject g) Kill(g);
					else if (o is Component c && !c.destroyed) { KillComponent(c); c.gameObject.comps.Remove(c); }
					else o.destroyed = true;
				}
			}
		}

		public static void Frame()
		{
			inFrame = true;
			try
			{
				frameCount++;
				// Time advances by the fixed step on each frame, whatever the wall clock does,
				// unlike Unity, which measures the real time that has passed.
				time += step;
				TakeInput();
				StartAll();
				// FixedUpdate and the physics step run exactly once per frame here, whereas Unity
				// runs them zero or more times per frame to keep a fixed timestep.
				Each("FixedUpdate");
				Physics.Step();
				StartAll();
				Each("Update");
				RunCoroutines();
				Each("LateUpdate");
				FlushDestroys();
			}
			finally { inFrame = false; }
			if (pendingLoad >= 0)
			{
				int i = pendingLoad;
				pendingLoad = -1;
				Load(i, true);
			}
		}

		public static void Run(float seconds)
		{
			for (double t = 0; t < seconds - 1e-6; t += step) Frame();
		}

		static void TakeInput()
		{
			for (int i = 0; i < 3; i++) down[i] = up[i] = false;
			var changed = new HashSet<int>();
			while (buttonEvents.Count > 0 && !changed.Contains(buttonEvents[0].Key))
			{
				int b = buttonEvents[0].Key;
				bool d = buttonEvents[0].Value;
				buttonEvents.RemoveAt(0);
				if (held[b] == d) continue;
				changed.Add(b);
				held[b] = d;
				if (d) down[b] = true; else up[b] = true;
			}
			keysDown.Clear();
			keysDown.UnionWith(keysPending);
			keysPending.Clear();
		}

		public static void SetMouseButton(int button, bool isDown) { buttonEvents.Add(new KeyValuePair<int, bool>(button, isDown)); }

		public static void PressKey(KeyCode key) { keysPending.Add(key); }

		internal static List<Behaviour> Behaviours(bool skipDoomed)
		{
			var r = new List<Behaviour>();
			foreach (GameObject g in all.ToArray())
				if (g.Live && !(skipDoomed && g.pendingDestroy))
					foreach (Component c in g.comps)
						if (c is Behaviour b && b.awoken && b.enabled) r.Add(b);
			return r;
		}

		static bool Ok(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.Live; }

		static void StartAll()
		{
			foreach (Behaviour b in Behaviours(true))
				if (!b.started && Ok(b)) { b.started = true; Call(b, "Start", null); }
		}

		static void Each(string message)
		{
			foreach (Behaviour b in Behaviours(false))
				if (b.started && Ok(b)) Call(b, message, null);
		}

		internal static void SendAll(string message)
		{
			foreach (Behaviour b in Behaviours(false)) if (Ok(b)) Call(b, message, null);
		}

		static readonly Dictionary<(Type, string, int), MethodInfo[]> methods = new Dictionary<(Type, string, int), MethodInfo[]>();

		internal static MethodInfo[] Methods(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (methods.TryGetValue(key, out var r)) return r;
			var l = new List<MethodInfo>();
			for (Type t = type; t != null && l.Count == 0; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == args) l.Add(mi);
			return methods[key] = l.ToArray();
		}

		internal static MethodInfo Method(Type type, string name, int args, object arg = null)
		{
			foreach (MethodInfo m in Methods(type, name, args))
				if (args == 0 || arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) return m;
			return null;
		}

		// mode 0: a method without parameters; 1: with one; 2: with one if there is one, else without.
		internal static bool Call(Component c, string name, object arg, int mode = 0)
		{
			MethodInfo m = mode != 0 ? Method(c.GetType(), name, 1, arg) : null;
			if (m == null && mode != 1) m = Method(c.GetType(), name, 0);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCo(mb, e, null);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			return true;
		}

		internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator e, string name)
		{
			if (owner.gameObject.born && !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, e = e, name = name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.e.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex); more = false; }
			if (!more) { c.done = true; return; }
			if (c.done) return;
			c.child = null;
			c.www = null;
			c.until = -1;
			c.frame = frameCount;
			object y = c.e.Current;
			// Only WaitForSeconds, a coroutine, an IEnumerator and WWW are recognised. Any other
			// yielded value, including WaitForEndOfFrame or WaitForFixedUpdate, resumes in the
			// next frame's coroutine pass after Update, unlike Unity, which resumes those at the
			// end of the frame or after FixedUpdate.
			if (y is WaitForSeconds w) c.until = time + w.seconds;
			else if (y is Coroutine co) c.child = co;
			else if (y is IEnumerator ie) c.child = StartCo(c.owner, ie, null);
			else if (y is WWW www) c.www = www;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed) { c.done = true; continue; }
				if (c.child != null ? !c.child.done : c.frame >= frameCount || time < c.until - 1e-6) continue;
				if (c.www != null) c.www.Wait();
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		public static void Reset()
		{
			foreach (GameObject g in all.ToArray()) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
			foreach (GameObject g in prefabs) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
			all.Clear();
			prefabs.Clear();
			unborn.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			scenes.Clear();
			buttonEvents.Clear();
			keysPending.Clear();
			keysDown.Clear();
			for (int i = 0; i < 3; i++) held[i] = down[i] = up[i] = false;
			hold = frameCount = 0;
			time = 0;
			pendingLoad = -1;
			mouse = Vector3.zero;
			quitRequested = false;
			Random.rng = new System.Random(Seed);
			// The screen size is set to fixed values rather than read from a display as in Unity.
			Screen.width = 640;
			Screen.height = 960;
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
			RenderTexture.active = null;
			Resources.placeholders.Clear();
			Physics.overlaps.Clear();
		}
	}
}

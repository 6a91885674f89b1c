// Stand-in for the Unity engine's player loop: the host-side driver that steps frames, feeds input and resets the scene (headless).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class Host {
		public static float frameTime = 1f / 60f;
		public static event Action Updating;
		public static event Action Resetting;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static int pendingBackground;
		static readonly List<Action> later = new List<Action>();
		static bool needInit = true;
		static double fixedAccum;

		public static void Step() {
			// Initializer methods run at the first Step, and again at the first Step after each
			// Reset; Unity runs them once, as the game loads, before any frame.
			if (needInit) { needInit = false; RunInitializers(); }
			// Time.fixedDeltaTime is set to the frame time on every step, so a value a script sets
			// lasts only until the next Step; in Unity it keeps its setting, 0.02 seconds by
			// default.
			Time.fixedDeltaTime = frameTime;
			Time.frames++;
			Time.unscaledDt = frameTime; Time.unscaled += frameTime; Time.realtime += frameTime;
			Time.dt = frameTime * Time.timeScale; Time.t += Time.dt;
			Input.NextFrame();
			Engine.RunStarts();
			fixedAccum += Time.dt;
			while (fixedAccum >= Time.fixedDeltaTime * 0.999f) {
				fixedAccum -= Time.fixedDeltaTime;
				Time.fixedT += Time.fixedDeltaTime;
				Time.inFixed = true;
				try {
					Engine.RunPhase(m => m.FixedUpdate);
					Physics2D.Simulate(Time.fixedDeltaTime);
				} finally { Time.inFixed = false; }
			}
			if (fixedAccum < 0) fixedAccum = 0;
			Engine.RunPhase(m => m.Update);
			Engine.RunInvokes();
			Engine.RunCoroutines(false);
			Action[] due = later.ToArray();
			later.Clear();
			foreach (Action a in due) Engine.Safe(a);
			Engine.Safe(() => Updating?.Invoke());
			Engine.RunPhase(m => m.LateUpdate);
			// OnGUI runs once a frame here, with no GUI events; Unity calls it once for each GUI
			// event, usually more than once a frame.
			Engine.RunPhase(m => m.OnGUI);
			Engine.RunCoroutines(true);
			Engine.RunDestroyQueue();
		}

		public static void Run(float seconds) {
			int n = (int)Math.Round(seconds / frameTime);
			for (int i = 0; i < n; i++) Step();
		}

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f) {
			var sw = Stopwatch.StartNew();
			while (!condition()) {
				if (sw.Elapsed.TotalSeconds > timeoutSeconds) return condition();
				Step();
				if (Volatile.Read(ref pendingBackground) > 0) Thread.Sleep(1); else Thread.Yield();
			}
			return true;
		}

		public static void Reset() {
			Engine.DestroyAll();
			Physics2D.Reset();
			prefabs.Clear();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			platform = RuntimePlatform.LinuxPlayer;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PlayerPrefs.Reload();
			fixedAccum = 0;
			later.Clear();
			needInit = true;
			Resetting?.Invoke();
		}

		// What a stand-in service answers on the next frame, as the real one answers later.
		internal static void Later(Action action) => later.Add(action);

		public static void SetKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
		public static void SetAxis(string name, float value) => Input.axes[name] = value;
		public static void SetTouches(params Touch[] touches) => Input.touchList = touches ?? new Touch[0];
		public static void SetMouse(Vector3 position, bool down) { Input.mouse = position; Input.mouseHeld = down; }

		public static void RegisterPrefab(string path, GameObject prefab) {
			prefab.tr.SetParentRaw(null);
			prefab.asset = true;
			prefab.selfActive = true;
			Engine.RefreshTree(prefab);
			prefabs[path] = prefab;
		}

		// [RuntimeInitializeOnLoadMethod] static methods of every loaded assembly that uses the engine stand-in.
		static void RunInitializers() {
			string self = typeof(Host).Assembly.GetName().Name;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				if (a != typeof(Host).Assembly && Array.TrueForAll(a.GetReferencedAssemblies(), r => r.Name != self)) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
				foreach (Type t in types)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0)
							Engine.Safe(() => m.Invoke(null, null));
			}
		}
	}
}

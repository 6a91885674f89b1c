// Stand-in for the Unity engine's Time, Input and Touch (headless; values come from Host).
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		internal static double t, unscaled, realtime, fixedT;
		internal static float dt, unscaledDt;
		internal static int frames;
		internal static bool inFixed;
		public static float time => (float)(inFixed ? fixedT : t);
		public static float deltaTime => inFixed ? fixedDeltaTime : dt;
		public static float fixedDeltaTime { get; set; } = 1f / 60f;
		public static float realtimeSinceStartup => (float)realtime;
		public static int frameCount => frames;
		public static float timeScale { get; set; } = 1f;
		// Scheduled times count as reached within a hair, so float rounding never slips a frame.
		internal static bool Reached(double due) => t >= due - 1e-4;
		internal static void Reset() { t = unscaled = realtime = fixedT = 0; dt = unscaledDt = 0; frames = 0; inFixed = false; timeScale = 1; fixedDeltaTime = Host.frameTime; }
	}

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] touchList = new Touch[0];
		internal static Vector3 mouse;
		internal static bool mouseHeld;
		static bool mouseNow, mouseBefore;

		public static bool GetKey(KeyCode key) => now.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);
		/// <summary>
		/// Returns a raw −1, 0 or 1 at once from the arrows or WASD, unlike Unity, whose keyboard
		/// axes ease toward their target by sensitivity and gravity.
		/// </summary>
		public static float GetAxis(string axisName) {
			if (axes.TryGetValue(axisName, out float v)) return v;
			if (axisName == "Horizontal") return (Key(KeyCode.RightArrow, KeyCode.D) ? 1 : 0) - (Key(KeyCode.LeftArrow, KeyCode.A) ? 1 : 0);
			if (axisName == "Vertical") return (Key(KeyCode.UpArrow, KeyCode.W) ? 1 : 0) - (Key(KeyCode.DownArrow, KeyCode.S) ? 1 : 0);
			return 0;
		}
		static bool Key(KeyCode a, KeyCode b) => now.Contains(a) || now.Contains(b);
		/// <summary>
		/// Only button 0 is tracked here: any other button always gives false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseNow && !mouseBefore;
		public static int touchCount => touchList.Length;
		public static Touch GetTouch(int index) => touchList[index];
		/// <summary>
		/// Always true in this stub, unlike Unity, where it depends on the device.
		/// </summary>
		public static bool touchPressureSupported => true;
		public static bool multiTouchEnabled { get; set; } = true;

		// Called once per frame: key and button edges are seen for exactly that frame.
		internal static void NextFrame() {
			var t = before; before = now; now = t; now.Clear(); now.UnionWith(held);
			mouseBefore = mouseNow; mouseNow = mouseHeld;
		}
		internal static void Reset() { held.Clear(); now.Clear(); before.Clear(); axes.Clear(); touchList = new Touch[0]; mouse = Vector3.zero; mouseHeld = mouseNow = mouseBefore = false; multiTouchEnabled = true; }
	}
}

// Stand-in for the Unity engine's immediate-mode GUI and Gizmos (headless: nothing is drawn; colours are held).
namespace UnityEngine {
	public class GUIStyle { }
	public sealed class GUILayoutOption { }
	/// <summary>
	/// Only an empty box style here. Unity's skin holds a style for each control and a font.
	/// </summary>
	public sealed class GUISkin : Object {
		public GUIStyle box = new GUIStyle();
	}

	public static class GUI {
		static GUI() { Host.Resetting += () => { color = Color.white; skin = new GUISkin(); }; }
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
	}

	public static class GUILayout {
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
	}

	public static class Gizmos {
		static Gizmos() { Host.Resetting += () => color = Color.white; }
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}

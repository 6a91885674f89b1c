// Stand-in for the Unity engine's Screen, Application, Debug, SystemInfo, LayerMask and Random (headless, for running the game's scripts).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Screen {
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 96;
		internal static void Reset() { width = 1280; height = 720; dpi = 96; }
	}

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
		public static event LogCallback logMessageReceived;

		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "engine-standin-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static RuntimePlatform platform => Host.platform;
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability => Host.internetReachability;
		public static SystemLanguage systemLanguage {
			get {
				CultureInfo c = CultureInfo.CurrentUICulture;
				if (c.Name == "zh-TW" || c.Name == "zh-HK" || c.Name.StartsWith("zh-Hant")) return SystemLanguage.ChineseTraditional;
				if (c.TwoLetterISOLanguageName == "zh") return SystemLanguage.ChineseSimplified;
				foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage))) {
					string n = l.ToString();
					if (c.EnglishName.StartsWith(n, StringComparison.OrdinalIgnoreCase) && n != "Unknown") return l;
				}
				return SystemLanguage.English;
			}
		}
		/// <summary>
		/// Only logs the URL, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		/// <summary>
		/// Always returns true, with tracking enabled and a kept id; Unity returns false on
		/// platforms without advertising identifiers.
		/// </summary>
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback) {
			string id = SystemInfo.KeptId("advertising-id", "D");
			Host.Later(() => callback(id, true, ""));
			return true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
		// Drops handlers that belong to objects of the previous scene.
		internal static void Reset() {
			targetFrameRate = -1;
			if (logMessageReceived == null) return;
			foreach (Delegate d in logMessageReceived.GetInvocationList())
				if (d.Target is Object o && !o) logMessageReceived -= (LogCallback)d;
		}
	}

	public static class Debug {
		static readonly object gate = new object();
		public static void Log(object message) => Write(LogType.Log, message, "");
		/// <summary>
		/// The context object is ignored here, as in the other context overloads; Unity uses it to
		/// point at that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write(LogType.Warning, message, "");
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write(LogType.Error, message, Environment.StackTrace);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }

		static void Write(LogType type, object message, string stackTrace) {
			string text = message == null ? "Null" : message.ToString();
			lock (gate) Console.Out.WriteLine(type == LogType.Log ? text : type == LogType.Exception ? text + "\n" + stackTrace : type + ": " + text);
			try { Application.RaiseLog(text, stackTrace, type); }
			catch (Exception e) { lock (gate) Console.Out.WriteLine("Exception in a log handler: " + e); }
		}
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier => KeptId("device-id", "N");
		// In its own file under the persistent data folder: the device outlives the game's saved data.
		internal static string KeptId(string name, string format) {
			string file = Path.Combine(Application.persistentDataPath, name);
			if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString(format));
			return File.ReadAllText(file);
		}
		public static string deviceModel => "Headless PC";
		public static string deviceName => Environment.MachineName;
	}

	public struct LayerMask {
		/// <summary>
		/// A fixed table, not the project's layer settings that Unity reads.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "UI_Disabled" };
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	public static class Random {
		static System.Random rng = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		/// <summary>
		/// Never returns max, because NextDouble stays below 1; Unity's float Range and value both
		/// include max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static float value => (float)rng.NextDouble();
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
	}
}

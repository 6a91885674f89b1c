// Stand-in for the Unity engine's PlayerPrefs, Resources and TextAsset (headless; prefs in a JSON file, resources from disk and registered prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		sealed class Store {
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static readonly object gate = new object();
		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Store Data {
			get {
				if (store != null) return store;
				try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; }
				catch (Exception e) { Console.Out.WriteLine("PlayerPrefs: unreadable file, starting empty: " + e.Message); }
				return store ??= new Store();
			}
		}
		static void Write() {
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(store));
			File.Move(tmp, FilePath, true);
		}
		internal static void Reload() { lock (gate) store = null; }

		public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { lock (gate) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		/// <summary>
		/// Every SetInt, SetString and DeleteAll call here writes the whole file at once. Unity
		/// writes only on Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { lock (gate) { Remove(key); Data.ints[key] = value; Write(); } }
		public static void SetString(string key, string value) { lock (gate) { Remove(key); Data.strings[key] = value ?? ""; Write(); } }
		public static void DeleteAll() { lock (gate) { store = new Store(); Write(); } }
		public static void Save() { lock (gate) { _ = Data; Write(); } }
		static void Remove(string key) { Data.ints.Remove(key); Data.strings.Remove(key); }
	}

	public class TextAsset : Object {
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
		public string text {
			get {
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() => text;
	}

	public static class Resources {
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance) {
			if (Host.prefabs.TryGetValue(path, out GameObject prefab) && prefab && systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return prefab;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string[] found = Directory.GetFiles(dir, file + ".*");
			Array.Sort(found, StringComparer.Ordinal);
			foreach (string f in found)
				if (Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta")) return new TextAsset(file, File.ReadAllBytes(f));
			return null;
		}
		/// <summary>
		/// The operation completes at once and frees nothing here, unlike in Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
	}
}

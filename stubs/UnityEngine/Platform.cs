// Stand-in for Unity's platform services (UnityEngine): Time, Input, Screen, Debug, Application,
// PlayerPrefs (kept in a file under persistentDataPath) and Resources (prefabs handed in by the
// host, text from the build output's Resources folder, blank placeholders for the rest).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static double scaledClock, unscaledClock;
		public static float timeScale = 1f;
		public static float time => (float)scaledClock;
		public static float unscaledTime => (float)unscaledClock;
		public static float deltaTime => Engine.FrameTime * timeScale;
		public static float unscaledDeltaTime => Engine.FrameTime;
		public static int frameCount => Engine.frameCount;

		internal static void Advance(float dt) { unscaledClock += dt; scaledClock += dt * timeScale; }
		internal static void Reset() { scaledClock = 0; unscaledClock = 0; timeScale = 1f; }
	}

	public static class Input
	{
		static bool down, up, held;
		public static Vector3 mousePosition;
		/// <summary>
		/// Only button 0 is ever reported here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetMouseButton(int button) => button == 0 && held;

		/// <summary>The host's pointer: "down", "hold" or "up" at a screen position in pixels.</summary>
		public static void SetMouse(string phase, float x, float y)
		{
			mousePosition = new Vector3(x, y, 0);
			if (phase == "down") { down = true; held = true; }
			else if (phase == "up") { up = true; held = false; }
		}

		internal static void EndFrame() { down = false; up = false; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class Debug
	{
		/// <summary>Where logs go; the host may silence them.</summary>
		public static TextWriter Output = Console.Error;
		public static void Log(object message) => Output.WriteLine(message);
		public static void LogWarning(object message) => Output.WriteLine("Warning: " + message);
		public static void LogError(object message) { Engine.Errors.Add(message?.ToString()); Output.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Engine.Errors.Add(e.ToString()); Output.WriteLine("Exception: " + e); }
	}

	public static class Application
	{
		public static string persistentDataPath { get; set; } = Path.GetFullPath("save");
		/// <summary>
		/// Writes a line to standard output instead of opening the address in a browser as Unity
		/// does.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("[browser] open " + url);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null && loadedFrom == FilePath) return values;
				loadedFrom = FilePath;
				values = new Dictionary<string, string>();
				if (File.Exists(loadedFrom))
					foreach (string line in File.ReadAllLines(loadedFrom))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 2) values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) =>
			Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => Values[key] = value ?? string.Empty;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
		}

		/// <summary>Forgets unsaved values, as quitting without Save would.</summary>
		internal static void Unload() { values = null; loadedFrom = null; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>The host hands in a prefab built in code; it leaves the scene and gets no messages.</summary>
		public static void Add(string path, GameObject prefab)
		{
			Engine.MakePrefab(prefab);
			assets[path] = prefab;
		}

		internal static void Clear() => assets.Clear();

		public static Object Load(string path) => Load<Object>(path);

		public static T Load<T>(string path) where T : Object
		{
			if (assets.TryGetValue(path, out Object asset) && asset is T found) return found;
			string leaf = path.Substring(path.LastIndexOf('/') + 1);
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = leaf };
				if (typeof(T) == typeof(TextAsset)) return null;
			}
			// Unity's Resources.Load returns null for a path with no asset; here a missing
			// texture, and a missing GameObject below, is made up instead, and the placeholder
			// model is registered so later loads of that path return it.
			if (typeof(T).IsAssignableFrom(typeof(Texture2D)) && typeof(T) != typeof(Object))
				return (T)(Object)new Texture2D(2, 2) { name = leaf };
			if (!typeof(T).IsAssignableFrom(typeof(GameObject))) return null;
			// No art here: a blank model of unit size stands in for it.
			var placeholder = new GameObject(leaf);
			placeholder.AddComponent<MeshRenderer>();
			Add(path, placeholder);
			return (T)(Object)placeholder;
		}
	}
}

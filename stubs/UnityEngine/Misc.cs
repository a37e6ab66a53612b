// Stand-in for the Unity engine's services (the engine is not here): Time, Debug, PlayerPrefs, WWW, WWWForm, Application, Screen, SystemInfo, GUILayout, SceneManager.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
	public static class Time {
		internal static double now;
		public static float time => (float)now;
		// Scaled by timeScale.
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Debug {
		public static void Log(object message, Object context = null) => Console.WriteLine(message);
		public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message, Object context = null) => Console.Error.WriteLine("Error: " + message);
	}

	// Strings kept in memory for the run.
	public static class PlayerPrefs {
		static Dictionary<string, string> prefs = new Dictionary<string, string>();
		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetString(string key, string value) => prefs[key] = value;
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteKey(string key) => prefs.Remove(key);
		public static void DeleteAll() => prefs.Clear();
		public static void Save() { }
	}

	// No network here: every request is done at once with a blank texture.
	public class WWW {
		public WWW(string url) { }
		public Texture2D texture => new Texture2D(8, 8);
	}

	public class WWWForm {
		List<(string name, byte[] data, string file)> parts = new List<(string, byte[], string)>();
		public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value), null));
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null) => parts.Add((fieldName, contents, fileName));
	}

	public static class Application {
		public static bool isEditor => false;
	}

	public static class Screen {
		public static int width = 800, height = 480;
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo {
		public static DeviceType deviceType = DeviceType.Desktop;
	}

	public static class GUILayout {
		// The labels drawn in the last OnGUI pass.
		public static IList<string> Labels = new List<string>();
		public static void Label(string text) => Labels.Add(text);
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// Within a frame the load happens at its end; outside one, at once.
		public static void LoadScene(string sceneName) {
			if (Host.inFrame) Host.pendingScene = sceneName;
			else Host.Load(sceneName);
		}
	}
}

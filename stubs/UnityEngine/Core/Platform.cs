// Stand-in for the Unity engine (UnityEngine): Time, Random, Input, Screen, Application, PlayerPrefs (JSON file under
// persistentDataPath), Debug (stdout), SystemInfo, SceneManagement.SceneManager, Camera, RectTransformUtility, Resources, TextAsset, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
public static class Time {
	public static float time { get; internal set; }
	public static float deltaTime { get; internal set; }
	public static int frameCount { get; internal set; }
}

public static class Random {
	static System.Random rng = new System.Random();
	public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
	public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	public static float value => (float)rng.NextDouble();
}

public enum KeyCode { Escape = 27 }
public enum DeviceOrientation { LandscapeLeft = 3, LandscapeRight = 4 }
public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }
public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

public static class Input {
	internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
	internal static bool pressed;
	public static Vector3 mousePosition { get; internal set; }
	public static bool multiTouchEnabled { get; set; } = true;
	/// <summary>
	/// Always LandscapeLeft here, where Unity reports the device's current orientation.
	/// </summary>
	public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;
	public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	public static bool GetMouseButton(int button) => button == 0 && pressed;
	public static int touchCount => pressed ? 1 : 0;
	internal static void Reset() { down.Clear(); pressed = false; mousePosition = default; }
}

public static class Screen {
	public static int width { get; set; } = 1136;
	public static int height { get; set; } = 640;
	public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
}

public static class SystemInfo {
	public static string deviceModel => "Stand-in PC";
}

public static class Application {
	static string Env(string n) { var v = Environment.GetEnvironmentVariable(n); return string.IsNullOrEmpty(v) ? null : v; }
	static string Dir(string p) { Directory.CreateDirectory(p); return p; }
	public static string persistentDataPath => Dir(Path.GetFullPath(Env("GAME_DATA_PATH") ??
		Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "DisneyJuniorPlay")));
	public static string temporaryCachePath => Dir(Path.GetFullPath(Env("GAME_CACHE_PATH") ?? Path.Combine(persistentDataPath, "..", "DisneyJuniorPlayCache")));
	public static string loadedLevelName => EngineHost.activeScene;
	public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork; // the host sets it
	/// <summary>
	/// Only logs the URL; Unity opens it with the system's handler.
	/// </summary>
	public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
	/// <summary>
	/// Only logs; Unity closes the player application.
	/// </summary>
	public static void Quit() => Debug.Log("Application.Quit");
}

public static class PlayerPrefs {
	static Dictionary<string, object> prefs; // int or string values
	static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
	static Dictionary<string, object> P {
		get {
			if (prefs != null) return prefs;
			prefs = new Dictionary<string, object>();
			if (System.IO.File.Exists(File))
				foreach (var p in JsonDocument.Parse(System.IO.File.ReadAllText(File)).RootElement.EnumerateObject())
					prefs[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetInt32();
			return prefs;
		}
	}
	public static void Reload() => prefs = null;
	public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
	public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
	/// <summary>
	/// Every set writes the whole JSON file at once, where Unity writes PlayerPrefs to disk on Save
	/// or when the application quits.
	/// </summary>
	public static void SetInt(string key, int value) { P[key] = value; Save(); }
	public static void SetString(string key, string value) { P[key] = value; Save(); }
	public static bool HasKey(string key) => P.ContainsKey(key);
	public static void DeleteKey(string key) { if (P.Remove(key)) Save(); }
	public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(P, new JsonSerializerOptions { WriteIndented = true }));
}

public static class Debug {
	public static void Log(object message) => Console.WriteLine(message);
	public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
	public static void LogError(object message) => Console.WriteLine("Error: " + message);
	public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
}

public class Camera : Behaviour {
	static Camera _main;
	public static Camera main => _main ??= new Camera();
	/// <summary>
	/// Returns the screen point unchanged; Unity maps it through the camera's projection.
	/// </summary>
	public Vector3 ScreenToWorldPoint(Vector3 position) => position;
}

public static class RectTransformUtility {
	public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
		// Subtracts only the rect's world position and always returns true, ignoring the camera,
		// rotation and scale. Unity returns false when the point cannot be projected onto the
		// rect's plane.
		localPoint = screenPoint - (Vector2)rect.position; return true;
	}
}

public class TextAsset : Object { }

public static class Resources {
	// no asset bundle here: a blank clip named after the path (the callers load sound effects)
	public static Object Load(string path) => AudioClip.CreateBlank(path);
}

public sealed class SerializeField : Attribute { }
public sealed class ExecuteInEditMode : Attribute { }
public sealed class DisallowMultipleComponent : Attribute { }
public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
public sealed class RequireComponent : Attribute {
	public Type m_Type0, m_Type1;
	public RequireComponent(Type requiredComponent, Type requiredComponent2 = null) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
}
}

namespace UnityEngine.SceneManagement {
public struct Scene { public string name { get; internal set; } }
public static class SceneManager {
	public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;
	public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
}
}

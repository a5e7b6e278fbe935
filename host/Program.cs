// The start: does Unity's part for the script layer and no more. Starts the content server
// stand-in, makes the app-wide objects, loads the first scene, runs the frames and reads typed lines
// (from stdin, or from the file given as first argument; `#` starts a comment):
//   tick [N]                  N frames (default 1)
//   key <KeyCode>             the key is down for one frame (`key escape`: Android's back button)
//   tap X Y                   pointer down and up at the screen position
//   drag X1 Y1 X2 Y2 [STEPS]  pointer down at 1, moved to 2 in STEPS frames (default 5), up at 2
//   call PATH TYPE.METHOD [ARGS]  a button's on-click: a public method of the component TYPE of the active
//                             object PATH of the loaded scene (names from the root, `/` between; the app-wide
//                             objects, PackManager, SoundManager..., are in no scene: refused), arguments
//                             converted to the parameters (int, float, bool, string, enum; "quotes" keep spaces); an IEnumerator
//                             is started as a coroutine on the component. TYPE.EVENT [ARG] invokes the listeners
//                             of a public event or delegate member (Button.onClick, Toggle.onValueChanged true, Clicker.OnClick);
//                             TYPE.PROPERTY VALUE sets a property as the user does (InputField.text "Ann": typing)
//   link URL                  the platform hands DeepLinkManager a deep link (also `--link URL` at start)
//   pause / resume            OnApplicationPause(true / false) to every behaviour
//   show                      prints the active objects with their texts, images and toggles: the screen
//   quit                      OnApplicationQuit, stops the server, exits 0 (so do the end of the input and
//                             the app's own quit, AppUtils.Quit)
// Every command but tick, show and quit is followed by Settle frames (the first one sees the input).
// Frames are 1/30 s and run in real time, as on a device (downloads from the server take real time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public static class App {
	public const int Settle = 2;
	public const float FrameSeconds = 1f / 30;

	public static ContentServer Server { get; private set; }

	static readonly Stopwatch clock = Stopwatch.StartNew();

	// Starts the app as a device does on a fresh process: settings, server, app-wide objects, the first scene.
	public static void Start(string link = null) {
		if (Server != null) {
			Server.Stop();
		}
		EngineHost.Reset();
		PlayerPrefs.Reload();
		ResetAppState();
		int.TryParse(Environment.GetEnvironmentVariable("CONTENT_SERVER_PORT"), out int port);
		Server = new ContentServer(Math.Max(port, 0));
		if (port >= 0) {
			Server.Start(); // CONTENT_SERVER_PORT=-1: the server is down (no internet)
		}
		Application.internetReachability = port >= 0 ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		Environment.SetEnvironmentVariable("AMPS_SERVER_URL", Server.BaseUrl);
		Screen.width = 1136;
		Screen.height = 640;
		EngineHost.SceneBuilder = Scenes.Build;
		Scenes.CreateAppObjects();
		if (link != null) {
			try {
				Link(link);
			} catch (Exception e) {
				Debug.LogException(e); // as Unity logs an exception thrown by the platform's callback and goes on
			}
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene(Configuration.SplashSceneName);
		EngineHost.SendApplicationPause(false);
		Frames(Settle);
	}

	// What a new process starts with (a run in the same process, as the tests do, starts over).
	static void ResetAppState() {
		AssetsServer.Default = new UnityAmpsAssetsServer();
		CoreData.Bundles = new List<Bundle>();
		CoreData.Packs = new List<Pack>();
		CoreData.PackShopItems = new List<PackShopItem>();
		CoreData.HomeMessage = new List<HomeMessage>();
		CoreData.HelpCopy = null;
		typeof(AppUtils).GetProperty("WasQuitted").SetValue(null, false);
		SplashLayer.NextScene = "Menu";
		MenuController.NextScreen = MenuController.Screen.Profiles;
		ParentsAreaLayer.PackToBuy = null;
	}

	// Runs one typed line; false after `quit` (or once the app quit itself). A line that fails is reported
	// and the run goes on.
	public static bool RunLine(string line) {
		var a = Words(line);
		if (a.Count == 0 || a[0].StartsWith("#")) {
			return true;
		}
		int frames = Settle;
		try {
			switch (a[0]) {
			case "tick":
				frames = a.Count > 1 ? int.Parse(a[1]) : 1;
				break;
			case "show":
				Console.Write(Show());
				return true;
			case "quit":
				Quit();
				return false;
			case "key":
				EngineHost.KeyDown(Enum.Parse<KeyCode>(a[1], true));
				break;
			case "tap":
				var p = new Vector2(F(a[1]), F(a[2]));
				EngineHost.PointerDown(p);
				Frames(1);
				EngineHost.PointerUp(p);
				break;
			case "drag":
				Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), a.Count > 5 ? int.Parse(a[5]) : 5);
				break;
			case "call":
				Call(a[1], a[2], a.Skip(3).ToArray());
				break;
			case "link":
				Link(a[1]);
				break;
			case "pause":
			case "resume":
				EngineHost.SendApplicationPause(a[0] == "pause");
				break;
			default:
				throw new ArgumentException("unknown command");
			}
		} catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException);
		} catch (Exception e) {
			Debug.LogError(line.Trim() + ": " + e.Message);
		}
		Frames(frames);
		if (AppUtils.WasQuitted) {
			Quit();
			return false;
		}
		return true;
	}

	// Runs frames until the condition holds (at most maxFrames); whether it holds.
	public static bool TickUntil(Func<bool> condition, int maxFrames = 1800) {
		for (int i = 0; i < maxFrames && !condition(); i++) {
			Frames(1);
		}
		return condition();
	}

	public static void Quit() {
		EngineHost.SendApplicationQuit();
		if (Server != null) {
			Server.Stop();
		}
		Server = null;
	}

	// The platform hands a deep link to the app.
	static void Link(string url) {
		DeepLinkManager.Instance.onDeeplink(url);
	}

	static void Frames(int n) {
		for (int i = 0; i < n; i++) {
			try {
				EngineHost.Tick(FrameSeconds);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			int wait = (int)(FrameSeconds * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0) {
				Thread.Sleep(wait);
			}
			clock.Restart();
		}
	}

	static void Drag(Vector2 from, Vector2 to, int steps) {
		EngineHost.PointerDown(from);
		for (int i = 1; i <= steps; i++) {
			Frames(1);
			EngineHost.PointerDrag(Vector2.Lerp(from, to, (float)i / steps));
		}
		Frames(1);
		EngineHost.PointerUp(to);
	}

	// The active object at the path from the roots, without making missing ones.
	public static GameObject Find(string path) {
		var names = path.Split('/');
		var t = EngineHost.RootObjects.Where(g => g.activeInHierarchy && g.name == names[0]).Select(g => g.transform).FirstOrDefault();
		foreach (var name in names.Skip(1)) {
			t = t == null ? null : t.Cast<Transform>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.name == name);
		}
		return t == null ? null : t.gameObject;
	}

	static void Call(string path, string typeAndMethod, string[] args) {
		var go = Find(path) ?? throw new ArgumentException("no active object " + path);
		if (go.scene.name == "DontDestroyOnLoad") {
			throw new ArgumentException("no object " + path + " in the loaded scene"); // an app-wide object: no button reaches it
		}
		int dot = typeAndMethod.LastIndexOf('.');
		var type = typeAndMethod.Substring(0, dot);
		var c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == type || x.GetType().FullName == type)
			?? throw new ArgumentException("no component " + type + " on " + path);
		var name = typeAndMethod.Substring(dot + 1);
		object target = c;
		var flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public; // what a button reaches: public members
		var property = c.GetType().GetProperty(name, flags);
		var field = c.GetType().GetField(name, flags)
			?? (c.GetType().GetEvent(name, flags) != null ? c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) : null); // a public event's delegate
		if (property != null && property.GetSetMethod() != null && args.Length == 1) {
			property.SetValue(c, Value(property.PropertyType, args[0]));
			return;
		}
		if (property != null || field != null) {
			// an event or a delegate (a button's onClick, a toggle's onValueChanged, Clicker.OnClick): invoke it
			target = property != null ? property.GetValue(c) : field.GetValue(c);
			name = "Invoke";
		}
		var m = target.GetType().GetMethods(flags)
			.FirstOrDefault(x => x.Name == name && x.GetParameters().Length >= args.Length && x.GetParameters().Skip(args.Length).All(q => q.IsOptional))
			?? throw new ArgumentException("no method " + name + " with " + args.Length + " arguments on " + type);
		var values = m.GetParameters().Select((q, i) => i >= args.Length ? q.DefaultValue : Value(q.ParameterType, args[i])).ToArray();
		var r = m.Invoke(m.IsStatic ? null : target, values);
		if (r is IEnumerator e) {
			((MonoBehaviour)c).StartCoroutine(e);
		}
	}

	// The screen: the active objects (the sound players left out) with their texts, images, toggles and scripts.
	public static string Show() {
		var sb = new StringBuilder();
		foreach (var root in EngineHost.RootObjects) {
			Show(root.transform, 0, sb);
		}
		return sb.ToString();
	}

	static void Show(Transform t, int depth, StringBuilder sb) {
		if (!t.gameObject.activeInHierarchy || t.GetComponents<AudioSource>().Length > 0) {
			return;
		}
		sb.Append(new string(' ', depth * 2) + t.name);
		foreach (var c in t.GetComponents<Component>()) {
			if (c is Text text) {
				sb.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
			} else if (c is Toggle toggle) {
				sb.Append(toggle.isOn ? " (on)" : " (off)");
			} else if (c is Image image) {
				var sprite = image.sprite;
				sb.Append(" <" + (sprite == null ? "" : sprite.name != "" ? sprite.name : sprite.texture == null ? "" : sprite.texture.name) + ">");
			} else if (c.GetType().Assembly == typeof(Profiles).Assembly) {
				sb.Append(" [" + c.GetType().Name + "]");
			}
		}
		sb.AppendLine();
		foreach (Transform child in t) {
			Show(child, depth + 1, sb);
		}
	}

	static object Value(Type t, string s) {
		return t.IsEnum ? Enum.Parse(t, s, true) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static float F(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// The words of a line; "double quotes" keep spaces.
	static List<string> Words(string line) {
		var words = new List<string>();
		foreach (System.Text.RegularExpressions.Match w in System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|(\\S+)")) {
			words.Add(w.Groups[1].Success ? w.Groups[1].Value : w.Groups[2].Value);
		}
		return words;
	}
}

public static class Program {
	public static int Main(string[] args) {
		int l = Array.IndexOf(args, "--link");
		string link = l >= 0 && l + 1 < args.Length ? args[l + 1] : null;
		var script = args.Where((x, i) => x != "--link" && (i == 0 || args[i - 1] != "--link")).FirstOrDefault();
		App.Start(link);
		var input = script == null ? Console.In : new StreamReader(script);
		for (string line; (line = input.ReadLine()) != null;) {
			if (!App.RunLine(line)) {
				return 0;
			}
		}
		App.Quit();
		return 0;
	}
}

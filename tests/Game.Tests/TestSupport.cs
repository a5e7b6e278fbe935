using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests {

// Each test on a fresh data folder: GAME_DATA_PATH and GAME_CACHE_PATH in a new temp folder, settings re-read from it,
// no objects left; Dispose quits the app if a test started it and undoes the rest. With the helpers the tests share.
public abstract class TestDataFolder : IDisposable {
	/// <summary>
	/// A new GUID is used per test, so no data is left from an earlier test.
	/// </summary>
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// The builder is captured at construction and restored in Dispose.
	/// </summary>
	readonly Func<string, bool> oldBuilder = EngineHost.SceneBuilder;

	protected TestDataFolder() {
		// The environment variables are set before PlayerPrefs.Reload so that settings are read
		// from the new folder. Only the cache folder is created here.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dataDir, "data"));
		Environment.SetEnvironmentVariable("GAME_CACHE_PATH", Path.Combine(dataDir, "cache"));
		Directory.CreateDirectory(Path.Combine(dataDir, "cache"));
		PlayerPrefs.Reload();
		EngineHost.Reset();
	}

	// No PlayerPrefs.Reload here: with the settings cleared it would read (and make) the user's own data folder.
	public virtual void Dispose() {
		if (App.Server != null) {
			App.Quit();
		}
		EngineHost.Reset();
		EngineHost.SceneBuilder = oldBuilder;
		SKPaymentQueue.TestClearPurchases();
		foreach (var name in new[] { "GAME_DATA_PATH", "GAME_CACHE_PATH", "AMPS_SERVER_URL", "CONTENT_SERVER_PORT" }) {
			Environment.SetEnvironmentVariable(name, null);
		}
		// The folder is deleted last, after the app has quit.
		Directory.Delete(dataDir, true);
	}

	protected static void Tick(int frames) {
		for (int i = 0; i < frames; i++) {
			EngineHost.Tick();
		}
	}

	/// <summary>
	/// The condition is checked before each frame. With frames 0 it is only checked once, and the
	/// result is the final check.
	/// </summary>
	protected static bool TickUntil(Func<bool> done, int frames = 3000) {
		for (int i = 0; i < frames && !done(); i++) {
			EngineHost.Tick();
		}
		return done();
	}

	protected static T Field<T>(object o, string name) {
		// This finds only fields declared on the runtime type, not private fields of base types,
		// and throws if there is no field by that name.
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	protected static void Run(params string[] lines) {
		foreach (var line in lines) {
			App.RunLine(line);
		}
	}

	// Makes the profile Ann on the profile screen and plays with her (she is the last-played child).
	protected static void CreateAnn() {
		Run("call Menu/Profiles Profiles.NewProfileName 0", "call Menu/Profiles/profileNameInputField InputField.text Ann",
			"call Menu/Profiles Profiles.NewProfileAvatar", "call Menu/Profiles Profiles.AvatarPictureSelected 1",
			"call Menu/Profiles Profiles.CreateNewProfile", "tick 30", "call Menu/Profiles Profiles.NewProfileName 0");
	}

	protected static bool Shown(string path) {
		return App.Find(path) != null;
	}

	protected static string TextOf(string path) {
		return App.Find(path).GetComponent<Text>().text;
	}
}

// The sample pack installed as the splash leaves it, with the app's objects and the child Ann playing.
public static class SamplePack {
	public const string Id = "Disney.Calbevo.Packs.DJFavourites";

	public static Child Install() {
		// The pack list is cleared so that only this pack is listed.
		CoreData.Packs.Clear();
		AssetsServer.Default = new UnityAmpsAssetsServer();
		string from = Path.Combine(AppContext.BaseDirectory, "content", "DJFavourites_en_1136x640", "DJFavourites");
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
			// The path is taken from the new server, which replaced the old one above.
			string to = Path.Combine(AssetsServer.Default.GetPackPath(Id), Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		EngineHost.SceneBuilder = Scenes.Build;
		Scenes.CreateAppObjects();
		var child = new Child { Name = "Ann" }; // after the data folder is set: a new child reads the saved ones
		ChildManager.Instance.AddChild(child);
		ChildManager.CurrentChild = child;
		return child;
	}
}

// The console output from here to Dispose.
public sealed class ConsoleLog : IDisposable {
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// Dispose puts this writer back, even if other code has redirected the console since.
	/// </summary>
	readonly TextWriter stdout = Console.Out;

	public ConsoleLog() {
		Console.SetOut(log);
	}

	public override string ToString() {
		return log.ToString();
	}

	public void Dispose() {
		Console.SetOut(stdout);
	}
}
}

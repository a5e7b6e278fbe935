namespace GameTests; // inside a namespace Xunit's Assert is found before src's global Assert

using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

// The start (host/): scene loading from the first scene, and the typed lines.
public class HostTests : IDisposable {
	readonly string dir = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));

	public HostTests() {
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dir, "data"));
		Environment.SetEnvironmentVariable("GAME_CACHE_PATH", Path.Combine(dir, "cache"));
	}

	public void Dispose() {
		App.Quit();
		Directory.Delete(dir, true);
	}

	[Fact]
	public void StartsOnTheSplashWhichLoadsItsDataThenOpensTheProfileScreen() {
		App.Start();
		Assert.Equal("Splash", SceneManager.GetActiveScene().name);
		Assert.NotNull(App.Find("Loading"));

		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
		Assert.Contains(CoreData.Packs, p => p.packId == "Disney.Calbevo.Packs.DJFavourites");
		Assert.True(App.TickUntil(() => App.Find("Menu/Profiles/Center/Profile3") != null, 60));
		Assert.Null(App.Find("Menu/PackArea"));
		Assert.Contains("Profile0", App.Show());
	}

	[Fact]
	public void ALineThatFailsIsReportedAndTheRunGoesOn() {
		App.Start();
		var output = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(output);
		try {
			Assert.True(App.RunLine("call DeepLinkManager NoSuchComponent.Show"));
			Assert.True(App.RunLine("jump 3"));
			Assert.True(App.RunLine("call DeepLinkManager DeepLinkManager.onDeeplink disneyjuniorplay://view/store"));
			Assert.True(App.RunLine("show"));
			Assert.False(App.RunLine("quit"));
		} finally {
			Console.SetOut(stdout);
		}
		var text = output.ToString();
		Assert.Contains("Error: call DeepLinkManager NoSuchComponent.Show: no component NoSuchComponent on DeepLinkManager", text);
		Assert.Contains("Error: jump 3: unknown command", text);
		Assert.True(DeepLinkManager.Instance.IsDeeplinkValid);
		Assert.Contains("DeepLinkManager [DeepLinkManager]", text);
	}
}

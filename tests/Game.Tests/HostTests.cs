namespace GameTests; // inside a namespace Xunit's Assert is found before src's global Assert

using Game.Tests;
using UnityEngine.SceneManagement;
using Xunit;

// The start (host/): scene loading from the first scene, and the typed lines.
public class HostTests : TestDataFolder {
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
		var output = new ConsoleLog();
		using (output) {
			Assert.True(App.RunLine("call DeepLinkManager NoSuchComponent.Show"));
			Assert.True(App.RunLine("jump 3"));
			Assert.True(App.RunLine("call DeepLinkManager DeepLinkManager.onDeeplink disneyjuniorplay://view/store"));
			Assert.True(App.RunLine("show"));
			Assert.False(App.RunLine("quit"));
		}
		var text = output.ToString();
		Assert.Contains("Error: call DeepLinkManager NoSuchComponent.Show: no component NoSuchComponent on DeepLinkManager", text);
		Assert.Contains("Error: jump 3: unknown command", text);
		Assert.True(DeepLinkManager.Instance.IsDeeplinkValid);
		Assert.Contains("DeepLinkManager [DeepLinkManager]", text);
	}
}

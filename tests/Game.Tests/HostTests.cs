namespace GameTests; // inside a namespace Xunit's Assert is found before src's global Assert

using Game.Tests;
using UnityEngine.SceneManagement;
using Xunit;

// The start (host/): scene loading from the first scene.
public class HostTests : TestDataFolder {
	[Fact]
	public void StartsOnTheSplashWhichLoadsItsDataThenOpensTheProfileScreen() {
		App.Start();
		Assert.Equal("Splash", SceneManager.GetActiveScene().name);
		Assert.NotNull(App.Find("Loading"));

		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
		Assert.Contains(CoreData.Packs, p => p.packId == "Disney.Calbevo.Packs.DJFavourites");
		// Profile3 appearing means all four slots have been built, which comes some ticks after
		// the scene change.
		Assert.True(App.TickUntil(() => App.Find("Menu/Profiles/Center/Profile3") != null, 60));
		// The pack area waits for a profile to be chosen.
		Assert.Null(App.Find("Menu/PackArea"));
		Assert.Contains("Profile0", App.Show());
	}
}

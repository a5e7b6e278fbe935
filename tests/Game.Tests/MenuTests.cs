using System;
using System.Linq;
using Game.Tests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace MenuTestsOfMenus;

using Assert = Xunit.Assert; // src/ has an Assert of its own

// The Menu scene's jobs through the host: profiles (issue 5), pack menu -> pack area -> game (issue 6),
// and the splash without a server (issue 4).
public class MenuTests : TestDataFolder {
	static void StartToProfiles() {
		App.Start();
		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
		Run("tick 30"); // the profile slots inflate
	}

	static void CreateProfile(int slot, string name, int avatar) {
		// Clearing the field to "" checks that Accept needs a name.
		Run("call Menu/Profiles Profiles.NewProfileName " + slot, "call Menu/Profiles/profileNameInputField InputField.text \"\"");
		Assert.Null(App.Find("Menu/Profiles/Name/Accept")); // no name, no Accept
		Run("call Menu/Profiles/profileNameInputField InputField.text \"" + name + "\"");
		Assert.NotNull(App.Find("Menu/Profiles/Name/Accept"));
		Run("call Menu/Profiles Profiles.NewProfileAvatar",
			"call Menu/Profiles Profiles.AvatarPictureSelected " + avatar,
			"call Menu/Profiles Profiles.CreateNewProfile",
			"tick 30");
	}

	static string SlotName(int slot) {
		return TextOf("Menu/Profiles/Center/Profile" + slot + "/Name");
	}

	[Fact]
	public void TwoProfilesAreKeptAcrossARestartAndOneIsDeleted() {
		StartToProfiles();
		CreateProfile(0, "Ann", 1);
		CreateProfile(1, "Ben", 2);

		// Starting again stands for a restart, so the profiles must come from PlayerPrefs.
		StartToProfiles(); // a new run: the children come back from PlayerPrefs
		var manager = ChildManager.Instance;
		Assert.Equal(new[] { ("Ann", 1), ("Ben", 2) }, new[] { 0, 1 }.Select(i => (manager.GetChild(i).Name, manager.GetChild(i).ImageIdx)));
		Assert.Null(manager.GetChild(2));
		Assert.Equal("Ben", SlotName(1));

		int annId = manager.GetChild(0).IdNum;
		// Deleting slot 0 moves Ben down to slot 0 and removes Ann's saved child key.
		Run("call Menu/Profiles Profiles.DeleteProfile 0", "call Menu/Profiles Profiles.DeleteProfileAccept", "tick 30");
		Assert.Equal("Ben", manager.GetChild(0).Name);
		Assert.Null(manager.GetChild(1));
		Assert.False(PlayerPrefs.HasKey(annId + ".Child"));
		Assert.Equal("Ben", SlotName(0));
	}

	[Fact]
	public void AProfileMadeWithTheDefaultPictureComesBackAfterARestart() {
		StartToProfiles();
		Run("call Menu/Profiles Profiles.NewProfileName 0", "call Menu/Profiles/profileNameInputField InputField.text Ann",
			"call Menu/Profiles Profiles.NewProfileAvatar", "call Menu/Profiles Profiles.CreateNewProfile", "tick 30"); // no photo: null is saved
		StartToProfiles();
		Assert.NotNull(ChildManager.Instance.GetChild(0));
	}

	[Fact]
	public void BackFromTheAvatarConfirmationGoesBackToThePicturesAndDeletesTheTakenPhoto() {
		StartToProfiles();
		Run("call Menu/Profiles Profiles.NewProfileName 0", "call Menu/Profiles/profileNameInputField InputField.text Ann",
			"call Menu/Profiles Profiles.NewProfileAvatar", "call Menu/Profiles Profiles.AvatarPictureSelected 0", "call Menu/Profiles Profiles.TakeSelfie");
		string photos = System.IO.Path.Combine(Application.persistentDataPath, "Photos");
		Assert.Single(System.IO.Directory.GetFiles(photos));
		Run("key escape");
		Assert.False(Shown("Menu/Profiles/Selfie")); // not the camera again
		Assert.Empty(System.IO.Directory.GetFiles(photos));
	}

	[Fact]
	public void ChoosingThePackOpensItsAreaWhoseCentredItemLoadsItsGame() {
		StartToProfiles();
		CreateProfile(0, "Ann", 1);
		Run("call Menu/Profiles Profiles.NewProfileName 0", "tick 30"); // choose Ann: the pack menu
		Assert.NotNull(App.Find("Menu/PackMenu/Content/Disney.Calbevo.Packs.DJFavourites"));

		Run("tap 568 320"); // the centred pack
		Assert.Equal("Disney.Calbevo.Packs.DJFavourites", ChildManager.CurrentChild.CurrentPack.packId);
		Assert.Null(App.Find("Menu/PackMenu"));
		Assert.NotNull(App.Find("Menu/PackArea"));

		Run("tick 45"); // the pack area's intro scroll: one item per content, titled in the pack's font colour
		var pack = ChildManager.CurrentChild.CurrentPack;
		Assert.Equal("d_j_favourites_catching", pack.Content.First().DMOAnalyticsId); // each item is read with its pack
		var titles = UnityEngine.Object.FindObjectsOfType<Clicker>().SelectMany(c => c.transform.Cast<Transform>()).Where(t => t.name == "Title").Select(t => t.GetComponent<Text>()).ToList();
		Assert.Equal(pack.Content.Select(c => c.Title), titles.Select(t => t.text));
		Assert.NotEqual(Color.white, pack.fontColor);
		Assert.All(titles, t => Assert.Equal(pack.fontColor, t.color));

		Run("key escape"); // back to the pack menu, once
		Assert.NotNull(App.Find("Menu/PackMenu"));
		Assert.Null(App.Find("Menu/PackArea"));
		// Reopens the pack area: 20 ticks for the menu, the tap, then 45 ticks for the intro.
		Run("tick 20", "tap 568 320", "tick 45");

		// Game scene names short-circuit to true, so Scenes.Build is never called for them.
		EngineHost.SceneBuilder = name => name.StartsWith("Game") || Scenes.Build(name); // the game scene itself is not under test
		Run("tap 946 320", "tick 30"); // the item right of the centre scrolls to the centre (only the item tapped gets the tap)
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		// The second content in the pack, now centred, opens on a tap.
		Run("tap 568 320");
		Assert.Equal("whackamole", ChildManager.CurrentChild.CurrentContent.Type);
		Assert.Equal("GameWhackAMole", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void WithoutServerAndNothingInstalledTheSplashAsksToRetryOrQuit() {
		// Port -1 is taken as the server being down.
		Environment.SetEnvironmentVariable("CONTENT_SERVER_PORT", "-1"); // the server is down
		App.Start();

		Assert.True(App.TickUntil(() => App.Find("Loading/MessagePrompt") != null, 300));
		// Compared with the localised text, so the test holds in any language.
		string noInternet = SmartLocalization.LanguageManager.Instance.GetTextValue("T_NoInternet");
		Assert.Equal(noInternet, App.Find("Loading/MessagePrompt/Message").GetComponent<Text>().text);
		Assert.Equal("Splash", SceneManager.GetActiveScene().name);
	}
}

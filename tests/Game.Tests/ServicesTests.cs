/*
 * Drives the help, settings, rate-this-app, deep-link, sound and analytics flows through the App
 * host, mostly by calling UI methods by path and ticking frames. Text written to the console is
 * captured by a ConsoleLog, and assertions search that text for OpenURL lines, "Play ..." sound
 * lines and "[analytics]" events. The Start helper is called several times in one test to restart
 * the app, optionally with a link, and settings saved in one run are expected to hold in the next.
 */
using System.IO;
using System.Linq;
using Game.Tests;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ServicesTestsOfServices {
using Assert = Xunit.Assert; // src/ has an Assert of its own

// Help, settings and "rate this app" (issue 16), deep links (17), sound (18), analytics and app pause/quit (20),
// through the host; the log (Debug.Log, the analytics and store stand-ins) is read from the console.
public class ServicesTests : TestDataFolder {
	/// <summary>
	/// Prefix of the deep links passed to App.Start; the rest of the link picks the view, such as
	/// "store", "carousel" or "packages/" followed by a pack id.
	/// </summary>
	const string Link = "disneyjuniorplay://view/";
	/// <summary>
	/// Lives as long as the test instance; one test records log.ToString().Length before a restart
	/// and searches only the text after it.
	/// </summary>
	readonly ConsoleLog log = new ConsoleLog();

	public override void Dispose() {
		// The console capture is released before the base class's own disposal runs.
		log.Dispose();
		base.Dispose();
	}

	// Starts the app (with a deep link) and lets the splash open the next scene.
	static void Start(string link = null) {
		App.Start(link);
		// Waits for whichever scene the splash opens (Menu, or ParentsArea for a store link)
		// rather than naming one.
		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name != "Splash"));
		// Lets the opened scene build its UI before the test looks for its objects.
		Run("tick 30");
	}

	// A first run that makes the profile Ann.
	static void StartWithAnn() {
		Start();
		CreateAnn();
	}

	static AudioSource Music() {
		// Cast<Transform> walks only direct children, so "Music/Background" is matched as one
		// child's full name, not as a path; First throws if no such child exists.
		return SoundManager.Instance.transform.Cast<Transform>().First(t => t.name == "Music/Background").GetComponent<AudioSource>();
	}

	[Fact]
	public void HelpTabsShowFaqAndAboutAndOpenTheTermsAfterThePromptAndSettingsGoBackToTheMenu() {
		Start();
		// OnPinCorrect is called directly, so the parents' gate question is never answered here.
		Run("call Menu/Profiles Profiles.OpenStore", "call Canvas/ParentsArea ParentsAreaLayer.OnPinCorrect", "call Canvas/ParentsArea ParentsAreaLayer.OnHelpPressed");
		const string help = "Canvas/ParentsArea/Help/";
		// The FAQ tab is the one shown when help opens.
		Assert.Equal(("FAQ", "How do I download packs? Open the shop in the parents area."), (TextOf(help + "panelTitle"), TextOf(help + "panelText")));

		Run("call " + help + "Tabs/About Toggle.isOn true");
		Assert.Equal(("About", "Disney Junior Play. Contact customer service for help."), (TextOf(help + "panelTitle"), TextOf(help + "panelText")));

		Run("call " + help + "Tabs/TOS Toggle.isOn true");
		// Choosing the terms tab only shows the exit prompt; the URL is opened only once Confirm
		// is called.
		Assert.True(Shown(help + "exitPrompt"));
		Assert.DoesNotContain("OpenURL", log.ToString());
		Run("call " + help + "exitPrompt ExitPrompt.Confirm");
		Assert.Contains("OpenURL https://example.com/terms", log.ToString());
		Assert.False(Shown(help + "exitPrompt"));

		// Two escapes close help and then the shop, returning to the Menu scene; the 30 ticks let
		// Menu load before settings are opened from it.
		Run("key escape", "key escape", "tick 30", "call Menu/Profiles Profiles.OpenKFTUSettings"); // help -> shop -> Menu
		Assert.Equal("SettingsAndHelp", SceneManager.GetActiveScene().name);
		Assert.True(Shown("SettingsAndHelp/Settings"));
		Assert.False(Shown("SettingsAndHelp/Help"));
		Run("key escape");
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Runs the rate flow once with each answer to the "enjoying" question.
	/// </summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheRateFlowAfterAPurchaseRatesOnYesAndLeadsToHelpOnNoAndIsNotOfferedAgain(bool enjoying) {
		const string details = "Canvas/ParentsArea/Details";
		StartWithAnn();
		// A second start with the profile already saved; the link opens the shop page of a pack
		// that is not owned.
		Start(Link + "packages/Disney.Calbevo.Packs.MickeyFriends"); // the shop's page of the pack
		// Marks the bundle, whose id differs from the pack id, as bought, so BuyPressed ends in a
		// successful purchase.
		SKPaymentQueue.TestMarkPurchased("Cytera.Disneyjnr.Bundles.MickeyFriends");
		Run("call Canvas/ParentsArea ParentsAreaLayer.OnPinCorrect", "call " + details + " ParentsPackDetailsLayer.BuyPressed");
		Assert.True(App.TickUntil(() => Shown(details + "/BuyView/BuyingSuccessfulVariant"))); // bought and installed: the offer
		// Kept before the flow so the offer can still be checked after its view has been hidden.
		var rate = App.Find(details).GetComponent<ParentsPackDetailsLayer>().RateThisAppView;

		Run("call " + details + " ParentsPackDetailsLayer.StartRateThisAppFlow");
		Assert.True(Shown(details + "/RateThisAppView/EnjoyinDJPView"));
		// Builds the button method name, for example OnEnjoyingDPJYesButtonPressed when enjoying
		// is true.
		Run("call " + details + " ParentsPackDetailsLayer.OnEnjoyingDPJ" + (enjoying ? "Yes" : "No") + "ButtonPressed");
		Assert.True(Shown(details + "/RateThisAppView/" + (enjoying ? "RateThisApp" : "SorryToHearView")));
		Run("call " + details + " ParentsPackDetailsLayer." + (enjoying ? "OnRateThisAppYesButtonPressed" : "OnSorryToHearYesButtonPressed"));

		Assert.False(Shown(details + "/RateThisAppView"));
		Assert.Equal(enjoying, RateThisAppViewController.AppWasRated);
		// The store URL is opened only on the rating branch.
		Assert.Equal(enjoying, log.ToString().Contains("OpenURL http://play.google.com/store/apps/details?id=com.example.kidsplayapp"));
		if (enjoying) { // back on the purchase's result, without the offer
			Assert.True(Shown(details + "/BuyView/BuyingSuccessful"));
			Assert.False(Shown(details + "/BuyView/BuyingSuccessfulVariant"));
		} else {
			Assert.True(Shown("Canvas/ParentsArea/Help"));
		}
		// Both answers end the offer for good.
		Assert.False(rate.CanShowRateThisApp());
	}

	[Fact]
	public void ViewLinksOpenTheStoreOrTheLastChildsPackMenuAndUnknownViewsTheProfileScreen() {
		// No profile exists yet, and the store link still opens the ParentsArea scene.
		Start(Link + "store");
		Assert.Equal("ParentsArea", SceneManager.GetActiveScene().name);

		StartWithAnn();
		Start(Link + "carousel");
		Assert.Equal("Ann", ChildManager.CurrentChild.Name);
		Assert.True(Shown("Menu/PackMenu/Content/Disney.Calbevo.Packs.DJFavourites"));
		// Once the carousel link has been handled, DeepLinkManager no longer reports a valid link.
		Assert.False(DeepLinkManager.Instance.IsDeeplinkValid);

		// An unknown view name and a view with extra path segments both fall back to the profile
		// screen.
		foreach (var view in new[] { "nosuchview", "foo/bar" }) {
			Start(Link + view);
			Assert.True(Shown("Menu/Profiles/Center/Profile0/Name")); // the profile slots, as mainmenu shows them
		}
	}

	[Fact]
	public void PackageLinksOpenAnInstalledPacksAreaOrTheShopForAnotherOrThePackMenuForAnUnknownOne() {
		StartWithAnn();
		Start(Link + "packages/Disney.Calbevo.Packs.DJFavourites");
		Assert.Equal("Disney.Calbevo.Packs.DJFavourites", ChildManager.CurrentChild.CurrentPack.packId);
		Assert.True(Shown("Menu/PackArea"));
		Assert.False(Shown("Menu/PackMenu"));

		// This pack is served but not owned, so the link opens the shop with it as the pack to
		// buy.
		Start(Link + "packages/Disney.Calbevo.Packs.MickeyFriends");
		Assert.Equal("ParentsArea", SceneManager.GetActiveScene().name);
		Assert.Equal("Disney.Calbevo.Packs.MickeyFriends", ParentsAreaLayer.PackToBuy.packId);

		Start(Link + "packages/No.Such.Pack");
		Assert.Equal("Ann", ChildManager.CurrentChild.Name);
		Assert.True(Shown("Menu/PackMenu/Content/Disney.Calbevo.Packs.DJFavourites"));
		// The centred pack sits at 568,320; tapping it and waiting for the intro scroll opens its
		// area.
		Run("tap 568 320", "tick 45");
		Assert.True(Shown("Menu/PackArea"));
	}

	/// <summary>
	/// Covers a wrong scheme, too many path segments after "packages", and text that is not a URL
	/// at all.
	/// </summary>
	[Theory]
	[InlineData("http://view/store")]
	[InlineData("disneyjuniorplay://view/packages/a/b")]
	[InlineData("not a url")]
	public void OtherLinksAreIgnoredAndTheAppStartsAsUsual(string link) {
		Start(link);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.True(Shown("Menu/Profiles"));
		Assert.False(Shown("Menu/PackMenu"));
		Assert.False(DeepLinkManager.Instance.IsDeeplinkValid);
	}

	static bool IsOn(string path) {
		// Needs the path to exist and carry a Toggle; otherwise Find's result or the component is
		// null and this throws.
		return App.Find(path).GetComponent<UnityEngine.UI.Toggle>().isOn;
	}

	[Fact]
	public void TheSettingsSwitchesAreKeptAcrossARestartAndThePackAreaToggleTurnsTheMusicOn() {
		StartWithAnn();
		Assert.True(Music().isPlaying);
		Run("call Menu/Profiles Profiles.OpenKFTUSettings", "tick 5",
			"call SettingsAndHelp/Settings/Music Toggle.isOn false", "call SettingsAndHelp/Settings/VoiceOver Toggle.isOn false");
		Assert.False(Music().isPlaying);

		Start();
		Assert.False(Music().isPlaying);
		Assert.False(SoundManager.Instance.IsAudioCommentOn());
		Run("call Menu/Profiles Profiles.OpenKFTUSettings", "tick 5");
		Assert.False(IsOn("SettingsAndHelp/Settings/Music"));
		Assert.False(IsOn("SettingsAndHelp/Settings/VoiceOver"));
		// Leaves settings, chooses the profile in slot 0 to reach the pack menu, then taps the
		// centred pack to open its area.
		Run("key escape", "tick 30", "call Menu/Profiles Profiles.NewProfileName 0", "tick 30", "tap 568 320", "tick 45"); // Ann's pack area
		// The pack area's Music toggle starts from the saved off setting.
		Assert.False(IsOn("Menu/PackArea/Music"));
		Run("call Menu/PackArea/Music Toggle.isOn true");
		Assert.True(Music().isPlaying);

		Start();
		// Turning the toggle on saves BackgroundMusic as 1, and the next start plays music again.
		Assert.Equal(1, PlayerPrefs.GetInt("BackgroundMusic"));
		Assert.True(Music().isPlaying);
	}

	[Fact]
	public void GameSoundsPlayOnlyWithVoiceOversOn() {
		Start();
		Assert.Contains("Play Sound_Profile_Choose", log.ToString());
		Run("call Menu/Profiles Profiles.OpenKFTUSettings", "tick 5", "call SettingsAndHelp/Settings/VoiceOver Toggle.isOn false");
		// The first run already logged a profile sound, so later checks only look at text written
		// after this offset.
		int restart = log.ToString().Length;
		Start();
		Run("call Menu/Profiles Profiles.NewProfileName 0", "tick 10");
		Assert.DoesNotContain("Play Sound_", log.ToString().Substring(restart)); // the profile prompts are voice-overs too
		string file = Path.Combine(AssetsServer.Default.GetPackPath("Disney.Calbevo.Packs.DJFavourites"), "sound.wav");
		var sounds = SoundManager.Instance;
		// LoadGameSound is a coroutine and is started on SoundManager; the 5 ticks let it load the
		// file before it is played.
		sounds.StartCoroutine(sounds.LoadGameSound("vo_test", file));
		Run("tick 5");
		sounds.PlayGameSound("vo_test");
		// With voice-overs off, the loaded game sound is not played.
		Assert.DoesNotContain("Play vo_test", log.ToString());

		sounds.ToggleVoiceOver(true);
		sounds.PlayGameSound("vo_test");
		Assert.Contains("Play vo_test", log.ToString());
	}

	[Fact]
	public void AGameLogsItsStartPauseShowsHelpAndLeavingLogsItsTiming() {
		StartWithAnn();
		// Taps the centred pack, then the centred item, which is the catching game, and waits 90
		// ticks for its scene.
		Run("tick 30", "tap 568 320", "tick 45", "tap 568 320", "tick 90"); // the pack, then its first item: the catching game
		Assert.Contains("[analytics] navigation_action {player_id=Ann0, button_pressed=content, from_location=pack_area, to_location=d_j_favourites_catching}", log.ToString());
		// Panel button 0 starts the game, which logs start_game.
		Run("call Canvas/CatchingGameLayer/CommonUI CommonUIController.OnPanelButtonClick 0", "tick 30");
		Assert.Contains("[analytics] game_action {context=d_j_favourites, player_id=0, action=start_game, type=catching_game, message=d_j_favourites_catching, level=0}", log.ToString());

		Run("pause");
		Assert.True(Shown("Canvas/CatchingGameLayer/CommonUI/HelpPanel"));
		// The first digit must be 1-9, so an elapsed time of 0 or 0.x seconds fails the match.
		Assert.Matches(@"\[analytics\] timing \{location=app, elapsed_time=[1-9]", log.ToString()); // seconds since the start
		Run("resume", "call Canvas/CatchingGameLayer/CommonUI CommonUIController.ShowHelp");
		Assert.Contains("[analytics] navigation_action {button_pressed=help_game, from_location=d_j_favourites_catching", log.ToString());
		// Leaving the game logs the game's own timing, where zero is allowed, and returns to the
		// pack area.
		Run("call Canvas/CatchingGameLayer/CommonUI CommonUIController.UIActionGenerated LeaveGame", "tick 30");
		Assert.Matches(@"\[analytics\] timing \{location=d_j_favourites_catching, elapsed_time=[0-9]", log.ToString());
		Assert.True(Shown("Menu/PackArea"));
	}
}
}

/*
 * Tests the parents' shop and pack installs by starting the app into the Menu scene in the
 * constructor and driving the shop UI and PackManager directly. PackManager's download-failure
 * event is subscribed for each test instance and removed in Dispose, and the handler stores the
 * failing pack id in a field that tests wait on. Answer reads the gate's question and submits its
 * answer, optionally off by a delta, and OpenShop passes the gate. Installed checks for an "ok"
 * marker file in the pack's folder, and Purchased searches the packsPurchased preference for the
 * pack id.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
using Assert = Xunit.Assert; // the app has its own global Assert

// The parents' area (issue 14) and installing/deleting packs (issue 15) through the host.
public class ShopTests : TestDataFolder {
	const string Bundle = "Cytera.Disneyjnr.Bundles.MickeyFriends"; // the store id is the bundle id
	/// <summary>
	/// The pack id, not the bundle id, is what Purchased, CoreData.Packs and CoreData_Packs are
	/// searched for; the installed folder is named "MickeyFriends".
	/// </summary>
	const string PackId = "Disney.Calbevo.Packs.MickeyFriends";
	/// <summary>
	/// Null until a failure is reported; tests wait for it to become non-null.
	/// </summary>
	string failed;

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own subscription and a
	/// fresh app start.
	/// </summary>
	public ShopTests() {
		PackManager.OnFailDownloadingBundle += OnFail;
		App.Start();
		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
	}

	public override void Dispose() {
		// The event is reached through the type, so a handler left attached would outlive this
		// test instance.
		PackManager.OnFailDownloadingBundle -= OnFail;
		base.Dispose();
	}

	/// <summary>
	/// A later failure overwrites an earlier one.
	/// </summary>
	void OnFail(string pack) => failed = pack;

	static void Answer(int delta) {
		// The question splits on spaces into five tokens: first operand, operator, "?", "=",
		// result.
		var q = TextOf("Canvas/ParentsArea/Pin/Question").Split(' '); // "a + ? = b" or "a - ? = b"
		int a = int.Parse(q[0]), b = int.Parse(q[4]);
		// For "7 + ? = 12" the answer is 12 - 7 = 5, and for "9 - ? = 4" it is 9 - 4 = 5; a delta
		// of 1 sends 6, a wrong answer.
		Run("call Canvas/ParentsArea/Pin ParentsAreaPinLayer.OnAnswerSelected " + ((q[1] == "+" ? b - a : a - b) + delta), "tick 40");
	}

	static void OpenShop() {
		Run("call Menu/Profiles Profiles.OpenStore", "tick 5");
		Answer(0);
	}

	static bool Installed() => File.Exists(Path.Combine(Configuration.GetPacksDirectory(), "MickeyFriends", "ok"));

	static bool Purchased() => PlayerPrefs.GetString("packsPurchased").Contains(PackId);

	[Fact]
	public void TheGateStaysOnAWrongAnswerWithANewQuestionAndOpensTheShopOnTheRightOne() {
		Run("call Menu/Profiles Profiles.OpenStore", "tick 5");
		Assert.NotNull(App.Find("Canvas/ParentsArea/Pin"));
		Answer(1);
		// After a wrong answer the typed text is cleared.
		Assert.Equal("", TextOf("Canvas/ParentsArea/Pin/InputField/Text")); // a new question, nothing typed
		Assert.Null(App.Find("Canvas/ParentsArea/Shop"));

		Answer(0);
		Assert.Null(App.Find("Canvas/ParentsArea/Pin"));
		// App.Show gives a text dump of the UI; its lines mentioning Price are trimmed and
		// compared in order.
		var prices = App.Show().Split('\n').Where(l => l.Contains("Price")).Select(l => l.Trim());
		Assert.Equal(new[] { "Price \"£1.99\"", "Price \"£2.99\"" }, prices);
	}

	[Fact]
	public void BuyingWithTheUnpaidStoreInstallsNothingAndSaysThePurchaseFailed() {
		OpenShop();
		Run("call Canvas/ParentsArea/Shop/ShopCarousel ParentsShopCarousel.ClickListener 0", "tick 5");
		Assert.Equal("Mickey and Friends", TextOf("Canvas/ParentsArea/Details/Title"));
		// Nothing has been marked as bought, so the purchase fails.
		Run("call Canvas/ParentsArea/Details ParentsPackDetailsLayer.BuyPressed", "tick 30");

		string message = SmartLocalization.LanguageManager.Instance.GetTextValue("T_shopViewFailedToMakePurchaseMessage");
		Assert.Equal(message, TextOf("Canvas/ParentsArea/Details/BuyView/Buying/DownloadLabel"));
		Run("call PackManager PackManager.InstallPack " + PackId, "tick 150"); // app-wide, in no scene: no button reaches it
		// Even the direct InstallPack call leaves the pack not purchased, not installed and not in
		// CoreData.Packs.
		Assert.False(Purchased());
		Assert.False(Installed());
		Assert.DoesNotContain(CoreData.Packs, p => p.packId == PackId);
	}

	[Fact]
	public void OfflineTheBuyButtonAsksForAnInternetConnection() {
		Run("tick 30");
		CreateAnn(); // Ann plays: a pack link finds her
		// Set before App.Start, so the app starts without reaching the content server.
		Environment.SetEnvironmentVariable("CONTENT_SERVER_PORT", "-1");
		App.Start("disneyjuniorplay://view/packages/" + PackId); // the details page of the pack to buy
		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "ParentsArea"));
		Run("tick 5");
		// The link opened the details page behind the gate, so only the answer is needed before
		// Buy.
		Answer(0);
		Run("call Canvas/ParentsArea/Details ParentsPackDetailsLayer.BuyPressed", "tick 5");
		Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("T_NoInternetConnectionWarning"), TextOf("Canvas/ParentsArea/MessagePrompt/Message"));
		// The pack's details stay on screen behind the warning.
		Assert.Contains("Title \"Mickey and Friends\"", App.Show());
	}

	[Fact]
	public void AnOwnedPackInstallsFromTheServerAndIsDeletedAfterConfirmation() {
		SKPaymentQueue.TestMarkPurchased(Bundle);
		// Products are fetched before BuyBundle, which takes the product from the bundle's
		// CoreData.Bundles entry; the callbacks are ignored.
		ShopManager.Instance.RetrieveProducts(() => {}, m => {});
		PackManager.Instance.BuyBundle(CoreData.Bundles.First(b => b.bundleId == Bundle).product, m => {});
		Assert.True(App.TickUntil(Purchased, 30));
		Assert.False(Installed()); // bought outside the shop: installed on request

		bool done = false;
		float progress = 0;
		// Both delegates are set before InstallPack so the completion and the last progress value
		// are captured.
		PackManager.Instance.GetBundleCompletedDelegate = () => done = true;
		PackManager.Instance.InstallProgressDelegate = (pack, p) => progress = p;
		PackManager.Instance.InstallPack(PackId);
		Assert.True(App.TickUntil(() => done));
		// The last progress value reported is 1.
		Assert.Equal(1, progress); // the progress row ends Completed
		Assert.True(Installed());
		Assert.Contains(CoreData.Packs, p => p.packId == PackId);

		OpenShop();
		Run("call Canvas/ParentsArea/Shop/ShopCarousel ParentsShopCarousel.ClickListener 0", "tick 5",
			"call Canvas/ParentsArea/Details ParentsPackDetailsLayer.BuyPressed"); // the Delete button: asks first
		Assert.NotNull(App.Find("Canvas/ParentsArea/Details/ConfirmDelete"));
		Run("call Canvas/ParentsArea/Details ParentsPackDetailsLayer.DoDeletePack", "tick 5");
		// Deleting removes the pack's whole folder, its CoreData entry and its mention in the
		// CoreData_Packs preference.
		Assert.False(Directory.Exists(Path.Combine(Configuration.GetPacksDirectory(), "MickeyFriends")));
		Assert.DoesNotContain(CoreData.Packs, p => p.packId == PackId);
		Assert.DoesNotContain(PackId, PlayerPrefs.GetString("CoreData_Packs"));
	}

	[Fact]
	public void AnInstalledPackNewerOnTheServerShowsUpdateAndUpdateInstallsIt() {
		string version = Path.Combine(AppContext.BaseDirectory, "content", "DJFavourites_en_1136x640", "version");
		// A version of 2 makes the installed default pack older than the served one.
		File.WriteAllText(version, "2"); // the served default pack gets a higher version
		try {
			App.Start();
			Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
			OpenShop();
			Assert.Contains("Text \"Update\"", App.Show()); // My Packs
			Run("call Canvas/ParentsArea/Shop/MyPacks ParentsMyPackCarousel.ClickListener 0", "tick 5");
			Assert.True(Shown("Canvas/ParentsArea/Details/Buttons/UpdateButton"));
			Run("call Canvas/ParentsArea/Details ParentsPackDetailsLayer.BuyPressed");
			// Either success view counts, since the offer variant may or may not be shown.
			Assert.True(App.TickUntil(() => Shown("Canvas/ParentsArea/Details/BuyView/BuyingSuccessfulVariant") || Shown("Canvas/ParentsArea/Details/BuyView/BuyingSuccessful")));
			Run("call Canvas/ParentsArea ParentsAreaLayer.OnBackPressed", "call Canvas/ParentsArea/Shop/MyPacks ParentsMyPackCarousel.ClickListener 0", "tick 5");
			Assert.True(Shown("Canvas/ParentsArea/Details/Buttons/InstalledButton"));
			Run("call Canvas/ParentsArea ParentsAreaLayer.OnBackPressed", "call Canvas/ParentsArea/Shop/ShopCarousel ParentsShopCarousel.ClickListener 0",
				"tick 5", "call Canvas/ParentsArea/Details ParentsPackDetailsLayer.BuyPressed", "tick 60"); // another pack, not owned: Buy buys
			// This checks the MickeyFriends pack, which is not owned, so Buy neither purchased nor
			// installed it.
			Assert.False(Installed());
			Assert.False(Purchased());

			// The update is installed now, so the versions match.
			App.Start(); // the same versions: no update
			Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
			OpenShop();
			Assert.DoesNotContain("Text \"Update\"", App.Show());
		} finally {
			// Runs even when an assertion fails, so later tests are served without the written
			// version file.
			File.Delete(version);
		}
	}

	[Fact]
	public void ADownloadFailingWhileTheServerIsDownCallsOnFailAndARetryInstallsOnceItIsBack() {
		App.Server.Stop();
		// The install is started while the server is down; the failure event should report this
		// pack id within 300 ticks.
		PackManager.Instance.InstallPack(PackId);
		Assert.True(App.TickUntil(() => failed != null, 300));
		Assert.Equal(PackId, failed);
		Assert.False(Installed());

		App.Server.Start();
		// RestartCurrentDownload retries the failed download once the server is back, without a
		// new InstallPack call.
		PackManager.Instance.RestartCurrentDownload();
		Assert.True(App.TickUntil(Installed));
	}

	[Fact]
	public void ACorruptPackArchiveCallsOnFail() {
		string zip = Path.Combine(AppContext.BaseDirectory, "content", "Broken_en_1136x640.zip");
		// The archive holds text, not zip data, and is deleted in the finally block.
		File.WriteAllText(zip, "not a zip");
		try {
			AssetsServer.Default = new UnityAmpsAssetsServer(); // its catalog is read again, with the archive
			// Asking for the pack by name starts its download, which fails on the archive, and the
			// failure is reported with this pack id.
			PackManager.Instance.GetPackWithName("Disney.Calbevo.Packs.Broken");
			Assert.True(App.TickUntil(() => failed != null, 300));
			Assert.Equal("Disney.Calbevo.Packs.Broken", failed);
		} finally {
			File.Delete(zip);
		}
	}

	[Fact]
	public void CancellingADownloadCallsOnFailAndStopsIt() {
		AssetsServer.Default = new UnityAmpsAssetsServer(); // the catalog is still to come when the cancel comes
		PackManager.Instance.InstallPack(PackId);
		PackManager.Instance.CancelCurrentOperation(); // the progress view's cancel
		// Checked with no tick in between, so the cancel reports the failure at once.
		Assert.Equal(PackId, failed);
		// Ticks afterwards to confirm the cancelled install does not finish later.
		Run("tick 60");
		Assert.False(Installed());

		var manager = new DMOAssetManager();
		// The catalog download runs as a coroutine hosted on PackManager, and the operation below
		// needs the catalog first.
		PackManager.Instance.StartCoroutine(manager.DownloadCatalogCoroutine());
		Assert.True(App.TickUntil(() => manager.Catalog != null));
		var op = new UnityAmpsDownloadRequestOperationWithWebClient(manager, "MickeyFriends_en_1136x640", Path.Combine(dataDir, "pack.zip"));
		Exception error = null;
		op.OnError = (o, e) => error = e;
		op.Start(PackManager.Instance);
		op.Cancel(PackManager.Instance);
		// Cancelling the started operation passes an OperationCanceledException to OnError.
		Assert.IsType<OperationCanceledException>(error);
	}

	[Fact]
	public void StoreBindingsMissingAfterAFailedDownloadAreNoneAndAnOfflineStartReadsTheSavedOnes() {
		App.Server.Stop();
		// With the server stopped, the binding lookup returns null rather than throwing.
		Assert.Null(AssetsServer.Default.GetIAPBinding(Bundle));
		App.Server.Start();
		// With the server back, the bundle id is bound to itself.
		Assert.Equal(Bundle, AssetsServer.Default.GetIAPBinding(Bundle));

		Environment.SetEnvironmentVariable("CONTENT_SERVER_PORT", "-1");
		App.Start(); // no catalog
		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
		// After an offline start with no catalog, the binding fetched earlier is still returned.
		Assert.Equal(Bundle, AssetsServer.Default.GetIAPBinding(Bundle));
	}

	[Fact]
	public void ShopDataWhoseVersionFileIsMissingStillLoads() {
		// Only the shop data's version file is removed; the bundles must still load on the next
		// start.
		File.Delete(Path.Combine(Configuration.GetPacksDirectory(), "Info", "packs_en_normal_assetVersion"));
		App.Start();
		Assert.True(App.TickUntil(() => SceneManager.GetActiveScene().name == "Menu"));
		Assert.Contains(CoreData.Bundles, b => b.bundleId == Bundle);
	}
}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Infra;
using Xunit; // inside the namespace, so Xunit.Assert wins over the game's global Assert class

public class InfraAppThing : AppMonoSingleton<InfraAppThing> { }
public class InfraSceneThing : SceneMonoSingleton<InfraSceneThing> { }

// Only the store bindings of the AMPS catalog (the rest is not asked for here).
class InfraBindingsServer : AssetsServer {
	public Dictionary<string, string> Bindings = new Dictionary<string, string>();
	public override string GetIAPBinding(string id) { return Bindings[id]; }
	public override DownloadRequestOperation DownloadPack(string packId, string targetFilePath) { throw new NotSupportedException(); }
	public override IEnumerator GetShopItems(MonoBehaviour context, Action<List<PackShopItem>, List<Bundle>, List<HomeMessage>> done, Action<float> progress) { throw new NotSupportedException(); }
	public override IEnumerator GetHelpCopy(MonoBehaviour context, Action<HelpCopy> onCompleted) { throw new NotSupportedException(); }
	public override IEnumerator GetImageFromPack(string packId, string imageName, Action<Sprite> onCompleted) { throw new NotSupportedException(); }
	public override bool PacksAndBundlesDownloaded() { throw new NotSupportedException(); }
	public override string GetPackPath(string packName) { throw new NotSupportedException(); }
	public override string GetPackPath(string packName, string language) { throw new NotSupportedException(); }
}

public class InfraTests : TestDataFolder {
	[Fact]
	public void ContentValuesParseAsTheGamesReadThem() {
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("da-DK"); // the app runs in Danish too: "," is its decimal mark
		try {
			Assert.Equal(new Vector2(21, -5), GameJsonUtils.ParseVector2("{10.5, -2.5}")); // cocos points -> 1136x640 game screen
			Assert.Equal(new Vector2(0.25f, 0.75f), GameJsonUtils.ParseVectorNoScaling("{0.25,0.75}")); // relative check points
			Rect hitBox = GameJsonUtils.ParseRect("{{-82.5, 10}, {165, 40}}"); // CatchingGameLayer compares hb.x with -82.5
			Assert.Equal(new[] { -82.5f, 10f, 165f, 40f }, new[] { hitBox.x, hitBox.y, hitBox.width, hitBox.height });
			Assert.Equal(Vector2.zero, GameJsonUtils.ParseVector2(null)); // a missing particlePos
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Theory]
	[InlineData("1.10", "1.9", 1)]
	[InlineData("12", "3", 1)]
	[InlineData("2", "2.0", 0)]
	[InlineData("1.2", "1.2.1", -1)]
	[InlineData(null, "1", -1)]
	public void VersionsCompareByNumberPerPart(string a, string b, int expected) {
		Assert.Equal(expected, GameJsonUtils.CompareVersions(a, b));
		Assert.Equal(-expected, GameJsonUtils.CompareVersions(b, a));
	}

	[Fact]
	public void OwnedStickersStayOneEachThroughSaveAndLoad() {
		var child = new Child { CurrentPack = new Pack { packId = "Test.Pack" } };
		var first = new Sticker { Image = "s1.png", ContentTitle = "Catch", ContentType = "catchinggame" };
		child.AddStickersObject(first);
		child.AddStickersObject(new Sticker { Image = "s1.png", ContentTitle = "Catch", ContentType = "catchinggame" });
		child.AddStickersObject(new Sticker { Image = "s1.png", ContentTitle = "Whack", ContentType = "whackamole" });
		Assert.Equal(2, child.Stickers.Count);

		child.SaveOwnedStickers();
		PlayerPrefs.Reload();
		child.LoadOwnedStickers();

		Assert.Equal(2, child.Stickers.Count);
		Assert.Contains(first, child.Stickers);
		Assert.Equal(1, child.Stickers.Count(s => s.ContentTitle == "Catch")); // how ContentLayer picks the next sticker
	}

	[Fact]
	public void AppSingletonOutlivesSceneLoadAndSceneSingletonIsTheNewScenes() {
		var app = InfraAppThing.Instance; // made on first use
		var oldScene = new GameObject("Scene1Thing").AddComponent<InfraSceneThing>();
		Assert.Same(oldScene, InfraSceneThing.Instance);
		EngineHost.SceneBuilder = name => {
			new GameObject("AppThingCopy").AddComponent<InfraAppThing>(); // the next scene brings its own copy
			new GameObject("Scene2Thing").AddComponent<InfraSceneThing>();
			return true;
		};

		SceneManager.LoadScene("Next");
		EngineHost.Tick();
		EngineHost.Tick();

		Assert.Same(app, InfraAppThing.Instance);
		var names = EngineHost.RootObjects.Select(g => g.name).ToList();
		Assert.Contains(app.gameObject.name, names);
		Assert.DoesNotContain("AppThingCopy", names);
		Assert.DoesNotContain("Scene1Thing", names);
		Assert.Equal("Scene2Thing", InfraSceneThing.Instance.gameObject.name);
	}

	[Fact]
	public void MissingBackgroundIsHiddenAndARealOneShown() {
		var missing = new GameObject("Score1").AddComponent<ScoreController>();
		missing.LoadBackgroundImage(Path.Combine(dataDir, "none.png"));
		Assert.False(missing.transform.Find("Background").gameObject.activeSelf);

		string png = Path.Combine(dataDir, "bg.png");
		File.WriteAllBytes(png, new Texture2D(3, 2).EncodeToPNG()); // an image with alpha
		var shown = new GameObject("Score2").AddComponent<ScoreController>();
		shown.LoadBackgroundImage(png);
		var background = shown.transform.Find("Background");
		Assert.True(background.gameObject.activeSelf);
		Assert.Equal(3, background.GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
	}

	[Fact]
	public void ShopSellsTheBundlesTheStoreKnowsAtTheStorePrice() {
		var oldServer = AssetsServer.Default;
		var oldBundles = CoreData.Bundles;
		var server = new InfraBindingsServer();
		AssetsServer.Default = server;
		try {
			var sold = new Bundle { bundleId = "B.Sold" };
			var unknown = new Bundle { bundleId = "B.Unknown" };
			CoreData.Bundles = new List<Bundle> { sold, unknown };
			server.Bindings["B.Sold"] = "Cytera.Disneyjnr.Bundles.DJFavourites"; // in stubs/Store/products.json at 2.99
			server.Bindings["B.Unknown"] = "djplay.nothing";
			string result = null;

			ShopManager.Instance.RetrieveProducts(() => result = "done", message => result = "failed");

			Assert.Equal("done", result);
			Assert.Equal("Cytera.Disneyjnr.Bundles.DJFavourites", sold.product.productIdentifier);
			Assert.Equal(2.99f, sold.priceNotFormatted, 3);
			Assert.False(string.IsNullOrEmpty(sold.price));
			Assert.Null(unknown.price); // ParentsShopCarousel leaves out bundles without a price
			Assert.Equal(new[] { sold }, ShopManager.Instance.ShopItems);

			CoreData.Bundles.Add(new Bundle { bundleId = "B.NoBinding" }); // its binding cannot be read (no catalog): an error, not an empty shop
			ShopManager.Instance.HasRetrievedProducts = false;
			ShopManager.Instance.RetrieveProducts(() => result = "done", message => result = "failed");
			Assert.Equal("failed", result);
		} finally {
			AssetsServer.Default = oldServer;
			CoreData.Bundles = oldBundles;
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests {
using Assert = Xunit.Assert; // the app has its own global Assert

public class ContentServerTests : TestDataFolder {
	const string DefaultPack = "Disney.Calbevo.Packs.DJFavourites";

	[Fact]
	public void FirstInstallDownloadsShopDataAndDefaultPack() {
		var server = new ContentServer();
		server.Start();
		Environment.SetEnvironmentVariable("AMPS_SERVER_URL", server.BaseUrl);
		try {
			AssetsServer.Default = new UnityAmpsAssetsServer();
			CoreData.Packs.Clear();
			CoreData.PackShopItems.Clear();

			var pm = new GameObject("PackManager").AddComponent<PackManager>();
			Assert.False(pm.DefaultPackUnzipped());
			bool done = false;
			pm.GetBundleCompletedDelegate = () => done = true;
			pm.GetPackWithName(DefaultPack);
			for (int i = 0; i < 3000 && !done; i++) {
				EngineHost.Tick();
				Thread.Sleep(2);
			}

			Assert.True(done);
			Assert.True(pm.DefaultPackUnzipped());
			var packs = Configuration.GetPacksDirectory();
			Assert.True(File.Exists(Path.Combine(packs, "DJFavourites", "ok")));
			Assert.True(File.Exists(Path.Combine(packs, "Info", "bundles.json")));
			Assert.True(File.Exists(Path.Combine(packs, "Info", "help.json")));
			Assert.Equal(new[] { "Disney Junior Favourites" }, CoreData.Packs.Select(p => p.title));
			Assert.Equal(new[] { "catchinggame", "whackamole", "ruboutgame", "sequencegame", "placementgame", "sticker" },
				CoreData.Packs[0].Content.Select(c => c.Type));
			Assert.Equal(2, CoreData.PackShopItems.Count);
			Assert.Equal(DefaultPack + ",", PlayerPrefs.GetString("CoreData_Packs"));
			Assert.Single(server.Requests, r => r.EndsWith("/DJFavourites_en_1136x640.zip"));
			Assert.False(File.Exists(pm.GetTempPackPath(DefaultPack)));
		} finally {
			server.Stop();
		}
	}
}
}

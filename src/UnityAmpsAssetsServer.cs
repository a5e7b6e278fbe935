/*
 * Serves packs, shop listings, help text, images and store bindings from a DMOAssetManager catalog
 * and from a local packs directory whose Info subfolder holds downloaded index files. GetShopItems
 * drives the main path: it loads the catalog if missing, flags installed packs that have updates,
 * downloads and unzips the packs and bundles archives when bundles.json is absent or the catalog
 * lists a newer version, and then parses bundles.json into the lists it returns. Each downloaded
 * asset leaves a "<name>_assetVersion" text file holding its catalog version, and later checks
 * compare the catalog against these files.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;

public class UnityAmpsAssetsServer : AssetsServer {
	DMOAssetManager AmpsAssetManager;
	/// <summary>
	/// Maps bundleId to storeId and stays null until the first GetIAPBinding call loads it.
	/// </summary>
	Dictionary<string, string> IAPBindings;
	
	public UnityAmpsAssetsServer() {
		AmpsAssetManager = new DMOAssetManager();
	}

	/// <summary>
	/// Builds a pack's catalog asset name by stripping the namespace prefix and ".zip", then
	/// appending language and resolution. For example, a pack id of the prefix plus "Farm.zip",
	/// with language L and resolution R, gives "Farm_L_R".
	/// </summary>
	string GetFileCodeForPack(string packId){
		return packId.Replace ("Disney.Calbevo.Packs.", string.Empty).Replace(".zip", string.Empty) + "_"
			+ Configuration.GetLanguage() + "_"
				+ Configuration.GetResourceResolutionAsString ();
	}

	public override DownloadRequestOperation DownloadPack(string packId, string targetFilePath) {
		return new UnityAmpsDownloadRequestOperation(AmpsAssetManager, GetFileCodeForPack(packId), targetFilePath);
	}
	
	/// <summary>
	/// Progress is reported as 0 at the start, 0.1 before downloading, 0.5 between the two archives
	/// and 0.9 before parsing; 1 is not reported here.
	/// </summary>
	public override IEnumerator GetShopItems(MonoBehaviour context, Action<List<PackShopItem>, List<Bundle>, List<HomeMessage>> OnMenuPacksDownloaded, Action<float> reportProgressCallback) {
		if(reportProgressCallback != null){
			reportProgressCallback(0.0f);
		}
		
		if (AmpsAssetManager.Catalog == null) {
			// The catalog is fetched once per server instance. If that request fails, Catalog
			// stays null, downloads are skipped, and only files already on disk are listed.
			yield return context.StartCoroutine(AmpsAssetManager.DownloadCatalogCoroutine());
		}
		SetPacksWithNewVersion();
		
		if (!PacksAndBundlesDownloaded () || PacksAndBundlesNewVersion()) {
			if(reportProgressCallback != null){
				reportProgressCallback(0.1f);
			}
			
			CreateDownloadsFolderIfMissing ();
			
			if (AmpsAssetManager.Catalog != null) {
				yield return context.StartCoroutine (DownloadPacksAndBundles (context, reportProgressCallback));
			}
		}

		if(reportProgressCallback != null){
			reportProgressCallback(0.9f);
		}

		List<PackShopItem> packShopItems = new List<PackShopItem>();
		List<Bundle> bundles = new List<Bundle>();
		List<HomeMessage> homeMessages = new List<HomeMessage>();
		// The lists are always built from disk and the callback always runs, with empty lists when
		// bundles.json does not exist.
		LoadPacksAndBundles (packShopItems, bundles, homeMessages);
		OnMenuPacksDownloaded (packShopItems, bundles, homeMessages);
	}
	
	/// <summary>
	/// Returns true when the catalog version of the current language's packs or bundles archive is
	/// greater than the version stored after its last download; archives absent from the catalog
	/// are skipped.
	/// </summary>
	bool PacksAndBundlesNewVersion()
	{	
		
		var assetNamePacksForLang = string.Format("packs_{0}_normal",Configuration.GetLanguage());
		var assetNameBundlesForLang = string.Format("bundles_{0}_normal",Configuration.GetLanguage());
		
		if (AmpsAssetManager.Catalog == null) {
			return false;
		}
		
		List<DMOAsset> assets = AmpsAssetManager.Catalog;
		
		var folder = Path.Combine(Configuration.GetPacksDirectory(), "Info");

		var nameList = new []{ assetNamePacksForLang, assetNameBundlesForLang };
		foreach (var name in nameList) {
			var versionPath = Path.Combine(folder, name + "_assetVersion");
			var currentVersionText = File.Exists(versionPath) ? File.ReadAllText(versionPath) : null;
			
			var catalogAsset = assets.FirstOrDefault (asset => asset.assetName == name);
			
			if (catalogAsset != null && GameJsonUtils.CompareVersions (catalogAsset.assetVersion, currentVersionText) > 0) {
				return true;
			}
		}
		return false;
	}
	
	// An installed pack has an update when the catalog's version is newer than the one it was installed with.
	void SetPacksWithNewVersion()
	{
		// Without a catalog, every pack's hasUpdate is left unchanged. Otherwise it is recomputed,
		// and it is false when the catalog lacks the pack or no version file exists.
		if (AmpsAssetManager.Catalog == null) {
			return;
		}
		foreach (var pack in CoreData.Packs) {
			var fileCode = GetFileCodeForPack(pack.packId);
			var versionPath = Path.Combine(Configuration.GetPacksDirectory(), "Info", fileCode + "_assetVersion");
			var catalogAsset = AmpsAssetManager.Catalog.FirstOrDefault(asset => asset.assetName == fileCode);
			pack.hasUpdate = catalogAsset != null && File.Exists(versionPath) && GameJsonUtils.CompareVersions(catalogAsset.assetVersion, File.ReadAllText(versionPath)) > 0;
		}
	}
	
	/// <summary>
	/// Reads Info/bundles.json, in which packs, bundles and homeMessages are each optional. Pack
	/// image paths and bundle base paths resolve under Info/&lt;id&gt;, and each pack is also
	/// appended to CoreData.PackShopItems.
	/// </summary>
	void LoadPacksAndBundles(List<PackShopItem> packList, List<Bundle> bundlesList, List<HomeMessage> homeMessagesList) {
		var dir = Configuration.GetPacksDirectory();
		var infoPath = Path.Combine(dir, "Info");
		var bundlesPath = Path.Combine(infoPath, "bundles.json");
		
		if(File.Exists(bundlesPath)){
			var jsonText = File.ReadAllText(bundlesPath);
			var jsonReader = new JsonReader(jsonText);
			var jsonDic = jsonReader.Deserialize<Dictionary<string, object>>();
			
			if(jsonDic.ContainsKey("packs")){
				var dicArray = jsonDic["packs"] as Dictionary<string, object>[];
				foreach(var packDic in dicArray){
					var packShopItem = PackShopItem.ReadPack(packDic);
					var packPath = Path.Combine(infoPath, packShopItem.packId);
					var titleImagePath = Path.Combine(packPath, packShopItem.titleImage);
					packShopItem.titleImagePath = titleImagePath;
					var lockedImagePath = Path.Combine(packPath, packShopItem.lockedImage);
					packShopItem.lockedImagePath = lockedImagePath;
					packList.Add(packShopItem);
					
					CoreData.PackShopItems.Add(packShopItem);
				}
			}
			
			if(jsonDic.ContainsKey("bundles")){
				var bundlesArray = jsonDic["bundles"] as Dictionary<string, object>[];
				foreach(var bundleDictionary in bundlesArray){
					var bundle = Bundle.ReadBundle(bundleDictionary);
					bundlesList.Add(bundle);	
					bundle.BasePath = Path.Combine(infoPath, bundle.bundleId);
				}
			}

			if(jsonDic.ContainsKey("homeMessages")){
				var msgsArray = jsonDic["homeMessages"] as Dictionary<string, object>[];
				foreach(var msgDictionary in msgsArray){
					var homeMessage = HomeMessage.ReadHomeMessage(msgDictionary);
					homeMessagesList.Add(homeMessage);	
				}	
			}
		}
	}
	
	void CreateDownloadsFolderIfMissing ()
	{
		var downloadsFolder = Configuration.GetPacksDirectory ();
		
		if (!Directory.Exists (downloadsFolder))
			Directory.CreateDirectory (downloadsFolder);
	}
	
	public override bool PacksAndBundlesDownloaded () {
		var dir = Configuration.GetPacksDirectory();
		var infoPath = Path.Combine(dir, "Info");
		var bundlesCheckPath = Path.Combine(infoPath, "bundles.json");
		return File.Exists (bundlesCheckPath);
	}
	
	/// <summary>
	/// Creates the Info folder first, then fetches the packs archive and the bundles archive into
	/// it, one after the other.
	/// </summary>
	IEnumerator DownloadPacksAndBundles (MonoBehaviour context, Action<float> reportProgressCallback)
	{		
		var packsFolder = Configuration.GetPacksDirectory ();
		var infoPath = Path.Combine (packsFolder, "Info");
		if (!Directory.Exists (infoPath)) {
			Directory.CreateDirectory (infoPath);
		}
		var packsAssetName = string.Format("packs_{0}_normal",Configuration.GetLanguage());
		yield return context.StartCoroutine (DownloadAssetAndUnzip (packsAssetName, infoPath));

		if(reportProgressCallback != null){
			reportProgressCallback(0.5f);
		}

		var bundlesAssetName = string.Format("bundles_{0}_normal",Configuration.GetLanguage());
		yield return context.StartCoroutine (DownloadAssetAndUnzip (bundlesAssetName, infoPath));
	}
	
	/// <summary>
	/// Saves the response as a zip in folder, extracts it there, deletes the zip, and then records
	/// the catalog version. On a request error only a log is written, so the old version file
	/// remains and the next GetShopItems tries again.
	/// </summary>
	IEnumerator DownloadAssetAndUnzip (string assetName, string folder)
	{	
		var url = AmpsAssetManager.GetUrlForAsset (assetName);
		if (url == null){
			Debug.Log("There is no such assetName in catalog: " + assetName);	
		}
		
		var www = new WWW (url);
			yield return www;
		
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("DownloadAssetAndUnzip 1" + www.error);
		} else {
			var outFilePath = Path.Combine (folder, assetName + ".zip");
			File.WriteAllBytes (outFilePath, www.bytes);
			ZipUtil.Unzip (outFilePath, folder);
			File.Delete(outFilePath);
			
			// The version file is written only after a successful extraction, so a failed download
			// is never recorded as current.
			var catalogAsset = AmpsAssetManager.Catalog.FirstOrDefault (a => a.assetName == assetName);
			if (catalogAsset != null) {
				var assetVersionPath = Path.Combine (folder, assetName + "_assetVersion");
				File.WriteAllText (assetVersionPath, catalogAsset.assetVersion);
			}
		}
		
		www.Dispose ();
		www = null;
	}
	
	/// <summary>
	/// Reads Info/help.json synchronously and ends without yielding. onCompleted runs only when the
	/// file exists and parses, and parse errors are logged rather than passed to the caller.
	/// </summary>
	public override IEnumerator GetHelpCopy (MonoBehaviour context, Action<HelpCopy> onCompleted)
	{
		string basePath = Path.Combine (Configuration.GetPacksDirectory (), "Info");
		string helpJsonPath = Path.Combine (basePath, "help.json");
		if (File.Exists (helpJsonPath)) {
			var bytes = File.ReadAllBytes (helpJsonPath);
			var jsonText = Encoding.UTF8.GetString (bytes);
			var jsonReader = new JsonReader (jsonText);
			try {
			var jsonDic = jsonReader.Deserialize<Dictionary<string, object>> ();
			var helpCopy = HelpCopy.ReadFrom (jsonDic);
			onCompleted(helpCopy);
			} catch(Exception e){
				Debug.Log(e);
			}
		}

		yield break;
	}

	public override IEnumerator GetImageFromPack (string packId, string imageName, Action<Sprite> onCompleted){
		
		var packsFolder = Configuration.GetPacksDirectory ();
		var basePath = Path.Combine (packsFolder, "Info");
		var packPath = Path.Combine(basePath, packId);
		var finalImagePath = Path.Combine (packPath, imageName);
		// The image is read directly from Info/<packId>/<imageName>, and File.ReadAllBytes throws
		// when that file does not exist.
		var bytes = File.ReadAllBytes (finalImagePath);
		var sprite = SpriteUtils.CreateSprite(bytes);
		
		onCompleted (sprite);
		
		yield break;
	}

	public override string GetPackPath (string packName){
		
		// Pack content lives directly under the packs directory, not under Info, in a folder named
		// after the pack id without its prefix.
		var folderName = packName.Replace("Disney.Calbevo.Packs.", string.Empty);
		return Path.Combine(Configuration.GetPacksDirectory(), folderName);
	}
	
	public override string GetPackPath (string packName, string language){
		var folderName = packName.Replace("Disney.Calbevo.Packs.", string.Empty);
		// Replaces the current-language packs directory with the base directory plus the given
		// language folder.
		return Path.Combine(Configuration.GetPacksDirectoryWithoutLanguage() + "/" + language, folderName);
	}
	
	/// <summary>
	/// Loads bindings on first use. On a miss it reloads once, which may fetch a newer bindings
	/// file, and then looks up again. For example, an id added on the server after startup can be
	/// found on the second lookup, while one that is still absent returns null with a warning.
	/// </summary>
	public override string GetIAPBinding (string id)
	{
		if (IAPBindings == null) {
			LoadIAPBindings ();
		}
		String newStoreId = null;
		IAPBindings.TryGetValue (id, out newStoreId);
		if (newStoreId == null) {
			LoadIAPBindings();
		}
		IAPBindings.TryGetValue (id, out newStoreId);
		if (newStoreId == null) {
			Debug.LogWarning ("Could not get IAPBinding...");
		}
		return newStoreId;
	}
	
	/// <summary>
	/// Refreshes the bindings file from the server first, then parses its IAPBindings array of
	/// bundleId and storeId pairs. A missing file yields an empty map, and a repeated bundleId
	/// keeps its first storeId.
	/// </summary>
	void LoadIAPBindings ()
	{
		var dir = Configuration.GetPacksDirectory();
		var infoPath = Path.Combine(dir, "Info");
		var bindingsPath = Path.Combine(infoPath, "IAPBinding.json");
		
		DownloadIAPBindings ();
		if (!File.Exists (bindingsPath)) {
			IAPBindings = new Dictionary<string, string>();
			return;
		}
		var bytes = File.ReadAllBytes (bindingsPath);
		var jsonText = Encoding.UTF8.GetString (bytes);
		var jsonReader = new JsonReader(jsonText);
		var jsonDic = jsonReader.Deserialize<Dictionary<string, object>>();
		
		var bindingsArray = jsonDic.Get<Dictionary<string, object>[]>("IAPBindings");
		
		IAPBindings = new Dictionary<string, string>();
		
		foreach(var dictionary in bindingsArray){
			var bId = dictionary["bundleId"].ToString();
			var sId = dictionary["storeId"].ToString();
			if(IAPBindings.ContainsKey(bId)){
				Debug.Log("IAPBinding already present for key: " + bId);
			} else {
				IAPBindings.Add(dictionary["bundleId"].ToString(), dictionary["storeId"].ToString());
			}
		}
	}
	
	/// <summary>
	/// Downloads the platform's bindings file when no version file exists or when the catalog
	/// version differs in either direction, unlike the newer-only checks used for the archives.
	/// </summary>
	void DownloadIAPBindings ()
	{
		var bindingsAssetName = string.Format("IAPBinding_{0}",Configuration.GetIAPPlatform());
		var url = AmpsAssetManager.GetUrlForAsset (bindingsAssetName);
		List<DMOAsset> assets = AmpsAssetManager.Catalog;	
		var folder = Path.Combine(Configuration.GetPacksDirectory(), "Info");
		var versionPath = Path.Combine(folder, "IAPBinding_assetVersion");
		
		bool shouldDownloadIAPBindings = false;
	
		var catalogAsset = assets == null ? null : assets.FirstOrDefault (asset => asset.assetName == bindingsAssetName);
		
		if(!File.Exists(versionPath)){
			shouldDownloadIAPBindings = true;
		} else {
			var currentVersionText = File.ReadAllText(versionPath);
			if(catalogAsset != null && GameJsonUtils.CompareVersions (catalogAsset.assetVersion, currentVersionText) != 0){
				shouldDownloadIAPBindings = true;
			}
		}
		
		if(shouldDownloadIAPBindings){
			if (url == null){
                Debug.Log("There is no such assetName in catalog: " + bindingsAssetName);
        	}
        	var www = new WWW (url);
        	
        	// The request is waited on in a loop rather than yielded, so the caller gets the
        	// refreshed file within the same call.
        	while(!www.isDone){}
        	
			if (!string.IsNullOrEmpty (www.error)) {
				Debug.Log ("DownloadAssetAndUnzip 2" + www.error);
			} else {
				var outFilePath = Path.Combine (folder, "IAPBinding.json");
				File.WriteAllBytes (outFilePath, www.bytes);
				
				File.WriteAllText (versionPath, catalogAsset.assetVersion);
			}
			
			www.Dispose ();
			www = null;
		}
	}
}

/*
 * Defines the asset-source contract for pack downloads, shop listings, help text, pack images,
 * local pack paths and store product bindings; Default holds the shared UnityAmpsAssetsServer
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class AssetsServer {
	public static AssetsServer Default = new UnityAmpsAssetsServer();
	public abstract DownloadRequestOperation DownloadPack(string packId, string targetFilePath);
	/// <summary>
	/// Runs as a coroutine on context, reporting progress fractions and finally handing shop items,
	/// bundles and home messages to the callback.
	/// </summary>
	public abstract IEnumerator GetShopItems(MonoBehaviour context, Action<List<PackShopItem>, List<Bundle>, List<HomeMessage>> OnMenuPacksDownloaded, Action<float> reportProgressCallback);
	public abstract IEnumerator GetHelpCopy(MonoBehaviour context, Action<HelpCopy> onCompleted);
	public abstract IEnumerator GetImageFromPack(string packId, string imageName, Action<Sprite> onCompleted);
	public abstract bool PacksAndBundlesDownloaded();
	public abstract string GetPackPath(string packName);
	public abstract string GetPackPath(string packName, string language);
	public abstract string GetIAPBinding(string id);
}

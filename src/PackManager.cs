/*
 * Downloads, unzips and registers content packs, records which packs the user has bought, handles
 * in-app payment callbacks, and turns a pack's content.json into game models. A completed or
 * restored payment reaches PaymentQueue_UpdatedTransactions, and RecordTransaction then merges the
 * bundle's pack ids into the comma-separated list kept in PlayerPrefs. A completed purchase made
 * in the parents' shop also goes on to InstallBundle. InstallBundle walks the bundle's packs
 * through a shared enumerator, one at a time: GetPackWithName downloads each pack not yet in
 * CoreData, UnzipPackWithPackName extracts it, writes an empty "ok" marker and adds it to
 * CoreData, and GetPackCompleted moves on until GetBundleCompleted fires. Update watches the one
 * active download operation and cancels it once its progress has not changed for twenty seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JsonFx.Json;
using UnityEngine.SceneManagement;
using SmartLocalization;
using UnityEngine.UI;

public class PackManager : AppMonoSingleton<PackManager> {

	/// <summary>
	/// Set to the bundle's pack count in InstallBundle. The downloaded counter is reset there and
	/// incremented by GetPackCompleted after each successful unzip.
	/// </summary>
	int NumberOfPacksToDownload;
	int NumberOfPacksDownloaded;

	/// <summary>
	/// Looked up again under sceneRoot each time a prompt is shown.
	/// </summary>
	MessagePrompt Prompt;

	/// <summary>
	/// Its name decides how a prompt's dismiss button behaves: "Loading" quits the app, and any
	/// other scene returns to Menu.
	/// </summary>
	public Transform sceneRoot;

	/// <summary>
	/// Enumerator over the bundle being installed, shared by InstallBundle and
	/// GetNextPackInPurchasedBundle. While it is null, GetNextPackInPurchasedBundle reports the
	/// bundle complete at once.
	/// </summary>
	IEnumerator<PackShopItem> BundleDownloadEnumerator;

	/// <summary>
	/// The stored value lists pack ids with a comma after each one, e.g. "a,b,". Readers split it
	/// with RemoveEmptyEntries, so the trailing comma is harmless.
	/// </summary>
	public const string K_PACKS_PURCHASED_DATA_KEY = "packsPurchased";

	/// <summary>
	/// The active download, or null. It is cleared by the success and error callbacks and by
	/// GetPackCompleted. Update polls it only while it is non-null.
	/// </summary>
	DownloadRequestOperation Operation;

	/// <summary>
	/// Pack id last passed to GetPackWithName. Retries and progress reports use it.
	/// </summary>
	string downloadPackInProgress;

	public PackManagerDelegate Delegate;

	/// <summary>
	/// Receives (pack id, fraction) every frame from Update and 1 on success. Update does its stall
	/// check only while this is set.
	/// </summary>
	public InstallProgressDelegate InstallProgressDelegate;

	/// <summary>
	/// Invoked by GetBundleCompleted when the bundle enumeration has no more packs.
	/// </summary>
	public Action GetBundleCompletedDelegate;

	/// <summary>
	/// Callbacks saved by RestorePurchases and BuyBundle so the payment queue callbacks can reach
	/// them later.
	/// </summary>
	Action _PackManagerDelegateRestorePurchasesCompleted;
	Action _PackManagerDelegateRestorePurchaseError;
	Action<string> _PackManagerDelegateBuyBundleErrorWithMessage;

	public static Action<List<string>> OnBeginDownloadingBundle;
	public static Action<string> OnFailDownloadingBundle;

	public static PackManager SharedPackManger {
		get {
			return SceneMonoSingleton<PackManager>.Instance;
		}
	}

	/// <summary>
	/// The default pack counts as unzipped once its "ok" marker file exists.
	/// </summary>
	public bool DefaultPackUnzipped() {
		return IsPackInstalled("Disney.Calbevo.Packs.DJFavourites");
	}

	/// <summary>
	/// Gathers packs installed under any language other than the device language, then keeps those
	/// with no marker at the path GetPackPath returns without a language. Example: a pack installed
	/// in two other languages is added to the set once, and it is returned only if it is missing
	/// here. HashSets remove duplicates.
	/// </summary>
	public string[] GetNewPacksForCurrentLanguage() {
		HashSet<string> installedPackIdsInOtherLanguages = new HashSet<string>();

		foreach (string lang in Configuration.AllLanguages) {
			if (lang != Configuration.GetDeviceLanguage()) {
				foreach (string packId in PackIds.AllPacks) {
					if (IsPackInstalledInLanguage(packId, lang)) {
						installedPackIdsInOtherLanguages.Add(packId);
					}
				}
			}
		}

		HashSet<string> newLanguagePacks = new HashSet<string>();
		foreach (string packId in installedPackIdsInOtherLanguages) {
			bool installed = IsPackInstalled(packId);
			if (!installed) {
				newLanguagePacks.Add(packId);
			}
		}

		return newLanguagePacks.ToArray();
	}

	/// <summary>
	/// The marker is written only after a successful unzip. A folder that was only partly extracted
	/// therefore does not count as installed.
	/// </summary>
	public bool IsPackInstalled(string packId) {
		string packPath = AssetsServer.Default.GetPackPath(packId);
		var okPath = Path.Combine(packPath, "ok");
		return File.Exists(okPath);
	}

	public static bool IsPackInstalledInLanguage(string packId, string lang) {
		string packPath = AssetsServer.Default.GetPackPath(packId, lang);
		var okPath = Path.Combine(packPath, "ok");
		return File.Exists(okPath);
	}

	/// <summary>
	/// Coroutine that downloads one pack and then polls every 0.1 s until
	/// GetBundleCompletedDelegate runs. That happens through GetPackCompleted and
	/// GetNextPackInPurchasedBundle after a successful unzip. Only then is the pack added to the
	/// purchased list.
	/// </summary>
	public IEnumerator DownloadAndInstallPack(string packId) {
		GetPackWithName(packId);

		bool isComplete = false;
		GetBundleCompletedDelegate = delegate() { isComplete = true; };

		while (!isComplete) {
			yield return new WaitForSeconds(0.1f);
		}

		// Cleared so that later bundle completions no longer set this coroutine's local flag.
		GetBundleCompletedDelegate = null;

		AddPackToPurchasedPackList(packId);
	}

	/// <summary>
	/// Skips the append when the stored string already contains the id anywhere in it, since this
	/// is a substring test rather than a whole-entry test.
	/// </summary>
	void AddPackToPurchasedPackList(string packId) {
		string purchasedPackIds = PlayerPrefs.GetString(K_PACKS_PURCHASED_DATA_KEY);
		if (purchasedPackIds.Contains(packId)) {
			return;
		}
		purchasedPackIds += packId + ",";
		PlayerPrefs.SetString(K_PACKS_PURCHASED_DATA_KEY, purchasedPackIds);
		PlayerPrefs.Save();
	}


	/// <summary>
	/// Shows a single-button prompt. Pressing it quits on the Loading scene, or drops the download
	/// and returns to Menu.
	/// </summary>
	public IEnumerator NotEnoughFreeSpace() {
		LanguageManager lm = LanguageManager.Instance;
		Prompt = sceneRoot.Find("MessagePrompt").GetComponent<MessagePrompt>();
		if (Prompt != null) {
			string message = lm.GetTextValue("T_notEnoughFreeSpace");
			yield return StartCoroutine(Prompt.Show(message, lm.GetTextValue("T_iapOK")));
			if (Prompt.ButtonPressed == MessagePrompt.Buttons.Middle) {
				if (sceneRoot.name == "Loading") {
					AppUtils.Quit();
				} else {
					// With Operation cleared, Update stops reporting progress and checking for a
					// stall.
					Operation = null;
					SceneManager.LoadScene("Menu");
				}
			}
		}
	}

	/// <summary>
	/// Two-button prompt whose wording depends on the scene. The left button leaves (quit or Menu),
	/// and any other button retries the pack in downloadPackInProgress.
	/// </summary>
	IEnumerator CheckInternetConnectivity() {
		LanguageManager lm = LanguageManager.Instance;
		Prompt = sceneRoot.Find("MessagePrompt").GetComponent<MessagePrompt>();
		if (Prompt != null) {
			string message = lm.GetTextValue("T_NoInternet");
			if (sceneRoot.name != "Loading") {
				message = lm.GetTextValue("T_NoInternetConnectionWarning");
			}
			yield return StartCoroutine(Prompt.Show(message, lm.GetTextValue("T_parentsAboutToLeaveAppCancelButton"), lm.GetTextValue("T_shopViewRetryButton")));
			if (Prompt.ButtonPressed == MessagePrompt.Buttons.Left) {
				if (sceneRoot.name == "Loading") {
					AppUtils.Quit();
				} else {
					SceneManager.LoadScene("Menu");
				}
			} else {
				// Resets the stall timer so the retried request gets a full timeout window.
				requestDuration = 0;

				GetPackWithName(downloadPackInProgress);
			}
		}
	}

	public void RestartCurrentDownload() {
		requestDuration = 0;
		GetPackWithName(downloadPackInProgress);
	}

	/// <summary>
	/// Starts the download of one pack's zip into the temp cache. Its callbacks log analytics and,
	/// on success, chain into unzipping. A failure raises OnFailDownloadingBundle and does not
	/// advance the bundle.
	/// </summary>
	public void GetPackWithName(string packName) {
		Debug.Log("GetPackWithName: " + packName);

		IsLoading = true;

		var filePath = GetTempPackPath(packName);

		downloadPackInProgress = packName;

		string action = null;
		bool isReDownload = false;

		// GetBundleForPack throws when the pack has no shop item, and it returns null when no
		// single-pack bundle exists, which makes the bundleId read throw. Both cases are caught,
		// leaving isReDownload false and the action "install".
		try {
			isReDownload = OwnedPackInBundle(GetBundleForPack(packName).bundleId);
		} catch (Exception) {
		}

		if (isReDownload) {
			action = "install_re";
		}
		else {
			action = "install";
		}

		Operation = AssetsServer.Default.DownloadPack(packName, filePath);

		Debug.Log("Downloading pack from: " + Operation.Url);
		Debug.Log("Downloading pack to  : " + Operation.TargetFilePath);

		string DMOAnalyticsPackId = Pack.GetDMOAnalyticsId(packName);

		// On success, progress is reported as 1 and the analytics action gets a suffix, e.g.
		// "install_re" becomes "install_re_success". The unzip coroutine then starts.
		Operation.OnSuccess = delegate(DownloadRequestOperation operation, object obj) {
			Operation = null;
			Debug.Log("Downloading successful");
			if (InstallProgressDelegate != null) {
				InstallProgressDelegate.Invoke(packName, 1);
			}

			Dictionary<string, object> func_params = new Dictionary<string, object>();
			func_params.Add("context", "pack_manage");
			func_params.Add("action", action + "_success");
			func_params.Add("type", DMOAnalyticsPackId);
			func_params.Add("message", string.Empty);
			Disney.DMOAnalytics.DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext(
				"game_action",
				func_params
			);
			StartCoroutine(UnzipPackWithPackName(packName));
		};

		// On failure, only the analytics event and the static failure event run. Operation is
		// cleared, and the bundle enumerator waits until the pack is fetched again.
		Operation.OnError = delegate(DownloadRequestOperation operation, Exception ex) {
			Operation = null;

			Dictionary<string, object> func_params = new Dictionary<string, object>();
			func_params.Add("context", "pack_manage");
			func_params.Add("action", action + "_fail");
			func_params.Add("type", DMOAnalyticsPackId);
			func_params.Add("message", string.Empty);
			Disney.DMOAnalytics.DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext(
				"game_action",
				func_params
			);

			Debug.Log("On Fail Download Operation for pack: " + packName + " Exception: " + ex);

			if (OnFailDownloadingBundle != null) {
				OnFailDownloadingBundle(packName);
			}
		};

		// Resets the stall timer before the new request so Update measures from its start.
		requestDuration = 0;
		Operation.Start(this);
	}

	/// <summary>
	/// Extracts the temp zip into the packs directory, then parses pack.json, writes the "ok"
	/// marker, saves the pack in CoreData and deletes the zip. The marker path is the pack's
	/// folder, so the zip must create that folder. On failure the zip is kept and the failure event
	/// is raised. The coroutine does all its work before its first yield.
	/// </summary>
	IEnumerator UnzipPackWithPackName(string packName) {
		var fileToUnzip = GetTempPackPath(packName);
		Debug.Log("Unzipping: " + fileToUnzip);
		if (UnzipFileAtPath(fileToUnzip, Configuration.GetPacksDirectory())) {
			Debug.Log("Unzip successful");
			Pack pack = ParsePackWithName(packName);
			WritePackDownloadedSuccessfulMarker(packName);
			CoreData.Packs.Add(pack);
			CoreData.Save();

			if (File.Exists(fileToUnzip)) {
				File.Delete(fileToUnzip);
			}

			GetPackCompleted();

		} else {
			Debug.Log("Unzip error!");
			if (OnFailDownloadingBundle != null) {
				OnFailDownloadingBundle(packName);
			}
		}
		yield break;
	}

	void WritePackDownloadedSuccessfulMarker(string packId) {
		var packPath = AssetsServer.Default.GetPackPath(packId);
		var okPath = Path.Combine(packPath, "ok");
		File.WriteAllText(okPath, string.Empty);
	}

	/// <summary>
	/// Turns any exception from the unzip into false, so callers branch on the result instead of
	/// catching.
	/// </summary>
	bool UnzipFileAtPath(string zipFile, string targetDirectory) {
		try {
			ZipUtil.Unzip(zipFile, targetDirectory);
		} catch (Exception e) {
			Debug.Log("ERROR UNZIP: " + e.Message);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns null when pack.json is missing. Otherwise it builds the Pack from the JSON
	/// dictionary and overrides its id with the requested name and its default flag with a
	/// comparison against the default pack id.
	/// </summary>
	public Pack ParsePackWithName(string packName) {

		var isDefault = packName == "Disney.Calbevo.Packs.DJFavourites";

		var packPath = AssetsServer.Default.GetPackPath(packName);
		var packJSONPath = Path.Combine(packPath, "pack.json");
		if (!File.Exists(packJSONPath)) {
			return null;
		}

		var jsonText = File.ReadAllText(packJSONPath);
		var jsonReader = new JsonReader(jsonText);
		var objContent = jsonReader.Deserialize<Dictionary<string, object>>();
		var pack = Pack.ReadPack(objContent, packPath);
		pack.packId = packName;
		pack.isDefault = isDefault;
		return pack;
	}

	/// <summary>
	/// Appends a comma after every id, e.g. ["a","b"] becomes "a,b," and an empty input becomes "".
	/// This is the format stored under K_PACKS_PURCHASED_DATA_KEY.
	/// </summary>
	public static string CombinePackIds(IEnumerable<string> strings) {
		var sb = new StringBuilder();
		foreach (var s in strings) {
			sb.Append(s);
			sb.Append(",");
		}
		return sb.ToString();
	}

	/// <summary>
	/// Set to true when a pack download starts.
	/// </summary>
	public bool IsLoading { get; set; }

	/// <summary>
	/// A completed purchase triggers a download only while this is true.
	/// </summary>
	public bool IsInParentsShop { get; set; }

	public bool StickerBookShouldGoBackToPackMenu { get; set; }

	public void PauseDownload() {

	}

	public void ResumeDownload() {

	}

	public void CancelCurrentDownload() {
	}

	public string GetTempDirectory() {
		return Application.temporaryCachePath;
	}

	/// <summary>
	/// Example: pack "x" becomes "x.zip" inside the temporary cache path.
	/// </summary>
	public string GetTempPackPath(string packName) {
		var tempDirectory = GetTempDirectory();
		return Path.Combine(tempDirectory, string.Format("{0}.zip", packName));
	}

	public string GetFullPathForAssetName(string packId, string assetName) {
		var packPath = AssetsServer.Default.GetPackPath(packId);
		return Path.Combine(packPath, assetName);
	}

	public string GetFullPathForMiniGameAssetName(string packId, string minigamePath, string assetName) {
		string packPath = AssetsServer.Default.GetPackPath(packId);
		return Path.Combine(Path.Combine(packPath, minigamePath), assetName);
	}

	/// <summary>
	/// Returns null for a null name or a missing file. Otherwise it builds a sprite from the file's
	/// bytes.
	/// </summary>
	public Sprite GetImageForImageName(string packId, string anImageName) {
		if (anImageName == null) {
			return null;
		}
		var imagePath = GetFullPathForAssetName(packId, anImageName);
		if (!File.Exists(imagePath)) {
			return null;
		}
		return SpriteUtils.CreateSprite(File.ReadAllBytes(imagePath));
	}

	#region iOS payments

	/// <summary>
	/// Stores the error callback for FailedTransaction and registers this manager as the queue's
	/// handler before adding the payment. The outcome arrives later through
	/// PaymentQueue_UpdatedTransactions.
	/// </summary>
	public void BuyBundle(SKProduct product, Action<string> errorWithMessage) {
		_PackManagerDelegateBuyBundleErrorWithMessage = errorWithMessage;

		if (product == null) {
			errorWithMessage (LanguageManager.Instance.GetTextValue ("T_shopViewFailedToMakePurchaseMessage"));
			return;
		}

		if (SKPaymentQueue.CanMakePayments) {
			SKPaymentQueue.DefaultQueue.UpdateTransactions = PaymentQueue_UpdatedTransactions;
			SKPaymentQueue.DefaultQueue.Context = SceneMonoSingleton<PackManager>.Instance;

			var payment = SKPayment.PaymentWithProduct(product);
			if (payment != null) {
				SKPaymentQueue.DefaultQueue.AddPayment(payment);
			} else {
				errorWithMessage (LanguageManager.Instance.GetTextValue ("T_shopViewFailedToMakePurchaseMessage"));
			}


		} else {
			errorWithMessage (LanguageManager.Instance.GetTextValue ("T_shopViewCanNotMakePaymentsMessage"));
		}

	}

	/// <summary>
	/// Saves both callbacks, then asks the queue to restore. Each restored transaction arrives
	/// through PaymentQueue_UpdatedTransactions, and the end of the restore calls
	/// PaymentQueueRestoreCompletedTransactionsFinished.
	/// </summary>
	public void RestorePurchases(Action onCompleted, Action onError) {

		_PackManagerDelegateRestorePurchaseError = onError;
		_PackManagerDelegateRestorePurchasesCompleted = onCompleted;

		if (SKPaymentQueue.CanMakePayments) {
			SKPaymentQueue.DefaultQueue.UpdateTransactions = PaymentQueue_UpdatedTransactions;
			SKPaymentQueue.DefaultQueue.Context = SceneMonoSingleton<PackManager>.Instance;
			SKPaymentQueue.DefaultQueue.RestoreCompletedTransactions(PaymentQueueRestoreCompletedTransactionsFinished);
		} else {
			onError ();
		}

	}

	public void PaymentQueueRestoreCompletedTransactionsFinished(SKPaymentQueue queue) {
		_PackManagerDelegateRestorePurchasesCompleted();
	}

	public void PaymentQueue_RestoreCompletedTransactionsFailedWithError(string error) {
		_PackManagerDelegateRestorePurchaseError();
	}

	/// <summary>
	/// Dispatches each transaction by state. States other than Purchased, Failed and Restored are
	/// logged and ignored.
	/// </summary>
	public void PaymentQueue_UpdatedTransactions(SKPaymentTransaction[] transactions) {
		foreach (SKPaymentTransaction transaction in transactions) {

			Debug.Log("PaymentQueue_UpdatedTransactions: " + transaction.TransactionState);

			switch (transaction.TransactionState) {
			case SKPaymentTransaction.States.Purchased:
				CompleteTransaction(transaction);
				break;
			case SKPaymentTransaction.States.Failed:
				FailedTransaction(transaction);
				break;
			case SKPaymentTransaction.States.Restored:
				RestoredTransaction(transaction);
				break;
			}
		}
	}

	/// <summary>
	/// Records the bundle's pack ids, logs a payment event when product details are known, and
	/// downloads the content only when the purchase was made in the parents' shop.
	/// </summary>
	void CompleteTransaction(SKPaymentTransaction transaction) {
		RecordTransaction(transaction);

		Bundle bundle = CoreData.Bundles.First(b => b.bundleId == transaction.Payment.Product.productIdentifier);
		if (bundle == null) {
			Debug.LogError("Install ERROR!");
		}

		if (bundle.product != null) {
			// Doubled braces are literal braces, so bundle "b1" yields
			// "{item_id:b1,item_count:1}".
			string iapItemString = String.Format("{{item_id:{0},item_count:1}}", bundle.bundleId);

			Dictionary<string, object> func_params = new Dictionary<string, object>();
			func_params.Add("currency", bundle.product.currencyCode);
			func_params.Add("amount_paid", bundle.product.price);
			func_params.Add("item", iapItemString);
			func_params.Add("type", bundle.DMOAnalyticsId);
			func_params.Add("context", Constants.PAGE_VIEW_PARENTS_AREA_SHOP_DETAIL);
			Disney.DMOAnalytics.DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext(
				"payment_action",
				func_params
			);
		}

		if (IsInParentsShop) {
			ProvideContent(transaction.Payment.Product.productIdentifier);

		}
	}

	/// <summary>
	/// A restore only records the pack ids and finishes the transaction. It downloads nothing.
	/// </summary>
	void RestoredTransaction(SKPaymentTransaction transaction) {

		RecordTransaction(transaction);
		SKPaymentQueue.DefaultQueue.FinishTransaction(transaction);

	}

	/// <summary>
	/// Reports failure through the callback stored by BuyBundle, then finishes the transaction.
	/// </summary>
	void FailedTransaction(SKPaymentTransaction transaction) {

		_PackManagerDelegateBuyBundleErrorWithMessage(LanguageManager.Instance.GetTextValue("T_shopViewFailedToMakePurchaseMessage"));
		SKPaymentQueue.DefaultQueue.FinishTransaction(transaction);

	}

	/// <summary>
	/// Merges the purchased bundle's pack ids into the stored list without duplicates. Example:
	/// stored "a,b," and a bundle of [b,c] give "a,b,c,".
	/// </summary>
	void RecordTransaction(SKPaymentTransaction transaction) {


		var bundle = CoreData.Bundles.First(b => b.bundleId == transaction.Payment.Product.productIdentifier);

		List<string> currentPackIds = new List<string>();
		String currentPacks = PlayerPrefs.GetString(K_PACKS_PURCHASED_DATA_KEY);
		if (currentPacks != null) {
			List<string> existingPacks = currentPacks.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			foreach (string packName in existingPacks) {
				currentPackIds.Add(packName);
			}
		}

		foreach (var packInBundle in bundle.PackShopItems) {

			if (!currentPackIds.Contains(packInBundle.packId)) {
				currentPackIds.Add(packInBundle.packId);
			}

		}

		PlayerPrefs.SetString(K_PACKS_PURCHASED_DATA_KEY, PackManager.CombinePackIds(currentPackIds));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Rewrites the stored list with each id once, keeping first-seen order: "a,b,a," becomes
	/// "a,b,".
	/// </summary>
	public void RemoveDuplicatePackIDs() {
		string currentPacks = PlayerPrefs.GetString(K_PACKS_PURCHASED_DATA_KEY);
		if (currentPacks == null) {
			return;
		}
		List<string> existingPacks = currentPacks.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		currentPacks = PackManager.CombinePackIds(existingPacks.Distinct());
		PlayerPrefs.SetString(K_PACKS_PURCHASED_DATA_KEY, currentPacks);
		PlayerPrefs.Save();
	}

	public void ProvideContent(string productIdentifier) {
		InstallBundle(productIdentifier);
	}

	#endregion

	/// <summary>
	/// Removes the pack from CoreData and saves before deleting its folder. If the delete throws,
	/// onError runs, but the CoreData entry is already gone. Deleting the folder also removes the
	/// "ok" marker.
	/// </summary>
	public void DeletePack(string packId, Action onError, Action onCompleted) {
		var pack = CoreData.Packs.FirstOrDefault(p => p.packId == packId);

		CoreData.Packs.Remove(pack);
		CoreData.Save();

		string packPath = AssetsServer.Default.GetPackPath(packId);

		if (Directory.Exists(packPath)) {
			try {
				Directory.Delete(packPath, true);
			} catch {
				onError();
				return;
			}
		}
		onCompleted();
	}

	/// <summary>
	/// First throws when no shop item has this pack id. The result is the bundle whose only item is
	/// this pack, or null.
	/// </summary>
	public Bundle GetBundleForPack(string packId) {
		var packShopItem = CoreData.PackShopItems.First(p => p.packId == packId);

		// Find a bundle that contains only this pack - ie a pack bundle
		var buneOfEnabledPack = CoreData.Bundles.Where(b => b.PackShopItems.Contains(packShopItem)).FirstOrDefault(b => b.PackShopItems.Count == 1);
		return buneOfEnabledPack;
	}

	public void InstallPack(string packId) {
		var buneOfEnabledPack = GetBundleForPack(packId);
		InstallBundle(buneOfEnabledPack.bundleId);
	}

	/// <summary>
	/// An unknown id only logs a warning. Otherwise the counters are reset, the shared enumerator
	/// is replaced, listeners get the bundle's pack ids, and the first pack is requested.
	/// </summary>
	public void InstallBundle(string bundleId) {
		var bundleThatWasPurchased = CoreData.Bundles.FirstOrDefault(b => b.bundleId == bundleId);
		if (bundleThatWasPurchased == null) {
			Debug.LogWarning("INSTALL ERROR");
			return;
		}
		Debug.Log("bundleThatWasPurchased: " + bundleThatWasPurchased.ToString());
		NumberOfPacksDownloaded = 0;
		NumberOfPacksToDownload = bundleThatWasPurchased.PackShopItems.Count;

		BundleDownloadEnumerator = bundleThatWasPurchased.PackShopItems.GetEnumerator();
		Debug.Log("On Begin Installing Bundle");
		if (OnBeginDownloadingBundle != null) {
			Debug.Log("Passed!");
			OnBeginDownloadingBundle(bundleThatWasPurchased.PackShopItems.Select(x => x.packId).ToList());
		}

		GetNextPackInPurchasedBundle();
	}

	/// <summary>
	/// Skips packs already in CoreData by recursing, and starts at most one download per call.
	/// Example: with bundle [a,b,c] and a installed, b is downloaded. Its GetPackCompleted then
	/// requests c, and after c, MoveNext returns false and GetBundleCompleted fires.
	/// </summary>
	public void GetNextPackInPurchasedBundle() {
		if (BundleDownloadEnumerator == null || !(BundleDownloadEnumerator.MoveNext())) {
			GetBundleCompleted();
		} else {
			PackShopItem item = BundleDownloadEnumerator.Current;
			string nextPackId = item.packId;
			Pack pack = CoreData.Packs.FirstOrDefault(p => p.packId == nextPackId);
			if (pack == null) {
				GetPackWithName(nextPackId);
			} else {
				GetNextPackInPurchasedBundle();
			}
		}
	}

	/// <summary>
	/// Seconds since the download's progress last changed, and the last progress value seen.
	/// </summary>
	float requestDuration;
	float requestProgress;
	const float DEFAULT_TIMEOUT_SECONDS = 20;

	/// <summary>
	/// Stall check. Example: progress held at 0.4 for more than 20 s of frame time cancels the
	/// operation. Any change in progress resets the timer.
	/// </summary>
	public void Update() {

		if (Operation != null && InstallProgressDelegate != null) {
			float progress = Operation.GetProgress();
			if (requestProgress != progress) {
				requestProgress = progress;
				requestDuration = 0;
			}
			else {
				requestDuration += Time.deltaTime;
			}

			InstallProgressDelegate.Invoke (downloadPackInProgress, progress);

			if (requestDuration > DEFAULT_TIMEOUT_SECONDS) {
				requestDuration = 0;
				Operation.Cancel(this);
			}
		}
	}

	public void CancelCurrentOperation() {
		if (Operation != null) {
			Operation.Cancel (this);
		}
	}

	/// <summary>
	/// Called after a successful unzip. It clears the operation, counts the pack and continues with
	/// the bundle.
	/// </summary>
	public void GetPackCompleted() {
		Operation = null;
		NumberOfPacksDownloaded++;
		GetNextPackInPurchasedBundle();
	}

	public void GetBundleCompleted() {
		if (GetBundleCompletedDelegate != null) {
			GetBundleCompletedDelegate();
		}
	}

	public void InstallBoughtPacksInBundle(string bundleId) {
	}

	/// <summary>
	/// Builds a GameModel of the content's type, with asset paths resolved against the pack folder
	/// plus the content path. Video content returns early with only VideoSrc set.
	/// </summary>
	public object GetGameContent(Content content, Dictionary<string, object> objContent) {

		GameModel gameModel = null;

		string assetPath = AssetsServer.Default.GetPackPath(content.Pack.packId);



		gameModel = GameModel.Create(content.Type);
		assetPath = Path.Combine(assetPath, content.Path);

		gameModel.AssetPath = assetPath;

		if (content.Type == "video") {
			((Video)gameModel).VideoSrc = Path.Combine(assetPath, objContent.Get("videoSrc"));
			return gameModel;
		}
		gameModel.Music = Path.Combine(assetPath, objContent.Get("music"));

		gameModel.HelpScreen = Path.Combine(assetPath, objContent.Get("helpScreen"));

		gameModel.HelpOverlay = Path.Combine(assetPath, objContent.Get("helpOverlay"));
		gameModel.GameCompletePopup = Path.Combine(assetPath, objContent.Get("gameCompletePopup"));

		// Uses PathCombine so a missing particle gives null instead of an exception.
		gameModel.GameCompleteParticle = PathCombine(assetPath, objContent.Get("gameCompleteParticle"));
		// Only these two types read a score label position, and they read it with the indexer, so
		// the key must be present.
		if (content.Type == "whackamole" || content.Type == "catchinggame") {
			gameModel.GameCompleteScoreLabelPosition = GameJsonUtils.ParseVector2((string)objContent["gameCompleteScoreLabelPosition"]);
		}
		gameModel.GameSplash = Path.Combine(assetPath, objContent.Get("gameSplash"));

		if (content.Type != "sticker") {
            gameModel.WellDone = Path.Combine(assetPath, objContent.Get("wellDone"));
            gameModel.WellDonePosition = GameJsonUtils.ParseVector2(objContent.Get<string>("wellDonePosition"));
        }


		gameModel.vo_intro = Path.Combine(assetPath, objContent.Get("vo_intro"));
		gameModel.vo_help = Path.Combine(assetPath, objContent.Get("vo_help"));
		gameModel.vo_end = Path.Combine(assetPath, objContent.Get("vo_end"));

		gameModel.vo_encourage = new List<string>();
		// If the JSON array is empty, Get returns an empty string array, and no clips are added.
		string[] encourages = objContent.Get<string[]>("vo_encourage");
		foreach (string enc in encourages) {
			gameModel.vo_encourage.Add(Path.Combine(assetPath, enc));
		}

		// A missing value defaults to "false". A boolean stored as JSON becomes "True" through
		// ToString, which bool.Parse accepts.
		gameModel.LevelsUnlocked = bool.Parse(objContent.Get("levelsUnlocked") ?? "false");
		if (objContent.Get("levelUnlockParticle") != null) {
			gameModel.LevelUnlockParticle = Path.Combine(assetPath, objContent.Get("levelUnlockParticle"));
		}
		if (objContent.Get("levelUnlockImage") != null) {
			gameModel.LevelUnlockImage = Path.Combine(assetPath, objContent.Get("levelUnlockImage"));
		}

		// The levels key is required and must deserialize as an array of dictionaries.
		Dictionary<string, object>[] levels = (Dictionary<string, object>[])objContent["levels"];

		foreach (Dictionary<string, object> levelContent in levels) {
			LevelModel level = LevelModel.Create(content.Type);
			level.BgImage = Path.Combine(assetPath, levelContent.Get("bgImage"));

			if(levelContent.Get<string[]>("spriteSheets") != null)
			{
				string[] sheets = levelContent.Get<string[]>("spriteSheets");
				level.SpriteSheets = sheets.Select(s => Path.Combine(assetPath, s)).ToList();
			}

			if(levelContent.Get<Dictionary<string, object>[]>("spotAnimations") != null)
			{
				Dictionary<string, object>[] animations = levelContent.Get<Dictionary<string, object>[]>("spotAnimations");

				foreach(Dictionary<string, object> anim in animations)
				{
					XAnimation xanim = new XAnimation();
					xanim.InitWithJson(anim, assetPath);
					level.SpotAnimations.Add(xanim);
				}

			}

			gameModel.Levels.Add(level);
		}

		// The type-specific model reads its own remaining fields from the same JSON.
		gameModel.ReadCustomFields(objContent, levels, assetPath);
		return gameModel;
	}

	/// <summary>
	/// Reads content.json from the content's folder. Story content returns null after the read, so
	/// the file must still exist for stories.
	/// </summary>
	public object GetParsedContent(Content content) {
		var packPath = AssetsServer.Default.GetPackPath(content.Pack.packId);

		var contentPath = Path.Combine(packPath, content.Path);
		contentPath = Path.Combine(contentPath, "content.json");

		var jsonText = File.ReadAllText(contentPath);
		var jsonReader = new JsonReader(jsonText);
		var objContent = jsonReader.Deserialize<Dictionary<string, object>>();

		if (content.Type == "story") {
			return null;
		} else {
			return GetGameContent(content, objContent);
		}
	}

	/// <summary>
	/// True when any pack of the bundle is in CoreData or in the stored purchased list. An empty id
	/// or an unknown bundle gives false.
	/// </summary>
	public bool OwnedPackInBundle(string bundleId) {
		if (bundleId == string.Empty) {
			return false;
		}

		var bundle = CoreData.Bundles.FirstOrDefault(b => b.bundleId == bundleId);
		if (bundle == null) {
			return false;
		}

		// Check installed packs
		foreach (var pack in CoreData.Packs) {
			foreach (var packShopItem in bundle.PackShopItems) {
				if (pack.packId == packShopItem.packId) {
					return true;
				}
			}
		}

		// Also check against PlayerPrefs
		string[] purchasedPackIds = PlayerPrefs.GetString(K_PACKS_PURCHASED_DATA_KEY).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (var purchasedPackId in purchasedPackIds) {
			foreach (var packShopItem in bundle.PackShopItems) {
				if (purchasedPackId == packShopItem.packId) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns null when either part is null instead of letting Path.Combine throw.
	/// </summary>
	public static string PathCombine(string path1, string path2) {
		if (path1 == null || path2 == null) {
			return null;
		}
		return Path.Combine (path1, path2);
	}
}

public static class DictionaryExtensionMethods {
	/// <summary>
	/// Returns null for a missing key or a null value. Non-strings are turned into text with
	/// ToString, e.g. the number 3 becomes "3".
	/// </summary>
	public static string Get(this Dictionary<string, object> dic, string key) {
		object val;
		dic.TryGetValue(key, out val);
		if (val == null) {
			return null;
		}
		if (val is string) {
			return (string)val;
		} else {
			return val.ToString();
		}
	}

	/// <summary>
	/// A missing key gives default(TValue). Numbers and booleans are converted when the stored type
	/// differs, e.g. a stored integer 3 requested as float gives 3f. An empty array becomes an
	/// empty dictionary array when that type is requested, and an empty string array otherwise.
	/// </summary>
	public static TValue Get<TValue>(this Dictionary<string, object> dic, string key) {

		object val;

		if (dic.TryGetValue(key, out val)) {
			if (typeof(TValue) == typeof(float) && !(val is float)) {
				return (TValue)(object)Convert.ToSingle(val);
			}
			if (typeof(TValue) == typeof(bool) && !(val is bool)) {
				return (TValue)(object)Convert.ToBoolean(val);
			}
			if (typeof(TValue) == typeof(int) && !(val is int)) {
				return (TValue)(object)Convert.ToInt32(val);
			}
			if (typeof(TValue) == typeof(uint) && !(val is uint)) {
				return (TValue)(object)Convert.ToUInt32(val);
			}
			if (val is Array && (val as Array).Length == 0 && typeof(TValue) == typeof(Dictionary<string, object>[])) {
				return (TValue)(object) (new Dictionary<string, object>[0]);
			}
			if (val is Array && (val as Array).Length == 0) {
				return (TValue)(object) (new string[0]);
			}
			// Any other value is cast directly, which throws InvalidCastException when the types
			// do not match.
			return (TValue)val;
		} else {
			return default(TValue);
		}

	}
}

/*
 * Shows the details page for one shop bundle in the parents area and drives buying, installing,
 * updating and deleting its pack. SetupDetails stores the bundle and requests products; either
 * product callback sets the price and calls BuildDetails, which calls Populate to lay out the list
 * and set the Show flags and visible button. BuyPressed then branches on those flags. The pack
 * manager reports progress and completion through delegates registered in Init and cleared in
 * OnDestroy. BundleIdThatWasPurchased carries the bundle from purchase to the success page and
 * PlayPurchasedPack, and is set to null on errors or cancel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Disney.DMOAnalytics;
using SmartLocalization;

public class ParentsPackDetailsLayer : MonoBehaviour
{
	public GameObject DetailListItem;
	public GameObject DetailListBanner;
	public BuyViewController BuyView;
	public RateThisAppViewController RateThisAppView;
	public ParentsPackDetailsButtonsController Buttons;
	public ParentsAreaLayer ParentsAreaLayer;
	public MessagePrompt Prompt;
	
	/// <summary>
	/// BuyPressed opens the purchase dialog only while this is null; with it set and no Show flag
	/// true, pressing does nothing.
	/// </summary>
	public Bundle BundleToDisplayAsUpSell;
	public Bundle ShopItem;
	/// <summary>
	/// Set when a purchase or reinstall starts and read by PackManagerDelegateGetBundleCompleted,
	/// PlayPurchasedPack and RetryAfterError; errors, cancel and the already-owned path set it back
	/// to null.
	/// </summary>
	private string BundleIdThatWasPurchased;

	/// <summary>
	/// Populate clears all four and sets at most one of them; BuyPressed tests them in the order
	/// update, delete, install or reinstall.
	/// </summary>
	public bool ShowInstall = false;
	public bool ShowInstallUpdate = false;
	public bool ShowDelete = false;
	public bool ShowUpdate = false;

	void Start ()
	{
		Init();
	}

	/// <summary>
	/// Removes the callbacks Init registered so the pack manager stops calling into this destroyed
	/// layer; HasInstance is checked first so nothing is done when no pack manager exists.
	/// </summary>
	void OnDestroy()
	{
		if (SceneMonoSingleton<PackManager>.HasInstance) {
			SceneMonoSingleton<PackManager>.Instance.InstallProgressDelegate = null;
			SceneMonoSingleton<PackManager>.Instance.GetBundleCompletedDelegate = null;
		}
	}

	/// <summary>
	/// The delegates are assigned, not added, so only one handler is held at a time and any later
	/// assignment elsewhere replaces these.
	/// </summary>
	public void Init()
	{
		PackManager.Instance.IsInParentsShop = true;
		PackManager.Instance.InstallProgressDelegate = PackManagerDelegateProgress;
		PackManager.Instance.GetBundleCompletedDelegate = PackManagerDelegateGetBundleCompleted;
	}

	/// <summary>
	/// Deletes the first pack of the shown bundle and logs a remove_pack event; the outcome arrives
	/// in PackManagerDelegateDeletePackCompleted or PackManagerDelegateDeletePackError. It is also
	/// the first half of an update.
	/// </summary>
	public void DoDeletePack() {

		PackManager.Instance.DeletePack(ShopItem.PackShopItems[0].packId, PackManagerDelegateDeletePackError, PackManagerDelegateDeletePackCompleted);
		
		transform.Find("ConfirmDelete").gameObject.Hide();

		Dictionary<string, object> analyticsEventParams = new Dictionary<string, object>();
		analyticsEventParams.Add("button_pressed", "remove_pack");
		analyticsEventParams.Add("from_location", "store_" + ShopItem.DMOAnalyticsId);
		analyticsEventParams.Add("to_location", string.Empty);
		DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", analyticsEventParams);
	}

	public void DoCancelDelete() {
		transform.Find("ConfirmDelete").gameObject.Hide();
	}

	/// <summary>
	/// Without internet only a prompt is shown and no flag is looked at. With a connection, an
	/// update deletes first, a delete asks for confirmation, an install or reinstall runs
	/// ShowUpdateDialog, and otherwise a purchase starts when no upsell bundle is set.
	/// </summary>
	public void BuyPressed()
	{
		Debug.Log("Buy: " + ShopItem.bundleId);
		
		if(!InternetConnectivityManager.IsInternetAvailable) {
			StartCoroutine(PromptConnectionError());
			return;
		}

		// An update is done as delete then reinstall: the delete completion callback switches the
		// flags to ShowInstallUpdate alone and calls BuyPressed again.
		if (ShowUpdate) {
			Dictionary<string, object> analyticsEventParams = new Dictionary<string, object>();
			analyticsEventParams.Add("button_pressed", "remove_pack");
			analyticsEventParams.Add("from_location", "store_" + ShopItem.DMOAnalyticsId);
			analyticsEventParams.Add("to_location", string.Empty);
			DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", analyticsEventParams);
			DoDeletePack();
		} else if (ShowDelete) {
			ShowConfirmDeletePopup();
		} else if (ShowInstall || ShowInstallUpdate) {
			Dictionary<string, object> analyticsEventParams = new Dictionary<string, object>();
			analyticsEventParams.Add("button_pressed", "reinstall_pack");
			analyticsEventParams.Add("from_location", "store_" + ShopItem.DMOAnalyticsId);
			analyticsEventParams.Add("to_location", string.Empty);
			DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", analyticsEventParams);
			ShowUpdateDialog();
		} else if (BundleToDisplayAsUpSell == null){
			ShowPurchaseDialog();
		} else
		{
		}
	}

	/// <summary>
	/// Shows the localized no-internet warning with one OK button and waits until the prompt
	/// closes.
	/// </summary>
	private IEnumerator PromptConnectionError() {
		LanguageManager lm = LanguageManager.Instance;
		string prompt = lm.GetTextValue("T_NoInternetConnectionWarning");
		yield return StartCoroutine(Prompt.Show(prompt,  lm.GetTextValue("T_iapOK")));
	}
	
	/// <summary>
	/// The localized text holds literal backslash-n pairs that become real line breaks, and a
	/// [PACK_TITLE] placeholder filled with the first pack's title.
	/// </summary>
	private void ShowConfirmDeletePopup()
	{
		string prompt = LanguageManager.Instance.GetTextValue("T_shopViewDeletePackTitle");
		prompt = prompt.Replace(@"\n", "\n");
		prompt = prompt.Replace("[PACK_TITLE]", ShopItem.PackShopItems[0].title);

		transform.Find("ConfirmDelete").gameObject.Show();
		transform.Find("ConfirmDelete/PopUp/InfoLabel").GetComponent<UnityEngine.UI.Text>().text = prompt;
	}

	/// <summary>
	/// Opens the buying page at zero progress with [PACK_TITLE] and [PRICE] filled in, remembers
	/// the bundle id, and restores purchases before buying so that an owned bundle is not bought
	/// again.
	/// </summary>
	public void ShowPurchaseDialog()
	{
		BuyView.Show(BuyViewController.Pages.Buying);
		BuyView.ShowProgress(null, 0f);

		string s = LanguageManager.Instance.GetTextValue("T_parentsPurchasing");
		s = s.Replace(@"\n", "\n");
		s = s.Replace("[PACK_TITLE]", ShopItem.title);
		s = s.Replace("[PRICE]", ShopItem.price);
		BuyView.InfoText = s;
		BundleIdThatWasPurchased = ShopItem.bundleId;
		Debug.Log("PURCHASING " + ShopItem.bundleId);

		PackManager.Instance.RestorePurchases(PackManagerDelegateRestorePurchasesCompleted, PackManagerDelegateRestorePurchaseError);
	}

	/// <summary>
	/// Reinstalls the first pack; the id remembered is the bundle the pack manager returns for that
	/// pack, not ShopItem's id, so the success page describes that bundle. Progress and completion
	/// come through the delegates set in Init.
	/// </summary>
	public void ShowUpdateDialog()
	{
		BuyView.Show(BuyViewController.Pages.Buying);
		BuyView.ShowProgress(null, 0f);
		
		string packId = ShopItem.PackShopItems[0].packId;
		BundleIdThatWasPurchased = PackManager.Instance.GetBundleForPack(packId).bundleId;

		BuyView.InfoText = LanguageManager.Instance.GetTextValue("T_parentsPurchasing");
		Debug.Log("UPDATING " + packId);
		
		PackManager.Instance.InstallPack(packId);
	}

	/// <summary>
	/// Drops the remembered id and closes the buy view.
	/// </summary>
	public void PackManagerDelegateRestorePurchaseError()
	{
		Debug.Log("Error");
		BundleIdThatWasPurchased = null;
		BuyView.Hide();
	}

	/// <summary>
	/// Buys only when OwnedPackInBundle is false; otherwise the buy view stays open and only its
	/// text changes to the install message.
	/// </summary>
	public void PackManagerDelegateRestorePurchasesCompleted()
	{
		if (!PackManager.Instance.OwnedPackInBundle(ShopItem.bundleId))
		{	
			PackManager.Instance.BuyBundle(ShopItem.product, PackManagerDelegateBuyBundleErrorWithMessage);
		}
		else
		{
			Debug.Log("Already got this");
			AlreadyDownloadedPopup();
		}
	}

	public void UpsellYes()
	{
		
	}

	public void UosellNo()
	{

	}

	/// <summary>
	/// For an update, only ShowInstallUpdate is left set and BuyPressed runs again, passing the
	/// connectivity check before ShowUpdateDialog reinstalls. A plain delete asks the
	/// ParentsAreaLayer on the parent transform, not the ParentsAreaLayer field, to go back.
	/// </summary>
	public void PackManagerDelegateDeletePackCompleted()
	{
		if (ShowUpdate) {
			ShowInstall = false;
			ShowInstallUpdate = true;
			ShowUpdate = false;
			ShowDelete = false;
			
			BuyPressed();
		} else {
			gameObject.transform.parent.GetComponent<ParentsAreaLayer>().OnBackPressed();
		}
	}

	private void PackManagerDelegateDeletePackError()
	{
		Debug.Log("Delete pack error");
	}

	public void BuyCancel()
	{
		
	}

	/// <summary>
	/// Fills the success page for the remembered bundle; First throws InvalidOperationException
	/// when no CoreData bundle has that id. More than one pack gives the enjoy text plus the title;
	/// a single pack adds the pack word. The variant success page is used when the rate view allows
	/// it.
	/// </summary>
	public void PackManagerDelegateGetBundleCompleted()
	{
		Bundle b = CoreData.Bundles.First(bundle => bundle.bundleId == BundleIdThatWasPurchased);
		if (b.PackShopItems.Count > 1) {
			BuyView.EnjoyInfo = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("T_shopEnjoyYourBundle"), b.title);
		} else {
			BuyView.EnjoyInfo = string.Format("{0} {1} {2}", LanguageManager.Instance.GetTextValue("T_shopEnjoyYourBundle"), b.title, LanguageManager.Instance.GetTextValue("T_shopPack"));
		}
		BuyView.BuyResultInfo = LanguageManager.Instance.GetTextValue("T_parentsSuccess");
		BuyView.PackSprite = b.shopBannerSprite;

		if (RateThisAppView.CanShowRateThisApp())
		{
			// Stored as the text of DateTime.ToBinary, so reading it back needs long.Parse
			// followed by DateTime.FromBinary.
			RateThisAppView.LastTimeRateThisAppWasShown = DateTime.Now.ToBinary().ToString();
			BuyView.Show(BuyViewController.Pages.BuyingSuccessfulVariant);
		}
		else
		{
			BuyView.Show(BuyViewController.Pages.BuyingSuccessful);
		}

		ShopManager.Instance.GetYouMayAlsoLike(ShopManagerDelegateGetYouMayAlsoLikeError, ShopManagerDelegateGetYouMayAlsoLikeCompletedWithItems);
	}

	public void ShopManagerDelegateGetYouMayAlsoLikeCompletedWithItems()
	{

	}

	public void ShopManagerDelegateGetYouMayAlsoLikeError()
	{

	}

	/// <summary>
	/// With a current child, sets that child's pack to the first pack of the purchased bundle and
	/// points the menu at the pack area; either way the Menu scene is loaded. Each First throws if
	/// the bundle or pack is missing from CoreData.
	/// </summary>
	public void PlayPurchasedPack()
	{
		if (ChildManager.CurrentChild != null) {

			Bundle b = CoreData.Bundles.First(bundle => bundle.bundleId == BundleIdThatWasPurchased);
			PackShopItem psi = b.PackShopItems.First();
			Pack p = CoreData.Packs.First(pack => pack.packId == psi.packId);
			ChildManager.CurrentChild.CurrentPack = p;
			MenuController.NextScreen = MenuController.Screen.PackArea;
		}
		SceneManager.LoadScene("Menu");
	}

	/// <summary>
	/// The rate pages chain: enjoying-yes leads to rating and enjoying-no to the sorry page.
	/// Rating, declining and sorry-no all close the view and show the success page again through
	/// PackManagerDelegateGetBundleCompleted.
	/// </summary>
	public void StartRateThisAppFlow()
	{
		BuyView.Hide();
		RateThisAppView.Show(RateThisAppViewController.Pages.EnjoyinDJPView);
	}

	public void OnEnjoyingDPJYesButtonPressed()
	{
		RateThisAppView.Show(RateThisAppViewController.Pages.RateThisAppView);
	}

	public void OnEnjoyingDPJNoButtonPressed()
	{
		RateThisAppView.Show(RateThisAppViewController.Pages.SorryToHearView);
	}

	/// <summary>
	/// Opens the rating, then reuses the decline path to close the view and return to the success
	/// page.
	/// </summary>
	public void OnRateThisAppYesButtonPressed()
	{
		RateThisAppView.ShowRateThisApp();
		OnRateThisAppNoButtonPressed();
	}

	public void OnRateThisAppNoButtonPressed()
	{
		RateThisAppView.Hide();
		PackManagerDelegateGetBundleCompleted();
	}

	/// <summary>
	/// Sorry-yes leaves the success flow for the parents area help page.
	/// </summary>
	public void OnSorryToHearYesButtonPressed()
	{
		RateThisAppView.Hide();
		ParentsAreaLayer.OnHelpPressed();
	}

	public void OnSorryToHearNoButtonPressed()
	{
		RateThisAppView.Hide();
		PackManagerDelegateGetBundleCompleted();
	}


	/// <summary>
	/// Closes the buy view and switches the parents area to its shop page.
	/// </summary>
	public void ShopAfterPurchase()
	{
		BuyView.Hide();
		ParentsAreaLayer.ChangePage(global::ParentsAreaLayer.Pages.Shop);
	}

	public void PackManagerDelegateBuyBundleUserCancelled()
	{
		BuyView.Hide();
		BundleIdThatWasPurchased = null;
	}

	/// <summary>
	/// Only the buy view's text changes; the buying page stays open.
	/// </summary>
	public void AlreadyDownloadedPopup()
	{
		BundleIdThatWasPurchased = null;
		BuyView.InfoText = LanguageManager.Instance.GetTextValue("T_parentsInstallInfo");
	}

	/// <summary>
	/// Both error callbacks clear the remembered id and show the given message in the open buy
	/// view.
	/// </summary>
	public void PackManagerDelegateBuyBundleErrorWithMessage(string errorMessage)
	{
		BundleIdThatWasPurchased = null;
		BuyView.InfoText = errorMessage;
	}

	public void PackManagerDelegateDownloadBundleErrorWithMessage(string errorMessage)
	{
		BundleIdThatWasPurchased = null;
		BuyView.InfoText = errorMessage;
	}

	public void Close()
	{
		BuyView.Hide();
	}

	public void RetryAfterDownloadError()
	{
		Debug.Log("Retry");
	}

	/// <summary>
	/// Cancels the running download and hides the child named BuyView, found by name rather than
	/// through the BuyView field.
	/// </summary>
	public void CloseAfterError()
	{
		PackManager.Instance.CancelCurrentDownload();
		transform.Find("BuyView").gameObject.Hide();
	}

	/// <summary>
	/// Asks the pack manager to install the bought packs of the remembered bundle id.
	/// </summary>
	public void RetryAfterError()
	{
		PackManager.Instance.InstallBoughtPacksInBundle(BundleIdThatWasPurchased);
	}

	/// <summary>
	/// Each report shows the downloading text and bar; at 0.999 or above the text becomes
	/// installing, so 0.5 shows downloading at half and 1.0 shows installing.
	/// </summary>
	public void PackManagerDelegateProgress(string packName, float progress)
	{
		BuyView.InfoText = LanguageManager.Instance.GetTextValue("T_parentsDownloading");
		BuyView.ShowProgress(packName, progress);
		if (progress >= 0.999)
		{
			BuyView.InfoText = LanguageManager.Instance.GetTextValue("T_parentsInstalling");
		}
	}

	/// <summary>
	/// Both product callbacks end in BuildDetails, so the page is built whether or not the product
	/// request succeeds.
	/// </summary>
	public void SetupDetails(Bundle shopItem)
	{
		ShopItem = shopItem;

		ShopManager.Instance.RetrieveProducts(ShopManagerDelegateRetrieveProductsComplete, ShopManagerDelegateRetrieveProductsFailedWithErrorMessages);
	}

	/// <summary>
	/// The price is copied from the CoreData bundle with the same id, or "0" when none matches; it
	/// is the text later shown on the Buy button.
	/// </summary>
	public void ShopManagerDelegateRetrieveProductsFailedWithErrorMessages(string errorMessage)
	{
		Bundle b = CoreData.Bundles.FirstOrDefault(bundle => bundle.bundleId == ShopItem.bundleId);
		ShopItem.price = b == null ? "0" : b.price;
		
		BuildDetails();
	}

	/// <summary>
	/// Same price lookup and build as the failure path.
	/// </summary>
	public void ShopManagerDelegateRetrieveProductsComplete()
	{
		Bundle b = CoreData.Bundles.FirstOrDefault(bundle => bundle.bundleId == ShopItem.bundleId);
		ShopItem.price = b == null ? "0" : b.price;
		
		BuildDetails();
	}

	/// <summary>
	/// Computes AllowsBundle from the first pack's state for Populate. It stays true only for a
	/// pack that is absent from CoreData and not listed in the packsPurchased preference; every
	/// other branch sets it false.
	/// </summary>
	public void BuildDetails() {

		bool AllowsBundle = true;

		PackShopItem packShopItem = ShopItem.PackShopItems[0];
		Pack p = CoreData.Packs.FirstOrDefault(pack => pack.packId == packShopItem.packId);

		if (p == null) {
			//Not installed
			bool OwnedPack = false;
			// packsPurchased is a comma-separated list; RemoveEmptyEntries drops blank parts, so
			// "a,,b," yields a and b and an empty preference yields no ids.
			string[] purchased = PlayerPrefs.GetString("packsPurchased").Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
			if (purchased.Contains(packShopItem.packId)) {
				OwnedPack = true;
			}
			if (OwnedPack) {
				AllowsBundle = false;
			}
		} else if (p.hasUpdate) {
			AllowsBundle = false;
		} else if (!p.isDefault) {
			AllowsBundle = false;
		} else {
			AllowsBundle = false;
		}
		Populate(AllowsBundle);
	}

	/// <summary>
	/// Clears the scroll content, stacks the optional banner and one item per description from the
	/// top down, then sets the flags and visible button and fills the title and price.
	/// </summary>
	public void Populate(bool AllowsBundle)
	{
		float height = 0f;
		float top = 0f;

		GameObject ScrollContainer = transform.Find("Container/ScrollView/Content").gameObject;

		// childCount is read before the loop; Destroy takes effect at the end of the frame, so
		// every child stays indexable while the loop runs.
		var childCount = ScrollContainer.transform.childCount;
		for (var i = 0; i < childCount; i++)
		{
			Transform item = ScrollContainer.transform.GetChild(i);

			Destroy(item.gameObject);
		}

		// top is the running bottom edge, negative downward; each item is centred below top, top
		// moves down by the item height plus a 20 gap, and the content height is set to -top.
		RectTransform rt = (RectTransform)ScrollContainer.transform;

		//1st (optional) child
		if (DetailListBanner != null) {
			GameObject instance = Instantiate(DetailListBanner);
			instance.transform.SetParent(ScrollContainer.transform,false);
			
			RectTransform trans = instance.GetComponent<RectTransform>();
			// The banner is centred at half its own height without the gap; a 200-high banner is
			// centred at -100, and top becomes -220 with content height 220.
			height = trans.sizeDelta.y / 2;
			
			Vector2 pos = trans.anchoredPosition;
			pos.x = 0f;
			pos.y = top - height;
			top -= trans.sizeDelta.y + 20f;
			
			trans.anchoredPosition = pos;
			
			rt.sizeDelta = new Vector2(0f, -top);
			
			// Each pass moves the content's world y to top/2, e.g. -110 after that banner; later
			// items overwrite it.
			Vector2 newPos = rt.position;
			newPos.y = top/2f;
			rt.position = newPos;
			
			// Set its content
			instance.transform.Find("Banner").GetComponent<UnityEngine.UI.Image>().sprite = ShopItem.shopBannerSprite;
			instance.transform.Find("Description").GetComponent<UnityEngine.UI.Text>().text = ShopItem.description;
		}

		// 2nd, 3rd, 4th (optional) children
		for(int i=0; i<ShopItem.descriptions.Count; i++) {
			GameObject instance = Instantiate(DetailListItem);
			instance.transform.SetParent(ScrollContainer.transform,false);
			
			RectTransform trans = instance.GetComponent<RectTransform>();
			// Items are centred using half of height plus gap: after the 200 banner, a 100-high
			// item gets height 60, centre -280, top -340, content height 340.
			height = (trans.sizeDelta.y + 20f)/ 2;
			
			Vector2 pos = trans.anchoredPosition;
			pos.x = 0f;
			pos.y = top - height;
			top -= trans.sizeDelta.y + 20f;
			
			trans.anchoredPosition = pos;
			
			rt.sizeDelta = new Vector2(0f, -top);
			
			Vector2 newPos = rt.position;
			newPos.y = top/2f;
			rt.position = newPos;
			
			instance.transform.Find("Frame").Find("Image").GetComponent<UnityEngine.UI.Image>().sprite = ShopItem.descriptions[i].Sprite;
			instance.transform.Find("Description").GetComponent<UnityEngine.UI.Text>().text = ShopItem.descriptions[i].text;
		}

		if (ShopItem.PackShopItems.Count == 1 && AllowsBundle)
		{
		}

		// All flags are cleared first, so nothing from a previously shown bundle carries over.
		ShowInstall = false;
		ShowInstallUpdate = false;
		ShowDelete = false;
		ShowUpdate = false;

		if (ShopItem.PackShopItems.Count == 1) {
			//We have a pack here, so work out if we want to buy it, update it or install it
			PackShopItem packShopItem = ShopItem.PackShopItems[0];
			Pack p = CoreData.Packs.FirstOrDefault(pack => pack.packId == packShopItem.packId);

			// Absent from CoreData: Install when the preference lists it as purchased, otherwise
			// Buy.
			if (p == null) {
				//Not installed
				string[] purchased = PlayerPrefs.GetString("packsPurchased").Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				if (purchased.Contains(packShopItem.packId)) {
					ShowInstall = true;
				}
				if (ShowInstall) {
					Buttons.VisibleButton = ParentsPackDetailsButtonsController.Buttons.Install;
				} else {
					Buttons.VisibleButton = ParentsPackDetailsButtonsController.Buttons.Buy;
				}
			} else if (p.isDefault == false) {
				//Installed and not standard pack
				if (p.hasUpdate) {
					// An installed non-default pack offers Update when it has one and Delete
					// otherwise; a default pack offers Update or shows Installed and never Delete.
					ShowUpdate = true;
				} else {
					ShowDelete = true;
				}
				if (ShowUpdate) {
					Buttons.VisibleButton = ParentsPackDetailsButtonsController.Buttons.Update;
				}
				if (ShowDelete) {
					Buttons.VisibleButton = ParentsPackDetailsButtonsController.Buttons.Delete;
				}
			} else if(p.isDefault == true) {
				ShowDelete = false; //Cannot delete - classic pack

				if(p.hasUpdate) {
					ShowUpdate = true;
				}
				if(ShowUpdate) {
					Buttons.VisibleButton = ParentsPackDetailsButtonsController.Buttons.Update;
				} else {
					Buttons.VisibleButton = ParentsPackDetailsButtonsController.Buttons.Installed;
				}
			}
		} else { //Bundle
			// A multi-pack bundle always shows Buy, whatever the state of its packs.
			Buttons.VisibleButton = ParentsPackDetailsButtonsController.Buttons.Buy;
		}
		transform.Find("Title").GetComponent<UnityEngine.UI.Text>().text = ShopItem.title;
		// The Price label is set in every case, from the price copied in the product callbacks.
		transform.Find("Buttons").Find("Buy").Find("Price").GetComponent<UnityEngine.UI.Text>().text = ShopItem.price;
	}
}

/*
 * Runs the parents area as one scene that switches between five panels (PIN, shop, pack details,
 * help and settings), found as child objects by name. Only one panel is visible at a time:
 * ChangePage hides the current one, runs per-page setup, then shows the next. The area always
 * opens on the PIN panel, and the PIN panel calls OnPinCorrect to move on. The static PackToBuy
 * decides where that leads: the shop when it is null, otherwise straight to the details of that
 * pack's bundle. Shop items, back presses and purchase results lead either to the details panel or
 * out to the Menu scene.
 */
using System.Collections.Generic;
using System.Linq;
using Disney.DMOAnalytics;
using UnityEngine;

public class ParentsAreaLayer : MonoBehaviour
{
	/// <summary>
	/// Set from outside before this scene loads; when non-null, a correct PIN skips the shop and
	/// opens this pack's details.
	/// </summary>
	public static PackShopItem PackToBuy { get; set; }

	private MessagePrompt Prompt;

	public enum Pages
	{
		None,
		Shop,
		Details,
		Help,
		Settings,
		Pin
	}
	
	public Pages CurrentPage;
	public Pages NextPage;
	/// <summary>
	/// The bundle that the details panel shows; ChangePage reads it when the Details page opens.
	/// </summary>
	public Bundle CurrentShopItem;
	
	void Awake()
	{
		// With no packs loaded, the scene goes through Splash first; NextScene makes Splash come
		// back here afterwards.
		if (CoreData.Packs.Count == 0)
		{
			SplashLayer.NextScene = "ParentsArea";
			UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
			return;
		}

        GetGameObjectForPage(Pages.Pin).Show();
		GetGameObjectForPage(Pages.Details).Hide();
		GetGameObjectForPage(Pages.Help).Hide();
		GetGameObjectForPage(Pages.Settings).Hide();
        GetGameObjectForPage(Pages.Shop).Hide();
        
        Prompt = transform.Find("MessagePrompt").GetComponent<MessagePrompt>();
        SceneMonoSingleton<PackManager>.Instance.sceneRoot = this.transform;
	}

	void Start()
	{
        GameObjectExtensions.Hide(GetGameObjectForPage(Pages.Shop));
		ChangePage(Pages.Pin);
	}
	
	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackPressed();
		}
	}
	
	public void OnPinCorrect()
	{
		if (PackToBuy == null)
		{
			ChangePage(Pages.Shop);
		}
		else
		{
            // Only a bundle holding exactly one shop item whose packId matches counts, so a
            // multi-pack bundle is never picked; if none matches, CurrentShopItem is null.
            CurrentShopItem = CoreData.Bundles.FirstOrDefault(b => (b.PackShopItems.Count == 1 && b.PackShopItems.FirstOrDefault(psi => psi.packId == PackToBuy.packId) != null));
			ChangePage(Pages.Details);
		}
	}

	private GameObject GetGameObjectForPage(Pages page)
	{
		// The order must match the Pages enum, because the enum value is the array index; None has
		// no panel, so ChangePage never looks it up.
		string[] pageNames = { null, "Shop", "Details", "Help", "Settings", "Pin" };
		return transform.Find(pageNames[(int)page]).gameObject;
	}

	public void ChangePage(Pages page)
	{
		// Asking for the current page again does nothing, so Details is not set up again for a new
		// item while it is already showing.
		if (page == CurrentPage) return;
		
		// Hide current panel
		if (CurrentPage != Pages.None) {
			GetGameObjectForPage(CurrentPage).Hide();
		}

		// Show panel for new page
		CurrentPage = page;
        // This runs before the new panel is shown, so the details panel is filled from
        // CurrentShopItem before it appears.
        OnCurrentPageChanged();
        if (CurrentPage != Pages.None) {
			GetGameObjectForPage(CurrentPage).Show();
		}
	}
	
	private void OnCurrentPageChanged()
	{
        if (CurrentPage == Pages.Details)
        {
            GetGameObjectForPage(CurrentPage).GetComponent<ParentsPackDetailsLayer>().SetupDetails(CurrentShopItem);
        }

        // The referral, settings and help navigation buttons are shown only on the shop page and
        // hidden on every other page.
        var shopPage = CurrentPage == Pages.Shop;
        transform.Find("NavigationButtons/Referral").gameObject.SetIsVisible(shopPage);
        transform.Find("NavigationButtons/Settings").gameObject.SetIsVisible(shopPage);
        transform.Find("NavigationButtons/Help").gameObject.SetIsVisible(shopPage);
	}

	public static bool CheckInternetConnected()
    {
        return IsInternetConnected();
	}
	
    static bool IsInternetConnected()
    {
        return InternetConnectivityManager.IsInternetAvailable;
    }

    public void OnBackPressed()
	{
		// Back from the shop or the PIN leaves the scene; back from details, help, settings or
		// None returns to the shop.
		if (CurrentPage == Pages.Shop || CurrentPage == Pages.Pin) {
			LeaveParentsArea();
		}
		else {
			ChangePage(Pages.Shop);
		}
	}
	
	public void OnHelpPressed()
    {
        Dictionary<string, object> dataDetails = new Dictionary<string, object>();
        dataDetails.Add("button_pressed", "app_help");
        dataDetails.Add("from_location", Constants.PAGE_VIEW_PARENTS_AREA_SHOP);
        dataDetails.Add("to_location", string.Empty);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dataDetails);

        ChangePage(ParentsAreaLayer.Pages.Help);
	}
	
	public void OnSettingsPressed()
    {
        Dictionary<string, object> dataDetails = new Dictionary<string, object>();
        dataDetails.Add("button_pressed", "settings");
        dataDetails.Add("from_location", Constants.PAGE_VIEW_PARENTS_AREA_SHOP);
        dataDetails.Add("to_location", string.Empty);
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dataDetails);

        ChangePage(ParentsAreaLayer.Pages.Settings);
	}
	
	public void OnDisneyPressed()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Dictionary<string, object> dataDetails = new Dictionary<string, object>();
            dataDetails.Add("button_pressed", "more_disney");
            dataDetails.Add("from_location", Constants.PAGE_VIEW_PARENTS_AREA_SHOP);
            dataDetails.Add("to_location", string.Empty);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dataDetails);
            
			ReferralStoreManager.Show();
		}
	}
	
	public bool PricesFound()
    {
        // The details panel opens only when the device is online and the bundle has a non-empty
        // price string.
        if (CheckInternetConnected() == false) return false;
        if (CurrentShopItem == null) return false;
        if (CurrentShopItem.price == null) return false;
        if (CurrentShopItem.price == string.Empty) return false;
        return true;
    }

	public void OnPackSelected(Bundle bundle)
	{
		CurrentShopItem = bundle;
        if (PricesFound())
        {
            ChangePage(ParentsAreaLayer.Pages.Details);
        }
	}
	
	public void OnMyPackSelected(Bundle bundle)
	{
        // Offline, a bundle can still be opened if its first pack is already installed in
        // CoreData.Packs; otherwise a localized no-connection prompt is shown instead.
        if (CheckInternetConnected() == false)
        {
            var pack = CoreData.Packs.FirstOrDefault(p => p.packId == bundle.PackShopItems[0].packId);
            if (pack == null)
            {
                StartCoroutine(PromptConnectionError());
                return;
            }
        }

		CurrentShopItem = bundle;
		ChangePage(Pages.Details);
	}

    private System.Collections.IEnumerator PromptConnectionError()
    {
        SmartLocalization.LanguageManager lm = SmartLocalization.LanguageManager.Instance;
        string prompt = lm.GetTextValue("T_NoInternetConnectionWarning");
        // The coroutine waits until the prompt's own coroutine finishes.
        yield return StartCoroutine(Prompt.Show(prompt, lm.GetTextValue("T_iapOK")));
    }
	
	public void LeaveParentsArea()
	{
		if (SceneMonoSingleton<ShopManager>.Instance.fromPack) {
			UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
		}
		else {
			UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
		}
	}

    public void PlayPackThatWasPurchasedWithBundleId(string bundleId)
    {
        // A bundle with at most one item and a selected child plays that pack directly by making
        // it the child's current pack before loading Menu.
        Bundle bundle = CoreData.Bundles.FirstOrDefault(b => (b.bundleId == bundleId));
        // for packs, play the pack or go to parent's areA:
        if (bundle.PackShopItems.Count <= 1 && ChildManager.CurrentChild != null)
        {
            Pack pack = CoreData.Packs.FirstOrDefault(p => p.packId == bundle.PackShopItems[0].packId);
            if (pack != null)
            {
                ChildManager.CurrentChild.CurrentPack = pack;
                UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
            }
            else
            {
                LeaveParentsArea();
            }
        }
        else
        {
            LeaveParentsArea();
        }
    }
}

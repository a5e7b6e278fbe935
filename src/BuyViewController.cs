/*
 * Shows a purchase panel with one of three pages and a row of progress trackers, one per pack in a
 * bundle download. While enabled, it listens to PackManager's begin and fail events. SetupPacks
 * rebuilds the trackers by cloning the ProgressTrackObject template under the template's parent.
 * ShowProgress and OnFail find a tracker by PackId and keep it in CurrentTracker. The retry action
 * from OnFail restarts PackManager's current download and clears that tracker's flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BuyViewController : MonoBehaviour { 
	public ScrollRect ScrollView;
	public PackProgressTracker ProgressTrackObject;
	GameObject BuyingPage;
	GameObject BuyingSuccessfulPage;
	GameObject BuyingSuccessfulVariantPage;
	
	Text InfoTextLabel;

	public string InfoText { 
		get { return InfoTextLabel.text; } 
		set { InfoTextLabel.text = value; } 
	}
	
	public string EnjoyInfo { get; set; }
	public string BuyResultInfo { get; set; }

	Text SuccessMessage1;
	Text SuccessMessage2;

	public Sprite PackSprite { get; set; }
	Image PackImage;

	Text SuccessMessage1Variant;
	Text SuccessMessage2Variant;

	PackProgressTracker CurrentTracker;

	List<PackProgressTracker> Trackers = new List<PackProgressTracker>();

	/// <summary>
	/// Child objects are found by fixed hierarchy paths, so renaming a child breaks Awake; Show and
	/// InfoText depend on these references.
	/// </summary>
	void Awake(){
		InfoTextLabel = transform.Find("Buying/DownloadLabel").GetComponent<Text>();
		BuyingPage = transform.Find("Buying").gameObject;
		BuyingSuccessfulPage = transform.Find("BuyingSuccessful").gameObject;

		BuyingSuccessfulVariantPage = transform.Find("BuyingSuccessfulVariant").gameObject;

		SuccessMessage1 = transform.Find("BuyingSuccessful/Play/Message1").gameObject.GetComponent<Text>();
		SuccessMessage2 = transform.Find("BuyingSuccessful/Play/Message2").gameObject.GetComponent<Text>();

		PackImage = transform.Find("BuyingSuccessfulVariant/Container/PackImage").gameObject.GetComponent<Image>();
		SuccessMessage1Variant = transform.Find("BuyingSuccessfulVariant/Container/Message1").gameObject.GetComponent<Text>();
		SuccessMessage2Variant = transform.Find("BuyingSuccessfulVariant/Container/Message2").gameObject.GetComponent<Text>();
	}
	
	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable stops PackManager's events from
	/// reaching a hidden or destroyed view.
	/// </summary>
	void OnEnable(){
		PackManager.OnBeginDownloadingBundle += SetupPacks;
		PackManager.OnFailDownloadingBundle += OnFail;
	}

	void OnDisable(){
		PackManager.OnBeginDownloadingBundle -= SetupPacks;
		PackManager.OnFailDownloadingBundle -= OnFail;
	}

	public enum Pages { Buying, BuyingSuccessful, BuyingSuccessfulVariant };

	/// <summary>
	/// Exactly one page is made visible. Message texts are copied from EnjoyInfo and BuyResultInfo
	/// on each call, so set those first. A null PackSprite keeps the previous image.
	/// </summary>
	public void Show(Pages page){
		gameObject.Show();
		BuyingPage.SetIsVisible(page == Pages.Buying);
		BuyingSuccessfulPage.SetIsVisible(page == Pages.BuyingSuccessful);
		BuyingSuccessfulVariantPage.SetIsVisible(page == Pages.BuyingSuccessfulVariant);

		SuccessMessage1.text = EnjoyInfo;
		SuccessMessage2.text = BuyResultInfo;
		SuccessMessage1Variant.text = EnjoyInfo;
		SuccessMessage2Variant.text = BuyResultInfo;

		if (PackSprite != null) {
			PackImage.sprite = PackSprite;
		}
	}

	public void Hide(){
		gameObject.Hide();
	}
	
	public void CancelDownloadOperation () {
		PackManager.Instance.CancelCurrentOperation ();
	}

	public void SetupPacks(List<string> packs){
		Debug.Log ("Setting up packs:");
		foreach (var p in packs) {
			Debug.Log (p);
		}

		// Old trackers are destroyed and the list cleared, so a new bundle download starts with
		// one row per listed pack.
		foreach (var tracker in Trackers) {
			Destroy (tracker.gameObject);
		}

		Trackers.Clear ();

		foreach (var p in packs) {
			var tracker = Instantiate (ProgressTrackObject);
			tracker.transform.SetParent (ProgressTrackObject.transform.parent);
			tracker.gameObject.SetActive (true);
			tracker.Init (p);
			Trackers.Add (tracker);
		}
	}

	public void ShowProgress (string pack, float progress) {
		if (pack == null) {
			return;
		}

		CurrentTracker = Trackers.FirstOrDefault (x => x.PackId == pack);
		CurrentTracker.SetProgress (progress);

		// The 0.999 threshold lets float progress just under 1, such as 0.9995, count as finished.
		if (progress >= 0.999f) {
			CurrentTracker.MarkCompleted ();
		}
	}

	public void OnFail(string pack){
		Debug.Log ("OnFail sent for pack: " + pack);

		CurrentTracker = Trackers.FirstOrDefault (x => x.PackId == pack);
		// The retry callback captures the pack id, and CurrentTracker is the tracker that
		// RetryDownloadPack later clears.
		CurrentTracker.MarkFailedWithAction (() => {RetryDownloadPack(pack); });
	}

	void RetryDownloadPack(string pack){
		PackManager.Instance.RestartCurrentDownload ();
		CurrentTracker.ClearAllFlags();
	}
}

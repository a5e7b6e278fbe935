/*
 * Runs the splash screen. It logs a page view, reloads core data, fetches shop items and help
 * copy, installs the default pack if it is not yet unzipped, handles a valid deep link, and loads
 * the next scene. The progress text shows 0–50% for the shop download and 50–100% for the install.
 * A failed install offers quit or retry until it succeeds or packs exist.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using Disney.DMOAnalytics;
using SmartLocalization;

public class SplashLayer : MonoBehaviour
{
	/// <summary>
	/// Scene loaded after the splash; it is reset to Menu on use, so a changed value applies to one
	/// load only.
	/// </summary>
	public static string NextScene = "Menu";

	private const string DefaultPackId = "Disney.Calbevo.Packs.DJFavourites";

	private bool installDone;
	private bool installFailed;

	void Start()
	{
		StartCoroutine(Load());
	}

	private IEnumerator Load()
	{
		PackManager.Instance.sceneRoot = transform;
		ShowProgress(0);

		var ets = new Dictionary<string, object>();
		ets.Add("location", Constants.PAGE_VIEW_SPLASH_SCREEN);
		DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("page_view", ets);

		CoreData.Packs.Clear();
		CoreData.Load();

		// Shop progress p in 0..1 is halved, so halfway through the shop download the text shows
		// 25%.
		yield return StartCoroutine(AssetsServer.Default.GetShopItems(this, OnShopItems, p => ShowProgress(p / 2)));
		yield return StartCoroutine(AssetsServer.Default.GetHelpCopy(this, help => CoreData.HelpCopy = help));

		if (!PackManager.Instance.DefaultPackUnzipped())
		{
			yield return StartCoroutine(InstallDefaultPack());
			// Leaves the load unfinished if the app was quit during the install.
			if (AppUtils.WasQuitted)
			{
				yield break;
			}
		}
		ShowProgress(1);

		if (DeepLinkManager.HasInstance && DeepLinkManager.Instance.IsDeeplinkValid)
		{
			DeepLinkManager.Instance.handleDeepLink();
		}

		string scene = NextScene;
		NextScene = "Menu";
		SceneManager.LoadScene(scene);
	}

	private void OnShopItems(List<PackShopItem> packShopItems, List<Bundle> bundles, List<HomeMessage> homeMessages)
	{
		CoreData.PackShopItems = packShopItems;
		CoreData.Bundles = bundles;
		CoreData.HomeMessage = homeMessages;
	}

	private IEnumerator InstallDefaultPack()
	{
		PackManager packManager = PackManager.Instance;
		Action<string> onFail = packId => installFailed = true;

		while (true)
		{
			installDone = false;
			installFailed = false;
			// The fail handler and progress delegate are attached for each attempt and removed
			// after it, so retries do not pile up subscriptions.
			PackManager.OnFailDownloadingBundle += onFail;
			packManager.InstallProgressDelegate = OnInstallProgress;
			Coroutine install = StartCoroutine(Install());

			while (!installDone && !installFailed)
			{
				yield return null;
			}

			PackManager.OnFailDownloadingBundle -= onFail;
			packManager.InstallProgressDelegate = null;
			// Any pack already in CoreData.Packs also ends the loop, even when this attempt
			// reported a failure.
			if (installDone || CoreData.Packs.Count > 0)
			{
				yield break;
			}

			StopCoroutine(install);
			MessagePrompt prompt = transform.Find("MessagePrompt").GetComponent<MessagePrompt>();
			LanguageManager lm = LanguageManager.Instance;
			yield return StartCoroutine(prompt.Show(lm.GetTextValue("T_NoInternet"), lm.GetTextValue("T_parentsAboutToLeaveAppCancelButton"), lm.GetTextValue("T_shopViewRetryButton")));
			if (prompt.ButtonPressed == MessagePrompt.Buttons.Left)
			{
				AppUtils.Quit();
				yield break;
			}
		}
	}

	private IEnumerator Install()
	{
		yield return StartCoroutine(PackManager.Instance.DownloadAndInstallPack(DefaultPackId));
		installDone = true;
	}

	private void OnInstallProgress(string packId, float progress)
	{
		// Puts install progress into the upper half of the display, so 0.4 shows 70%.
		ShowProgress(0.5f + progress / 2);
	}

	private void ShowProgress(float progress)
	{
		transform.Find("Progress").GetComponent<Text>().text = Mathf.RoundToInt(progress * 100) + "%";
	}
}

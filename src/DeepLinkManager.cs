/*
 * Turns an incoming app URI into navigation, in three calls that share the segments array.
 * onDeeplink parses the URI, keeps its path segments and raises the pending flag when the path has
 * one or two segments. handleDeepLink reads those segments and picks the scene the splash screen
 * loads next. handleDeeplinkCallback clears the flag and moves the profile and menu state to the
 * requested screen. Both handlers read segments, so onDeeplink must have stored them first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


public class DeepLinkManager : AppMonoSingleton<DeepLinkManager>
{
	public string[] segments;
	/// <summary>
	/// Set only by onDeeplink for a one- or two-segment path, and cleared by
	/// handleDeeplinkCallback.
	/// </summary>
	private bool hasDeeplinkToHandle = false;

    public bool IsDeeplinkValid { get { return hasDeeplinkToHandle; } }

    /// <summary>
    /// Returns true only when it has navigated. That happens when the id is a shop item but not an
    /// owned pack, or when the pack is owned and the last played child still exists. An unknown id,
    /// or an owned pack with no valid child, returns false.
    /// </summary>
    private bool handlePackSelection(string packId)
    {
		bool found = false;
		PackShopItem packToGo = CoreData.PackShopItems.FirstOrDefault(x => x.packId == packId);


		if (packToGo != null) {
			Pack p = CoreData.Packs.FirstOrDefault(z => z.packId == packToGo.packId);
			// A shop item with no matching owned pack is treated as not yet bought, so the app
			// opens the parents area to buy it.
			if (p == null) {
				ParentsAreaLayer.PackToBuy = packToGo;
				SceneManager.LoadScene ("ParentsArea");

				found = true;
			} else {
				int current = Profiles.Instance.LastPlayedId;
				if (current != -1 && ChildManager.Instance.GetChild (current) != null) {
					ChildManager.CurrentChild = ChildManager.Instance.GetChild (current);
					ChildManager.CurrentChild.CurrentPack = p;
					Profiles.Instance.ChangeState (Profiles.State.SelectPack, false);
					MenuController.Instance.ChangeScreenTo (MenuController.Screen.PackArea);
					PackAreaLayerController.Instance.LoadPack (ChildManager.CurrentChild.CurrentPack);

					found = true;
				}
			}
		}

        return found;    
    }

	public void onDeeplink(string deeplink)
	{
		
		// System.Uri throws UriFormatException on a malformed string; nothing here catches it.
		var uri =  new System.Uri(deeplink);

		Debug.Log("onDeeplink " + uri.Scheme + " " + uri.Host);

		if (uri.Scheme.Equals("disneyjuniorplay") && uri.Host.Equals("view")) {
			// Uri.Segments keeps the trailing slashes and starts with the root "/". For a path
			// /packages/abc, ["/", "packages/", "abc"] becomes ["", "packages", "abc"], and
			// Skip(1) leaves ["packages", "abc"].
			segments = (from x in uri.Segments select x.TrimEnd('/')).Skip(1).ToArray();

			if (segments.Length == 1 || segments.Length == 2) {
				hasDeeplinkToHandle = true;
			}
		} else {
			//ignore
		}
	}


	public void handleDeepLink()
	{
		if (segments.Length == 1) {
			switch (segments [0]) {
				case "carousel": 
					SplashLayer.NextScene = "Menu";

					break;
				case "store": 
					SplashLayer.NextScene = "ParentsArea";

					break;
				case "mainmenu": 
				default:
					SplashLayer.NextScene = "Menu";

					break;
			}
		}

		// A two-segment path that is not "packages" leaves NextScene unchanged.
		if (segments.Length == 2 && segments [0].Equals ("packages")) {
			SplashLayer.NextScene = "Menu";
		}
	}

	public void handleDeeplinkCallback()
	{
		hasDeeplinkToHandle = false;
		// Only "carousel" opens the pack menu directly, and only for a child who can be found;
		// every other single segment goes back to profile selection.
		if (segments.Length == 1) {
			switch (segments [0]) {
				case "carousel": 
					int current = Profiles.Instance.LastPlayedId;
					if (current != -1 && ChildManager.Instance.GetChild (current) != null) {
						ChildManager.CurrentChild = ChildManager.Instance.GetChild (current);
						MenuController.Instance.ChangeScreenTo (MenuController.Screen.PackMenu);
						Profiles.Instance.ChangeState (Profiles.State.SelectPack, false);
					} else {
						Profiles.Instance.ChangeState(Profiles.State.SelectProfile, true);
					}

					break;
				case "store": 
				case "mainmenu": 
				default:
					Profiles.Instance.ChangeState(Profiles.State.SelectProfile, true);

					break;
			}
		}

		if (segments.Length == 2 && segments [0].Equals ("packages")) {
			int current = Profiles.Instance.LastPlayedId;
			// The child is checked here first, so a false result from handlePackSelection below
			// most likely means an unknown pack id. In that case the app falls back to that
			// child's pack menu.
			if (current == -1  || ChildManager.Instance.GetChild (current) == null) {
				Profiles.Instance.ChangeState (Profiles.State.SelectProfile, true);
			} else if (!handlePackSelection (segments [1])) {
				ChildManager.CurrentChild = ChildManager.Instance.GetChild (current);
				MenuController.Instance.ChangeScreenTo (MenuController.Screen.PackMenu);
				Profiles.Instance.ChangeState (Profiles.State.SelectPack, false);
			}
		} else if (segments.Length == 2) {
			Profiles.Instance.ChangeState(Profiles.State.SelectProfile, true);
		}
	}


}

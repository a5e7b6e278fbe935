/*
 * Opens the store page in StoreUrl through Application.OpenURL.
 */
using UnityEngine;

public static class ReferralStoreManager {
	const string StoreUrl = "https://play.google.com/store/apps/developer?id=Disney";

	public static void Show() {
		Application.OpenURL(StoreUrl);
	}
}

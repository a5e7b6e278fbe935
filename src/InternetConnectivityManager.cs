/*
 * Internet counts as available for any reachability except NotReachable.
 */
using UnityEngine;

public static class InternetConnectivityManager {
	public static bool IsInternetAvailable {
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}
}

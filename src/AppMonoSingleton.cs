/*
 * A second instance destroys its own object; the first survives every scene load.
 */
using UnityEngine;

public class AppMonoSingleton<T> : SceneMonoSingleton<T> where T : MonoBehaviour {
	protected override void Awake() {
		if (instance != null && instance != this as T) {
			Destroy(gameObject);
			return;
		}
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}
}

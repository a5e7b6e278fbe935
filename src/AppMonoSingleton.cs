using UnityEngine;

// A SceneMonoSingleton that lives for the whole app: it survives scene loads,
// and a second one (say, from the next scene) destroys itself.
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

/*
 * Per-type scene singleton. Instance uses the registered object, else one found in the scene, else
 * a newly created one. Awake registers, and OnDestroy clears only the current instance.
 */
using UnityEngine;

public class SceneMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour {
	protected static T instance;

	public static bool HasInstance {
		get { return instance != null; }
	}

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
			}
			if (instance == null) {
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}

	protected virtual void Awake() {
		instance = this as T;
	}

	protected virtual void OnDestroy() {
		if (instance == this as T) {
			instance = null;
		}
	}
}

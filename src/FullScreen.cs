/*
 * Sizes this UI element's RectTransform to the configured screen width and height when the object
 * wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FullScreen : MonoBehaviour {

	// Use this for initialization
	void Awake () {

		this.GetComponent<RectTransform>().sizeDelta = new Vector2(Configuration.Resolution.ScreenWidth, Configuration.Resolution.ScreenHeight);
		
	}
}

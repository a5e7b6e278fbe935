using UnityEngine;
using UnityEngine.SceneManagement;

public class FullScreen : MonoBehaviour {

	// Use this for initialization
	void Awake () {

		RectTransform rt;
		
		rt = this.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(Configuration.Resolution.ScreenWidth, Configuration.Resolution.ScreenHeight);
		
	}
}

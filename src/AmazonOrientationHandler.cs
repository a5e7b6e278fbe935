/*
 * Mirrors the device's landscape side onto the screen by setting the opposite landscape
 * orientation on Awake, Start and every frame; Awake destroys the object unless Needed is true.
 */
using UnityEngine;

public class AmazonOrientationHandler : AppMonoSingleton<AmazonOrientationHandler> {
	
	private bool Needed {
		get {
			return false;
		}
	}

	protected override void Awake(){
		if(!Needed){
			Destroy(gameObject);
		} else {
			base.Awake();
			FixOrientation();
		}
	}

	void Start(){
		FixOrientation();
	}

	void Update(){
		FixOrientation();
	}

	void FixOrientation(){
		if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft){
			Screen.orientation = ScreenOrientation.LandscapeRight;
		} else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight){
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
	}
}

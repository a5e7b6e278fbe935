/*
 * Makes the attached UguiAnimationRenderer play "blink" at random intervals and then return to
 * "idle". OnEnable starts one AutoRun loop and OnDisable stops it, so toggling the object does not
 * stack loops; IsPaused only skips blinks and does not stop the timer.
 */
using UnityEngine;
using System.Collections;
using SpriteLib;

public class SpotAnimationController2: MonoBehaviour {
	public float AutoRunMinInterval = 2f;
	public float AutoRunMaxInterval = 4f;

	public UguiAnimationRenderer AnimationRenderer { get; private set; }

	void Awake() {
		AnimationRenderer = this.gameObject.GetComponent<UguiAnimationRenderer> ();
	}

	void Start () {
	}

	void OnDisable() {
		StopAllCoroutines();
	}

	void OnEnable() {
        StartCoroutine(AutoRun());
    }

	private IEnumerator AutoRun() {
		while (true) {
			// Float Range, so with the defaults the wait is any value from 2 to 4 seconds.
			var seconds = UnityEngine.Random.Range (AutoRunMinInterval, AutoRunMaxInterval);
			yield return new WaitForSeconds (seconds);
			if (IsPaused == false) {
				AnimationRenderer.PlayAnimation ("blink", null);
				yield return new WaitForSeconds (1.2f);
				AnimationRenderer.PlayAnimation ("idle", null);
			}
        }

	}

	public bool IsPaused { 
		get;
		set;
	}
}

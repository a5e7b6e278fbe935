/*
 * Loops a hint animation on this transform: for the whackamole game code it pulses the scale,
 * otherwise it sways along one axis. The first StartAnimation records the resting position, and
 * every call stops the running loop and resets position and scale before restarting.
 */
using UnityEngine;
using System.Collections;

public class HelpOverlayAC : MonoBehaviour
{
	private const float Period = 1.5f;
	private const float SwipeLength = 150f;

	private Vector3 startPosition;
	private bool started;

	public void StartAnimation(string gameCode, bool isVertical)
	{
		if (!started)
		{
			startPosition = transform.localPosition;
			started = true;
		}
		StopAllCoroutines();
		transform.localPosition = startPosition;
		transform.localScale = Vector3.one;
		StartCoroutine(Play(gameCode == "whackamole", isVertical));
	}

	private IEnumerator Play(bool tap, bool isVertical)
	{
		float start = Time.time;
		while (true)
		{
			float wave = Mathf.Sin((Time.time - start) / Period * 2 * Mathf.PI);
			if (tap)
			{
				// Scale swings between 0.85 and 1.15 over each 1.5 s cycle.
				float s = 1 + 0.15f * wave;
				transform.localScale = new Vector3(s, s, 1);
			}
			else
			{
				// The offset ranges 75 units either side of the start, vertically or horizontally.
				Vector3 offset = (isVertical ? Vector3.up : Vector3.right) * (wave * SwipeLength / 2);
				transform.localPosition = startPosition + offset;
			}
			yield return null;
		}
	}
}

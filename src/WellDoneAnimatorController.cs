/*
 * Pops the object in over 0.5 s along a quarter sine, reaching 0.71 at the halfway point, then
 * sets full scale. StartAnimation restarts the pop.
 */
using UnityEngine;
using System.Collections;

public class WellDoneAnimatorController : MonoBehaviour
{
	private const float Duration = 0.5f;

	public void StartAnimation()
	{
		StopAllCoroutines();
		StartCoroutine(PopIn());
	}

	private IEnumerator PopIn()
	{
		float start = Time.time;
		while (Time.time - start < Duration)
		{
			float s = Mathf.Sin((Time.time - start) / Duration * Mathf.PI * 0.5f);
			transform.localScale = new Vector3(s, s, 1);
			yield return null;
		}
		transform.localScale = Vector3.one;
	}
}

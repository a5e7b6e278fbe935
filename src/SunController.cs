/*
 * Shows or hides its game object on request; repeated calls change nothing.
 */
using UnityEngine;

public class SunController : MonoBehaviour
{
	public void EnsureVisible()
	{
		gameObject.SetActive(true);
	}

	public void EnsureHidden()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Shows or hides a panel by switching its object and the animator's show flag; it starts inactive
 * unless Show ran before Awake.
 */
using UnityEngine;

public class PanelAnimatorController : MonoBehaviour
{
	private bool isShown;

	void Awake()
	{
		if (!isShown)
		{
			gameObject.SetActive(false);
		}
	}

	public void Show()
	{
		isShown = true;
		gameObject.SetActive(true);
		GetComponent<Animator>().SetBool("show", true);
	}

	public void Hide()
	{
		isShown = false;
		GetComponent<Animator>().SetBool("show", false);
		gameObject.SetActive(false);
	}
}

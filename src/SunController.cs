using UnityEngine;

// The sun behind the profile screen: shown while a profile is made, deleted or the pack menu is open.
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

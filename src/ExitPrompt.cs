using UnityEngine;

public class ExitPrompt : MonoBehaviour
{
	private string url = string.Empty;

	public void SetURL(string newUrl)
	{
		url = newUrl ?? string.Empty;
	}

	// On-click of the confirm button.
	public void Confirm()
	{
		gameObject.SetActive(false);
		if (url.Length == 0)
		{
			AppUtils.Quit();
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	// On-click of the cancel button.
	public void Cancel()
	{
		gameObject.SetActive(false);
	}
}

using UnityEngine;
using System;

// A page of the UI; tells its listeners when it is activated.
public class Panel : MonoBehaviour
{
	public event Action OnPanelActivated;

	void OnEnable()
	{
		if (OnPanelActivated != null)
		{
			OnPanelActivated();
		}
	}
}

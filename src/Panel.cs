/*
 * Raises OnPanelActivated each time the object becomes enabled, if it has subscribers.
 */
using UnityEngine;
using System;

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

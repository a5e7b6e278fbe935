/*
 * Calls OnClick on each pointer click, doing nothing while no delegate is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class Clicker : MonoBehaviour, IPointerClickHandler
{
	public Action OnClick;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}

using UnityEngine;
using UnityEngine.EventSystems;
using System;

// Calls OnClick when the object is tapped.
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

/*
 * Marks a drop slot numbered by Target in the placement game: a drop on it ends the game's drag
 * here, and a drag starting on it begins one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlacementGameTarget : MonoBehaviour, IDropHandler, IBeginDragHandler, IDragHandler
{
	public PlacementGameLayer Game;
	public int Target;
	public GameCarouselItem Item;

	public void OnDrop(PointerEventData eventData)
	{
		Game.EndDrag(this);
	}
	public void OnBeginDrag(PointerEventData eventData)
	{
		Game.BeginDrag(this);
	}
	public void OnDrag(PointerEventData eventData)
	{
	}




}

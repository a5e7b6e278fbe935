/*
 * Routes drags on a placement game item either to the game, which starts dragging the item, or up
 * to ancestor drag handlers. A move counts as vertical when its y delta exceeds its x delta, and
 * the choice flips when the game's scroll clip rect is wider than tall. OnBeginDrag always sends
 * the start upward, OnDrag decides again each frame, and OnEndDrag sends the end upward when the
 * field says so.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class PlacementGameSource : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public GameCarouselItem Item;
	public PlacementGameLayer Game;

	private bool routeToParent = false;
	private static float threshold = 5.0f;

	public void OnDrag(PointerEventData eventData)
	{
		bool routeToParent; // this frame's route; the field keeps the one the drag began with, for its end
		// A delta of (2, 8) goes to the parents in portrait and starts a game drag in landscape;
		// once the game is dragging, parent drags stop being forwarded.
		if (Mathf.Abs(eventData.delta.x) < Mathf.Abs(eventData.delta.y)) {
			routeToParent = true;
		} else {
			routeToParent = false;
		}

		bool Landscape = false;
		if (Game.Model.ScrollClippingRect.width > Game.Model.ScrollClippingRect.height) {
			Landscape = true;
		}
		if (Landscape) {
			routeToParent = !routeToParent;
		}
		if (routeToParent) {
			if (!Game.IsDragging)
			{
				this.BubbleUp<IDragHandler>(delegate(IDragHandler parent)
				{
					parent.OnDrag(eventData);
				});
			}
		} else {
			Game.BeginDrag(this);
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (Mathf.Abs(eventData.delta.x) < Mathf.Abs(eventData.delta.y)) {
			routeToParent = true;
		} else {
			routeToParent = false;
		}
		
		bool Landscape = false;
		if (Game.Model.ScrollClippingRect.width > Game.Model.ScrollClippingRect.height) {
			Landscape = true;
		}
		if (Landscape) {
			routeToParent = !routeToParent;
		}

		routeToParent = true;//Force to scrollview

		if (routeToParent) {
			this.BubbleUp<IBeginDragHandler>(delegate(IBeginDragHandler parent)
			{
				parent.OnBeginDrag(eventData);
			});
		} else {
			Game.BeginDrag(this);
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if (routeToParent) {
			this.BubbleUp<IEndDragHandler>(delegate(IEndDragHandler parent)
			{
				parent.OnEndDrag(eventData);
			});
		} else {
		}
		// Reset so the next drag starts from false until OnBeginDrag runs.
		routeToParent = false;
	}

	/// <summary>
	/// Walks every ancestor up to the root and calls the action on each component implementing T,
	/// so several handlers along the chain all receive the event.
	/// </summary>
	private void BubbleUp<T>(Action<T> action) where T : IEventSystemHandler
	{
		for(Transform parent = transform.parent; parent != null; parent = parent.parent)
		{
			foreach(var component in parent.GetComponents<Component>())
			{
				if(component is T) action((T)(IEventSystemHandler)component);
			}
		}
	}
}

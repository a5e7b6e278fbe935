/*
 * Level data for a placement game: images, item start and end placement, hit position, targets,
 * encouragement rate and carousel items.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlacementLevelModel : LevelModel {
	public string itemImage;
	public string hitImage;
	public Vector2 itemPos;
	public Vector2 itemEndPos;
	public float itemEndScale;
	public Vector2 hitPos;
	public List<Vector2> targets = new List<Vector2>();
	public int EncourageRate;
	public List<GameCarouselItem> items = new List<GameCarouselItem>();
}

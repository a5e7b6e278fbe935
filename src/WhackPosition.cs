/*
 * A pop-up spot with its raw item data, screen position, hit area and two state flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhackPosition {
	public List<Dictionary<string, object>> Items = new List<Dictionary<string, object>>();
	public Vector2 Position;
	public Rect HitArea;
	public bool Collectable;
	public bool Entering;
}

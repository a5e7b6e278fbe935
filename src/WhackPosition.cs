using System.Collections.Generic;
using UnityEngine;

// A hole of a whack-a-mole level: the items that may come up there, where, and its state.
public class WhackPosition {
	public List<Dictionary<string, object>> Items = new List<Dictionary<string, object>>();
	public Vector2 Position;
	public Rect HitArea;
	public bool Collectable;
	public bool Entering;
}

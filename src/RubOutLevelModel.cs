/*
 * Level data for a rub-out game: its items and encouragement rate.
 */
using System.Collections.Generic;

public class RubOutLevelModel : LevelModel {
	public int EncourageRate;
	public List<RubOutGameItem> Items = new List<RubOutGameItem>();
}

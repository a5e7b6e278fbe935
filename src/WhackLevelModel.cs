/*
 * Per-level whack settings: gap and wait ranges, penalty, encouragement rate, time and pop-up
 * positions.
 */
using System.Collections.Generic;

public class WhackLevelModel : LevelModel {
	public float MinGap;
	public float MaxGap;
	public float MinWait;
	public float MaxWait;
	public float Penalty;
	public int EncourageRate;
	public int Time;
	public List<WhackPosition> Positions = new List<WhackPosition>();
}

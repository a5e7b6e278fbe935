/*
 * Level data for a sequence game: the animations, expected end sequence, length, gap and end
 * sound.
 */
using System.Collections.Generic;

public class SequenceLevelModel : LevelModel {
	public List<XAnimation> SequenceItems = new List<XAnimation>();
	public List<int> EndSequence = new List<int>();
	public int SequenceLength;
	public float SequenceGap;
	public string EndSound;
}

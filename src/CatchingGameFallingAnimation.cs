/*
 * Extends XAnimation with a score, extra time and chance of playing.
 */
using UnityEngine;

public class CatchingGameFallingAnimation : XAnimation
{
	public uint Score = 0;
	public int ExtraTime = 0;
	public float ChanceOfPlaying = 0;
    
}

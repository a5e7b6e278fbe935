/*
 * Extends LevelModel with catching-level settings: a time value, an encourage rate, and falling
 * speed, acceleration and delay bounds.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class CatchingLevelModel : LevelModel 
{
	public int EncourageRate = 0;
	public int Time = 0;
	/// <summary>
	/// Starts empty rather than null, and each falling item is an untyped key-value dictionary.
	/// </summary>
	public List<Dictionary<string, object>> fallingItems = new List<Dictionary<string, object>>();
	public float MaxFallingSpeed;
	public float MinFallingSpeed;
	public float FallAcceleration;
	public float MaxFallDelay;
	public float MinFallDelay;


}

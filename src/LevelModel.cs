/*
 * Per-level data common to all games (spot animations, sprite sheets, background and foreground),
 * with Create returning the subclass for a content type. The "sticker" type uses the base class
 * itself, while "video" or any unlisted type throws.
 */
using System;
using System.Collections.Generic;

public class LevelModel
{
	public List<XAnimation> SpotAnimations = new List<XAnimation>();
	public List<string> SpriteSheets = new List<string>();
	public string BgImage;
	public string Foreground;

	public static LevelModel Create(string type) 
	{		
        switch(type) 
		{
			case "placementgame":
				return new PlacementLevelModel();

			case "catchinggame":
				return new CatchingLevelModel();

			case "ruboutgame":
				return new RubOutLevelModel();

			case "sequencegame":
				return new SequenceLevelModel();

			case "whackamole":
				return new WhackLevelModel();

			case "sticker":
				return new LevelModel();
			
			default:
				throw new Exception("Unhandled LevelModel type");
		}
	}
	
}

/*
 * Base for every game's data: shared asset names, voice-over clips, screen positions and the level
 * list. Subclasses fill their own fields through ReadCustomFields. Create picks the subclass from
 * the lowercased content type string, the same values Content.ReadContent stores, and throws for
 * any type it does not list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameModel 
{
	public List<LevelModel> Levels = new List<LevelModel>();
	
	public string Music;
	public string HelpScreen;
	public string HelpOverlay;
	public List<object> SpriteSheets = new List<object>();
	
	public string AssetPath;

	public string GameCompletePopup;
	public string GameSplash;
	
	public List<string> vo_encourage = new List<string>();
	

	public string GameCompleteParticle;
	public string WellDone;
	public Vector2 GameCompleteScoreLabelPosition;
	public Vector2 WellDonePosition;
	
	public string TickSprite;
	public bool IsTickSpriteAvailable;
	public Vector2 TickSpritePosition;
	
	public string CameraSprite;
	public Vector2 CameraSpritePosition;
	
	public string vo_intro;
	public string vo_help;
	public string vo_end;

	public string LevelUnlockParticle;
	public string LevelUnlockImage;
	public bool LevelsUnlocked;

	public string ScoreFont;

	public List<object> SpotAnimations = new List<object>();
	
	/// <summary>
	/// For example, "whackamole" gives a WhackGame. "video" is accepted here, but LevelModel.Create
	/// throws for it.
	/// </summary>
	public static GameModel Create(string contentType) 
	{		
        switch(contentType) 
		{
			case "whackamole":
				return new WhackGame();

			case "placementgame":
				return new PlacementGame();

			case "ruboutgame":
				return new RubOutGame();
				
			case "catchinggame":
				return new CatchingGame();

			case "sequencegame":
				return new SequenceGame();

			case "video":
				return new Video();

			case "sticker":
				return new StickerGame();

			default:
				throw new Exception("Undefined GameModel for type: " + contentType);

		}
	}

    /// <summary>
    /// Receives the content JSON, its level dictionaries and the asset path, and each subclass
    /// decides which keys it reads.
    /// </summary>
    public abstract void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath);
}

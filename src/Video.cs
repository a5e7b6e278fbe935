using System.Collections.Generic;

// A video content item: only the file to play (PackManager.GetGameContent reads it).
public class Video : GameModel {
	public string VideoSrc;

	public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath) {
	}
}

/*
 * Video game model; its JSON reader adds nothing, so VideoSrc stays unset.
 */
using System.Collections.Generic;

public class Video : GameModel {
	public string VideoSrc;

	public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath) {
	}
}

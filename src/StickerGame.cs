/*
 * Sticker book settings read from the content JSON: the tick sprite image and position, the board
 * rect scaled to the screen, the tray start position, and the slot gap multiplied by the scale
 * factor.
 */
using System.Collections.Generic;
using UnityEngine;

public class StickerGame : GameModel {
	public Rect Board;
	public Vector2 TrayPosition;
	public float TrayGap;

	public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath) {
		var tickSpriteDict = objContent.Get<Dictionary<string, object>>("tickSprite");
		TickSprite = tickSpriteDict.Get<string>("image");
		TickSpritePosition = new Vector2(tickSpriteDict.Get<float>("x"), tickSpriteDict.Get<float>("y"));
		Board = XAnimation.ParseScaledRect(objContent.Get("board"));
		TrayPosition = GameJsonUtils.ParseVector2(objContent.Get("trayPosition"));
		TrayGap = objContent.Get<float>("trayGap") * GameJsonUtils.ScaleFactor;
	}
}

using System.Collections.Generic;
using UnityEngine;

// The sticker book of a pack: a board where the child places the stickers won in the pack's games.
public class StickerGame : GameModel {
	public Rect Board;
	public Vector2 TrayPosition;
	public float TrayGap;

	public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath) {
		var tickSpriteDict = objContent.Get<Dictionary<string, object>>("tickSprite");
		if (tickSpriteDict != null) {
			TickSprite = tickSpriteDict.Get<string>("image");
			TickSpritePosition = new Vector2(tickSpriteDict.Get<float>("x"), tickSpriteDict.Get<float>("y"));
		}
		Board = XAnimation.ParseScaledRect(objContent.Get("board") ?? "{{0,64},{568,256}}");
		TrayPosition = GameJsonUtils.ParseVector2(objContent.Get("trayPosition") ?? "{40,32}");
		TrayGap = objContent.Get<float>("trayGap") * GameJsonUtils.ScaleFactor;
		if (TrayGap == 0) {
			TrayGap = 80 * GameJsonUtils.ScaleFactor;
		}
	}
}

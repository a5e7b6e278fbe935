/*
 * Reads a placement game's settings from parsed JSON into this GameModel subclass.
 * ReadCustomFields first fills game-wide fields: clipping rect, foreground, tick and camera
 * sprites, and behaviour flags. It then walks levelsArray in step with the existing Levels list,
 * giving each PlacementLevelModel its sprites, target points, encourage rate and carousel items.
 * It ends with optional particles and the sounds, whose file names are joined onto assetPath.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class PlacementGame : GameModel {

	public string SelectSound;
	public string DropSound;
	public string DoneSound;

	public Rect ScrollClippingRect;

	public string ForegroundSprite;
	public Vector2 ForegroundSpritePosition;

	public bool CorrectPlacement;
	public bool RemoveCarouselItems;
	public bool FinishWhenComplete;
	public bool TickWhenComplete;
	public bool Camera;
	public bool RandomCarousel;

	public string CompleteParticle;
	public Vector2 CompletePos;

	public string PlaceParticle;

	public List<string> vo_wrong = new List<string>();

	public PlacementGame() {}

	public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath) {

		ScrollClippingRect = GameJsonUtils.ParseRect(objContent.Get<string>("scrollClippingRect"));

		var foregroundSpriteDict = objContent.Get<Dictionary<string, object>>("foregroundSprite");
		ForegroundSprite = foregroundSpriteDict.Get<string>("image");
		// Only the foreground position is multiplied by GameJsonUtils.ScaleFactor; the tick and
		// camera positions below keep their raw JSON values.
		ForegroundSpritePosition = new Vector2(foregroundSpriteDict.Get<float>("x") * GameJsonUtils.ScaleFactor, foregroundSpriteDict.Get<float>("y") * GameJsonUtils.ScaleFactor);

		var tickSpriteDict = objContent.Get<Dictionary<string, object>>("tickSprite");
		TickSprite = tickSpriteDict.Get<string>("image");
		TickSpritePosition = new Vector2(tickSpriteDict.Get<float>("x"), tickSpriteDict.Get<float>("y"));

		var cameraSpriteDict = objContent.Get<Dictionary<string, object>>("cameraSprite");
		CameraSprite = cameraSpriteDict.Get<string>("image");
		CameraSpritePosition = new Vector2(cameraSpriteDict.Get<float>("x"), cameraSpriteDict.Get<float>("y"));

		CorrectPlacement = objContent.Get<bool>("correctPlacement");
		RemoveCarouselItems = objContent.Get<bool>("removeCarouselItems");
		FinishWhenComplete = objContent.Get<bool>("finishWhenComplete");
		TickWhenComplete = objContent.Get<bool>("tickWhenComplete");
		Camera = objContent.Get<bool>("camera");
		RandomCarousel = objContent.Get<bool>("randomCarousel");

		for (int i = 0; i < levelsArray.Length; i++) {
			var content = levelsArray[i];
			// Levels is indexed in parallel with levelsArray, so it must already hold at least
			// that many entries, each a PlacementLevelModel, or the index or cast throws.
			var level = (PlacementLevelModel)Levels[i];

			// Item Sprite
			level.itemImage = content.Get<string>("itemImage");
			// The item's end position, end scale and start position are read only when itemImage
			// is non-empty; otherwise they keep whatever values the level already had.
			if (level.itemImage.Length > 0) {
				level.itemEndPos = GameJsonUtils.ParseVector2(content.Get<string>("itemEndPosition"));
				level.itemEndScale = content.Get<float>("itemEndScale");
				level.itemPos = GameJsonUtils.ParseVector2(content.Get<string>("itemPosition"));
			}

			// Hit Sprite
			level.hitImage = content.Get<string>("hitImage");
			if (level.hitImage.Length > 0) {
				level.hitPos = GameJsonUtils.ParseVector2(content.Get<string>("hitPosition"));
			}

			// Each target string is parsed to a Vector2 and appended in JSON order, so a level
			// with three strings gets three targets.
			string[] targetVector2Strings = content.Get<string[]>("targets");
			foreach(string targetVector2String in targetVector2Strings) {
				level.targets.Add(GameJsonUtils.ParseVector2(targetVector2String));
			}

			// A level without an encourageRate key gets 100.
			if (content.ContainsKey("encourageRate")) {
				level.EncourageRate = content.Get<int>("encourageRate");
			} else {
				level.EncourageRate = 100;
			}

			var itemsArray = content.Get<Dictionary<string, object>[]>("items");
			foreach(var itemDict in itemsArray) {
				var item = new GameCarouselItem();
				item.Image = itemDict.Get<string>("image");
				item.Target = itemDict.Get<int>("target");
				item.Correct = itemDict.Get<bool>("correct");
				level.items.Add(item);
			}
		}

		// Each optional setting is checked for a null value and an empty string before use; if
		// either applies, the field keeps its previous value.
		if (objContent.Get("particleComplete") != null && objContent.Get<string>("particleComplete").Length > 0) {
			CompleteParticle = Path.Combine(assetPath, objContent.Get<string>("particleComplete"));
		}

		if (objContent.Get("completePosition") != null && objContent.Get<string>("completePosition").Length > 0) {
			CompletePos = GameJsonUtils.ParseVector2(objContent.Get<string>("completePosition"));
		}

		if (objContent.Get("particlePlace") != null && objContent.Get<string>("particlePlace").Length > 0) {
			PlaceParticle = Path.Combine(assetPath, objContent.Get<string>("particlePlace"));
		}

		// The three sounds skip the presence check used for the particles and are always combined
		// with assetPath.
		SelectSound = Path.Combine(assetPath, objContent.Get<string>("selectSound"));
		DropSound = Path.Combine(assetPath, objContent.Get<string>("dropSound"));
		DoneSound = Path.Combine(assetPath, objContent.Get<string>("doneSound"));
	}
}

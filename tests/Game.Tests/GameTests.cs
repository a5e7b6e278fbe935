/*
 * Plays each mini-game of the installed sample pack and checks scores, game over, sounds, stickers
 * and saved sticker positions. Two tests use no scene: one checks the sprite sheet loader, the
 * other the animation renderer. The constructor parses the pack once and makes it the child's
 * current pack. Play then sets the content, loads its scene, passes the splash and starts the
 * first level. Tap and Drag turn points in a layer's own coordinates into screen points through
 * OnScreen, and send them as host pointer events. Content edits are written to disk before Play
 * loads the scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Game.Tests;
using SpriteLib;
using UnityEngine;
using Xunit;

namespace GameTestsOfGames;

using Assert = Xunit.Assert; // src/ has an Assert of its own

// The games (issues 2, 8-13) on the sample pack, installed as the splash would leave it,
// and the sprite sheets and animation renderer (issue 19).
public class GameTests : TestDataFolder {
	const string PackId = SamplePack.Id;
	/// <summary>
	/// Parsed once per test and registered in CoreData.Packs, so scenes loaded by Play can find it.
	/// </summary>
	readonly Pack pack;
	readonly Child child;

	public GameTests() {
		child = SamplePack.Install();
		pack = PackManager.Instance.ParsePackWithName(PackId);
		CoreData.Packs.Add(pack);
		child.CurrentPack = pack;
	}

	// The screen point of a point in the layer's coordinates (origin bottom-left), as the game layers convert back.
	static Vector2 OnScreen(Component layer, Vector2 p) {
		// A null layer passes the point through unchanged; the rub-out tests use this to send
		// their items' hit areas as they are.
		if (layer == null) {
			return p;
		}
		var rect = layer.GetComponent<RectTransform>();
		Vector2 local;
		// local is where the screen origin lands in the layer's pivot-relative space. Subtracting
		// it and then the pivot offset gives the screen point for a bottom-left layer point. For
		// example, a centred 1136x640 layer filling the screen gives local (-568,-320) and a pivot
		// offset of (568,320), so the point comes back unchanged.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Vector2.zero, Camera.main, out local);
		return p - local - new Vector2(rect.pivot.x * rect.sizeDelta.x, rect.pivot.y * rect.sizeDelta.y);
	}

	/// <summary>
	/// Down and up at one point, with no drag in between.
	/// </summary>
	static void Tap(Component layer, Vector2 p) {
		EngineHost.PointerDown(OnScreen(layer, p));
		EngineHost.PointerUp(OnScreen(layer, p));
	}

	/// <summary>
	/// The first point presses, each later point drags and the last point releases. path needs at
	/// least one point; a single point acts as a tap.
	/// </summary>
	static void Drag(Component layer, params Vector2[] path) {
		EngineHost.PointerDown(OnScreen(layer, path[0]));
		foreach (var p in path.Skip(1)) {
			EngineHost.PointerDrag(OnScreen(layer, p));
		}
		EngineHost.PointerUp(OnScreen(layer, path[path.Length - 1]));
	}

	void EditContent(string folder, System.Action<JsonNode> edit) {
		string file = Path.Combine(AssetsServer.Default.GetPackPath(PackId), folder, "content.json");
		var json = JsonNode.Parse(File.ReadAllText(file));
		edit(json);
		File.WriteAllText(file, json.ToJsonString());
	}

	/// <summary>
	/// The content is tied back to its pack before use. First throws if the type is missing.
	/// </summary>
	Content ContentOf(string type) {
		var content = pack.Content.First(c => c.Type == type);
		content.Pack = pack;
		return content;
	}

	// Opens the game scene of the content and starts its first level (the level panel's first button).
	T Play<T>(string type, string scene) where T : ContentLayer {
		child.CurrentContent = ContentOf(type);
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		Tick(2);
		// The layer is looked up after two ticks, before the splash has passed.
		var layer = UnityEngine.Object.FindObjectOfType<T>();
		Tick(45); // the splash, then the level panel
		// Only content with more than one level shows the level panel, so only then is its first
		// button pressed.
		if (layer.Model.Levels.Count > 1) {
			layer.CommonUI.OnPanelButtonClick(0);
		}
		// Fails unless the level reaches Playing within 300 ticks.
		Assert.True(TickUntil(() => layer.ContentState == ContentStateTypes.Playing, 300));
		return layer;
	}

	[Fact]
	public void PlistAndTpsheetSheetsGiveTheSameFrames() {
		string dir = Path.Combine(dataDir, "sheets");
		Directory.CreateDirectory(dir);
		// A real image is copied in as the texture that both sheet files name.
		File.Copy(Path.Combine(AssetsServer.Default.GetPackPath(PackId), "stickers.png"), Path.Combine(dir, "sheet.png"));
		// Frames a and b are plain. Frame c is rotated: it is stored as 10x6 on the sheet, and its
		// source is 6x10.
		File.WriteAllText(Path.Combine(dir, "sheet.plist"), "<plist version=\"1.0\"><dict><key>frames</key><dict>"
			+ "<key>a.png</key><dict><key>frame</key><string>{{2,4},{20,10}}</string><key>offset</key><string>{2,1}</string><key>rotated</key><false/><key>sourceColorRect</key><string>{{0,0},{20,10}}</string><key>sourceSize</key><string>{20,10}</string></dict>"
			+ "<key>b.png</key><dict><key>frame</key><string>{{30,20},{12,30}}</string><key>offset</key><string>{0,0}</string><key>rotated</key><false/><key>sourceColorRect</key><string>{{0,0},{12,30}}</string><key>sourceSize</key><string>{12,30}</string></dict>"
			+ "<key>c.png</key><dict><key>frame</key><string>{{40,2},{10,6}}</string><key>offset</key><string>{1,-2}</string><key>rotated</key><true/><key>sourceColorRect</key><string>{{0,0},{6,10}}</string><key>sourceSize</key><string>{8,14}</string></dict>"
			+ "</dict><key>metadata</key><dict><key>textureFileName</key><string>sheet.png</string></dict></dict></plist>");
		// tpsheet rows count y from the bottom of the 64x64 texture
		File.WriteAllText(Path.Combine(dir, "other.tpsheet"), "# TexturePacker\n:format=40300\n:texture=sheet.png\n:size=64x64\n\na.png;2;50;20;10;0.4;0.4\nb.png;30;14;12;30;0.5;0.5\n");
		var cache = SpriteCache.Instance;
		cache.Load(Path.Combine(dir, "sheet.plist"));
		cache.Load(Path.Combine(dir, "other.tpsheet"));
		var plist = new[] { "a.png", "b.png" }.Select(n => cache.Sheets["sheet.plist"].GetSpriteByName(n).Sprite.textureRect).ToArray();
		var tpsheet = new[] { "a.png", "b.png" }.Select(n => cache.Sheets["other.tpsheet"].GetSpriteByName(n).Sprite.textureRect).ToArray();
		// The plist counts y from the top, and textureRect counts from the bottom of the 64-pixel
		// texture. Frame a: 64 - 4 - 10 = 50. Frame b: 64 - 20 - 30 = 14, matching the tpsheet
		// row.
		Assert.Equal(new Rect(2, 50, 20, 10), plist[0]);
		Assert.Equal(plist, tpsheet);
		// The tpsheet pivot 0.4 on a 20x10 frame gives the same offset as the plist: (0.5 - 0.4) *
		// 20 = 2 and (0.5 - 0.4) * 10 = 1. The values are rounded to absorb float error.
		var offsets = new[] { "sheet.plist", "other.tpsheet" }.Select(s => cache.Sheets[s].GetSpriteByName("a.png").Offset).ToArray();
		Assert.All(offsets, o => Assert.Equal((2.0, 1.0), (System.Math.Round(o.X, 3), System.Math.Round(o.Y, 3))));
		var rotated = cache.Sheets["sheet.plist"].GetSpriteByName("c.png");
		Assert.True(rotated.IsRotated);
		// A rotated frame keeps its offset exactly as written.
		Assert.Equal((1f, -2f), (rotated.Offset.X, rotated.Offset.Y));
	}

	[Fact]
	public void RendererCallsItsDoneActionAtTheEndAndHoldsWhilePaused() {
		var frames = Enumerable.Range(0, 3).Select(i => new SpriteFrame(Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero), false)).ToArray();
		var renderer = new GameObject("Anim").AddComponent<UguiAnimationRenderer>();
		// Three frames of 0.1 s each give a length of 0.3 s.
		renderer.AddAnimation("run", AnimationDefinition.CreateAnimation(frames, 0.1f));
		Assert.Equal(0.3f, renderer.GetAnimationLength("run"), 3);
		bool done = false;
		renderer.PlayAnimation("run", () => done = true);
		renderer.IsPaused = true;
		// While paused, 30 ticks leave the first frame showing.
		Tick(30);
		Assert.Equal(0, renderer.CurrentFrameIndex);
		renderer.IsPaused = false;
		// Four ticks pass the 0.1 s frame boundary but not 0.2 s, so frame 1 shows.
		Tick(4);
		Assert.Equal(1, renderer.CurrentFrameIndex);
		Assert.Same(frames[1].Sprite, renderer.GetComponent<UnityEngine.UI.Image>().sprite);
		// The done action runs once the last frame ends.
		Assert.True(TickUntil(() => done, 10));
	}

	[Fact]
	public void CatchingLevelEndsAtTimeUpWithACatch() {
		var layer = Play<CatchingGameLayer>("catchinggame", "GameCatching");
		var falling = Field<List<GameObject>>(layer, "FallingItemsList");
		// The pointer is held down on the catcher's row. Each tick drags it under the first
		// falling item, until a hit or 600 ticks.
		EngineHost.PointerDown(OnScreen(layer, new Vector2(568, 60)));
		for (int i = 0; i < 600 && Field<int>(layer, "HitCount") == 0; i++) {
			if (falling.Count > 0) {
				EngineHost.PointerDrag(OnScreen(layer, new Vector2(falling[0].GetComponent<RectTransform>().anchoredPosition.x, 60)));
			}
			EngineHost.Tick();
		}
		EngineHost.PointerUp(Vector2.zero);
		Assert.True(Field<int>(layer, "HitCount") > 0);
		// After the catch, play runs on to time-up, allowing up to 40 seconds.
		Assert.True(TickUntil(() => layer.IsGameOver, 30 * 40));
		Assert.True(layer.EndBoard.activeSelf);
	}

	[Fact]
	public void WhackLevelScoresAGoodHitSendsMolesOffOnABadOneAndEndsAtTimeUp() {
		var layer = Play<WhackGameLayer>("whackamole", "GameWhackAMole");
		var level = (WhackLevelModel)layer.Model.Levels[0];
		// A tap away from every hit area scores nothing.
		Tap(layer, new Vector2(5, 5)); // empty ground
		Assert.Equal(0, layer.HitCount);
		bool good = false, bad = false;
		// Runs until one good and one bad mole are hit, game over comes, or 30 * 60 ticks pass.
		for (int i = 0; i < 30 * 60 && !(good && bad) && !layer.IsGameOver; i++) {
			EngineHost.Tick();
			// Picks a hittable mole of a kind not yet hit; the "good" entry in its UserObject
			// tells the kinds apart.
			var mole = layer.Moles.FirstOrDefault(m => level.Positions[m.Tag].Collectable && ((bool)m.UserObject["good"] ? !good : !bad));
			if (mole != null) {
				int score = layer.HitCount;
				Tap(layer, level.Positions[mole.Tag].HitArea.center);
				if ((bool)mole.UserObject["good"]) {
					Assert.Equal(score + 10, layer.HitCount);
					good = true;
				} else { // no score, the other moles go down
					Assert.Equal(score, layer.HitCount);
					Assert.DoesNotContain(layer.Moles, m => level.Positions[m.Tag].Collectable);
					bad = true;
				}
			}
		}
		Assert.True(good && bad);
		Assert.True(TickUntil(() => layer.IsGameOver, 30 * 30));
		// The final score is 10, because exactly one good mole was hit.
		Assert.Equal(10, layer.HitCount);
	}

	[Fact]
	public void AlwaysOnAGoodMoleHitComesBackOnAndGoesOffAgain() {
		// With alwaysOn set and only moles left, every position holds a good mole.
		EditContent("Whack", json => {
			json["alwaysOn"] = true;
			foreach (var position in json["levels"][0]["positions"].AsArray()) {
				position["items"].AsArray().RemoveAt(1); // moles only
			}
		});
		var layer = Play<WhackGameLayer>("whackamole", "GameWhackAMole");
		var positions = ((WhackLevelModel)layer.Model.Levels[0]).Positions;
		Mole mole = null;
		Assert.True(TickUntil(() => (mole = layer.Moles.FirstOrDefault(m => positions[m.Tag].Collectable)) != null, 30 * 3));
		Tap(layer, positions[mole.Tag].HitArea.center);
		// After the hit, the same position must come back on within six seconds.
		Assert.True(TickUntil(() => positions[mole.Tag].Collectable, 30 * 6));
		Assert.True(TickUntil(() => !positions[mole.Tag].Collectable, 30 * 3)); // its wait is 1-2 s
	}

	[Fact]
	public void AMoleComingOnWhereABadOneWasHitStaysHittableTillItsOwnWaitEnds() {
		EditContent("Whack", json => {
			var level = json["levels"][0];
			// Index 2 is removed before index 1, so the first removal does not shift the second.
			level["positions"].AsArray().RemoveAt(2);
			level["positions"].AsArray().RemoveAt(1);
			level["positions"][0]["items"].AsArray().RemoveAt(0); // bombs only
			// A wait of at least 2 s keeps the first bomb up long enough for the check after the
			// hit.
			level["minWait"] = 2.0;
		});
		var layer = Play<WhackGameLayer>("whackamole", "GameWhackAMole");
		var position = ((WhackLevelModel)layer.Model.Levels[0]).Positions[0];
		Assert.True(TickUntil(() => position.Collectable, 30 * 3));
		// The hit time marks when the first bomb's wait runs out, about two seconds on.
		float hit = Time.time;
		Tap(layer, position.HitArea.center);
		Assert.True(TickUntil(() => position.Collectable, 30 * 2)); // the next one, a second after the hit
		// The result is not asserted; this only runs the clock past the first bomb's wait.
		TickUntil(() => Time.time > hit + 2.1f); // past the first one's wait
		// Still hittable: the bad hit did not cut short the wait of the mole that came on after
		// it.
		Assert.True(position.Collectable);
	}

	[Fact]
	public void RubbingEveryCoverRevealsTheItemsAndEndsTheGame() {
		var layer = Play<RubOutGameLayer>("ruboutgame", "GameRubOut");
		Tick(10);
		foreach (var item in ((RubOutLevelModel)layer.Model.Levels[0]).Items) {
			Rect r = item.HitArea;
			// Rows 6 units apart across each hit area, each rubbed left to right in three points.
			for (float y = r.yMin; y < r.yMax; y += 6) {
				Drag(null, new Vector2(r.xMin, y), new Vector2(r.center.x, y), new Vector2(r.xMax, y));
			}
		}
		Assert.True(TickUntil(() => layer.IsGameOver, 30 * 20));
	}

	[Fact]
	public void RubbedCoversClearOnceEachAndACoverWithoutCheckPointsStaysCovered() {
		EditContent("RubOut", json => {
			var items = json["levels"][0]["items"].AsArray();
			// The third item is cloned from the second, without checkPoints, moved to x 470 and
			// given its own animation.
			var third = items[1].DeepClone();
			third.AsObject().Remove("checkPoints");
			third["coverSprite"]["x"] = 470;
			third["animation"]["name"] = "cow";
			items.Add(third);
		});
		var layer = Play<RubOutGameLayer>("ruboutgame", "GameRubOut");
		Tick(10);
		// Only the first two items are rubbed.
		foreach (var item in ((RubOutLevelModel)layer.Model.Levels[0]).Items.Take(2)) {
			Rect r = item.HitArea;
			for (float y = r.yMin; y < r.yMax; y += 6) {
				Drag(null, new Vector2(r.xMin, y), new Vector2(r.center.x, y), new Vector2(r.xMax, y));
			}
		}
		using (var log = new ConsoleLog()) {
			Tick(30 * 8); // checks at 5, 6, 7 s
			// Two actionA ids across the three checks: each rubbed cover clears once, and the
			// third never does.
			Assert.Equal(2, log.ToString().Split("id:actionA_").Length - 1);
		}
		// The uncleared third cover keeps the game going.
		Assert.False(layer.IsGameOver);
	}

	/// <summary>
	/// Reads SoundManager's private sound table; an unknown id throws KeyNotFoundException.
	/// </summary>
	static AudioSource GameSound(string id) {
		return Field<Dictionary<string, AudioSource>>(SoundManager.Instance, "gameSounds")[id];
	}

	[Fact]
	public void SequenceShownIsTappedInOrderToGameOver() {
		var layer = Play<SequenceGameLayer>("sequencegame", "GameSequence");
		var level = (SequenceLevelModel)layer.Model.Levels[0];
		// Waits until the sequence has been shown and taps are taken.
		Assert.True(TickUntil(() => Field<bool>(layer, "IsPlaying"), 30 * 20));
		Assert.True(layer.Game.transform.Find("Replay").gameObject.activeSelf);
		var target = Field<List<int>>(layer, "TargetSequence");
		Assert.Equal(level.SequenceLength, target.Count);
		foreach (int index in target) {
			Tap(layer, level.SequenceItems[index].HitArea.center);
			// The result is not asserted; each tap waits up to 30 ticks for taps to be taken again
			// or for game over.
			TickUntil(() => Field<bool>(layer, "IsPlaying") || layer.IsGameOver, 30);
		}
		Assert.True(TickUntil(() => layer.IsGameOver, 30 * 20));
	}

	[Fact]
	public void AWrongSequenceTapPlaysWrongAndAVoiceOverAndTheChildTriesAgain() {
		var layer = Play<SequenceGameLayer>("sequencegame", "GameSequence");
		var level = (SequenceLevelModel)layer.Model.Levels[0];
		Assert.True(TickUntil(() => Field<bool>(layer, "IsPlaying"), 30 * 20));
		// The item after the first target, wrapping round. For example, 4 items and target 3 give
		// (3 + 1) % 4 = 0.
		var wrong = level.SequenceItems[(Field<List<int>>(layer, "TargetSequence")[0] + 1) % level.SequenceItems.Count];
		Tap(layer, wrong.HitArea.center);
		var image = layer.Game.transform.Find("Container/" + wrong.Name).GetComponent<UnityEngine.UI.Image>();
		Assert.Same(SpriteCache.Instance.Cache[wrong.Name + "_wrong_1.png"].Sprite, image.sprite);
		Assert.True(GameSound("vo_wrong1").isPlaying);
		Assert.True(TickUntil(() => Field<bool>(layer, "IsPlaying"), 30));
		// The sequence starts again from its first item.
		Assert.Equal(0, Field<int>(layer, "SequenceNum"));
	}

	// Drags the carousel item onto the point in 5 steps, as the host's drag does (the first one already off the item).
	static void DragOnto(PlacementGameLayer layer, PlacementGameSource source, Vector2 point) {
		var at = source.GetComponent<RectTransform>().anchoredPosition;
		// Five steps at i/5, so even the first drag is already a fifth of the way off the item.
		Drag(layer, new[] { at }.Concat(Enumerable.Range(1, 5).Select(i => Vector2.Lerp(at, point, i / 5f))).ToArray());
	}

	[Fact]
	public void PlacingEveryItemOnItsTargetEndsTheGameWithASticker() {
		var layer = Play<PlacementGameLayer>("placementgame", "GamePlacement");
		var level = (PlacementLevelModel)layer.Model.Levels[0];
		foreach (var source in UnityEngine.Object.FindObjectsOfType<PlacementGameSource>()) {
			DragOnto(layer, source, level.targets[source.Item.Target]);
			// A placed item leaves the carousel.
			Assert.False(source.gameObject.activeSelf);
			Assert.True(GameSound("vo_encourage1").isPlaying);
			// A couple of ticks between items.
			Tick(2);
		}
		Assert.True(TickUntil(() => layer.IsGameOver, 30 * 20));
		// The sticker arrives after game over, within ten seconds.
		Assert.True(TickUntil(() => child.Stickers.Count == 1, 30 * 10));
	}

	// Where the carousel items' scroll view would be: counts the drags that begin and end on it.
	public class ScrollView : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IEndDragHandler {
		public int Begun, Ended;
		public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData) { Begun++; }
		public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData) { Ended++; }
	}

	[Fact]
	public void AnItemDroppedOnAnotherTargetGoesBackToTheCarousel() {
		var layer = Play<PlacementGameLayer>("placementgame", "GamePlacement");
		var level = (PlacementLevelModel)layer.Model.Levels[0];
		var source = UnityEngine.Object.FindObjectsOfType<PlacementGameSource>().First(s => s.Item.Target == 0);
		// Added to the carousel, so drags that begin over it are counted.
		var scrollView = layer.Game.transform.Find("Carousel").gameObject.AddComponent<ScrollView>();
		// The item meant for target 0 is dropped on target 1.
		DragOnto(layer, source, level.targets[1]);
		Assert.Equal(scrollView.Begun, scrollView.Ended); // the drag that began on the scroll view ends there too
		// Back in the carousel: still active, no drag in progress, and no target holding an item.
		Assert.True(source.gameObject.activeSelf);
		Assert.False(layer.IsDragging);
		Assert.All(UnityEngine.Object.FindObjectsOfType<PlacementGameTarget>(), t => Assert.Null(t.Item));
	}

	[Fact]
	public void StickerPlacedInTheBookIsThereWhenTheBookOpensAgain() {
		// One owned, saved catching sticker, so the book's board holds it.
		child.AddStickersObject(ContentOf("catchinggame").Stickers.First());
		child.SaveOwnedStickers();
		var layer = Play<StickerGameLayer>("sticker", "GameSticker");
		var sticker = layer.Game.transform.Find("Board/sticker_catching1.png");
		var tray = sticker.GetComponent<RectTransform>().anchoredPosition;
		// From the tray, past an in-between point, to (500, 400).
		Drag(layer, tray, tray + new Vector2(100, 150), new Vector2(500, 400));
		Assert.Equal(new Vector2(500, 400), sticker.GetComponent<RectTransform>().anchoredPosition);
		layer.CommonUI.OnPanelButtonClick(-22); // Tick

		// Loading the scene again makes new objects, so the position checked next can only come
		// from what the book kept.
		layer = Play<StickerGameLayer>("sticker", "GameSticker");
		Tick(2);
		Assert.Equal(new Vector2(500, 400), layer.Game.transform.Find("Board/sticker_catching1.png").GetComponent<RectTransform>().anchoredPosition);
	}
}

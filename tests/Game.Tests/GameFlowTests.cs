/*
 * Runs the catching and whack-a-mole scenes of the installed sample pack through the shell every
 * game shares, and checks which panels are shown, the child's stickers and the saved PlayerPrefs.
 * The tests drive everything from outside: the host's `call` and `key` lines, pointer events and
 * ticks. Each test follows the same order: it edits the pack's content.json on disk where it needs
 * fewer items or levels, and Open then parses the pack, loads the scene and ticks past the splash.
 * Click then presses the shell's panel buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Game.Tests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GameFlowTestsOfGames {
	using Assert = Xunit.Assert; // src/ has an Assert of its own

	// The shell every mini-game runs in (issue 7): level panel, leave panel, game over and sticker award,
	// and the catcher's limits and clock item (issue 8), on the sample pack installed as the splash leaves it.
	public class GameFlowTests : TestDataFolder {
		const string PackId = SamplePack.Id;
		/// <summary>
		/// Each test gets a new instance, so each starts from a freshly installed child.
		/// </summary>
		readonly Child child;
		/// <summary>
		/// Set only by Open, so it stays null until a test opens a scene, and anything reading it
		/// must come after Open.
		/// </summary>
		Pack pack;

		public GameFlowTests() {
			child = SamplePack.Install();
		}

		// Opens the game scene of the pack's content of the type, up to its level panel (or its start).
		T Open<T>(string type, string scene) where T : ContentLayer {
			// Parsed anew each time a scene opens, after the test's content edits have been
			// written.
			pack = PackManager.Instance.ParsePackWithName(PackId);
			CoreData.Packs.Add(pack);
			child.CurrentPack = pack;
			// First throws if the pack has no content of this type, which fails the test at once.
			child.CurrentContent = pack.Content.First(c => c.Type == type);
			child.CurrentContent.Pack = pack;
			SceneManager.LoadScene(scene);
			Tick(2);
			Tick(45); // the splash: 1 s, then the intro
			// If the scene has no layer of this type, this is null and the test fails on its first
			// use of the layer.
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>
		/// The path is built from the layer's class name, so it only matches when the layer's
		/// object under Canvas is named after its class. Non-negative numbers pick a level (0 is
		/// the first). The negative numbers used here are panel actions: -12 plays again, -2
		/// answers no and -3 answers yes on the leave panel.
		/// </summary>
		static void Click(ContentLayer layer, int button) {
			App.RunLine("call Canvas/" + layer.GetType().Name + "/CommonUI CommonUIController.OnPanelButtonClick " + button);
		}

		static void PlayLevel(ContentLayer layer, int level) {
			Click(layer, level);
			// Fails unless the chosen level reaches Playing within 300 ticks.
			Assert.True(TickUntil(() => layer.ContentState == ContentStateTypes.Playing, 300));
		}

		/// <summary>
		/// Must run before Open, because the scene is loaded after the edit. The whole file is
		/// rewritten as compact JSON.
		/// </summary>
		void EditContent(string folder, Action<JsonNode> edit) {
			string file = Path.Combine(AssetsServer.Default.GetPackPath(PackId), folder, "content.json");
			var json = JsonNode.Parse(File.ReadAllText(file));
			edit(json);
			File.WriteAllText(file, json.ToJsonString());
		}

		// Stars only in the first level: no clock item stretches its 10 s.
		void StarsOnly() {
			// Index 1 of the first level's falling items is taken to be the clock item; the clock
			// test removes index 0 to keep only clocks.
			EditContent("Catching", json => json["levels"][0]["fallingItems"].AsArray().RemoveAt(1));
		}

		[Fact]
		public void EachGameOverAwardsTheNextStickerAndSavesItForTheChild() {
			// With no clocks the level lasts exactly its set time, so each round ends at time-up
			// without any catches.
			StarsOnly();
			var layer = Open<CatchingGameLayer>("catchinggame", "GameCatching");
			Assert.True(Shown("Canvas/CatchingGameLayer/CommonUI/ChooseLevelPanel"));
			Click(layer, 0);
			Assert.True(Shown("Canvas/CatchingGameLayer/CommonUI/ProgressBar"));
			Assert.True(TickUntil(() => layer.ContentState == ContentStateTypes.Playing, 300));

			// The saved-stickers key joins the child's id number, the pack id and a suffix. For
			// example, IdNum 3 and pack "p" give "3p.StickersOwned".
			string key = child.IdNum + PackId + ".StickersOwned";
			// Two rounds of the same level; each game over must award the next sticker in this
			// order.
			foreach (string sticker in new[] { "sticker_catching1.png", "sticker_catching2.png" }) {
				Assert.True(TickUntil(() => layer.IsGameOver, 30 * 12));
				Assert.True(layer.EndBoard.activeSelf);
				// No catches are made, so either panel may come up, depending on the score.
				Assert.True(Shown("Canvas/CatchingGameLayer/CommonUI/Score") || Shown("Canvas/CatchingGameLayer/CommonUI/TryAgain"));
				Assert.True(TickUntil(() => Shown("Canvas/CatchingGameLayer/CommonUI/WellDoneStickerPanel"), 30 * 10));
				Assert.Contains(child.Stickers, s => s.Image == sticker && s.ContentTitle == "Catch the Stars");
				Assert.Contains(sticker, PlayerPrefs.GetString(key));
				Click(layer, -12); // play again: the level panel, then the same level
				Assert.True(Shown("Canvas/CatchingGameLayer/CommonUI/ChooseLevelPanel"));
				PlayLevel(layer, 0);
			}
			// One sticker per game over; the second round does not award the first sticker again.
			Assert.Equal(2, child.Stickers.Count);
			Assert.Equal(0, child.NumberOfContentLogsForContent(pack.Content.First(c => c.Type == "whackamole"))); // only the catching game was played
		}

		// Stickers the child won in an earlier run: saved, and not in memory, as after a restart.
		void WonBefore(params Sticker[] stickers) {
			// The stickers are added under a separately parsed pack; Open later replaces
			// CurrentPack with its own parse.
			child.CurrentPack = PackManager.Instance.ParsePackWithName(PackId);
			foreach (var sticker in stickers) {
				child.AddStickersObject(sticker);
			}
			child.SaveOwnedStickers();
			// Only the saved copy is left, so whatever the game shows must come from PlayerPrefs.
			child.Stickers.Clear();
		}

		[Fact]
		public void WithEveryStickerWonBeforeARestartGameOverShowsTheWellDonePanel() {
			StarsOnly();
			// Every sticker of the catching content counts as won, so a game over has nothing new
			// to award.
			WonBefore(PackManager.Instance.ParsePackWithName(PackId).Content.First(c => c.Type == "catchinggame").Stickers.ToArray());
			var layer = Open<CatchingGameLayer>("catchinggame", "GameCatching");
			PlayLevel(layer, 0);
			Assert.True(TickUntil(() => Shown("Canvas/CatchingGameLayer/CommonUI/WellDonePanel"), 30 * 20));
			Assert.False(Shown("Canvas/CatchingGameLayer/CommonUI/WellDoneStickerPanel"));
			// The two stickers are back from the saved data, and none is added.
			Assert.Equal(2, child.Stickers.Count);
		}

		[Fact]
		public void LevelPanelLocksTheLevelsBeyondTheChildsSavedStickerCount() {
			// One saved whack-a-mole sticker.
			WonBefore(new Sticker { Image = "sticker_whack1.png", ContentTitle = "Whack a Mole", ContentType = "whackamole" });
			Open<WhackGameLayer>("whackamole", "GameWhackAMole");
			string panel = "Canvas/WhackGameLayer/CommonUI/ChooseLevelPanel/";
			// With one sticker, the first two levels are open and only the third shows its lock.
			Assert.Equal(new[] { false, false, true }, new[] { 1, 2, 3 }.Select(i => Shown(panel + "Level" + i + "/Lock")));
			Assert.False(App.Find(panel + "Level3").GetComponent<Button>().interactable);
		}

		[Fact]
		public void ASingleLevelGameStartsWithoutTheLevelPanel() {
			// Removing index 1 twice drops the second and then the third level, leaving a single
			// level.
			EditContent("Catching", json => json["levels"].AsArray().RemoveAt(1));
			EditContent("Catching", json => json["levels"].AsArray().RemoveAt(1));
			var layer = Open<CatchingGameLayer>("catchinggame", "GameCatching");
			// No button is clicked: a single level goes straight to Playing.
			Assert.True(TickUntil(() => layer.ContentState == ContentStateTypes.Playing, 300));
			Assert.False(Shown("Canvas/CatchingGameLayer/CommonUI/ChooseLevelPanel"));
		}

		[Fact]
		public void LeavePanelClosesOnNoAndLeavesToThePackAreaOnYes() {
			StarsOnly();
			var layer = Open<CatchingGameLayer>("catchinggame", "GameCatching");
			PlayLevel(layer, 0);
			// Escape opens the leave panel and pauses the game.
			App.RunLine("key escape");
			Assert.True(Shown("Canvas/CatchingGameLayer/CommonUI/LeaveGamePanel"));
			Assert.True(layer.IsPaused);
			// No: the panel closes and play resumes.
			Click(layer, -2);
			Assert.False(Shown("Canvas/CatchingGameLayer/CommonUI/LeaveGamePanel"));
			Assert.False(layer.IsPaused);
			App.RunLine("key escape");
			// Yes: the game scene is left for the menu.
			Click(layer, -3);
			Assert.Equal("Menu", SceneManager.GetActiveScene().name);
			Assert.True(Shown("Menu/PackArea"));
		}

		[Fact]
		public void CatcherStaysBetweenItsLimitsAndAClockItemGivesTimeBack() {
			EditContent("Catching", json => json["levels"][0]["fallingItems"].AsArray().RemoveAt(0)); // clocks only
			var layer = Open<CatchingGameLayer>("catchinggame", "GameCatching");
			PlayLevel(layer, 0);
			// The catcher's x is checked in its own anchored coordinates.
			var catcher = layer.Game.transform.Find("Catcher").GetComponent<RectTransform>();
			var game = (CatchingGame)layer.Model;
			// x -300 is left of anything reachable, so the catcher is clamped to its minimum; 2000
			// then pushes it to its maximum.
			EngineHost.PointerDown(new Vector2(-300, 60));
			Assert.Equal(game.MinXPosition, catcher.anchoredPosition.x);
			EngineHost.PointerDrag(new Vector2(2000, 60));
			Assert.Equal(game.MaxXPosition, catcher.anchoredPosition.x);
			EngineHost.PointerDrag(new Vector2(300, 60)); // back to the left: the catcher turns left
			Assert.Same(SpriteLib.SpriteCache.Instance.Cache["catcher_moveLeft_1.png"].Sprite, catcher.GetComponent<Image>().sprite);
			EngineHost.PointerUp(new Vector2(300, 60));

			// late in the level (2 s left), the catcher goes under the first clock: the time and the clock go back
			var timeLeft = typeof(CatchingGameLayer).GetField("TimeLeft", BindingFlags.Instance | BindingFlags.NonPublic);
			// The level's full time, in seconds.
			int time = ((CatchingLevelModel)game.Levels[0]).Time;
			var falling = layer.Game.transform.Find("FallingItemsContainer");
			// Waits up to 60 ticks for the first clock to fall into view.
			Assert.True(TickUntil(() => falling.childCount > 0, 60));
			// TimeLeft is private, so it is set through reflection.
			timeLeft.SetValue(layer, 2);
			// Tapping at the clock's x moves the catcher under it.
			float x = falling.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x;
			EngineHost.PointerDown(new Vector2(x, 60));
			EngineHost.PointerUp(new Vector2(x, 60));
			// A catch adds time, so TimeLeft rises above 2 within three seconds.
			Assert.True(TickUntil(() => (int)timeLeft.GetValue(layer) > 2, 30 * 3));
			// The clock's frame tracks the seconds used, which is time minus TimeLeft, or one less
			// while a second is still running. For example, time 10 and TimeLeft 4 allow frame 5
			// or 6.
			Assert.InRange(layer.CommonUI.Clock.AnimationRenderer.CurrentFrameIndex, time - (int)timeLeft.GetValue(layer) - 1, time - (int)timeLeft.GetValue(layer));
		}
	}
}

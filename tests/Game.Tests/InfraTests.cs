/*
 * Checks how ScoreController.LoadBackgroundImage handles its path: a file that does not exist
 * leaves the Background child inactive, while a real PNG written into the test's data folder
 * activates it, and the sprite's texture keeps the image's 3-pixel width.
 */
using System.IO;
using UnityEngine;

namespace Game.Tests.Infra;
using Xunit; // inside the namespace, so Xunit.Assert wins over the game's global Assert class

public class InfraTests : TestDataFolder {
	[Fact]
	public void MissingBackgroundIsHiddenAndARealOneShown() {
		var missing = new GameObject("Score1").AddComponent<ScoreController>();
		missing.LoadBackgroundImage(Path.Combine(dataDir, "none.png"));
		Assert.False(missing.transform.Find("Background").gameObject.activeSelf);

		string png = Path.Combine(dataDir, "bg.png");
		File.WriteAllBytes(png, new Texture2D(3, 2).EncodeToPNG()); // an image with alpha
		var shown = new GameObject("Score2").AddComponent<ScoreController>();
		shown.LoadBackgroundImage(png);
		var background = shown.transform.Find("Background");
		Assert.True(background.gameObject.activeSelf);
		Assert.Equal(3, background.GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
	}
}

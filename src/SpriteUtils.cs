using UnityEngine;

public static class SpriteUtils {
	// A sprite of the whole PNG/JPEG image in bytes, pivot in the middle.
	public static Sprite CreateSprite(byte[] bytes) {
		var texture = new Texture2D(2, 2);
		texture.LoadImage(bytes);
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}
}

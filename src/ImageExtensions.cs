/*
 * Puts a texture or a sheet frame on a UI Image; a null input clears its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ImageExtensions {
	public static void SetTexture(this Image image, Texture2D texture) {
		if (texture == null) {
			image.sprite = null;
			return;
		}
		// The sprite covers the whole texture with a centred pivot and takes the texture's name.
		image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		image.sprite.name = texture.name;
	}

	// A sheet frame stored rotated is turned back upright, as SpriteFrameRenderer does.
	public static void SetSprite(this Image image, SpriteLib.SpriteFrame frame) {
		image.sprite = frame == null ? null : frame.Sprite;
		// An unrotated or null frame resets the angle to zero, so a reused image does not keep an
		// earlier turn.
		image.transform.localEulerAngles = frame != null && frame.IsRotated ? new Vector3(0, 0, 90) : Vector3.zero;
	}
}

using UnityEngine;
using System.IO;

public static class TextureUtils {
	// A missing file gives a blank RGB24 texture, which callers take as "no image" (see ScoreController).
	// Loaded images are RGBA32 or RGB24 as decoded; unless readable, their pixels are released after upload.
	public static Texture2D LoadTextureFromDisk(this string path, bool readable = false) {
		if (path == null || !File.Exists(path)) {
			var placeholder = new Texture2D(8, 8, TextureFormat.RGB24, false);
			placeholder.name = Path.GetFileName(path ?? string.Empty);
			return placeholder;
		}
		var texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(path));
		texture.name = Path.GetFileName(path);
		texture.Apply(false, !readable);
		return texture;
	}
}

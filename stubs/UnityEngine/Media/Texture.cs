// Stand-in for Unity's textures (UnityEngine): Texture, Texture2D (PNG/JPEG decoded with StbImageSharp, encoded with
// StbImageWriteSharp; pixels kept as RGBA bytes, rows bottom to top as in Unity) and Sprite (a rectangle of a texture).
using System;
using System.IO;
using StbImageSharp;
using Writer = StbImageWriteSharp;

namespace UnityEngine {
public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
public enum FilterMode { Point, Bilinear }
public enum TextureWrapMode { Repeat, Clamp }

public class Texture : Object {
	public virtual int width { get; protected set; }
	public virtual int height { get; protected set; }
	public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	public TextureWrapMode wrapMode { get; set; }
}

public class Texture2D : Texture {
	byte[] px;
	public TextureFormat format { get; private set; }
	public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
	/// <summary>
	/// The mipmap argument is ignored in this stub, which keeps a single level, unlike Unity, which
	/// builds a mip chain when it is true.
	/// </summary>
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.format = format; Init(width, height); }
	void Init(int w, int h) { width = w; height = h; px = new byte[w * h * 4]; }

	int Index(int x, int y) {
		int W(int v, int n) => wrapMode == TextureWrapMode.Clamp ? Math.Clamp(v, 0, n - 1) : (v % n + n) % n;
		return (W(y, height) * width + W(x, width)) * 4;
	}
	Color Get(int i) => new Color(px[i] / 255f, px[i + 1] / 255f, px[i + 2] / 255f, format == TextureFormat.RGB24 ? 1 : px[i + 3] / 255f);
	void Set(int i, Color32 c) { px[i] = c.r; px[i + 1] = c.g; px[i + 2] = c.b; px[i + 3] = c.a; }

	public Color GetPixel(int x, int y) => Get(Index(x, y));
	public void SetPixel(int x, int y, Color color) => Set(Index(x, y), color);
	public Color[] GetPixels() => GetPixels(0, 0, width, height);
	public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
		var r = new Color[blockWidth * blockHeight];
		for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = Get(Index(x + i, y + j));
		return r;
	}
	public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
	public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
		for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) Set(Index(x + i, y + j), colors[j * blockWidth + i]);
	}
	// raw data in the texture's own format (ARGB32: a,r,g,b; RGBA32: r,g,b,a; RGB24: r,g,b)
	public void LoadRawTextureData(byte[] data) {
		int n = format == TextureFormat.RGB24 ? 3 : 4;
		// Data shorter than the texture fills only the pixels it covers and leaves the rest
		// unchanged in this stub, unlike Unity, which throws a UnityException when not enough data
		// is provided.
		for (int i = 0, k = 0; k + n <= data.Length && i < px.Length; i += 4, k += n)
			if (format == TextureFormat.ARGB32) Set(i, new Color32(data[k + 1], data[k + 2], data[k + 3], data[k]));
			else Set(i, new Color32(data[k], data[k + 1], data[k + 2], n == 4 ? data[k + 3] : (byte)255));
	}
	// nothing to upload: the pixels stay readable
	public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

	// PNG/JPEG: RGB24 for JPEG and images without alpha, RGBA32 otherwise; not an image: 8x8 blank, false
	public bool LoadImage(byte[] data, bool markNonReadable = false) {
		ImageResult img;
		try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); } catch (Exception) { img = null; }
		if (img == null) { Init(8, 8); return false; }
		bool jpeg = data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8;
		format = jpeg || img.SourceComp == ColorComponents.RedGreenBlue || img.SourceComp == ColorComponents.Grey ? TextureFormat.RGB24 : TextureFormat.RGBA32;
		Init(img.Width, img.Height);
		Flip(img.Data, px, width);
		return true;
	}
	public byte[] EncodeToPNG() => Encode((w, d, s) => w.WritePng(d, width, height, Writer.ColorComponents.RedGreenBlueAlpha, s));
	public byte[] EncodeToJPG(int quality = 75) => Encode((w, d, s) => w.WriteJpg(d, width, height, Writer.ColorComponents.RedGreenBlueAlpha, s, quality));
	byte[] Encode(Action<Writer.ImageWriter, byte[], Stream> write) {
		var d = new byte[px.Length]; Flip(px, d, width);
		if (format == TextureFormat.RGB24) for (int i = 3; i < d.Length; i += 4) d[i] = 255;
		using var s = new MemoryStream(); write(new Writer.ImageWriter(), d, s); return s.ToArray();
	}
	static void Flip(byte[] src, byte[] dst, int w) {
		int row = w * 4, h = src.Length / Math.Max(row, 1);
		for (int y = 0; y < h; y++) Buffer.BlockCopy(src, y * row, dst, (h - 1 - y) * row, row);
	}
}

public sealed class Sprite : Object {
	Sprite() { }
	public Texture2D texture { get; private set; }
	public Rect rect { get; private set; }
	public Rect textureRect => rect;
	public Vector2 pivot { get; private set; } // in pixels from the rect's corner, as Unity gives it
	/// <summary>
	/// pixelsPerUnit is ignored in this stub, unlike Unity, which uses it to size the sprite in
	/// world units.
	/// </summary>
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
		new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
}
}

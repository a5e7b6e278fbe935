// Stand-in for the RubOutTexture.RubOut component (rub-out plugin): erases the cover mask bound as "_MaskTex" on the
// renderer's material with the custom brush where the pointer drags; DrawShape erases a whole shape from it.
using UnityEngine;
using UnityEngine.EventSystems;

namespace RubOutTexture {
	public class RubOut : MonoBehaviour, IDragHandler {
		public Texture2D customBrush;
		float[] brush; // the brush's alpha, row by row from the bottom
		int brushW, brushH;
		Texture2D mask;

		public void ReadCurrentCustomBrush() {
			brushW = customBrush.width;
			brushH = customBrush.height;
			brush = System.Array.ConvertAll(customBrush.GetPixels(), c => c.a);
		}

		public void PrepareTextures() {
			mask = GetComponent<MeshRenderer>().material.GetTexture("_MaskTex") as Texture2D;
		}

		// rubs along the drag from the previous pointer position to the current one (screen -> mask pixels)
		public void OnDrag(PointerEventData eventData) {
			if (mask == null || brush == null) return;
			Vector2 to = ToMask(eventData.position), from = ToMask(eventData.position - eventData.delta);
			int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, to) / Mathf.Max(1, brushW / 4)));
			for (int i = 1; i <= steps; i++) {
				Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
				int x0 = Mathf.RoundToInt(p.x) - brushW / 2, y0 = Mathf.RoundToInt(p.y) - brushH / 2;
				for (int y = 0; y < brushH; y++)
					for (int x = 0; x < brushW; x++) Erase(x0 + x, y0 + y, brush[x + y * brushW]);
			}
			mask.Apply();
		}

		Vector2 ToMask(Vector2 screen) => new Vector2(screen.x * mask.width / Screen.width, screen.y * mask.height / Screen.height);

		// erases the shape's pixels (stored rotated a quarter turn when rotated) from the mask over area
		public void DrawShape(Color[] pixels, Rect area, bool rotated) {
			if (mask == null) PrepareTextures();
			int w = (int)area.width, h = (int)area.height;
			if (w <= 0 || h <= 0 || pixels.Length == 0) return;
			int srcW = rotated ? h : w, srcH = pixels.Length / srcW;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) {
					int sx = rotated ? y : x, sy = rotated ? w - x - 1 : y;
					sy = Mathf.Min(srcH - 1, sy * srcH / (rotated ? w : h));
					Erase((int)area.x + x, (int)area.y + y, pixels[sx + sy * srcW].a);
				}
			mask.Apply();
		}

		void Erase(int x, int y, float strength) {
			if (strength <= 0 || x < 0 || y < 0 || x >= mask.width || y >= mask.height) return;
			Color c = mask.GetPixel(x, y);
			c.a *= 1 - strength;
			mask.SetPixel(x, y, c);
		}
	}
}

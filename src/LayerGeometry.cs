using UnityEngine;
using SpriteLib;

public static class LayerGeometry {
	// A screen point in the layer's coordinates, as the other game layers compute it.
	public static Vector2 ToLayer(this RectTransform rect, Vector2 screenPoint) {
		Vector2 point;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, Camera.main, out point);
		return point + new Vector2(rect.pivot.x * rect.sizeDelta.x, rect.pivot.y * rect.sizeDelta.y);
	}

	// The area a sheet frame covers when centred at center (100x100 when the frame is missing).
	public static Rect FrameArea(string image, Vector2 center) {
		SpriteFrame frame = SpriteCache.Instance.GetFrameByName(image);
		Vector2 size = frame == null ? new Vector2(100, 100) : new Vector2(frame.GetWidth(), frame.GetHeight());
		return new Rect(center - size / 2, size);
	}
}

/*
 * Converts between the fixed 1136x640 game space and a screen scaled to 640 pixels high while
 * keeping the device aspect ratio.
 */
using UnityEngine;
public class DeviceResolution {
    private readonly int DeviceScreenWidth;
    private readonly int DeviceScreenHeight;
    public readonly int GameScreenWidth = 1136;
    public readonly int GameScreenHeight = 640;
    public readonly int ScreenHeight;
    public readonly int ScreenWidth;
    public DeviceResolution()
        : this(Screen.width, Screen.height) {
    }
    public DeviceResolution(int width, int height) {
        DeviceScreenWidth = width;
        DeviceScreenHeight = height;
        ScreenHeight = GameScreenHeight;
        // Uses integer division. For example, 2400x1080 gives 2400 * 640 / 1080 = 1422.
        ScreenWidth = DeviceScreenWidth * GameScreenHeight / DeviceScreenHeight;
    }
    internal Vector2 GameToScreenPoint(Vector2 v) {
        // For a width of 1422, the offset is 143, so x = 568 maps to 568 * 1422 / 1136 - 143 =
        // 568, and the centre stays fixed.
        var x = v.x * ((float)ScreenWidth / (float)GameScreenWidth) - ((ScreenWidth - GameScreenWidth) / 2);
        return new Vector2(x, v.y);
    }
    public Rect GetScreeenRectInGameScreen() {
        return new Rect((GameScreenWidth - ScreenWidth) / 2, (GameScreenHeight - ScreenHeight) / 2, ScreenWidth, ScreenHeight);
    }
}

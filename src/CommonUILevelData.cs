/*
 * Holds the per-content textures, title colour and two positions that
 * CommonUIController.SetLevelImages applies to its panels, buttons and lock icons. IntroPanel
 * serves three panel backgrounds, and TitleColor colours every title.
 */
using UnityEngine;

public class CommonUILevelData
{
    public Texture2D Button1 { get; set; }
    public Texture2D Button2 { get; set; }
    public Texture2D Button3 { get; set; }
    public Texture2D IntroPanel { get; set; }
    public Color TitleColor { get; set; }
    public Texture2D HelpPanel { get; set; }
    public Texture2D Help { get; set; }
    public Texture2D HelpOverlay { get; set; }
    public Texture2D HelpClose { get; set; }
    public Texture2D QuitYes { get; set; }
    public Texture2D QuitNo { get; set; }
    public Texture2D ExitGame { get; set; }
    public Texture2D GoToStickers { get; set; }
    public Texture2D Continue { get; set; }
    public Texture2D WellDone { get; set; }
    /// <summary>
    /// Passed through Cocos2DToScreenPosition before use, as GameCompleteScoreLabelPosition is too.
    /// </summary>
    public Vector2 WellDonePosition { get; set; }
    public Texture2D Camera { get; set; }
    public Texture2D Tick { get; set; }
    public Texture2D GameOverPanel { get; set; }
    public Texture2D Unlock { get; set; }
    public Vector2 GameCompleteScoreLabelPosition { get; set; }
}

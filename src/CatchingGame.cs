/*
 * Reads the catching minigame's settings from parsed JSON and stores them as game-wide fields,
 * per-level settings, and falling item animations. ReadCustomFields expects this.Levels to already
 * hold one CatchingLevelModel per entry of levelsArray. Asset names become paths under assetPath.
 * Most distances are multiplied by GameJsonUtils.ScaleFactor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
public class CatchingGame : GameModel {
    public float ClockX;
    public float ClockY;
    public string ClockEndSound;
    public string vo_avoid;
    public string vo_points;
    public string vo_timer;
    public string bgImage;
    public float MinXPosition;
    public float MaxXPosition;
    public float CatcherHitYOffset;
    public Rect CatcherHitBox;
    public float FallEndYPosition;
    public XAnimation CatcherAnimation;
    public List<CatchingGameFallingAnimation> fallingItems = new List<CatchingGameFallingAnimation>();
    public string ScoreFont;
    public Vector2 ScorePosition;
    public string Timer;
    public string Score;
    /// <summary>
    /// Maps a uniform 0..1 sample onto the range from x to y. For example, x = 2, y = 6 and a
    /// sample of 0.5 give 4 * 0.5 + 2 = 4.
    /// </summary>
    public float RandomXY(float x, float y) {
        return (y - x) * (UnityEngine.Random.Range(0, float.MaxValue) / float.MaxValue) + x;
    }

    /// <summary>
    /// Divides a sample in [0, float.MaxValue] by float.MaxValue, so the result is between 0 and 1.
    /// </summary>
    public float Random01() {
        return UnityEngine.Random.Range(0, float.MaxValue) / float.MaxValue;
    }

    /// <summary>
    /// Missing keys or wrong value types for the direct casts throw here, so the JSON must contain
    /// catcherAnimation and fallingItems at both the game and level level.
    /// </summary>
    public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath) {
        this.vo_avoid = Path.Combine(assetPath, objContent.Get("vo_avoid"));
        this.vo_points = Path.Combine(assetPath, objContent.Get("vo_points"));
        this.vo_timer = Path.Combine(assetPath, objContent.Get("vo_timer"));
        this.ClockX = objContent.Get<float>("clockX") * GameJsonUtils.ScaleFactor;
        this.ClockY = objContent.Get<float>("clockY") * GameJsonUtils.ScaleFactor;
        this.ClockEndSound = Path.Combine(assetPath, objContent.Get("clockEndSound"));
        this.MinXPosition = objContent.Get<float>("minXPosition") * GameJsonUtils.ScaleFactor;
        this.MaxXPosition = objContent.Get<float>("maxXPosition") * GameJsonUtils.ScaleFactor;
        // Unlike the neighbouring positions, this offset is not multiplied by ScaleFactor.
        this.CatcherHitYOffset = objContent.Get<float>("catcherHitYOffset");
        this.FallEndYPosition = objContent.Get<float>("fallEndYPosition") * GameJsonUtils.ScaleFactor;
        this.CatcherHitBox = GameJsonUtils.ParseRect(objContent.Get("catcherHitBox"));
        this.ScorePosition = GameJsonUtils.ParseVector2(objContent.Get("scorePosition"));
        this.ScoreFont = objContent.Get<string>("scoreFont");
        this.CatcherAnimation = new XAnimation();
        this.CatcherAnimation.InitWithJson(
            ((Dictionary<string, object>)objContent["catcherAnimation"]),
            assetPath);
        this.Timer = Path.Combine(assetPath, "timer.png");
        this.Score = Path.Combine(assetPath, "score.png");
        for (int i = 0; i < levelsArray.Length; i++) {
            System.Collections.Generic.Dictionary<string, object> levelObj = levelsArray[i];

            // Levels and levelsArray are matched by index, so Levels must be at least as long as
            // levelsArray and hold CatchingLevelModel instances, or the index or cast fails.
            CatchingLevelModel levelModel = (CatchingLevelModel)this.Levels[i];
            levelModel.BgImage = Path.Combine(assetPath, levelObj.Get<string>("bgImage"));
            // The foreground is optional. When the key is absent, Foreground keeps its previous
            // value.
            if (levelObj.Get<string>("foreground") != null) {
                levelModel.Foreground = Path.Combine(assetPath, levelObj.Get<string>("foreground"));
            }
            levelModel.Time = levelObj.Get<int>("time");
            levelModel.MaxFallingSpeed = levelObj.Get<float>("maxFallingSpeed");
            levelModel.MinFallingSpeed = levelObj.Get<float>("minFallingSpeed");
            levelModel.MaxFallDelay = levelObj.Get<float>("maxFallDelay");
            levelModel.MinFallDelay = levelObj.Get<float>("minFallDelay");
            levelModel.FallAcceleration = levelObj.Get<float>("fallAcceleration");
            levelModel.EncourageRate = levelObj.Get<int>("encourageRate");
            var items = (Dictionary<string, object>[])levelObj["fallingItems"];

            foreach (var item in items) {
                // Level items are kept as raw dictionaries, while the game-wide list below is
                // turned into animations.
                levelModel.fallingItems.Add(item);
            }
        }
        // read falling items
        var fallingItemsArray = (Dictionary<string, object>[])objContent["fallingItems"];
        // Each game-wide item is initialised from its own JSON and then given its score, time
        // bonus and play chance.
        foreach (var item in fallingItemsArray) {
            var anim = new CatchingGameFallingAnimation();
            anim.InitWithJson(item, assetPath);
            anim.Score = item.Get<uint>("score");
            anim.ExtraTime = item.Get<int>("extraTime");
            anim.ChanceOfPlaying = item.Get<float>("chanceOfPlaying");
            this.fallingItems.Add(anim);
        }
    }
}

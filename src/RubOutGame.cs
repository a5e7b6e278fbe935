/*
 * Fills a rub-out game model from parsed JSON dictionaries. It reads game-wide rubber sprite,
 * particle and optional idle voice settings, then each level's encourage rate and items. Each item
 * has a cover sprite, optional animation, optional particle, repeat flags and check points. Asset
 * names are joined onto assetPath. Entries of levelsArray are paired with Levels by index, so
 * Levels must already hold a RubOutLevelModel at every index that levelsArray has.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


/// <summary>
/// Model of game data
/// </summary>
public class RubOutGame : GameModel
{
    public string RubberSprite;
    public Vector2 RubberSpritePos;
    public string RubberParticle;
    public string vo_idle;
    
    public RubOutGame()
    {
    }

    public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath)
    {
        if (objContent.Get("vo_idle") != null)
        {
            vo_idle = Path.Combine(assetPath, objContent.Get("vo_idle"));
        }
        RubberParticle = Path.Combine(assetPath, objContent.Get("rubberParticle"));

        var jsonContent = objContent.Get<Dictionary<string, object>>("rubberSprite");
        RubberSprite = jsonContent.Get<string>("image");
        // The rubber position is taken as written, without the ScaleFactor applied to item cover
        // positions.
        RubberSpritePos = new Vector2(jsonContent.Get<float>("x"), jsonContent.Get<float>("y"));

        for (int i = 0; i < levelsArray.Length; i++) {
            Dictionary<string, object> jsonLevelObject = levelsArray[i];
            // The explicit cast throws if the level at this index is not a RubOutLevelModel.
            RubOutLevelModel levelObj = (RubOutLevelModel) Levels[i];

            levelObj.EncourageRate = jsonLevelObject.Get<int>("encourageRate");

            // The items entry must already be a dictionary array, or this cast throws.
            Dictionary<string, object>[] jsonItems = (Dictionary<string, object>[]) jsonLevelObject["items"];
            foreach (Dictionary<string, object> jsonItem in jsonItems)
            {
                var jsonSpriteObject = jsonItem.Get<Dictionary<string, object>>("coverSprite");
                
                RubOutGameItem item = new RubOutGameItem();
                item.CoverSprite = jsonSpriteObject.Get<string>("image");
                // Cover coordinates are scaled; for example x 100 with ScaleFactor 2 gives 200.
                item.CoverSpritePos = new Vector2(jsonSpriteObject.Get<float>("x") * GameJsonUtils.ScaleFactor,
                                                  jsonSpriteObject.Get<float>("y") * GameJsonUtils.ScaleFactor);
                if (jsonItem.Get<Dictionary<string, object>>("animation") != null)
                {
                    XAnimation animation = new XAnimation();
                    animation.InitWithJson(
                        jsonItem.Get<Dictionary<string, object>>("animation"), assetPath);
                    item.Animation = animation;
                }

                // These defaults mean an item without a particle entry holds an empty path and a
                // zero position rather than null.
                item.Particle = string.Empty;
                item.ParticlePos = Vector2.zero;
                if (jsonItem.Get<string>("particle") != null)
                {
                    item.Particle = Path.Combine(assetPath, jsonItem.Get<string>("particle"));
                    item.ParticlePos = GameJsonUtils.ParseVector2(jsonItem.Get("particlePos"));
                }

                item.RepeatAnim = true;
                item.RepeatParticle = true;
                item.RepeatAnim = jsonItem.Get<bool>("repeatAnim");
                item.RepeatParticle = jsonItem.Get<bool>("repeatParticle");

                if (jsonItem.Get<string[]>("checkPoints") != null)
                {
                    string[] pointsStr = (string[]) jsonItem["checkPoints"];
                    foreach (string point in pointsStr)
                    {
                        // Check points keep their unscaled coordinates, unlike the cover position
                        // above.
                        item.CheckPoints.Add(GameJsonUtils.ParseVectorNoScaling(point));
                    }
                }

                levelObj.Items.Add(item);
            }
        }
    }
}

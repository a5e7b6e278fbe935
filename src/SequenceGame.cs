/*
 * Fills a sequence game's settings from parsed content data: panel and label layout, icon
 * placement, voice and particle file paths, a replay button, and per-level sequence data.
 * ReadCustomFields joins every asset name onto assetPath, so the fields hold full paths. Its level
 * loop reuses the level models already in Levels, matching them to levelsArray by index, so those
 * models must exist before it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SequenceGame : GameModel
{
	public float IconY;
	public float IconGap;
	public string PointerSprite;
	public string PanelImage;
	public float PanelOnX;
	public float PanelOnY;
	public float PanelOffX;
	public float PanelOffY;
	public float PanelLabelX;
	public float PanelLabelY;
	public float PanelLabelSize;
	public string WatchLabel;
	public string GoLabel;

	public string  WrongParticles;
	public string  RightParticles;

	public string  vo_instructions;
	public string  vo_turn1;
	public string  vo_turn2;
	public string  vo_turn2_init;
	public string  vo_correct_1;
	public string  vo_correct_2;
	public string  vo_correct_3;
	public string  vo_correct_4;
	public string  vo_try_again_1;
	public string  vo_try_again_2;
	public List<string> vo_wrong = new List<string>();

    /// <summary>
    /// The replay sprite.
    /// </summary>
    public string ReplaySprite;
	/// <summary>
	/// The replay sprite position.
	/// </summary>
	public Vector2 ReplaySpritePosition;

	/// <summary>
	/// Reads the custom fields.
	/// </summary>
	/// <param name="objContent">Object content.</param>
	/// <param name="levelsArray">Levels array.</param>
	/// <param name="assetPath">Asset path.</param>
	public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath)
	{
		GoLabel = objContent.Get<string>("goLabel");
		WatchLabel = objContent.Get<string>("watchLabel");
		PanelImage = Path.Combine(assetPath, objContent.Get("panel_image"));
		PanelOnX = objContent.Get<float>("panel_onx");
		PanelOnY = objContent.Get<float>("panel_ony");
		PanelOffX = objContent.Get<float>("panel_offx");
		PanelOffY = objContent.Get<float>("panel_offy");
		PanelLabelX = objContent.Get<float>("panel_labelx");
		PanelLabelY = objContent.Get<float>("panel_labely");
		PanelLabelSize = objContent.Get<float>("panel_label_size");
		IconGap = objContent.Get<float>("iconGap");
		// Only IconY is scaled by GameJsonUtils.ScaleFactor here. IconGap and the panel
		// coordinates are kept exactly as read.
		IconY = objContent.Get<float>("iconY") * GameJsonUtils.ScaleFactor;
		vo_instructions = Path.Combine(assetPath, objContent.Get("vo_instructions"));
		vo_turn1 = Path.Combine(assetPath, objContent.Get("vo_turn1"));
		vo_turn2 = Path.Combine(assetPath, objContent.Get("vo_turn2"));
		vo_turn2_init = Path.Combine(assetPath, objContent.Get("vo_turn2_init"));
		vo_correct_1 = Path.Combine(assetPath, objContent.Get("vo_correct_1"));
		vo_correct_2 = Path.Combine(assetPath, objContent.Get("vo_correct_2"));
		vo_correct_3 = Path.Combine(assetPath, objContent.Get("vo_correct_3"));
		vo_correct_4 = Path.Combine(assetPath, objContent.Get("vo_correct_4"));
		vo_try_again_1 = Path.Combine(assetPath, objContent.Get("vo_try_again_1"));
		vo_try_again_2 = Path.Combine(assetPath, objContent.Get("vo_try_again_2"));
		WrongParticles = Path.Combine(assetPath, objContent.Get("wrongParticles"));
		RightParticles = Path.Combine(assetPath, objContent.Get("rightParticles")); 

        Dictionary<string, object> replay = objContent.Get<Dictionary<string,object>>("replaySprite");
        ReplaySprite   = Path.Combine(assetPath, replay.Get<string>("image"));
		// Both coordinates are scaled before the test, so the limit of 542 is scaled as well. For
		// example, with ScaleFactor 2 and x 500, the scaled x of 1000 is below 1084, so the
		// position becomes (1084, 64).
		ReplaySpritePosition = new Vector2(replay.Get<float>("x"),replay.Get<float>("y")) * GameJsonUtils.ScaleFactor;
		if( ReplaySpritePosition.x < 542 * GameJsonUtils.ScaleFactor )
		{
			//Hard coded to the Very bottom left of the screen if they don't want it at their x. 
			ReplaySpritePosition = new Vector2( 542  , 32 ) * GameJsonUtils.ScaleFactor;
		}//else it's fine
		// Each wrong-answer path is appended to the list, which starts empty on a new instance.
		foreach (string path in objContent.Get<string[]>("vo_wrong"))
		{
			vo_wrong.Add(Path.Combine(assetPath, path));
		}
		
		for(int i = 0; i < levelsArray.Length; ++i)
		{
			Dictionary<string, object> levelContent = levelsArray[i];
			// The cast assumes Levels holds at least levelsArray.Length entries and that each is a
			// SequenceLevelModel.
			SequenceLevelModel level = (SequenceLevelModel)Levels[i];
			
			// Create sequence items
			Dictionary<string, object>[] cfgSequence = (Dictionary<string, object>[])levelContent["sequenceItems"];
			foreach (Dictionary<string, object> cfgSequenceItem in cfgSequence)
			{
				// Each entry becomes its own XAnimation, initialised against assetPath, and the
				// order of the content data is kept.
				XAnimation anim = new XAnimation();
				anim.InitWithJson(cfgSequenceItem, assetPath);
				level.SequenceItems.Add(anim);
			}
			
			int[] endSeq = levelContent.Get<int[]>("endSequence");

			foreach(int es in endSeq){
				level.EndSequence.Add(es);
			}
			
			level.SequenceLength = levelContent.Get<int>("sequenceLength");
			level.SequenceGap = levelContent.Get<float>("sequenceGap");
			// EndSound is set only when the level names one. Otherwise the model keeps its
			// existing value.
			if(levelContent.Get<string>("endSound") != null)
            {
                level.EndSound = Path.Combine(assetPath, levelContent.Get<string>("endSound"));
            }
		}   
	}
};

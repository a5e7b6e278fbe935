/*
 * Reads whack game settings from the content JSON. These are the sound, particle and image paths
 * joined to the asset folder, the wrong-answer voices and the item animations. For each level it
 * reads timing, penalty, encouragement rate and pop-up positions, and writes them into the
 * matching level model already held in Levels.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WhackGame : GameModel {
	public string vo_avoid;
	public string ClockEndSound;
	public string ParticleHit;
	public string ParticleMiss;
	public string Timer;
	public string Score;
	public List<string> vo_wrong = new List<string>();
	public List<XAnimation> Items = new List<XAnimation>();
	public bool AlwaysOn;

	public override void ReadCustomFields(Dictionary<string, object> objContent, Dictionary<string, object>[] levelsArray, string assetPath) {
		// These keys are required, because Path.Combine throws on a null part; the vo_wrong list
		// below may be missing and is then treated as empty.
		this.vo_avoid = Path.Combine(assetPath, objContent.Get("vo_avoid"));
		this.ClockEndSound = Path.Combine(assetPath, objContent.Get("clockEndSound"));
		this.ParticleHit = Path.Combine(assetPath, objContent.Get("particleHit"));
		this.ParticleMiss = Path.Combine(assetPath, objContent.Get("particleMiss"));
		this.Timer = Path.Combine(assetPath, "timer.png");
		this.Score = Path.Combine(assetPath, "score.png");
		this.AlwaysOn = objContent.Get<bool>("alwaysOn");
		foreach (string path in objContent.Get<string[]>("vo_wrong") ?? new string[0]) {
			this.vo_wrong.Add(Path.Combine(assetPath, path));
		}
		foreach (var item in objContent.Get<Dictionary<string, object>[]>("items")) {
			var anim = new XAnimation();
			anim.InitWithJson(item, assetPath);
			this.Items.Add(anim);
		}
		for (int i = 0; i < levelsArray.Length; i++) {
			var levelObj = levelsArray[i];
			// Levels is indexed in step with levelsArray, so both need the same length and order,
			// and every level must be a WhackLevelModel.
			var levelModel = (WhackLevelModel)this.Levels[i];
			// Foreground is optional and keeps its current value when the key is absent.
			if (levelObj.Get<string>("foreground") != null) {
				levelModel.Foreground = Path.Combine(assetPath, levelObj.Get<string>("foreground"));
			}
			levelModel.Time = levelObj.Get<int>("time");
			levelModel.MinGap = levelObj.Get<float>("minGap");
			levelModel.MaxGap = levelObj.Get<float>("maxGap");
			levelModel.MinWait = levelObj.Get<float>("minWait");
			levelModel.MaxWait = levelObj.Get<float>("maxWait");
			levelModel.Penalty = levelObj.Get<float>("penalty");
			levelModel.EncourageRate = levelObj.Get<int>("encourageRate");
			foreach (var pos in levelObj.Get<Dictionary<string, object>[]>("positions")) {
				var wp = new WhackPosition();
				wp.Position = GameJsonUtils.ParseVector2(pos.Get("position"));
				wp.HitArea = XAnimation.ParseScaledRect(pos.Get("hitArea"));
				// Each position keeps its items as raw JSON dictionaries.
				wp.Items.AddRange(pos.Get<Dictionary<string, object>[]>("items"));
				levelModel.Positions.Add(wp);
			}
		}
	}
}

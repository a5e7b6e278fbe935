using System.Collections.Generic;
using UnityEngine;
using SpriteLib;

// An animated game item of a content.json: name, position, hit area and its named animations
// ("idle", "in", "collect", ...), each a run of "<frameName>_<n>.png" frames of the level's sprite sheets.
public class XAnimation {
	public string Name;
	public Vector2 Position;
	public Rect HitArea;
	public Dictionary<string, AnimationUnit> Animations = new Dictionary<string, AnimationUnit>();
	public SpotAnimationController2 Controller;

	public void InitWithJson(Dictionary<string, object> json, string assetPath) {
		Name = json.Get("name");
		Position = GameJsonUtils.ParseVector2(json.Get("position"));
		HitArea = ParseScaledRect(json.Get("hitArea"));
		foreach (var anim in json.Get<Dictionary<string, object>[]>("animations") ?? new Dictionary<string, object>[0]) {
			var unit = new AnimationUnit();
			unit.AnimationName = anim.Get("name");
			unit.FrameName = anim.Get("frameName");
			unit.Sound = anim.Get("sound");
			// "frames": a frame count (frames 1..n) or "{first,last}"
			string frames = anim.Get("frames") ?? "1";
			unit.Frames = frames.Contains("{") ? GameJsonUtils.ParseVectorNoScaling(frames) : new Vector2(1, int.Parse(frames));
			Animations[unit.AnimationName] = unit;
		}
	}

	// A content rect ("{{x,y},{w,h}}" in content points) on the game screen.
	public static Rect ParseScaledRect(string s) {
		Rect r = GameJsonUtils.ParseRect(s);
		float f = GameJsonUtils.ScaleFactor;
		return new Rect(r.x * f, r.y * f, r.width * f, r.height * f);
	}

	// Builds each animation's frames from the sprite sheets loaded in the SpriteCache.
	public void LoadAnimation() {
		foreach (var unit in Animations.Values) {
			unit.AnimationDefinition = AnimationDefinition.CreateAnimation(SpriteCache.Instance, unit.FrameName, (int)unit.Frames.x, (int)unit.Frames.y);
		}
	}

	public void CleanAnimation() {
		foreach (var unit in Animations.Values) {
			unit.AnimationDefinition = null;
		}
	}

	public AnimationUnit GetAnimationByName(string name) {
		AnimationUnit unit;
		return Animations.TryGetValue(name, out unit) ? unit : null;
	}

	public string GetSoundByAnimationName(string name) {
		AnimationUnit unit = GetAnimationByName(name);
		return unit == null || unit.Sound == null ? string.Empty : unit.Sound;
	}
}

/*
 * A named set of sprite animations read from JSON: a position, a hit area scaled to the screen,
 * and units keyed by animation name, each with a frame prefix, sound and frame range.
 * LoadAnimation builds the frames from the sprite cache and CleanAnimation drops them. Lookups by
 * a missing name give null, or an empty sound.
 */
using System.Collections.Generic;
using UnityEngine;
using SpriteLib;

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
		foreach (var anim in json.Get<Dictionary<string, object>[]>("animations")) {
			var unit = new AnimationUnit();
			unit.AnimationName = anim.Get("name");
			unit.FrameName = anim.Get("frameName");
			unit.Sound = anim.Get("sound");
			// LoadAnimation later passes x and y to CreateAnimation as the first and last frame.
			unit.Frames = new Vector2(1, anim.Get<int>("frames")); // frames 1..n
			// A later unit with the same name replaces the earlier one.
			Animations[unit.AnimationName] = unit;
		}
	}

	// A content rect ("{{x,y},{w,h}}" in content points) on the game screen.
	public static Rect ParseScaledRect(string s) {
		Rect r = GameJsonUtils.ParseRect(s);
		float f = GameJsonUtils.ScaleFactor;
		// Every component is scaled, so with a factor of 2, {{10,20},{30,40}} becomes (20, 40, 60,
		// 80).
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

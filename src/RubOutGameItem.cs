using System.Collections.Generic;
using UnityEngine;

public class RubOutGameItem {
	public string CoverSprite;
	public Vector2 CoverSpritePos;
	public XAnimation Animation;
	public string Particle;
	public Vector2 ParticlePos;
	public bool RepeatAnim;
	public bool RepeatParticle;
	// points relative to the cover's size (0..1) checked for cleared mask pixels
	public List<Vector2> CheckPoints = new List<Vector2>();
	// the area the cover takes on the game screen (set when the cover is drawn into the mask)
	public Rect HitArea;

	public SpriteLib.SpriteFrame CoverSpriteSprite {
		get { return SceneMonoSingleton<SpriteLib.SpriteCache>.Instance.GetFrameByName(CoverSprite); }
	}
}

using UnityEngine;
using SpriteLib;

// One named animation of an XAnimation: frames "<FrameName>_<Frames.x>.png" .. "<FrameName>_<Frames.y>.png".
public class AnimationUnit {
	public string AnimationName;
	public string FrameName;
	public Vector2 Frames;
	public string Sound;
	public AnimationDefinition AnimationDefinition;
}

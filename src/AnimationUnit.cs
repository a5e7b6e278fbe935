/*
 * Plain data naming one animation, its frames, sound and definition.
 */
using UnityEngine;
using SpriteLib;

public class AnimationUnit {
	public string AnimationName;
	public string FrameName;
	public Vector2 Frames;
	public string Sound;
	public AnimationDefinition AnimationDefinition;
}

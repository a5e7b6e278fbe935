/*
 * Plays named frame clips on the Image of the same GameObject. AddAnimation registers clips, and
 * PlayAnimation picks one and shows frame 0. Update then moves one frame on for each
 * SecondsBetweenFrames of elapsed time. A clip loops when it was started without a callback;
 * otherwise it stops on its last frame and calls the callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SpriteLib
{
    public class UguiAnimationRenderer : MonoBehaviour
    {
        Dictionary<string, AnimationDefinition> animations = new Dictionary<string, AnimationDefinition>();
        AnimationDefinition current;
        Action onDone;
        int frameIndex;
        float elapsed;

        public bool IsPaused { get; set; }

        public int CurrentFrameIndex
        {
            get { return frameIndex; }
            set
            {
                // Clamps to the clip, so setting 9 on a 5-frame clip gives 4; with no clip or an
                // empty one the index is 0. Elapsed time restarts from the shown frame.
                frameIndex = current == null || current.Frames.Length == 0 ? 0 : Mathf.Clamp(value, 0, current.Frames.Length - 1);
                elapsed = 0;
                ShowFrame();
            }
        }

        public void AddAnimation(string name, AnimationDefinition definition)
        {
            animations[name] = definition;
        }

        public float GetAnimationLength(string name)
        {
            AnimationDefinition def;
            // For example, 10 frames at 0.1 s give 1 s. An unknown or null clip gives 0.
            return animations.TryGetValue(name, out def) && def != null ? def.Frames.Length * def.SecondsBetweenFrames : 0;
        }

        public void PlayAnimation(string name, Action onDone = null)
        {
            AnimationDefinition def;
            if (!animations.TryGetValue(name, out def) || def == null)
            {
                Debug.Log("UguiAnimationRenderer: no animation " + name + " on " + gameObject.name);
                return;
            }
            current = def;
            this.onDone = onDone;
            CurrentFrameIndex = 0;
        }

        void Update()
        {
            if (IsPaused || current == null)
            {
                return;
            }
            elapsed += Time.deltaTime;
            // The 0.001 s floor keeps the loop below finite when the spacing is zero or negative.
            float step = Mathf.Max(current.SecondsBetweenFrames, 0.001f);
            // Catches up after a long frame: 0.25 s elapsed at 0.1 s spacing moves two frames and
            // leaves 0.05 s.
            while (current != null && elapsed >= step)
            {
                elapsed -= step;
                if (frameIndex + 1 < current.Frames.Length)
                {
                    frameIndex++;
                }
                else if (onDone == null)
                {
                    frameIndex = 0;
                }
                else
                {
                    // a clip played once has ended: the action may start the next clip
                    Action done = onDone;
                    // Both fields are cleared before the call, so a PlayAnimation made inside it
                    // keeps its own clip and callback. The return keeps this loop off that new
                    // clip.
                    current = null;
                    onDone = null;
                    done();
                    return;
                }
                ShowFrame();
            }
        }

        void ShowFrame()
        {
            // A null frame leaves the previous sprite showing.
            if (current != null && frameIndex < current.Frames.Length && current.Frames[frameIndex] != null)
            {
                GetComponent<Image>().SetSprite(current.Frames[frameIndex]);
            }
        }
    }
}

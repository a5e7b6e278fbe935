/*
 * Builds frame sequences with a fixed per-frame delay, either by looking up numbered frame names
 * in a SpriteCache or by wrapping frames that are already resolved.
 */
using System;
using System.Linq;

namespace SpriteLib
{
    public class AnimationDefinition
    {
        public float SecondsBetweenFrames { set; get; }
        public SpriteFrame[] Frames { get; private set; }

        /// <summary>
        /// The default delay of 1/25 second is 25 frames per second.
        /// </summary>
        public static AnimationDefinition CreateAnimation(SpriteCache spriteCache, string Name, int firstFrame, int lastFrame, float secondsBetweenFrames = 1f / 25f)
        {
            // The range is inclusive: firstFrame 3 and lastFrame 5 give length 3 and, for Name
            // "run", the names "run_3.png", "run_4.png" and "run_5.png". A negative length makes
            // Enumerable.Range throw.
            var length = lastFrame - firstFrame + 1;
            var frameNames = Enumerable.Range(firstFrame, length).Select(p => string.Format("{0}_{1}.png", Name, p)).ToList();
            return new AnimationDefinition
            {
                SecondsBetweenFrames = secondsBetweenFrames,
                Frames = frameNames.Select(name => spriteCache.GetFrameByName(name)).ToArray()
            };
        }

        public static AnimationDefinition CreateAnimation(SpriteFrame[] frames, float secondsBetweenFrames = 1f)
        {
            return new AnimationDefinition
                {
                    Frames = frames,
                    SecondsBetweenFrames = secondsBetweenFrames
                };
        }
    }
}

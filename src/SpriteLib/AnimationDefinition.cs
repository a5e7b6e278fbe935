using System;
using System.Linq;

namespace SpriteLib
{
    public class AnimationDefinition
    {
        public float MillisBetweenFrames { set; get; }
        public SpriteFrame[] Frames { get; private set; }

        public static AnimationDefinition CreateAnimation(SpriteCache spriteCache, string Name, int firstFrame, int lastFrame, float millisBetweenFrames = 1f / 25f)
        {
            var length = lastFrame - firstFrame + 1;
            var frameNames = Enumerable.Range(firstFrame, length).Select(p => string.Format("{0}_{1}.png", Name, p)).ToList();
            return new AnimationDefinition
            {
                MillisBetweenFrames = millisBetweenFrames,
                Frames = frameNames.Select(name => spriteCache.GetFrameByName(name)).ToArray()
            };
        }

        public static AnimationDefinition CreateAnimation(SpriteFrame[] frames, float millisBetweenFrames = 1f)
        {
            return new AnimationDefinition
                {
                    Frames = frames,
                    MillisBetweenFrames = millisBetweenFrames
                };
        }
    }
}

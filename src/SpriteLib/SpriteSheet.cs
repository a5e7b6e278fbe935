/*
 * One atlas texture plus its parsed frames. GetSpriteByName finds a frame by exact name and builds
 * a new Unity Sprite for it on each call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpriteLib
{
    public class SpriteSheet
    {
        public List<Frame> Frames { set; get; }
		
        public Texture2D Image { set; get; }
        public string ImageFileName { set; get; }
        public string Name { set; get; }

		public SpriteFrame GetSpriteForFrame(Frame frame)
        {
			
			var imageFrame = frame.FrameBounds;
            int w = imageFrame.Width;
			int h = imageFrame.Height;
			
			
			// A rotated frame lies turned in the atlas, so the rect's width and height are
			// swapped.
			if (frame.IsRotated) {
				h = imageFrame.Width;
				w = imageFrame.Height;
			}
			
			int x = imageFrame.X;
			// Flips Y from a top-left origin to Unity's bottom-left origin: height 512, Y 10 and h
			// 40 give y 462.
			int y = Image.height - imageFrame.Y - h;
			
			var rect = new Rect(x, y, w, h);
			
            var pivotX = frame.Pivot.X;
            var pivotY = frame.Pivot.Y;
			
				
			if (frame.IsRotated) {
				
				float xo = 0.5f;
				float yo = 0.5f;
				// Rotates the pivot by -90 degrees about the centre, which maps (px, py) to (py, 1
				// - px): (0.25, 0.5) becomes (0.5, 0.75).
				float a = -Mathf.PI/2f;
				float xn = Mathf.Cos(a) * (pivotX-xo) - Mathf.Sin(a) * (pivotY-yo) + xo;
				float yn = Mathf.Sin(a) * (pivotX-xo) + Mathf.Cos(a) * (pivotY-yo) + yo;
				
				pivotX = xn;
				pivotY = yn;
			}
			
			var pivot = new Vector2(pivotX, pivotY);
			
			var sprite = Sprite.Create(this.Image, rect, pivot);
			
			
			return new SpriteFrame(sprite, frame.IsRotated, frame.Offset);
        }

        public SpriteFrame GetSpriteByName(string name)
        {
            foreach (var frame in this.Frames)
            {
                if (frame.Name == name) {
                    return GetSpriteForFrame(frame);
                }
            }

            return null;
        }
    }
}

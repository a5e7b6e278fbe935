/*
 * Data types for sprite atlas frames. Frame holds one plist entry (bounds, rotation, offset and
 * sizes) and derives a normalised pivot from it. SpriteSheet turns a Frame into a SpriteFrame,
 * which wraps the created Unity Sprite. Point and Size parse the "{a, b}" strings used in plist
 * values.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

namespace SpriteLib
{
    public class SpriteFrame
    {
        public SpriteFrame(Sprite sprite, bool isRotated, Point offset = null)
        {
            Sprite = sprite;
            IsRotated = isRotated;
            Offset = offset;

        }

        public Sprite Sprite { get; private set; }
        public bool IsRotated { get; private set; }
        public Point Offset { get;private set; }

		
		/// <summary>
		/// A rotated frame is stored turned in the texture, so its width is the texture rect's
		/// height: a rect 30 wide and 50 high reports 50.
		/// </summary>
		internal int GetWidth() {
			return (int)(this.IsRotated ? this.Sprite.textureRect.height : this.Sprite.textureRect.width);
		}
		
		internal int GetHeight() {
			return (int)(this.IsRotated ? this.Sprite.textureRect.width : this.Sprite.textureRect.height);
		}
    }


    public class Frame
    {
        public Frame(string name, int x, int y, int w, int h, float px, float py)
        {
            Name = name;
            FrameBounds = new Bounds(x, y, w, h);
            Pivot = new SpriteLib.Point(px, py);
            // Offset is the pivot's distance from the centre in pixels: px 0.25 with w 100 gives
            // (0.5 - 0.25) * 100 = 25.
            Offset = new SpriteLib.Point((0.5f - px) * w, (0.5f - py) * h);
        }

        public Frame()
        {
        }

        public string Name { get; private set; }
        public Bounds FrameBounds { get; private set; }
        public bool IsRotated { get; private set; }
        public Bounds SourceColorRect { get; private set; }
        public Point Offset { get; private set; }
        public Size SourceSize { get; private set; }

        public static Frame FromDict(string name, Dictionary<string, object> dict)
        {
            var frame = new Frame();
            frame.Name = name;

            // One of two key sets is read: "frame", "offset", "rotated" and so on, or
            // "textureRect", "spriteOffset", "textureRotated" and so on. A dictionary with neither
            // leaves FrameBounds and Offset null, and the width read below then throws.
            if (dict.ContainsKey("frame"))
            {
                frame.FrameBounds = Bounds.FromString((string)dict["frame"]);
                frame.Offset = Point.FromString((string)dict["offset"]);
                frame.IsRotated = (bool)dict["rotated"];
                frame.SourceColorRect = Bounds.FromString((string)dict["sourceColorRect"]);
                frame.SourceSize = Size.FromString((string)dict["sourceSize"]);
            }
            else if (dict.ContainsKey("textureRect"))
            {

                frame.FrameBounds = Bounds.FromString(dict.Get<string>("textureRect"));

                frame.Offset = Point.FromString(dict.Get<string>("spriteOffset"));
                frame.IsRotated = dict.Get<bool>("textureRotated");
                
				// If spriteColorRect fails to parse, SourceColorRect stays null and only "error"
				// is logged.
				try {
                	frame.SourceColorRect = Bounds.FromString(dict.Get<string>("spriteColorRect"));
				}
				catch {
					Debug.Log("error");
				}
				

                frame.SourceSize = Size.FromString(dict.Get<string>("spriteSourceSize"));
            }

            var width = frame.FrameBounds.Width;
            var height = frame.FrameBounds.Height;

            // This inverts the constructor's offset formula: offset X 10 on width 40 gives pivot X
            // 0.5 - 0.25 = 0.25.
            var pivotX = 0.5f - (frame.Offset.X / width);
            var pivotY = 0.5f - (frame.Offset.Y / height);

            frame.Pivot = new Point(pivotX, pivotY);

            return frame;
        }

        public SpriteSheet SpriteSheet { get; set; }

        public Point Pivot { set; get; }
    }

    public class Point
    {
        public Point() { }

        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; private set; }
        public float Y { get; private set; }

        /// <summary>
        /// Accepts strings like "{12.5, -3}", where each number may carry a minus sign and a
        /// decimal part.
        /// </summary>
        static Regex _Regex = new Regex(@"{(?<x>\-?\d+(\.\d+)?),\s*(?<y>\-?\d+(\.\d+)?)}");
        public static Point FromString(string s)
        {
            var p = new Point();
            var m = _Regex.Match(s);
            p.X = float.Parse(m.Groups["x"].Value, System.Globalization.CultureInfo.InvariantCulture);
            p.Y = float.Parse(m.Groups["y"].Value, System.Globalization.CultureInfo.InvariantCulture);
            return p;
        }

        public override string ToString()
        {
            return string.Format("{{{0}, {1}}}", X, Y);
        }
    }

    public class Size
    {
        public Size() { }


        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Only unsigned integers match, as in "{64, 32}".
        /// </summary>
        static Regex _Regex = new Regex(@"{(?<w>\d+),\s*(?<h>\d+)}");
        public static Size FromString(string s)
        {
            var size = new Size();
            var m = _Regex.Match(s);
            size.Width = int.Parse(m.Groups["w"].Value);
            size.Height = int.Parse(m.Groups["h"].Value);
            return size;
        }

        public override string ToString()
        {
            return string.Format("{{{0}, {1}}}", Width, Height);
        }
    }
}

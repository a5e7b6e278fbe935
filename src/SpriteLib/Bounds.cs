/*
 * An integer rectangle parsed from text of the form {{x,y},{w,h}}, where x and y may be negative
 * but width and height may not. For example, "{{-3,4},{10,20}}" gives X -3, Y 4, Width 10 and
 * Height 20.
 */
using System.Text.RegularExpressions;

namespace SpriteLib
{
    public class Bounds
    {
        public Bounds(int x, int y, int w, int h)
        {
            X = x;
            Y = y;
            Width = w;
            Height = h;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        static Regex _Regex = new Regex(@"{\s*{(?<x>\-?\d+),\s*(?<y>\-?\d+)},\s*{(?<w>\d+),\s*(?<h>\d+)}\s*}");
        public static Bounds FromString(string s)
        {
            // If the string does not match, every group is empty and int.Parse throws a
            // FormatException.
            var m = _Regex.Match(s);
            return new Bounds(int.Parse(m.Groups["x"].Value), int.Parse(m.Groups["y"].Value), int.Parse(m.Groups["w"].Value), int.Parse(m.Groups["h"].Value));
        }
    }
}

/*
 * Reads a sheet description file of semicolon-separated rows into a SpriteSheet. A ':texture='
 * line names the image; without one, the image name is the file's own name with .png. Blank lines,
 * '#' lines and other ':' lines are skipped, and every other line becomes one Frame linked back to
 * the sheet.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SpriteLib
{
    public class TpsheetImporter : SpriteSheetImporter
    {
        public override SpriteSheet ReadSheet(string fileName)
        {
            FileInfo finfo = new FileInfo(fileName);
            SpriteSheet sheet = new SpriteSheet();
            sheet.Name = finfo.Name;
            sheet.Frames = new List<Frame>();
            sheet.ImageFileName = Path.ChangeExtension(finfo.Name, "png");
            // Rows wait here until the image is loaded, because each frame's y needs the image
            // height.
            var rows = new List<string[]>();
            foreach (string raw in File.ReadAllLines(finfo.FullName))
            {
                string line = raw.Trim();
                if (line.StartsWith(":texture="))
                {
                    sheet.ImageFileName = line.Substring(":texture=".Length);
                }
                else if (line.Length > 0 && !line.StartsWith("#") && !line.StartsWith(":"))
                {
                    rows.Add(line.Split(';'));
                }
            }
            sheet.Image = Path.Combine(finfo.DirectoryName, sheet.ImageFileName).LoadTextureFromDisk();
            foreach (string[] row in rows)
            {
                // Flips y: in a 256-pixel-high image, y 10 with height 20 gives 256 - 10 - 20 =
                // 226. A row with fewer than seven fields throws.
                int h = int.Parse(row[4]);
                // frames are kept top-left based as in a plist
                var frame = new Frame(row[0], int.Parse(row[1]), sheet.Image.height - int.Parse(row[2]) - h, int.Parse(row[3]), h,
                    float.Parse(row[5], CultureInfo.InvariantCulture), float.Parse(row[6], CultureInfo.InvariantCulture));
                frame.SpriteSheet = sheet;
                sheet.Frames.Add(frame);
            }
            return sheet;
        }
    }
}

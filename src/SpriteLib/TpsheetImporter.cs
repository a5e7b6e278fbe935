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
            foreach (string[] f in rows)
            {
                int h = int.Parse(f[4]);
                // frames are kept top-left based as in a plist
                var frame = new Frame(f[0], int.Parse(f[1]), sheet.Image.height - int.Parse(f[2]) - h, int.Parse(f[3]), h,
                    float.Parse(f[5], CultureInfo.InvariantCulture), float.Parse(f[6], CultureInfo.InvariantCulture));
                frame.SpriteSheet = sheet;
                sheet.Frames.Add(frame);
            }
            return sheet;
        }
    }
}

/*
 * Base for importers that read a sprite sheet from a named file.
 */
namespace SpriteLib
{
    public abstract class SpriteSheetImporter
    {
        public abstract SpriteSheet ReadSheet(string fileName);
    }
}

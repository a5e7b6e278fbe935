namespace SpriteLib
{
    // Reads a sprite sheet file (its frames and its texture) into a SpriteSheet.
    public abstract class SpriteSheetImporter
    {
        public abstract SpriteSheet ReadSheet(string fileName);
    }
}

using System;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// Map tiles are stored as one byte each, and 0 is reserved, so the valid sprite ids are 1 to
    /// 255.
    /// </summary>
    public sealed class MapSpriteOutOfRangeException : Exception
    {
        public MapSpriteOutOfRangeException(int mapSprite) : base($"MapSpriteOutOfRangeException. MapSprite value is over 255 or exactly 0. All map sprites must be in the first 255 sprites of your data and not the first sprite. Tried to use '{mapSprite}'")
        {
        }
    }
}

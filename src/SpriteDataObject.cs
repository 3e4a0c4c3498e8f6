using System;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// The sprite sheet as palette colour ids, top row first; colour id 0 is transparent. Sprite n
    /// is the n-th tile of the sheet counted left to right, then top to bottom, and a sprite of w by
    /// h tiles is the block of tiles that starts at n.
    /// </summary>
    [Serializable]
    public class SpriteData
    {
        public int tileWidth = 8;
        public int tileHeight = 8;
        /// <summary>
        /// Sheet size in pixels.
        /// </summary>
        public int width;
        public int height;
        public byte[] colorIds;
    }

    /// <summary>
    /// Asset holding a game's sprite sheet.
    /// </summary>
    [CreateAssetMenu(fileName = "New Sprite Data",
                     menuName = Constants.SCRIPTABLEOBJECT_LOCATION + "Sprite Data")]
    public class SpriteDataObject : ScriptableObject
    {
        public SpriteData spriteData;
    }
}

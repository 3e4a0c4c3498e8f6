using System;
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// A fixed-size font: the characters it has and a glyph of tileWidth by tileHeight bytes for
    /// each, in the same order, top row first; a non-zero byte is a lit pixel.
    /// </summary>
    [Serializable]
    public class FontData
    {
        public int tileWidth = 4;
        public int tileHeight = 6;
        public string characters;
        public byte[] glyphs;

        [NonSerialized]
        private Dictionary<char, int> glyphIndexes;

        /// <summary>
        /// Builds the character lookup; must run before text is filtered or drawn.
        /// </summary>
        public void SetupCachedValues()
        {
            this.glyphIndexes = new Dictionary<char, int>(this.characters.Length);
            for (int i = 0; i < this.characters.Length; i++)
            {
                this.glyphIndexes[this.characters[i]] = i;
            }
        }

        public bool TryGetGlyphIndex(char character, out int glyphIndex)
        {
            return this.glyphIndexes.TryGetValue(character, out glyphIndex);
        }
    }

    /// <summary>
    /// Asset holding one font.
    /// </summary>
    [CreateAssetMenu(fileName = "New Font Data",
                     menuName = Constants.SCRIPTABLEOBJECT_LOCATION + "Font Data")]
    public class FontDataObject : ScriptableObject
    {
        public FontData fontData;
    }
}

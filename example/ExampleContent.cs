/*
 * Builds a complete GameContent in memory from three text tables. Each hex colour is parsed into
 * the palette, the sprite rows are packed into one 40 by 8 sheet of colour ids, and each 3 by 5
 * glyph is spread into a 4 by 6 font cell. The sound effect and music lists each get a single clip
 * under id 0. Each call makes new ScriptableObject instances, so two callers get separate objects.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox.Example
{
    /// <summary>
    /// The example game's content, made in code: a 16-colour palette, a sheet of four 8x8 sprites
    /// and a 4x6 font. Placeholder art.
    /// </summary>
    public static class ExampleContent
    {
        /// <summary>
        /// Six hex digits per entry, red then green then blue. The entry's position is the colour
        /// id that sprites, fonts and draw calls use.
        /// </summary>
        private static readonly string[] palette =
        {
            "000000", "1d2b53", "7e2553", "008751", "ab5236", "5f574f", "c2c3c7", "fff1e8",
            "ff004d", "ffa300", "ffec27", "00e436", "29adff", "83769c", "ff77a8", "ffccaa",
        };

        /// <summary>
        /// Sprites 1 to 4 (earth, grass, face, coin), one hex digit a pixel, '.' transparent.
        /// </summary>
        private static readonly string[] sprites =
        {
            "44444444", "33333333", "..aaaa..", "........",
            "44454444", "3b333b33", ".aaaaaa.", "..9999..",
            "44444454", "44434444", "aa0aa0aa", ".99aa99.",
            "45444444", "44444444", "aaaaaaaa", ".9a99a9.",
            "44444444", "44454444", "aa0000aa", ".9a99a9.",
            "44445444", "44444454", "aaa00aaa", ".99aa99.",
            "44444444", "45444444", ".aaaaaa.", "..9999..",
            "54444444", "44444444", "..aaaa..", "........",
        };

        /// <summary>
        /// Each glyph is 3x5, one row after another, '1' lit.
        /// </summary>
        private const string CHARACTERS = " 0123456789EHLNORSU";
        /// <summary>
        /// Entry i is the glyph for CHARACTERS[i], so this table and CHARACTERS must keep the same
        /// count and order.
        /// </summary>
        private static readonly string[] glyphs =
        {
            "000000000000000", "111101101101111", "010110010010111", "111001111100111", "111001011001111",
            "101101111001001", "111100111001111", "111100111101111", "111001001001001", "111101111101111",
            "111101111001111", "111100110100111", "101101111101101", "100100100100111", "110101101101101",
            "111101101101111", "110101110101101", "111100111001111", "101101101101111",
        };

        public static GameContent Create()
        {
            GameContent content = ScriptableObject.CreateInstance<GameContent>();
            content.name = "ExampleGame";

            content.palette = ScriptableObject.CreateInstance<Palette>();
            content.palette.colors = new Color32[palette.Length];
            for (int i = 0; i < palette.Length; i++)
            {
                // Example: "123456" parses to 0x123456. The shifts and byte casts keep 0x12 for
                // red, 0x34 for green and 0x56 for blue, and alpha is fixed at 255.
                int rgb = System.Convert.ToInt32(palette[i], 16);
                content.palette.colors[i] = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
            }

            // Sprite 0 stays empty, so the sheet is five tiles wide.
            var sheet = new byte[40 * 8];
            // The table is interleaved: entry i is row i / 4 of sprite i % 4 + 1. So entry 6 is
            // row 1 of sprite 3 and lands at sheet[1 * 40 + 24 + x].
            for (int i = 0; i < sprites.Length; i++)
            {
                int tile = i % 4 + 1;
                int y = i / 4;
                // '.' becomes colour id 0, which the renderer leaves transparent. Any other
                // character is read as one hex digit, a palette index from 0 to 15.
                for (int x = 0; x < 8; x++)
                    sheet[y * 40 + tile * 8 + x] = sprites[i][x] == '.' ? (byte)0 : System.Convert.ToByte(sprites[i][x].ToString(), 16);
            }
            content.spriteDataObject = ScriptableObject.CreateInstance<SpriteDataObject>();
            // A width of 40 with 8-pixel tiles gives five tiles a row, so sprite ids 0 to 4 map
            // straight to tile columns.
            content.spriteDataObject.spriteData = new SpriteData { tileWidth = 8, tileHeight = 8, width = 40, height = 8, colorIds = sheet };

            var font = new FontData { tileWidth = 4, tileHeight = 6, characters = CHARACTERS, glyphs = new byte[CHARACTERS.Length * 24] };
            // Each 3 by 5 glyph goes into a 24-byte 4 by 6 cell. Pixel p lands at row p / 3,
            // column p % 3 with a row stride of 4, so pixel 7 goes to offset 9. The fourth column
            // and sixth row stay 0 and space the characters apart, and subtracting '0' turns '1'
            // into a lit byte.
            for (int i = 0; i < glyphs.Length; i++)
                for (int pixel = 0; pixel < 15; pixel++)
                    font.glyphs[i * 24 + pixel / 3 * 4 + pixel % 3] = (byte)(glyphs[i][pixel] - '0');
            FontDataObject fontObject = ScriptableObject.CreateInstance<FontDataObject>();
            fontObject.fontData = font;
            content.fonts = new[] { fontObject };

            // Id 0 in each list is the id the example game passes to Sfx and Music.
            content.sfxClips = new[] { new AudioClipID { id = 0, audioClip = new AudioClip { name = "blip" } } };
            content.musicClips = new[] { new AudioClipID { id = 0, audioClip = new AudioClip { name = "theme" } } };
            return content;
        }
    }
}

using System.Text;

namespace Meldator.NeoRetroBox
{
    public static class FontDataUtility
    {
        /// <summary>
        /// Drops the characters the font lacks, keeps line breaks, and cuts the result to
        /// Constants.MAX_TEXT_LENGTH, since its length is serialized in one byte.
        /// </summary>
        public static string RemoveUnsupportedCharacters(FontData fontData, string text)
        {
            var stringBuilder = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (stringBuilder.Length == Constants.MAX_TEXT_LENGTH)
                    break;
                if (c == '\n' || fontData.TryGetGlyphIndex(c, out _))
                    stringBuilder.Append(c);
            }
            return stringBuilder.ToString();
        }
    }
}

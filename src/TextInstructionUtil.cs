/*
 * Measures text for a character grid and stores strings as a length byte followed by one byte per
 * character. Characters above 255 are logged as errors and written as a space (32). Deserialize
 * reads the length, then turns each following byte back into a char.
 */
using UnityEngine;
using System.Text;

namespace Meldator.NeoRetroBox
{
    public static class TextInstructionUtil
    {
        public static void GetCharactersWideAndLineCount(string text, out int maxCharactersWide, out int lineCount)
        {
            maxCharactersWide = 0;
            // An empty string gives width 0 and one line. For "ab", a newline, then "c", it gives
            // width 2 and two lines; a trailing newline adds an empty line.
            lineCount = 1;
            int charactersWide = 0;

            foreach (char c in text)
            {
                if (c.Equals('\n'))
                {
                    charactersWide = 0;
                    ++lineCount;
                }
                else
                {
                    ++charactersWide;
                    if (charactersWide > maxCharactersWide)
                    {
                        maxCharactersWide = charactersWide;
                    }
                }
            }
        }

        public static void Serialize(string text, byte[] bytes, ref int writeIndex)
        {
            // Only the low 8 bits of the length are kept, so the stored count matches the
            // characters written only for texts of up to 255 characters.
            bytes[writeIndex++] = (byte)text.Length;

            foreach(char c in text)
            {
                int charInt = c;
                if (charInt < 0 || charInt > 255)
                {
                    Debug.LogError($"Cannot encode character '{c}' => int={charInt}");
                    bytes[writeIndex++] = 32;
                }
                else
                {
                    bytes[writeIndex++] = (byte)c;
                }
            }
        }

        public static string Deserialize(byte[] bytes, ref int readIndex)
        {
            byte length = bytes[readIndex++];

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                builder.Append((char)bytes[readIndex++]);
            }

            return builder.ToString();
        }
    }
}

/*
 * An exception for an input value that does not fit in a byte, with the value and a
 * caller-supplied explanation in its message.
 */
using System;

namespace Meldator.NeoRetroBox
{
    public sealed class ByteValueOutOfRangeException : Exception
    {
        public ByteValueOutOfRangeException(int value, string explanation) : base($"ByteValueExceedException. Input value='{value}'. {explanation}")
        {
        }
    }
}

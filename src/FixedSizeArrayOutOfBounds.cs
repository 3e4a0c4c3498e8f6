using System;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// An exception raised when adding to a fixed-size array would go past its end. The message
    /// carries the array size.
    /// </summary>
    public sealed class FixedSizeArrayOutOfBounds : Exception
    {
        public FixedSizeArrayOutOfBounds(int length) : base($"FixedSizeArrayOutOfBounds. Attempted to add to an array but new index is out of range. Extend fixed size. Size = {length}")
        {
        }
    }
}

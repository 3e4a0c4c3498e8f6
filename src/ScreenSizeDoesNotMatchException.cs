using System;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// Raised when the actual screen dimensions differ from the expected ones. Both sizes appear in
    /// the message.
    /// </summary>
    public sealed class ScreenSizeDoesNotMatchException : Exception
    {
        public ScreenSizeDoesNotMatchException(int expectedWidth, int expectedHeight, int actualWidth, int actualHeight) : base($"ScreenSizeDoesNotMatchException. Expected=({expectedWidth} x {expectedHeight}), Actual=({actualWidth} x {actualHeight})")
        {
        }
    }
}

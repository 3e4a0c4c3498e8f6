using Xunit;

namespace Meldator.NeoRetroBox.Tests
{
    public class HelperTests
    {
        [Fact]
        public void BitpackKeepsA64BitFieldWhole()
        {
            ulong packed = 0;
            BitpackUtil.Push(3UL, ref packed, 2);
            BitpackUtil.Push(0x8000000000000001UL, ref packed, 64);

            Assert.Equal(0x8000000000000001UL, BitpackUtil.PopUInt64(ref packed, 64));
            Assert.Equal(0UL, packed);
        }
    }
}

/*
 * Unit tests for the packing helpers and the FrameBuffer instruction list. They need no scene and
 * work on a bare FrameBuffer over a 128 by 128 ScreenData.
 */
using System;
using System.Collections.Generic;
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
            // A 64-bit push fills the whole word, so the 3 pushed before it is gone and popping 64
            // bits leaves 0.
            BitpackUtil.Push(0x8000000000000001UL, ref packed, 64);

            Assert.Equal(0x8000000000000001UL, BitpackUtil.PopUInt64(ref packed, 64));
            Assert.Equal(0UL, packed);
        }

        [Fact]
        public void BitpackPopsInReversePushOrderAndBytesRunLeastSignificantFirst()
        {
            ulong packed = 0;
            // Only the low three bits of 0x1F are kept, 0b111.
            BitpackUtil.Push(0x1F, ref packed, 3);
            BitpackUtil.Push(true, ref packed);
            BitpackUtil.Push((ushort)0xBEEF, ref packed);

            // Fields come back in reverse push order: the ushort first, then the bool, then the
            // 3-bit byte.
            Assert.Equal(0xBEEF, BitpackUtil.PopUInt16(ref packed));
            Assert.True(BitpackUtil.PopBool(ref packed));
            Assert.Equal(0b111, BitpackUtil.PopByte(ref packed, 3));

            BitpackUtil.GetBytes(0x1234UL, out byte byte0, out byte byte1);
            // GetBytes gives the least significant byte first, so 0x1234 splits into 0x34 and
            // 0x12.
            Assert.Equal(new byte[] { 0x34, 0x12 }, new[] { byte0, byte1 });
            Assert.Equal(0x1234UL, BitpackUtil.FromBytes(byte0, byte1));
            // The binary string is padded to eight digits, most significant bit first.
            Assert.Equal("00010010", BitpackUtil.ToBinaryString((byte)0x12));
        }

        [Fact]
        public void FrameBufferInstructionListCalls()
        {
            var frameBuffer = new FrameBuffer(new ScreenData(128, 128));
            frameBuffer.Cls(1);
            frameBuffer.FillRect(0, 0, 1, 1, 2);
            frameBuffer.SetPixel(0, 0, 3);
            frameBuffer.PlaySoundEffect(4);

            // Peek and Pop work from the end of the list, where the sound effect was added last.
            Assert.IsType<PlaySoundEffectInstruction>(frameBuffer.PeekInstruction());
            Assert.IsType<PlaySoundEffectInstruction>(frameBuffer.PopInstruction());
            var moved = new List<Instruction>();
            // The two instructions now at the end are moved in their list order, FillRect before
            // SetPixel, and appended to the list.
            frameBuffer.PopInstructions(2, moved);
            Assert.IsType<FillRectInstruction>(moved[0]);
            Assert.IsType<SetPixelInstruction>(moved[1]);
            // Extracting from index 0 takes the Clear, which is appended third, and leaves the
            // buffer empty.
            frameBuffer.ExtractInstructions(0, 1, moved);
            Assert.IsType<ClearInstruction>(moved[2]);
            Assert.Equal(0, frameBuffer.InstructionCount);
            // A negative count throws ArgumentException.
            Assert.Throws<ArgumentException>(() => frameBuffer.PopInstructions(-1, moved));

            frameBuffer.AddInstruction(moved[2]);
            Assert.Equal("[FrameBuffer Instructions[1] = {" + Environment.NewLine + "  [0] = [Clear color=1]" + Environment.NewLine + "}]", frameBuffer.ToString());
            Assert.True(frameBuffer.RemoveInstruction(moved[2]));
        }

        [Fact]
        public void SpriteBatchesOfOneBecomeASpriteAndEmptyOnesAreDropped()
        {
            var frameBuffer = new FrameBuffer(new ScreenData(128, 128));
            // The batch for sprite 2 collects one draw, so it is kept as a plain DrawSprite; the
            // batch for sprite 3 collects none and is dropped.
            frameBuffer.BatchCollectAndExecuteDrawSprite(2, 1, 1, false, false);
            frameBuffer.DrawSprite(2, 5, 5, 1, 1, false, false);
            frameBuffer.BatchCollectAndExecuteDrawSprite(3, 1, 1, false, false);
            frameBuffer.ExecutePendingInstructions();

            var sprite = Assert.IsType<DrawSpriteInstruction>(Assert.Single(frameBuffer.instructions));
            Assert.Equal(frameBuffer.PackX(5), sprite.drawX);

            frameBuffer.BatchCollectSetPixelAllColors();
            // Opening a second all-colours SetPixel batch while one is still collecting throws.
            Assert.Throws<Exception>(() => frameBuffer.BatchCollectSetPixelAllColors());
        }

        [Fact]
        public void InstructionAndSpritePackingRules()
        {
            byte header = InstructionUtil.PackTypeAndCompression(InstructionType.DrawSprite, InstructionCompression.High);
            InstructionUtil.UnpackTypeAndCompression(header, out InstructionType type, out InstructionCompression compression);
            Assert.Equal((InstructionType.DrawSprite, InstructionCompression.High), (type, compression));
            // A compression value past the named levels, such as 4, throws.
            Assert.Throws<ByteValueOutOfRangeException>(() => InstructionUtil.PackTypeAndCompression(InstructionType.Clear, (InstructionCompression)4));
            // PackUShort puts the high byte first, the reverse of BitpackUtil.GetBytes.
            InstructionUtil.PackUShort(0x1234, out byte high, out byte low);
            Assert.Equal((0x12, 0x34), (high, low));
            InstructionUtil.UnpackBools(InstructionUtil.PackBools(false, true), out bool b0, out bool b1);
            Assert.Equal((false, true), (b0, b1));

            Assert.Equal(0b01000110, SpriteInstructionUtil.PackSpriteParametersIntoByte(2, 1, true, false));
            // A width of 8 no longer fits the one-byte form.
            Assert.False(SpriteInstructionUtil.CanPackParametersIntoByte(8, 1));
            // The ushort form takes widths below 128, so 128 throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => SpriteInstructionUtil.PackSpriteParametersIntoUShort(128, 1, false, false));
            SpriteInstructionUtil.UnpackSpriteParametersFromUShort(SpriteInstructionUtil.PackSpriteParametersIntoUShort(100, 3, false, true), out byte width, out byte height, out bool flipX, out bool flipY);
            Assert.Equal((100, 3, false, true), (width, height, flipX, flipY));
            // A sprite id as large as 40000 comes back out of the parameters hash code.
            Assert.Equal(40000, SpriteInstructionUtil.GetSpriteIdFromHashCode(SpriteInstructionUtil.GetSpriteParametersHashCode(40000, 1, 1, false, false)));
        }

        [Fact]
        public void MathUtilRoundsClampsAndPacksSignedBytes()
        {
            // RoundToByte wraps -1 to 255 rather than clamping, and 2.5 rounds to 2.
            Assert.Equal(255, MathUtil.RoundToByte(-1));
            Assert.Equal(2, MathUtil.RoundToByte(2.5f));
            // ClampToByte saturates: -5 becomes 0 and 300 becomes 255.
            Assert.Equal(0, MathUtil.ClampToByte(-5));
            Assert.Equal(255, MathUtil.ClampToByte(300f));
            Assert.Equal(-3, MathUtil.UnpackSignedByte(MathUtil.PackSignedByte(-3)));
        }
    }
}

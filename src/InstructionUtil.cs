/*
 * Builds and reads the compact byte forms used in serialized instructions. A header byte holds the
 * type in its low six bits and the compression level in its top two. A ushort is stored as two
 * bytes with the high byte first, and two bools share a byte in bits 0 and 1. The array helpers
 * read or write at an index they advance, so consecutive calls walk through a buffer.
 */
namespace Meldator.NeoRetroBox
{
    public static class InstructionUtil
    {
        public const int INSTRUCTION_TYPE_BIT_COUNT = 6;

        public static byte PackTypeAndCompression(InstructionType type, InstructionCompression compression)
        {
            // Example: type 5 with compression Medium (2) gives 2 << 6 = 128, which ORed with 5
            // makes 133.
            int compressionOffset = (byte)compression << INSTRUCTION_TYPE_BIT_COUNT;
            int packedValue = compressionOffset | (byte)type;
            // Only a compression value above 3 can reach 256 or more here, since 4 << 6 is 256.
            if(packedValue < 0 || packedValue > 255)
            {
                throw new ByteValueOutOfRangeException(packedValue, $"Instruction.Type={type}, Compression={compression}");
            }

            return (byte)packedValue;
        }

        public static void UnpackTypeAndCompression(byte input, out InstructionType type, out InstructionCompression compression)
        {
            compression = (InstructionCompression)(input >> INSTRUCTION_TYPE_BIT_COUNT);
            type = (InstructionType)(input & 0b00111111);
        }

        public static void PackUShort(ushort value, out byte byte0, out byte byte1)
        {
            byte0 = (byte)((value >> 8) & 0xff);
            byte1 = (byte)((value >> 0) & 0xff);
        }

        public static void PackUShortInArray(ushort value, byte[] bytes, ref int writeIndex)
        {
            PackUShort(value, out byte byte0, out byte byte1);
            bytes[writeIndex++] = byte0;
            bytes[writeIndex++] = byte1;
        }

        public static ushort UnpackUShort(byte byte0, byte byte1)
        {
            return (ushort)((byte0 << 8) | (byte1 << 0));
        }

        public static ushort UnpackUShortFromArray(byte[] bytes, ref int readIndex)
        {
            // Arguments are evaluated left to right, so the first byte read becomes the high byte,
            // matching PackUShortInArray.
            return UnpackUShort(bytes[readIndex++], bytes[readIndex++]);
        }

        public static byte PackBools(bool b0, bool b1)
        {
            return (byte)(((b1 ? 1 : 0) << 1) | (b0 ? 1 : 0));
        }

        public static void UnpackBools(byte value, out bool b0, out bool b1)
        {
            b1 = ((value >> 1) & 1) == 1;
            b0 = ((value >> 0) & 1) == 1;
        }
    }
}

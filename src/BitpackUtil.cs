/*
 * Packs several small fields into one ulong and takes them back out, splits a ulong into bytes and
 * builds one from bytes, and prints values as zero-padded binary for debugging. Push shifts the
 * packed value left by the field width and puts the new field in the low bits. The Pop methods
 * read the low bits and shift right, so fields come back in the reverse order of pushing and must
 * be popped with the same widths. In GetBytes and FromBytes byte0 is always the least significant
 * byte, so for arguments that fit in a byte each undoes the other.
 */
using System;

namespace Meldator.NeoRetroBox
{
    public static class BitpackUtil
    {
        /// <summary>
        /// The value is masked to its lowest bits before it goes in, so any wider part is dropped
        /// without error, and bits of packed pushed past bit 63 are lost the same way. Example:
        /// packed 0b101 with Push(6, bits 2) masks 6 to 0b10 and gives 0b10110. A width of 0 gives
        /// mask 0 and leaves packed unchanged.
        /// </summary>
        public static void Push(ulong value, ref ulong packed, byte bits)
        {
            // C# takes a shift by 64 as a shift by 0, so a 64-bit field is taken whole.
            var mask = bits >= 64 ? ulong.MaxValue : ((ulong)1 << bits) - 1;
            var masked = value & mask;
            // For a full-width field the old contents are dropped and the value stands alone.
            packed = bits >= 64 ? masked : (packed << bits) | masked;
        }

        /// <summary>
        /// true is stored as 1 and false as 0. A width above 1 pads with zero bits, and a width of
        /// 0 stores nothing.
        /// </summary>
        public static void Push(bool value, ref ulong packed, byte bits = 1)
        {
            Push(value ? 1UL : 0UL, ref packed, bits);
        }

        /// <summary>
        /// The default width is the whole type, 8 bits here. A smaller width keeps only that many
        /// low bits of the value.
        /// </summary>
        public static void Push(byte value, ref ulong packed, byte bits = sizeof(byte) * 8)
            => Push((ulong)value, ref packed, bits);

        public static void Push(ushort value, ref ulong packed, byte bits = sizeof(ushort) * 8)
            => Push((ulong)value, ref packed, bits);

        public static void Push(uint value, ref ulong packed, byte bits = sizeof(uint) * 8)
            => Push((ulong)value, ref packed, bits);

        /// <summary>
        /// Returns the most recently pushed field. Example: packed 0b10110 with PopUInt64(bits 2)
        /// returns 0b10 and leaves 0b101.
        /// </summary>
        public static ulong PopUInt64(ref ulong packed, byte bits)
        {
            var mask = bits >= 64 ? ulong.MaxValue : ((ulong)1 << bits) - 1;
            var masked = packed & mask;
            // Once a full 64 bits are read nothing is left, so packed is set to 0 directly rather
            // than through a shift.
            packed = bits >= 64 ? 0 : packed >> bits;
            return masked;
        }

        /// <summary>
        /// If bits is above 8, the cast keeps only the low 8 bits of what was read, though all of
        /// those bits are still removed from packed.
        /// </summary>
        public static byte PopByte(ref ulong packed, byte bits = sizeof(byte) * 8)
            => (byte)PopUInt64(ref packed, bits);

        public static ushort PopUInt16(ref ulong packed, byte bits = sizeof(ushort) * 8)
            => (ushort)PopUInt64(ref packed, bits);

        public static uint PopUInt32(ref ulong packed, byte bits = sizeof(uint) * 8)
            => (uint)PopUInt64(ref packed, bits);

        /// <summary>
        /// The read value is cast to byte before the test, so only its low 8 bits decide the
        /// result.
        /// </summary>
        public static bool PopBool(ref ulong packed, byte bits = 1)
            => (byte)PopUInt64(ref packed, bits) != 0;

        /// <summary>
        /// byte0 is bits 0 to 7 of the value; the other bits are ignored.
        /// </summary>
        public static void GetBytes(ulong packedData, out byte byte0)
        {
            byte0 = (byte)(packedData & 0xff);
        }

        /// <summary>
        /// Each byteN is bits 8N to 8N+7, least significant first. This is the reverse of
        /// InstructionUtil.PackUShort, which puts the high byte first.
        /// </summary>
        public static void GetBytes(ulong packedData, out byte byte0, out byte byte1)
        {
            byte0 = (byte)((packedData >> (8 * 0)) & 0xff);
            byte1 = (byte)((packedData >> (8 * 1)) & 0xff);
        }

        public static void GetBytes(ulong packedData, out byte byte0, out byte byte1, out byte byte2)
        {
            byte0 = (byte)((packedData >> (8 * 0)) & 0xff);
            byte1 = (byte)((packedData >> (8 * 1)) & 0xff);
            byte2 = (byte)((packedData >> (8 * 2)) & 0xff);
        }

        public static void GetBytes(ulong packedData, out byte byte0, out byte byte1, out byte byte2, out byte byte3)
        {
            byte0 = (byte)((packedData >> (8 * 0)) & 0xff);
            byte1 = (byte)((packedData >> (8 * 1)) & 0xff);
            byte2 = (byte)((packedData >> (8 * 2)) & 0xff);
            byte3 = (byte)((packedData >> (8 * 3)) & 0xff);
        }

        public static void GetBytes(ulong packedData, out byte byte0, out byte byte1, out byte byte2, out byte byte3, out byte byte4)
        {
            byte0 = (byte)((packedData >> (8 * 0)) & 0xff);
            byte1 = (byte)((packedData >> (8 * 1)) & 0xff);
            byte2 = (byte)((packedData >> (8 * 2)) & 0xff);
            byte3 = (byte)((packedData >> (8 * 3)) & 0xff);
            byte4 = (byte)((packedData >> (8 * 4)) & 0xff);
        }

        public static void GetBytes(ulong packedData, out byte byte0, out byte byte1, out byte byte2, out byte byte3, out byte byte4, out byte byte5)
        {
            byte0 = (byte)((packedData >> (8 * 0)) & 0xff);
            byte1 = (byte)((packedData >> (8 * 1)) & 0xff);
            byte2 = (byte)((packedData >> (8 * 2)) & 0xff);
            byte3 = (byte)((packedData >> (8 * 3)) & 0xff);
            byte4 = (byte)((packedData >> (8 * 4)) & 0xff);
            byte5 = (byte)((packedData >> (8 * 5)) & 0xff);
        }

        public static void GetBytes(ulong packedData, out byte byte0, out byte byte1, out byte byte2, out byte byte3, out byte byte4, out byte byte5, out byte byte6)
        {
            byte0 = (byte)((packedData >> (8 * 0)) & 0xff);
            byte1 = (byte)((packedData >> (8 * 1)) & 0xff);
            byte2 = (byte)((packedData >> (8 * 2)) & 0xff);
            byte3 = (byte)((packedData >> (8 * 3)) & 0xff);
            byte4 = (byte)((packedData >> (8 * 4)) & 0xff);
            byte5 = (byte)((packedData >> (8 * 5)) & 0xff);
            byte6 = (byte)((packedData >> (8 * 6)) & 0xff);
        }

        public static void GetBytes(ulong packedData, out byte byte0, out byte byte1, out byte byte2, out byte byte3, out byte byte4, out byte byte5, out byte byte6, out byte byte7)
        {
            byte0 = (byte)((packedData >> (8 * 0)) & 0xff);
            byte1 = (byte)((packedData >> (8 * 1)) & 0xff);
            byte2 = (byte)((packedData >> (8 * 2)) & 0xff);
            byte3 = (byte)((packedData >> (8 * 3)) & 0xff);
            byte4 = (byte)((packedData >> (8 * 4)) & 0xff);
            byte5 = (byte)((packedData >> (8 * 5)) & 0xff);
            byte6 = (byte)((packedData >> (8 * 6)) & 0xff);
            byte7 = (byte)((packedData >> (8 * 7)) & 0xff);
        }

        /// <summary>
        /// Arguments are ulongs ORed in without masking, so an argument above 255 overlaps the bits
        /// of the next byte.
        /// </summary>
        public static ulong FromBytes(ulong byte0)
        {
            ulong packedData = 0;
            
            packedData |= byte0;

            return packedData;
        }

        public static ulong FromBytes(ulong byte0, ulong byte1)
        {
            ulong packedData = 0;
            
            packedData |= byte0;
            // Multiplication binds tighter than shift, so this is byte1 << 8. Example:
            // FromBytes(0x34, 0x12) gives 0x1234.
            packedData |= byte1 << 8 * 1;

            return packedData;
        }

        public static ulong FromBytes(ulong byte0, ulong byte1, ulong byte2)
        {
            ulong packedData = 0;
            
            packedData |= byte0;
            packedData |= byte1 << 8 * 1;
            packedData |= byte2 << 8 * 2;

            return packedData;
        }

        public static ulong FromBytes(ulong byte0, ulong byte1, ulong byte2, ulong byte3)
        {
            ulong packedData = 0;
            
            packedData |= byte0;
            packedData |= byte1 << 8 * 1;
            packedData |= byte2 << 8 * 2;
            packedData |= byte3 << 8 * 3;

            return packedData;
        }

        public static ulong FromBytes(ulong byte0, ulong byte1, ulong byte2, ulong byte3, ulong byte4)
        {
            ulong packedData = 0;
            
            packedData |= byte0;
            packedData |= byte1 << 8 * 1;
            packedData |= byte2 << 8 * 2;
            packedData |= byte3 << 8 * 3;
            packedData |= byte4 << 8 * 4;

            return packedData;
        }

        public static ulong FromBytes(ulong byte0, ulong byte1, ulong byte2, ulong byte3, ulong byte4, ulong byte5)
        {
            ulong packedData = 0;
            
            packedData |= byte0;
            packedData |= byte1 << 8 * 1;
            packedData |= byte2 << 8 * 2;
            packedData |= byte3 << 8 * 3;
            packedData |= byte4 << 8 * 4;
            packedData |= byte5 << 8 * 5;
            
            return packedData;
        }

        public static ulong FromBytes(ulong byte0, ulong byte1, ulong byte2, ulong byte3, ulong byte4, ulong byte5, ulong byte6)
        {
            ulong packedData = 0;
            
            packedData |= byte0;
            packedData |= byte1 << 8 * 1;
            packedData |= byte2 << 8 * 2;
            packedData |= byte3 << 8 * 3;
            packedData |= byte4 << 8 * 4;
            packedData |= byte5 << 8 * 5;
            packedData |= byte6 << 8 * 6;

            return packedData;
        }

        public static ulong FromBytes(ulong byte0, ulong byte1, ulong byte2, ulong byte3, ulong byte4, ulong byte5, ulong byte6, ulong byte7)
        {
            ulong packedData = 0;
            
            packedData |= byte0;
            packedData |= byte1 << 8 * 1;
            packedData |= byte2 << 8 * 2;
            packedData |= byte3 << 8 * 3;
            packedData |= byte4 << 8 * 4;
            packedData |= byte5 << 8 * 5;
            packedData |= byte6 << 8 * 6;
            // byte7 fills bits 56 to 63, and any of its bits above 0xff are shifted out of the
            // result.
            packedData |= byte7 << 8 * 7;

            return packedData;
        }

        // Debugging

        public static string ToBinaryString(byte value)
        {
            // Convert.ToString prints no leading zeros, so the result is padded to the full 8
            // digits.
            return Convert.ToString((int)value, 2).PadLeft(8, '0');
        }

        public static string ToBinaryString(ushort value)
        {
            return Convert.ToString((int)value, 2).PadLeft(16, '0');
        }

        public static string ToBinaryString(uint value)
        {
            // The value is widened to long so that one with the top bit set stays non-negative
            // before it is padded to 32 digits.
            return Convert.ToString((long)value, 2).PadLeft(32, '0');
        }

        public static string ToBinaryString(ulong value)
        {
            var top32 = (uint)(value >> 32);
            var bottom32 = (uint)value;
            // The high 32 bits come first, giving 64 digits with the most significant digit first.
            return ToBinaryString(top32).PadLeft(32, '0') + ToBinaryString(bottom32);
        }
    }
}

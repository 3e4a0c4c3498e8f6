/*
 * Packs a sprite's tile width, tile height and two flip flags into a byte or a ushort, and builds
 * an int key from a sprite id plus those parameters. The byte form holds width in bits 7-5, height
 * in bits 4-2, flipX in bit 1 and flipY in bit 0, so both sizes must be at most 7, which
 * CanPackParametersIntoByte checks. The ushort form holds a 7-bit width in bits 15-9 and a 7-bit
 * height in bits 8-2, with the same flag bits. Each Pack method throws on sizes too large for its
 * form, and each Unpack method reverses its Pack.
 */
using UnityEngine;
using System;

namespace Meldator.NeoRetroBox
{
    public static class SpriteInstructionUtil
    {

        public static int GetSpriteParametersHashCode (ushort spriteId, byte tileWidth, byte tileHeight, bool flipX, bool flipY)
        {
            // Example: id 3, width 2, height 1 and no flips give 2 << 9 | 1 << 2 = 1028, and a key
            // of 196608 + 1028 = 197636.
            return spriteId << 16 | PackSpriteParametersIntoUShort(tileWidth, tileHeight, flipX, flipY);
        }

        public static ushort GetSpriteIdFromHashCode(int hashCode)
        {
            return (ushort)(hashCode >> 16);
        }

        public static bool CanPackParametersIntoByte(byte tileWidth, byte tileHeight)
        {
            return tileWidth <= 0b111 && tileHeight <= 0b111;
        }

        public static byte PackSpriteParametersIntoByte(byte tileWidth, byte tileHeight, bool flipX, bool flipY)
        {
            if (tileWidth > 0b111)
            {
                throw new ArgumentOutOfRangeException($"TileWidth out of range for single byte compression. Width={tileWidth}");
            }

            if (tileHeight > 0b111)
            {
                throw new ArgumentOutOfRangeException($"TileHeight out of range for single byte compression. Height={tileHeight}");
            }

            return (byte)(((0b111 & tileWidth) << 5) |
                          ((0b111 & tileHeight) << 2) |
                          (flipX ? (1 << 1) : 0) |
                          (flipY ? (1 << 0) : 0));
        }

        public static ushort PackSpriteParametersIntoUShort(byte tileWidth, byte tileHeight, bool flipX, bool flipY)
        {
            if (tileWidth > 0b1111111)
            {
                throw new ArgumentOutOfRangeException($"TileWidth out of range for ushort compression. Width={tileWidth}");
            }

            if (tileHeight > 0b1111111)
            {
                throw new ArgumentOutOfRangeException($"TileHeight out of range for ushort compression. Height={tileHeight}");
            }

            return (ushort)(((0b1111111 & tileWidth) << 9) |
                            ((0b1111111 & tileHeight) << 2) |
                            (flipX ? (1 << 1) : 0) |
                            (flipY ? (1 << 0) : 0));
        }

        public static void UnpackSpriteParametersFromByte(byte value, out byte tileWidth, out byte tileHeight, out bool flipX, out bool flipY)
        {
            tileWidth  = (byte)((value & 0b11100000) >> 5);
            tileHeight = (byte)((value & 0b00011100) >> 2);
            flipX      = ((value & 0b00000010) >> 1) == 1;
            flipY      = ((value & 0b00000001) >> 0) == 1;
        }

        public static void UnpackSpriteParametersFromUShort(ushort value, out byte tileWidth, out byte tileHeight, out bool flipX, out bool flipY)
        {
            tileWidth  = (byte)((value & 0b1111111000000000) >> 9);
            tileHeight = (byte)((value & 0b0000000111111100) >> 2);
            flipX      = ((value & 0b00000010) >> 1) == 1;
            flipY      = ((value & 0b00000001) >> 0) == 1;
        }
    }
}

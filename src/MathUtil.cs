/*
 * Converts numbers to bytes by rounding, clamping or offsetting. Signed values are stored shifted
 * by 127: PackSignedByte(-3) gives 124 and UnpackSignedByte(124) gives -3. Inputs from -127 to 128
 * round-trip, and others wrap in the byte cast.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public static class MathUtil
    {
        public const float ByteToFloat = 1.0f / 255.0f;
        public const byte HALF_BYTE = 127; // Not 128 == let's put a 0 in the middle

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte RoundToByte(float v)
        {
            return (byte)Mathf.RoundToInt(v);
        }

        public static byte ClampToByte(int v)
        {
            return (byte)Mathf.Clamp(v, 0, 255);
        }

        public static byte ClampToByte(float v)
        {
            return (byte)Mathf.Clamp(Mathf.RoundToInt(v), 0, 255);
        }

        public static byte PackSignedByte(int b)
        {
            return (byte)(b + HALF_BYTE);
        }

        public static int UnpackSignedByte(byte b)
        {
            return b - HALF_BYTE;
        }
    }
}

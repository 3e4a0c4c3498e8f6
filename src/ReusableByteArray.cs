/*
 * A fixed-capacity byte array paired with a count of valid bytes, reused without reallocating.
 * Reset sets length to 0 but leaves the bytes in place. CloneArray overwrites from the start and
 * sets length, while Add and AddFromArray grow it; AddFromArray grows it by the copied count
 * whatever destinationIndex is. Writes past capacity throw from the array itself, and ToArray
 * returns a new array of exactly length bytes.
 */
using System;
using System.Runtime.CompilerServices;

namespace Meldator.NeoRetroBox
{
    public class ReusableByteArray
    {
        public byte[] bytes;
        public int length = 0;

        public ReusableByteArray(int capacity)
        {
            bytes = new byte[capacity];
        }

        public void Reset()
        {
            length = 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(byte val)
        {
            bytes[length++] = val;
        }

        public void CopyIntoArray(byte[] destinationArray, int destinationIndex = 0)
        {
            Array.Copy(bytes, 0, destinationArray, destinationIndex, length);
        }

        public void CloneArray(byte[] sourceArray, int length)
        {
            Array.Copy(sourceArray, bytes, length);
            this.length = length;
        }

        public void AddFromArray(byte[] sourceArray, int sourceIndex, int destinationIndex, int length)
        {
            Array.Copy(sourceArray, sourceIndex, bytes, destinationIndex, length);
            this.length += length;
        }

        public byte[] ToArray()
        {
            var array = new byte[length];
            CopyIntoArray(array, 0);
            return array;
        }
    }
}

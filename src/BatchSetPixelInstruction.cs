/*
 * Carries a batch of pixels that all share one colour. It is written as a type byte, the colour, a
 * pixel count, and then one X,Y byte pair per pixel. SetValues keeps a reference to the caller's
 * coordinate buffer, while Deserialize allocates an array of its own.
 */
using System;
using System.Linq;

namespace Meldator.NeoRetroBox
{
  public class BatchSetPixelInstruction : Instruction
  {
    public override InstructionType Type => InstructionType.BatchSetPixel;

    public byte color;

    public byte pixelCount;

    public byte[] drawCoordPairs;

    public void SetValues(byte color, ReusableByteArray drawCoordPairs)
    {
      this.color = color;
      // Half the used length, rounded down; a length of 511 gives 255 pixels, the most a byte can
      // hold.
      pixelCount = (byte)(drawCoordPairs.length / 2);
      // A reference, not a copy. The buffer may be longer than the pixelCount * 2 bytes that are
      // used.
      this.drawCoordPairs = drawCoordPairs.bytes;
    }

    public override string ToString()
    {
      return $"[BatchSetPixel color={color}, pixelCount={pixelCount}]";
    }

    public override int Serialize(byte[] bytes, ref int writeIndex)
    {
      bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.BatchSetPixel, InstructionCompression.None);

      bytes[writeIndex++] = this.color;
      bytes[writeIndex++] = this.pixelCount;

      // Write coordinates
      int coordinatesSize = this.pixelCount * 2;
      Array.Copy(drawCoordPairs, 0, bytes, writeIndex, coordinatesSize);
      writeIndex += coordinatesSize;

      // The 3 covers the type, colour and count bytes, so 10 pixels cost 23 bytes.
      return coordinatesSize + 3;
    }

    /// <summary>
    /// Only one layout exists, so compression is not read. readIndex must already be past the type
    /// byte.
    /// </summary>
    public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
    {
      this.color = bytes[readIndex++];
      this.pixelCount = bytes[readIndex++];

      int coordinatesSize = this.pixelCount * 2;
      this.drawCoordPairs = new byte[coordinatesSize];
      Array.Copy(bytes, readIndex, drawCoordPairs, 0, coordinatesSize);
      readIndex += coordinatesSize;
    }

    public override bool Matches<TInstruction>(TInstruction instruction)
    {
      if (instruction.Type != this.Type)
      {
        return false;
      }

      var typedInstruction = instruction as BatchSetPixelInstruction;
      // Only the used coordinate bytes are compared, since a buffer set through SetValues can be
      // longer.
      return pixelCount == typedInstruction.pixelCount
        && color == typedInstruction.color
        && drawCoordPairs.Take(pixelCount * 2).SequenceEqual(typedInstruction.drawCoordPairs.Take(pixelCount * 2));
    }
  }
}

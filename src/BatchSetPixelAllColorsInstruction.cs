/*
 * Carries a batch of pixels, each with its own colour, as X,Y,Color byte triples. It is written
 * with no compression as a type byte, a two-byte pixel count, and then 3 bytes per pixel.
 * Deserialize reads that layout back into a new array.
 */
using System;
using System.Linq;

namespace Meldator.NeoRetroBox
{
  public class BatchSetPixelAllColorsInstruction : Instruction
  {
    public override InstructionType Type => InstructionType.BatchSetPixelAllColors;

    /// <summary>
    /// Copies the first count * 3 bytes into a fresh array, so the caller may reuse its buffer
    /// afterwards. pixels must hold at least that many bytes; for example, a count of 4 needs 12.
    /// </summary>
    public void SetValues(byte[] pixels, ushort count)
    {
      this.drawCoordAndColorSets = new byte[count * 3];
      this.numberOfPixels = count;
      Array.Copy(pixels, this.drawCoordAndColorSets, count * 3);
    }
    /// <summary>
    /// X,Y,Color tuples
    /// </summary>
    public byte[] drawCoordAndColorSets;
    /// <summary>
    /// Count of set pixels
    /// </summary>
    public ushort numberOfPixels;

    public override string ToString()
    {
      return $"[BatchSetPixelAllColorsInstruction count={numberOfPixels}]";
    }

    public override int Serialize(byte[] bytes, ref int writeIndex)
    {
      bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.BatchSetPixelAllColors, InstructionCompression.None);
      InstructionUtil.PackUShortInArray(numberOfPixels, bytes, ref writeIndex);

      Array.Copy(this.drawCoordAndColorSets, 0, bytes, writeIndex, numberOfPixels * 3);
      writeIndex += numberOfPixels * 3;

      // The 3 covers the type byte and the two count bytes, so 4 pixels cost 15 bytes.
      return (numberOfPixels * 3) + 3;
    }

    /// <summary>
    /// The compression argument is ignored because only one layout exists. readIndex must already
    /// point past the type byte.
    /// </summary>
    public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
    {
      this.numberOfPixels = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);

      this.drawCoordAndColorSets = new byte[numberOfPixels * 3];
      Array.Copy(bytes, readIndex, this.drawCoordAndColorSets, 0, numberOfPixels * 3);
      readIndex += (numberOfPixels * 3);

    }

    public override bool Matches<TInstruction>(TInstruction instruction)
    {
      if (instruction.Type != this.Type)
      {
        return false;
      }

      var typedInstruction = instruction as BatchSetPixelAllColorsInstruction;
      // Compares the whole arrays, not just the first numberOfPixels * 3 bytes.
      return numberOfPixels == typedInstruction.numberOfPixels
        && drawCoordAndColorSets.SequenceEqual(typedInstruction.drawCoordAndColorSets);
    }
  }
}

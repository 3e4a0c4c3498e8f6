using System;

namespace Meldator.NeoRetroBox
{
  /// <summary>
  /// Line between two screen points in one colour. It always takes 6 bytes, with no compression.
  /// </summary>
  public class DrawLineInstruction : Instruction
  {
    public override InstructionType Type => InstructionType.DrawLine;

    /// <summary>
    /// X-position on screen for line to start drawing from
    /// </summary>
    public byte startX;
    /// <summary>
    /// Y-position on screen for line to start drawing from
    /// </summary>
    public byte startY;
    /// <summary>
    /// X-position on screen for line to stop drawing from
    /// </summary>
    public byte endX;
    /// <summary>
    /// Y-position on screen for line to stop drawing from
    /// </summary>
    public byte endY;

    /// <summary>
    /// ID of color to use within the palette of active sprites
    /// </summary>
    public byte color;

    public void SetValues(byte startX, byte startY, byte endX, byte endY, byte color)
    {
      this.startX = startX;
      this.startY = startY;
      this.endX = endX;
      this.endY = endY;
      this.color = color;
    }

    public override string ToString()
    {
      // The colour is left out of the debug text, although Matches compares it.
      return $"[DrawLine start=({startX},y={startY}) end=({endX}, {endY})]";
    }

    public override int Serialize(byte[] bytes, ref int writeIndex)
    {
      bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.DrawLine, InstructionCompression.None);

      bytes[writeIndex++] = this.startX;
      bytes[writeIndex++] = this.startY;
      bytes[writeIndex++] = this.endX;
      bytes[writeIndex++] = this.endY;
      bytes[writeIndex++] = this.color;

      return 6;
    }

    public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
    {
      this.startX = bytes[readIndex++];
      this.startY = bytes[readIndex++];
      this.endX = bytes[readIndex++];
      this.endY = bytes[readIndex++];
      this.color = bytes[readIndex++];
    }

    public override bool Matches<TInstruction>(TInstruction instruction)
    {
      if (instruction.Type != this.Type)
      {
        return false;
      }

      var typedInstruction = instruction as DrawLineInstruction;

      return startX == typedInstruction.startX
        && startY == typedInstruction.startY
        && endX == typedInstruction.endX
        && endY == typedInstruction.endY
        && color == typedInstruction.color;
    }
  }
}

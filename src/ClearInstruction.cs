/*
 * Clears the screen to one palette colour, encoded as a type byte followed by the colour byte.
 */
using System;

namespace Meldator.NeoRetroBox
{
  public class ClearInstruction : Instruction
  {
    public override InstructionType Type => InstructionType.Clear;

    public byte colorId;

    public void SetValues(byte colorId)
    {
      this.colorId = colorId;
    }

    public override string ToString()
    {
      return $"[Clear color={colorId}]";
    }

    public override int Serialize(byte[] bytes, ref int writeIndex)
    {
      bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.Clear, InstructionCompression.None);

      bytes[writeIndex++] = colorId;

      // The size is fixed: one type byte and one colour byte.
      return 2;
    }

    public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
    {
      // readIndex must already point past the type byte. The compression argument is not used.
      this.colorId = bytes[readIndex++];
    }

    public override bool Matches<TInstruction>(TInstruction instruction)
    {
      if (instruction.Type != this.Type)
      {
        return false;
      }

      var typedInstruction = instruction as ClearInstruction;

      return colorId == typedInstruction.colorId
        ;
    }
  }
}

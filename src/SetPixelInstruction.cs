/*
 * Describes setting one pixel at a byte position to a color, encoded as a fixed 4-byte record of
 * header, x, y and color.
 */
namespace Meldator.NeoRetroBox
{
    public class SetPixelInstruction : Instruction
    {
        public byte drawX;
        public byte drawY;
        public byte color;

        public override InstructionType Type
        {
            get { return InstructionType.SetPixel; }
        }

        public void SetValues(byte drawX, byte drawY, byte color)
        {
            this.drawX = drawX;
            this.drawY = drawY;
            this.color = color;
        }

        public override string ToString()
        {
            return string.Format("[SetPixelInstruction x={0},y={1} color={2}]", drawX, drawY, color);
        }

        /// <summary>
        /// Returns 4 and advances writeIndex by 4, so the array needs that much room from
        /// writeIndex.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = drawX;
            bytes[writeIndex++] = drawY;
            bytes[writeIndex++] = color;

            return 1 + 1 + 1 + 1;
        }

        /// <summary>
        /// Reads x, y and color in Serialize's order after the header has been consumed;
        /// compression is ignored because only None is written.
        /// </summary>
        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            drawX = bytes[readIndex++];
            drawY = bytes[readIndex++];
            color = bytes[readIndex++];
        }

        /// <summary>
        /// Requires a matching Type and all three values to be equal; the cast throws
        /// InvalidCastException if another class reports SetPixel.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (SetPixelInstruction)(object)instruction;

            return (drawX == otherInstruction.drawX)
                   && (drawY == otherInstruction.drawY)
                   && (color == otherInstruction.color);
        }
    }
}

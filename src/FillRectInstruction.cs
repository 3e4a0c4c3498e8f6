/*
 * Describes filling a rectangle, given by a byte position and size, with one color, encoded as a
 * fixed 6-byte record of header, x, y, width, height and color.
 */
namespace Meldator.NeoRetroBox
{
    public class FillRectInstruction : Instruction
    {
        public byte drawX;
        public byte drawY;
        public byte width;
        public byte height;
        public byte color;

        public override InstructionType Type
        {
            get { return InstructionType.FillRect; }
        }

        public void SetValues(byte drawX, byte drawY, byte width, byte height, byte color)
        {
            this.drawX = drawX;
            this.drawY = drawY;
            this.width = width;
            this.height = height;
            this.color = color;
        }

        public override string ToString()
        {
            return string.Format("[FillRect x={0},y={1} width={2}, height={3}]", drawX, drawY, width, height);
        }

        /// <summary>
        /// Always uses None because every field is already one byte. It returns 6 and advances
        /// writeIndex by 6, so that much room must remain in the array.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = drawX;
            bytes[writeIndex++] = drawY;
            bytes[writeIndex++] = width;
            bytes[writeIndex++] = height;
            bytes[writeIndex++] = color;

            return 1 + 1 + 1 + 1 + 1 + 1;
        }

        /// <summary>
        /// Reads the five payload bytes in Serialize's order after the header has been consumed;
        /// the compression argument plays no part in this layout.
        /// </summary>
        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            drawX = bytes[readIndex++];
            drawY = bytes[readIndex++];
            width = bytes[readIndex++];
            height = bytes[readIndex++];
            color = bytes[readIndex++];
        }

        /// <summary>
        /// Returns true only for another FillRect with all five values equal, including color.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (FillRectInstruction)(object)instruction;

            return (drawX == otherInstruction.drawX)
                   && (drawY == otherInstruction.drawY)
                   && (width == otherInstruction.width)
                   && (height == otherInstruction.height)
                   && (color == otherInstruction.color);
        }
    }
}

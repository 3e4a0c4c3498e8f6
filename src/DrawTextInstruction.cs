/*
 * Describes drawing a string at a byte position with a color and a font id, and converts it to and
 * from a single uncompressed layout. Serialize writes the header, x, y, color and font id, then
 * hands the string to TextInstructionUtil. Deserialize reads the same fields in the same order
 * after the header and ignores the compression argument.
 */
namespace Meldator.NeoRetroBox
{
    public class DrawTextInstruction : Instruction
    {
        public string text;
        public byte drawX;
        public byte drawY;
        public byte color;
        public byte fontId;

        public override InstructionType Type
        {
            get { return InstructionType.DrawText; }
        }

        public void SetValues(string text, byte drawX, byte drawY, byte color, byte fontId)
        {
            this.text = text;
            this.drawX = drawX;
            this.drawY = drawY;
            this.color = color;
            this.fontId = fontId;
        }

        public override string ToString()
        {
            return string.Format("[DrawTextInstruction x={0},y={1} color={2} font={3}, text='{4}']", drawX, drawY, color, fontId, text);
        }

        /// <summary>
        /// Always uses None, since there are no alternative layouts; text must be non-null because
        /// its Length is read for the return value.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = drawX;
            bytes[writeIndex++] = drawY;
            bytes[writeIndex++] = color;
            bytes[writeIndex++] = fontId;
            TextInstructionUtil.Serialize(text, bytes, ref writeIndex);
            return 1 + 1 + 1 + 1 + 1 + 1 + text.Length;
        }

        /// <summary>
        /// Only the payload is read here, so the caller must already have consumed the header byte.
        /// </summary>
        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            drawX = bytes[readIndex++];
            drawY = bytes[readIndex++];
            color = bytes[readIndex++];
            fontId = bytes[readIndex++];
            text = TextInstructionUtil.Deserialize(bytes, ref readIndex);
        }

        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (DrawTextInstruction)(object)instruction;

            // string.Equals is an ordinal, case-sensitive comparison; a null text on the other
            // instruction gives false, while a null text on this one throws.
            return (drawX == otherInstruction.drawX)
                   && (drawY == otherInstruction.drawY)
                   && (color == otherInstruction.color)
                   && (fontId == otherInstruction.fontId)
                   && text.Equals(otherInstruction.text);
        }
    }
}

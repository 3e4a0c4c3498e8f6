/*
 * Describes drawing a string with a shadow color and a shadow x and y value, and converts it to
 * and from a single uncompressed layout. Serialize writes the header, x, y, color, font id, shadow
 * color, shadowX and shadowY, then the text via TextInstructionUtil. Deserialize reads those
 * fields in the same order after the header. Matches requires every field and the text to be
 * equal.
 */
namespace Meldator.NeoRetroBox
{
    public class DrawTextWithShadowInstruction : Instruction
    {
        public const int MAX_LENGTH = 250;

        public string text;
        public byte drawX;
        public byte drawY;
        public byte color;
        public byte shadowColor;
        /// <summary>
        /// shadowX and shadowY are unsigned bytes, so they hold 0 to 255 and can't be negative.
        /// </summary>
        public byte shadowX;
        public byte shadowY;
        public byte fontId;

        public override InstructionType Type
        {
            get { return InstructionType.DrawTextWithShadow; }
        }

        public void SetValues(string text, byte drawX, byte drawY, byte color, byte shadowColor, byte shadowX, byte shadowY, byte fontId)
        {
            this.text = text;
            this.drawX = drawX;
            this.drawY = drawY;
            this.color = color;
            this.shadowColor = shadowColor;
            this.shadowX = shadowX;
            this.shadowY = shadowY;
            this.fontId = fontId;
        }

        public override string ToString()
        {
            return string.Format("[DrawTextWithShadowInstruction x={0},y={1} color={2} font={3}, shadowColor={4} shadowX,Y={5},{6} text='{7}']", drawX, drawY, color, fontId, shadowColor, shadowX, shadowY, text);
        }

        /// <summary>
        /// Eight fixed bytes precede the text, and any reordering here needs the same change in
        /// Deserialize.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = drawX;
            bytes[writeIndex++] = drawY;
            bytes[writeIndex++] = color;
            bytes[writeIndex++] = fontId;
            bytes[writeIndex++] = shadowColor;
            bytes[writeIndex++] = shadowX;
            bytes[writeIndex++] = shadowY;
            TextInstructionUtil.Serialize(text, bytes, ref writeIndex);
            return 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + text.Length;
        }

        /// <summary>
        /// Compression is not consulted because only None is ever written for this type.
        /// </summary>
        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            drawX = bytes[readIndex++];
            drawY = bytes[readIndex++];
            color = bytes[readIndex++];
            fontId = bytes[readIndex++];
            shadowColor = bytes[readIndex++];
            shadowX = bytes[readIndex++];
            shadowY = bytes[readIndex++];
            text = TextInstructionUtil.Deserialize(bytes, ref readIndex);
        }

        /// <summary>
        /// The cast relies on DrawTextWithShadow being reported only by this class; text comparison
        /// is ordinal and case-sensitive.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (DrawTextWithShadowInstruction)(object)instruction;

            return (drawX == otherInstruction.drawX)
                   && (drawY == otherInstruction.drawY)
                   && (color == otherInstruction.color)
                   && (fontId == otherInstruction.fontId)
                   && (shadowColor == otherInstruction.shadowColor)
                   && (shadowX == otherInstruction.shadowX)
                   && (shadowY == otherInstruction.shadowY)
                   && text.Equals(otherInstruction.text);
        }
    }
}

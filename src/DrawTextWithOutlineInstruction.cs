/*
 * Describes drawing a string with an outline color, and converts it to and from one fixed layout:
 * header, x, y, color, font id, outline color, then the text written by TextInstructionUtil.
 * Deserialize ignores the compression value and reads the fields in that same order, starting
 * after the header.
 */
namespace Meldator.NeoRetroBox
{
    public class DrawTextWithOutlineInstruction : Instruction
    {
        public const int MAX_LENGTH = 250;

        public string text;
        public byte drawX;
        public byte drawY;
        public byte color;
        public byte outlineColor;
        public byte fontId;

        public override InstructionType Type
        {
            get { return InstructionType.DrawTextWithOutline; }
        }

        public void SetValues(string text, byte drawX, byte drawY, byte color, byte outlineColor, byte fontId)
        {
            this.text = text;
            this.drawX = drawX;
            this.drawY = drawY;
            this.color = color;
            this.outlineColor = outlineColor;
            this.fontId = fontId;
        }

        public override string ToString()
        {
            return
                $"[DrawTextWithOutlineInstruction x={drawX},y={drawY} color={color} font={fontId}, outlineColor={outlineColor} spread=1 text='{text}']";
        }

        /// <summary>
        /// The wire order puts fontId before outlineColor, unlike SetValues, and Deserialize must
        /// keep this same order.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = drawX;
            bytes[writeIndex++] = drawY;
            bytes[writeIndex++] = color;
            bytes[writeIndex++] = fontId;
            bytes[writeIndex++] = outlineColor;
            TextInstructionUtil.Serialize(text, bytes, ref writeIndex);
            return 1 + 1 + 1 + 1 + 1 + 1 + 1 + text.Length;
        }

        /// <summary>
        /// Compression is not consulted because Serialize only ever writes None for this type.
        /// </summary>
        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            drawX = bytes[readIndex++];
            drawY = bytes[readIndex++];
            color = bytes[readIndex++];
            fontId = bytes[readIndex++];
            outlineColor = bytes[readIndex++];
            text = TextInstructionUtil.Deserialize(bytes, ref readIndex);
        }

        /// <summary>
        /// The cast relies on DrawTextWithOutline being reported only by this class. All five
        /// values must be equal, with the text compared ordinally.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (DrawTextWithOutlineInstruction)(object)instruction;

            return (drawX == otherInstruction.drawX)
                   && (drawY == otherInstruction.drawY)
                   && (color == otherInstruction.color)
                   && (fontId == otherInstruction.fontId)
                   && (outlineColor == otherInstruction.outlineColor)
                   && text.Equals(otherInstruction.text);
        }
    }
}

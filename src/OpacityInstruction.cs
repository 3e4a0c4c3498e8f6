/*
 * Carries a one-byte opacity value as a 2-byte record: the header, then the value.
 */
namespace Meldator.NeoRetroBox
{
    public class OpacityInstruction : Instruction
    {
        public byte opacity;

        public override InstructionType Type
        {
            get { return InstructionType.Opacity; }
        }

        public void SetValues(byte opacity)
        {
            this.opacity = opacity;
        }

        public override string ToString()
        {
            // The n2 format on a byte prints the raw value with two decimals, so 128 shows as
            // 128.00.
            return string.Format("[Opacity opacity={0:n2}]", opacity);
        }

        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = opacity;
            return 2;
        }

        /// <summary>
        /// Reads the single payload byte after the header; compression is not consulted.
        /// </summary>
        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            opacity = bytes[readIndex++];
        }

        /// <summary>
        /// Equal only to another Opacity instruction with the same byte value.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (OpacityInstruction)(object)instruction;

            return (opacity == otherInstruction.opacity);
        }
    }
}

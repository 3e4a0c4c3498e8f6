/*
 * Base for the pooled drawing and audio commands; its defaults write only a header byte, read
 * nothing and never match, so subclasses that carry data override all three.
 */
namespace Meldator.NeoRetroBox
{
    public abstract class Instruction
    {
        /// <summary>
        /// With no setter or initializer, the base Type returns the enum's default value unless a
        /// subclass overrides it.
        /// </summary>
        public virtual InstructionType Type { get; }

        public virtual int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            return 1;
        }

        public virtual void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex) {}

        public virtual bool Matches<TInstruction>(TInstruction instruction) where TInstruction : Instruction
        {
            return false;
        }
    }
}

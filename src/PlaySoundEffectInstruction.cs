/*
 * Requests a sound effect by a one-byte id, written as a 2-byte record of header then id.
 * Deserialize reads the id byte after the header and ignores compression.
 */
namespace Meldator.NeoRetroBox
{
    public class PlaySoundEffectInstruction : Instruction
    {
        public byte soundEffectId;

        public override InstructionType Type
        {
            get { return InstructionType.PlaySoundEffect; }
        }

        public void SetValues(byte soundEffectId)
        {
            this.soundEffectId = soundEffectId;
        }

        public override string ToString()
        {
            return string.Format("[PlaySoundEffect sfxId={0}]", soundEffectId);
        }

        /// <summary>
        /// Returns 2 and advances writeIndex by 2, so the array needs that much room from
        /// writeIndex.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = soundEffectId;
            return 2;
        }

        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            soundEffectId = bytes[readIndex++];
        }

        /// <summary>
        /// Equal only to another PlaySoundEffect instruction with the same soundEffectId; the cast
        /// assumes no other class reports that Type.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (PlaySoundEffectInstruction)(object)instruction;

            return (soundEffectId == otherInstruction.soundEffectId);
        }
    }
}

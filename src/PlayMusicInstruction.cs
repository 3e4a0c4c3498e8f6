/*
 * Requests music by a one-byte id, written as a 2-byte record of header then id. Deserialize reads
 * the id byte after the header and ignores compression.
 */
namespace Meldator.NeoRetroBox
{
    public class PlayMusicInstruction : Instruction
    {
        public byte musicId;

        public override InstructionType Type
        {
            get { return InstructionType.PlayMusic; }
        }

        public void SetValues(byte musicId)
        {
            this.musicId = musicId;
        }

        public override string ToString()
        {
            return string.Format("[PlayMusic musicId={0}]", musicId);
        }

        /// <summary>
        /// Returns 2 and advances writeIndex by 2, so the array needs that much room from
        /// writeIndex.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            bytes[writeIndex++] = musicId;
            return 2;
        }

        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            musicId = bytes[readIndex++];
        }

        /// <summary>
        /// Equal only to another PlayMusic instruction with the same musicId.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (PlayMusicInstruction)(object)instruction;

            return (musicId == otherInstruction.musicId);
        }
    }
}

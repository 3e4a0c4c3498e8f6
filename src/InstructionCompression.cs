/*
 * Four compression levels, stored in an instruction header's top two bits.
 */
namespace Meldator.NeoRetroBox
{
    public enum InstructionCompression : byte
    {
        None,
        Low,
        Medium,
        High
    };
}

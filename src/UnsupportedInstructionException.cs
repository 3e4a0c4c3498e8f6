/*
 * An exception for an instruction type that is not supported. The type is named in its message.
 */
using System;

namespace Meldator.NeoRetroBox
{
    public sealed class UnsupportedInstructionException : Exception
    {
        public UnsupportedInstructionException(InstructionType instructionType) : base($"UnsupportedInstructionException. Instruction type '{instructionType}' not supported")
        {
        }
    }
}

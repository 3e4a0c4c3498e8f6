/*
 * Keeps a queue of preallocated instructions: the constructor fills it with capacity new
 * instances, Create hands one out and ReturnToPool puts one back.
 */
using System.Collections.Generic;

namespace Meldator.NeoRetroBox
{
    public class InstructionFactory<TInstruction> where TInstruction : Instruction, new()
    {
        private readonly Queue<TInstruction> internalQueue;

        public InstructionFactory(int capacity)
        {
            internalQueue = new Queue<TInstruction>(capacity);

            for (int i = 0; i < capacity; i++)
            {
                internalQueue.Enqueue(new TInstruction());
            }
        }

        /// <summary>
        /// There is no duplicate check, so returning the same instance twice lets Create hand it
        /// out twice.
        /// </summary>
        public void ReturnToPool(TInstruction instruction)
        {
            internalQueue.Enqueue(instruction);
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException once every instance is out; returned
        /// instances keep their old field values until SetValues is called.
        /// </summary>
        public TInstruction Create()
        {
            return internalQueue.Dequeue();
        }
    }
}

/*
 * Turns local frames into bytes for sending and rebuilds frames from received bytes. On the
 * writing side, TickLocal serializes a FrameBuffer into one of six reused 4096-byte buffers chosen
 * by the sync method, and framesSinceLastSync counts frames written since the last send.
 * SyncFrameCount, TotalByteCount and GetByteArrayForFrame read that count to find the pending
 * buffers, and OnPostWrite resets it after a send. On the reading side, OnPostRead records how
 * many messages arrived, and DeserializeByteArrayIntoFrameBuffer clears a FrameBuffer and rebuilds
 * its instructions from a run of bytes.
 */
using System;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public class NetworkSerializationController
    {
        private INetworkData networkData;

        private ReusableByteArray[] bufferArrays;
        /// <summary>
        /// Incremented by every serialize call and reset only by ResetSyncCounts. In Quality mode
        /// it can pass the buffer count, and the buffers then hold only the latest six frames.
        /// </summary>
        private uint framesSinceLastSync = 0;
        public int readMessageCount;
        public int readMessageIndex;

        public byte FramesSinceLastSync => MathUtil.ClampToByte(framesSinceLastSync);
        /// <summary>
        /// Capped at the buffer count, since frames older than that have been overwritten.
        /// </summary>
        public byte SyncFrameCount => MathUtil.ClampToByte(Mathf.Min(framesSinceLastSync, bufferArrays.Length));

        public int TotalByteCount
        {
            get
            {
                // Sums slots 0 to SyncFrameCount - 1. In Performance mode that is slot 0 alone;
                // after six or more Quality frames it is every slot.
                int byteCount = 0;
                for(int i = 0; i < SyncFrameCount; i++)
                {
                    byteCount += GetByteArray(i).length;
                }
                return byteCount;
            }
        }

        public NetworkSerializationController(INetworkData networkData)
        {
            this.networkData = networkData;

            bufferArrays = new ReusableByteArray[Constants.MAX_FRAMEBUFFER_SEND_COUNT];
            for (int i = 0; i < bufferArrays.Length; i++)
            {
                bufferArrays[i] = new ReusableByteArray(Constants.MAX_FRAMEBUFFER_BYTES);
            }
        }

        public void TickLocal(FrameBuffer frameBuffer, NetworkCommunicationController networkCommunicationController)
        {
            // A null controller lets serialization run. Only an existing but inactive controller,
            // such as the offline one, skips it.
            if (networkCommunicationController != null && !networkCommunicationController.IsCommunicationActive)
            {
                // Don't update serialization if we don't have a place to send it
                return;
            }

            switch (networkData.SyncMethod)
            {
                case NetworkSyncMethod.Performance:
                {
                    // Ignore old, overwrite with latest
                    ReusableByteArray byteArray = GetByteArray(0);
                    SerializeFrameBufferIntoByteArray(frameBuffer, byteArray);
                    // The serialize call has just incremented the count. Setting it to 1 keeps
                    // slot 0 as the only pending frame however many ticks pass between sends.
                    framesSinceLastSync = 1;
                    break;
                }
                case NetworkSyncMethod.Quality:
                {
                    // Cycle through buffers overwriting old ones
                    int writeIndex = (int)framesSinceLastSync % bufferArrays.Length;
                    // Example: with a count of 7 since the last send, this frame goes to slot 1
                    // and replaces the second frame; the serialize call then raises the count to
                    // 8.
                    ReusableByteArray byteArray = GetByteArray(writeIndex);
                    SerializeFrameBufferIntoByteArray(frameBuffer, byteArray);
                    break;
                }

                default:
                    // Any other sync method throws here, on every tick.
                    throw new NotImplementedException($"NetworkData.SyncMethod {networkData.SyncMethod} not implemented");
            }
        }

        public void ResetSyncCounts()
        {
            framesSinceLastSync = 0;
        }

        public ReusableByteArray GetByteArray(int index)
        {
            return bufferArrays[index];
        }

        public ReusableByteArray GetByteArrayForFrame(int frameOffset)
        {
            // Maps an offset counted from the oldest retained frame to its slot. Example: with a
            // count of 8, frames 0 to 7 went to slots 0 to 5 and then 0 to 1, so the oldest kept
            // frame is frame 2. Offset 0 gives (0 + 2) % 6 = slot 2, and offset 5 gives slot 1.
            // With a count of 6 or less, offset k is slot k.
            int loopIndex = (frameOffset + Mathf.Max(0, (int)framesSinceLastSync - bufferArrays.Length)) % bufferArrays.Length;
            return GetByteArray(loopIndex);
        }

        public int SerializeFrameBufferIntoByteArray(FrameBuffer frameBuffer, ReusableByteArray byteArray)
        {
            // Writing always starts at index 0. A frame whose instructions pass the 4096-byte
            // capacity makes the array write throw.
            int writeIndex = 0;
            foreach(Instruction instruction in frameBuffer.instructions)
            {
                if (networkData.LogSerialize)
                {
                    Debug.Log($"Serialize... [{writeIndex}] {instruction}");
                }

                instruction.Serialize(byteArray.bytes, ref writeIndex);
            }

            // Bytes past length are left over from earlier frames, so length is what limits later
            // reads.
            byteArray.length = writeIndex;

            // Counted here, so direct calls outside TickLocal also move the ring position.
            framesSinceLastSync++;

            if (networkData.LogSerialize)
            {
                Debug.Log($"Serialized byte count = {writeIndex}. SyncCount={framesSinceLastSync}");
            }

            return writeIndex;
        }

        public void CopyDataIntoByteArray(byte[] readBuffer, int byteCount, ReusableByteArray byteArray)
        {
            // Copies byteCount bytes to the start of the buffer and sets its length. A count
            // beyond the buffer's capacity throws.
            byteArray.CloneArray(readBuffer, byteCount);
        }

        public void DeserializeByteArrayIntoFrameBuffer(byte[] readBuffer, int byteCount, FrameBuffer frameBuffer)
        {
            if (networkData.LogDeserialize)
            {
                Debug.Log($"DeserializeByteArrayIntoFrameBuffer(readMessageIndex/Count={readMessageIndex}/{readMessageCount}, byteCount={byteCount})");
            }

            // Reset Buffer on read
            frameBuffer.ClearBuffer();

            int readIndex = 0;
            // Each instruction's Deserialize must advance readIndex past its own bytes. The loop
            // ends once readIndex reaches or passes byteCount.
            while(readIndex < byteCount)
            {
                int startReadIndex = readIndex;

                // Each instruction is read as a header byte holding type and compression, followed
                // by whatever its Deserialize consumes.
                var packedByte0 = readBuffer[readIndex++];

                InstructionUtil.UnpackTypeAndCompression(packedByte0, out InstructionType instructionType, out InstructionCompression instructionCompression);
                
                Instruction instruction = frameBuffer.CreateInstructionForType(instructionType);
                instruction.Deserialize(instructionCompression, readBuffer, ref readIndex);

                if (networkData.LogDeserialize)
                {
                    Debug.Log($"Deserialize[{readMessageIndex}]({startReadIndex}/{byteCount}) packedTypeAndCompression={packedByte0} => Type={instructionType} Compression={instructionCompression} Data={instruction}");
                }

                frameBuffer.instructions.Add(instruction);
            }
        }

        public void OnPreWrite()
        {
            if (networkData.LogMessages)
            {
                Debug.Log($"NetworkSerialization.OnPreWrite");
            }
        }

        public void OnPostWrite(int frameCount)
        {
            // Clearing the count after a send makes the next frame go to slot 0 again.
            ResetSyncCounts();

            if (networkData.LogMessages)
            {
                Debug.Log($"NetworkSerialization.OnPostWrite. Send {frameCount} messages");
            }
        }

        public void OnPreRead()
        {
            if (networkData.LogMessages)
            {
                Debug.Log($"NetworkSerialization.OnPreRead");
            }
        }

        public void OnPostRead(int frameCount)
        {
            // readMessageCount and readMessageIndex are public; within this class they are set
            // only here and otherwise just appear in logs.
            readMessageCount = frameCount;
            readMessageIndex = 0;

            if (networkData.LogMessages)
            {
                Debug.Log($"NetworkSerialization.OnPostRead. Read {frameCount} messages");
            }
        }
    }
}

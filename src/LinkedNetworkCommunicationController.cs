namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// Joins two games in one scene, each holding one of a linked pair. After the games have
    /// ticked, the writing side hands the frames waiting in its serialization controller to its
    /// peer, oldest first, as often as CanSend allows; the reading side copies them into its own
    /// serialization controller, where GameHandler shows them.
    /// </summary>
    public class LinkedNetworkCommunicationController : NetworkCommunicationController
    {
        public LinkedNetworkCommunicationController peer;
        public bool isWriter;

        public override bool IsCommunicationActive => this.peer != null;
        public override bool IsLocalWriting => this.isWriter;
        public override bool IsLocalReading => !this.isWriter;

        private void LateUpdate()
        {
            if (!this.IsLocalWriting || !this.IsCommunicationActive || !this.CanSend())
                return;

            this.OnPreWrite();
            int frameCount = this.networkSerializationController.SyncFrameCount;
            this.peer.Read(this.networkSerializationController, frameCount);
            this.OnPostWrite(frameCount);
        }

        private void Read(NetworkSerializationController writer, int frameCount)
        {
            this.OnPreRead();
            for (int i = 0; i < frameCount; i++)
            {
                ReusableByteArray frame = writer.GetByteArrayForFrame(i);
                this.networkSerializationController.CopyDataIntoByteArray(frame.bytes, frame.length, this.networkSerializationController.GetByteArray(i));
            }
            this.OnPostRead(frameCount);
        }
    }
}

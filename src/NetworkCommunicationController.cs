/*
 * Base Unity component for a network link that holds shared network settings and a serialization
 * controller. It forwards write and read phase callbacks to that controller and limits how often
 * data may be sent. Setup must run before the phase callbacks or CanSend, since they dereference
 * the fields it assigns.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public abstract class NetworkCommunicationController : MonoBehaviour
    {
        private float nextSendTime = 0f;

        protected INetworkData networkData;
        protected NetworkSerializationController networkSerializationController;

        public abstract bool IsCommunicationActive { get; }
        public abstract bool IsLocalWriting { get; }
        public abstract bool IsLocalReading { get; }

        /// <summary>
        /// The fields are assigned before OnSetup so that a derived override can use them.
        /// </summary>
        public void Setup(INetworkData networkData, NetworkSerializationController networkSerializationController)
        {
            this.networkSerializationController = networkSerializationController;
            this.networkData = networkData;

            OnSetup();
        }

        public void Stop()
        {
            OnStop();
        }

        protected virtual void OnSetup() { }
        protected virtual void OnStop() { }

        public virtual void OnPreWrite()
        {
            networkSerializationController.OnPreWrite();
        }
        public virtual void OnPostWrite(int frameCount)
        {
            networkSerializationController.OnPostWrite(frameCount);
        }

        public virtual void OnPreRead()
        {
            networkSerializationController.OnPreRead();
        }

        public virtual void OnPostRead(int frameCount)
        {
            networkSerializationController.OnPostRead(frameCount);
        }

        /// <summary>
        /// A true result also reserves the send slot, so call it only when a send will follow;
        /// unscaled time ignores Time.timeScale. Example: with SendRateLimit 0.1, a call at 5.0
        /// returns true, 5.05 returns false and 5.1 returns true. Because nextSendTime starts at 0,
        /// the first call succeeds.
        /// </summary>
        public bool CanSend()
        {
            float timeNow = Time.unscaledTime;

            if (timeNow < nextSendTime)
                return false;

            nextSendTime = timeNow + networkData.SendRateLimit;
            return true;
        }
    }
}

/*
 * Unity component that holds network settings as inspector fields and exposes them read-only
 * through INetworkData.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public class NetworkData : MonoBehaviour, INetworkData
    {
        [Tooltip("Performance: Low FPS, Low Bandwidth, Low Latency\nQuality: High FPS, High Bandwidth, More Latency\nBandwidth Throttled: Variable FPS, Capped Bandwidth, Variable Latency")]
        public NetworkSyncMethod syncMethod;
        /// <summary>
        /// Seconds between sends, read by NetworkCommunicationController.CanSend.
        /// </summary>
        public float sendRateLimit;
        /// <summary>
        /// The logging switches are off by default. In NetworkSerializationController, LogSerialize
        /// and LogDeserialize add a log line for every instruction, and LogMessages logs the write
        /// and read steps.
        /// </summary>
        public bool logMessages = false;
        public bool logSerialize = false;
        public bool logDeserialize = false;

        public NetworkSyncMethod SyncMethod { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => syncMethod; }
        public float SendRateLimit { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => sendRateLimit; }
        public bool LogMessages { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => logMessages; }
        public bool LogSerialize { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => logSerialize; }
        public bool LogDeserialize { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => logDeserialize; }
    }
}

/*
 * Base MonoBehaviour for one game. It holds serialized references set up in the inspector under
 * Core and Debug, plus NonSerialized runtime objects that Initialize creates and GameHandler reads
 * and writes on every tick. GameHandler calls Initialize once, then UpdateGame and DrawGame, or
 * OnTickRemote, on each tick that runs a frame.
 */
namespace Meldator.NeoRetroBox
{
    using InspectorToolkit;
    using System;
    using UnityEngine;

    public abstract class GameData : MonoBehaviour
    {
        [Foldout("Core")]
        public string screenTextureName = "_MainTex";
        [Foldout("Core")]
        public GameContent content;
        [Foldout("Core")]
        public Renderer screenRenderer;
        [Foldout("Core")]
        public NetworkData networkData;
        [Foldout("Core")]
        public AudioData audioData;
        [Foldout("Core")]
        public NetworkCommunicationController networkCommunicationController;
        [Foldout("Core")]
        public RunMode runMode = RunMode.LocalControl;
        /// <summary>
        /// When this is set, GameHandler skips update, audio and network handling. Each tick it
        /// re-renders only the first debugOverrideInstructionCount frame buffer instructions.
        /// </summary>
        [Foldout("Core")]
        public bool debugOverride;

        /// <summary>
        /// Each local frame goes through network serialization and back into the same frame buffer
        /// before rendering, with no remote peer needed.
        /// </summary>
        [Foldout("Debug")]
        public bool debugForceFrameBufferThroughNetwork;

        [NonSerialized]
        public GameParameters gameParameters;

        [NonSerialized]
        public FrameBuffer frameBuffer;
        [NonSerialized]
        public ScreenData screenData;
        [NonSerialized]
        public RenderController renderController;
        [NonSerialized]
        public AudioController audioController;
        [NonSerialized]
        public InputState inputState;
        [NonSerialized]
        public NetworkSerializationController networkSerializationController;

        [NonSerialized]
        public Texture2D screenTexture;
        [NonSerialized]
        public Texture2D filteredScreenTexture;
        [NonSerialized]
        public MaterialPropertyBlock screenMaterialPropertyBlock;
        /// <summary>
        /// Seconds carried between GameHandler ticks; TickGame takes off one frame interval each
        /// time it runs a frame.
        /// </summary>
        [NonSerialized]
        public float accumulatedUpdateTime;
        [NonSerialized]
        public ulong framesExecuted;

        [NonSerialized]
        public int debugOverrideInstructionCount = 0;

        public abstract void Initialize(GameParameters gameParameters);
        /// <summary>
        /// Empty by default; it runs on remote-control ticks before a queued frame is read.
        /// </summary>
        public virtual void OnTickRemote() { }
        public abstract void UpdateGame();
        public abstract void DrawGame();
        public abstract void ResetGame();
        public abstract TRequestGameCode GetGameCode<TRequestGameCode>() where TRequestGameCode : GameCode;

        public enum RunMode
        {
            None,
            LocalControl,
            RemoteControl
        }
    }
}

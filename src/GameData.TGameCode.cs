/*
 * Builds and drives one game whose concrete code type is TGameCode. Initialize wires together the
 * content asset, screen data, frame buffer, game code, network, input, render and audio
 * controllers, and the screen textures. After that, UpdateGame, DrawGame and ResetGame forward to
 * the matching GameCode calls and keep framesExecuted in step.
 */
namespace Meldator.NeoRetroBox
{
    using System;
    using InspectorToolkit;
    using UnityEngine;

    public abstract class GameData<TGameCode> : GameData where TGameCode : GameCode
    {
        public TGameCode gameCode;

        protected abstract TGameCode CreateInstance(GameParameters gameParameters);

        public override void Initialize(GameParameters gameParameters)
        {
            this.content.SetupCachedValues();

            this.gameParameters = gameParameters;
            // ScreenData is built before FrameBuffer, which is constructed from it. The frame
            // buffer is set before CreateInstance, so an override can hand it to the GameCode
            // constructor, which runs Initialize straight away.
            this.screenData = new ScreenData(this.content.resolutionWidth, this.content.resolutionHeight);
            this.frameBuffer = new FrameBuffer(this.screenData);
            this.gameCode = this.CreateInstance(gameParameters);
            this.networkSerializationController = new NetworkSerializationController(this.networkData);
            if (this.networkCommunicationController != null)
                this.networkCommunicationController.Setup(this.networkData, this.networkSerializationController);
            this.inputState = new InputState();
            this.renderController = new RenderController(this.content.spriteDataObject, this.content, this.content.palette, this.frameBuffer, this.screenData);
            this.audioController = new AudioController(this.audioData, this.content.sfxClips, this.content.musicClips);

            // This decides below whether the mipmapped texture is sampled with point or bilinear
            // filtering.
            bool cameraSupportsFullscaleMipMapsForTexture = gameParameters.SupportsFullScaleMipMapTexture();

            // The unfiltered texture has no mipmaps and uses point filtering, so each game pixel
            // keeps hard edges when scaled up; Clamp stops edge texels from wrapping to the far
            // side.
            this.screenTexture = new Texture2D(this.content.resolutionWidth, this.content.resolutionHeight, TextureFormat.RGB24, false);
            this.screenTexture.mipMapBias = 0;
            this.screenTexture.filterMode = FilterMode.Point;
            this.screenTexture.wrapMode = TextureWrapMode.Clamp;

            this.filteredScreenTexture = new Texture2D(this.content.resolutionWidth, this.content.resolutionHeight, TextureFormat.RGB24, true);
            this.filteredScreenTexture.mipMapBias = 0;
            this.filteredScreenTexture.filterMode = cameraSupportsFullscaleMipMapsForTexture ? FilterMode.Point : FilterMode.Bilinear;
            this.filteredScreenTexture.wrapMode = TextureWrapMode.Clamp;

            this.screenMaterialPropertyBlock = new MaterialPropertyBlock();
            // The renderer starts on the unfiltered texture; GameHandler.RenderToTextureAndApply
            // rebinds whichever texture it renders to on each frame.
            this.screenMaterialPropertyBlock.SetTexture(this.screenTextureName, this.screenTexture);

            this.screenRenderer.SetPropertyBlock(this.screenMaterialPropertyBlock);

            // Callers receive this GameData only after every field above has been assigned.
            gameParameters.gameInitializeCompleteCallback?.Invoke(this);
        }

        public override void UpdateGame()
        {
            this.gameCode.CallUpdate(this.inputState);
            // This counts executed updates, not draws; ResetGame sets it back to zero.
            this.framesExecuted++;
        }

        public override void DrawGame()
        {
            this.gameCode.CallDraw();
        }

        public override void ResetGame()
        {
            this.gameCode.CallReset();
            this.framesExecuted = 0;
        }

        public override TRequestGameCode GetGameCode<TRequestGameCode>()
        {
            // The type must match exactly: if TGameCode derives from GameCode, asking for GameCode
            // itself throws even though the cast would succeed.
            if (!typeof(TRequestGameCode).Equals(typeof(TGameCode)))
                throw new TypeAccessException($"GetGameCode failed, requested GameCodeType ('{typeof(TRequestGameCode)}') does not match underlying type ({typeof(TGameCode)})");
            return this.gameCode as TRequestGameCode;
        }

        [ButtonMethod(PlayModeVisibility.Always, ButtonMethodDrawOrder.BeforeInspectorGUI)]
        protected void LogMapData()
        {
            // gameCode is null until Initialize runs, so pressing this button before then throws
            // NullReferenceException.
            Debug.Log(this.gameCode.map.ToDebugString());
        }
    }
}

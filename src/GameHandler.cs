/*
 * Runs a set of games, each at its own fixed frame rate. The constructor initializes every game.
 * Each Tick advances a game by at most one frame once enough Unity frame time has built up, and
 * Stop releases textures and network controllers. A frame either runs the game code locally and
 * serializes the resulting buffer, replays a frame received over the network, or re-renders a
 * debug slice of instructions. The result is rendered into a screen texture on the game's
 * renderer.
 */
namespace Meldator.NeoRetroBox
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GameHandler
    {
        private List<GameData> games;

        public GameHandler(IList<GameDataAndParameters> gameAndParametersList)
        {
            this.games = new List<GameData>(gameAndParametersList.Count);
            foreach (GameDataAndParameters gameEntry in gameAndParametersList)
            {
                // A game is initialized before it joins the list, so if Initialize throws, that
                // game is never ticked or stopped.
                InitializeGame(gameEntry.gameData, gameEntry.gameParameters);
                this.games.Add(gameEntry.gameData);
            }
        }

        private void InitializeGame(GameData game, GameParameters gameParameters)
        {
            game.Initialize(gameParameters);
        }

        public void Stop()
        {
            foreach (GameData game in this.games)
            {
                StopGame(game);
            }
            this.games.Clear();
            // games becomes null, so calling Tick after Stop throws NullReferenceException.
            this.games = null;
        }

        private void StopGame(GameData game)
        {
            if (game.screenTexture != null)
            {
                Object.Destroy(game.screenTexture);
                game.screenTexture = null;
            }

            if (game.filteredScreenTexture != null)
            {
                Object.Destroy(game.filteredScreenTexture);
                game.filteredScreenTexture = null;
            }

            if (game.screenMaterialPropertyBlock != null)
            {
                game.screenMaterialPropertyBlock.Clear();
                game.screenMaterialPropertyBlock = null;
            }

            game.networkCommunicationController?.Stop();
        }
        
        public void Tick()
        {
            foreach (GameData game in this.games)
            {
                this.TickGame(game);
            }
        }

        private void TickGame(GameData game)
        {
            game.accumulatedUpdateTime += Time.deltaTime;
            // Example at a frameRate of 30 (interval ≈ 0.0333 s): a delta of 0.05 runs one frame
            // and leaves ≈0.0167; adding 0.02 gives ≈0.0367, which runs one frame and leaves
            // ≈0.003. Only one interval is removed per Tick, so after a long stall the surplus
            // yields one frame per following Tick until it drains.
            if (game.accumulatedUpdateTime < game.content.FrameInterval)
                return;
            game.accumulatedUpdateTime = Mathf.Max(0, game.accumulatedUpdateTime - game.content.FrameInterval);
            if (game.debugOverride)
            {
                this.TickIntervalGameDebugLocalOverride(game);
                return;
            }

            // The network controller, when there is one, decides each tick, overwriting the
            // serialized runMode; without one the serialized runMode stands.
            if (game.networkCommunicationController != null)
                game.runMode = game.networkCommunicationController.IsLocalWriting ? GameData.RunMode.LocalControl : GameData.RunMode.RemoteControl;
            switch (game.runMode)
            {
                case GameData.RunMode.LocalControl:
                    this.TickIntervalGameLocal(game);
                    break;
                case GameData.RunMode.RemoteControl:
                    this.TickIntervalGameRemote(game);
                    break;
                // None uses up the time slot without updating or drawing.
                case GameData.RunMode.None:
                    break;
                default:
                    throw new System.NotSupportedException($"{game.runMode} is not supported");
            }
        }

        private void TickIntervalGameLocal(GameData game)
        {
            // The order matters here. The buffer is cleared, game code records instructions in
            // Update and Draw, and ExecutePendingInstructions runs before anything serializes or
            // renders the buffer.
            game.frameBuffer.ClearBuffer();
            game.UpdateGame();
            game.DrawGame();

            game.frameBuffer.ExecutePendingInstructions();

            if (game.debugForceFrameBufferThroughNetwork)
            {
                // Slot 0 of the serialization controller serves as scratch space; the frame buffer
                // is overwritten with its own deserialized copy before rendering.
                ReusableByteArray networkByteBuffer = game.networkSerializationController.GetByteArray(0);
                int serializedByteCount = game.networkSerializationController.SerializeFrameBufferIntoByteArray(game.frameBuffer, networkByteBuffer);
                game.networkSerializationController.DeserializeByteArrayIntoFrameBuffer(networkByteBuffer.bytes, serializedByteCount, game.frameBuffer);
            }

            game.networkSerializationController.TickLocal(game.frameBuffer, game.networkCommunicationController);
            this.ProcessFrameBuffer(game, useFilteredTexture: game.gameParameters.UseFilteredTexture());
        }

        private void TickIntervalGameRemote(GameData game)
        {
            game.OnTickRemote();
            // At most one queued message is applied per tick. If none is waiting, nothing is
            // rendered and the renderer keeps its last bound texture.
            if (game.networkSerializationController.readMessageCount > game.networkSerializationController.readMessageIndex)
            {
                ReusableByteArray networkByteBuffer = game.networkSerializationController.GetByteArray(game.networkSerializationController.readMessageIndex);
                game.networkSerializationController.DeserializeByteArrayIntoFrameBuffer(networkByteBuffer.bytes, networkByteBuffer.length, game.frameBuffer);
                game.networkSerializationController.readMessageIndex++;
                this.ProcessFrameBuffer(game, useFilteredTexture: game.gameParameters.UseFilteredTexture());
            }
        }

        private void TickIntervalGameDebugLocalOverride(GameData game)
        {
            // This path skips update, audio, network and the CanDraw check, and always uses the
            // unfiltered texture.
            game.renderController.RenderInstructions(game.frameBuffer.instructions, game.debugOverrideInstructionCount);
            this.RenderToTextureAndApply(game, false);
        }

        private void ProcessFrameBuffer(GameData game, bool useFilteredTexture)
        {
            // Audio is processed before the CanDraw check and regardless of it, so sound keeps
            // playing while drawing is culled.
            game.audioController.ProcessInstructions(game.frameBuffer.instructions);

            if (game.gameParameters.CanDraw())
            {
                game.renderController.RenderInstructions(game.frameBuffer.instructions);
                this.RenderToTextureAndApply(game, useFilteredTexture);
            }
        }

        private void RenderToTextureAndApply(GameData game, bool useFilteredTexture)
        {
            // The chosen texture is rebound to the renderer on every frame, so the filtered
            // setting can change between frames.
            Texture2D renderTexture = useFilteredTexture ? game.filteredScreenTexture : game.screenTexture;
            game.screenData.RenderToTexture(renderTexture, useFilteredTexture);
            game.screenMaterialPropertyBlock.SetTexture(game.screenTextureName, renderTexture);
            game.screenRenderer.SetPropertyBlock(game.screenMaterialPropertyBlock);
        }
    }
}

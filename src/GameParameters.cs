/*
 * Optional hooks that a host passes to a game; any of them may be null. With no cullDraw the game
 * always draws, and with no filteredTexture it uses neither the filtered texture nor full-scale
 * mipmap point filtering.
 */
namespace Meldator.NeoRetroBox
{
    using System;

    public class GameParameters
    {
        public IRetroBoxTracking tracking;
        public IDataPersistence dataPersistence;
        public IGameCullDraw cullDraw;
        public IGameFilteredTexture filteredTexture;
        public Action<GameData> gameInitializeCompleteCallback;

        public bool CanDraw()
        {
            return this.cullDraw == null || this.cullDraw.CanDraw;
        }

        public bool UseFilteredTexture()
        {
            return this.filteredTexture != null && this.filteredTexture.UseFilteredTexture;
        }

        public bool SupportsFullScaleMipMapTexture()
        {
            return this.filteredTexture != null && this.filteredTexture.SupportsFullScaleMipMapTexture;
        }
    }
}

/*
 * Pairs game data with game parameters in one serializable value.
 */
using System;

namespace Meldator.NeoRetroBox
{
    [Serializable]
    public struct GameDataAndParameters
    {
        public GameData gameData;
        public GameParameters gameParameters;
    }
}

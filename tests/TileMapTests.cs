/*
 * Tests tile matching and debug text on a bare map, then the map draw call through a started test
 * scene.
 */
using System;
using Xunit;

namespace Meldator.NeoRetroBox.Tests
{
    public class TileMapTests
    {
        [Fact]
        public void MatchesLooksInsideTheMapAndOutsideOnlyWhenAsked()
        {
            var map = new MapData(3, 2);
            map.Set(1, 1, 5);

            Assert.True(map.Matches(5, 1, 1, false));
            Assert.False(map.Matches(5, 0, 0, true));
            // x = -1 lies outside the 3-wide map, so the last argument alone makes this match.
            Assert.True(map.Matches(5, -1, 0, true));
            Assert.False(map.Matches(5, 3, 0, false));
            // Rows print top to bottom, with cells separated by spaces and each row ending in a
            // newline.
            Assert.Equal("0 0 0" + Environment.NewLine + "0 5 0" + Environment.NewLine, map.ToDebugString());
        }

        [Fact]
        public void MapWithNoTileOnScreenQueuesNothing()
        {
            var scene = new TestScene().Start();
            scene.Game.MSet(0, 0, 2);
            // With the camera at 1000,1000, the only set tile, at 0,0, is off screen.
            scene.Draw(g => { g.Camera(1000, 1000); g.Map(); });

            Assert.Equal(0, scene.gameData.frameBuffer.InstructionCount);
        }

        [Fact]
        public void MapRejectsTileIdsAbove255()
        {
            var scene = new TestScene().Start();
            scene.Game.MSet(0, 0, 256);
            scene.Game.draw = g => g.Map();

            // MSet accepts 256; the error only surfaces when Tick runs the draw.
            Assert.Throws<MapSpriteOutOfRangeException>(() => scene.Tick());
        }
    }
}

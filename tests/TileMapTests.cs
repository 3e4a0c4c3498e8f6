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
            Assert.True(map.Matches(5, -1, 0, true));
            Assert.False(map.Matches(5, 3, 0, false));
            Assert.Equal("0 0 0" + System.Environment.NewLine + "0 5 0" + System.Environment.NewLine, map.ToDebugString());
        }
    }
}

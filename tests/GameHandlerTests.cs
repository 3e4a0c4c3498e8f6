/*
 * Without a communication controller the game keeps the run mode it already has: Draw still
 * reaches the screen, and once runMode is set to None the Cls(5) frame is not shown and pixel 0,0
 * stays colour 4.
 */
using Xunit;
using static Meldator.NeoRetroBox.Tests.TestScene;

namespace Meldator.NeoRetroBox.Tests
{
    public class GameHandlerTests
    {
        [Fact]
        public void WithoutACommunicationControllerTheSerializedRunModeStands()
        {
            var scene = new TestScene();
            scene.gameData.networkCommunicationController = null;
            scene.Start();
            scene.Draw(g => g.Cls(4));
            Assert.Equal(Color(4), scene.Pixel(0, 0));

            scene.gameData.runMode = GameData.RunMode.None;
            scene.Draw(g => g.Cls(5));
            Assert.Equal(Color(4), scene.Pixel(0, 0));
        }
    }
}

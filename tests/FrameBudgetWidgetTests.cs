using UnityEngine;
using Xunit;

namespace Meldator.NeoRetroBox.Tests
{
    public class FrameBudgetWidgetTests
    {
        [Fact]
        public void DebuggingAnEmptyFrameShowsNoInstruction()
        {
            var scene = new TestScene();
            scene.gameObject.AddComponent<FrameBudgetWidget>();
            scene.gameObject.SendMessage("Awake");
            scene.Start();
            scene.Tick();

            GUILayout.Click("Framebuffer Debug?");
            scene.gameObject.SendMessage("OnGUI");

            Assert.True(scene.gameData.debugOverride);
            Assert.Equal(0, scene.gameData.debugOverrideInstructionCount);
            scene.Tick();
        }
    }
}

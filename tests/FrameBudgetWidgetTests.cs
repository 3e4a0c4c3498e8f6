/*
 * Drives a FrameBudgetWidget on a test scene by sending Unity messages by name, then reads what
 * its GUI showed from the text GUILayout recorded and answers its buttons with simulated clicks. A
 * click takes effect on the next OnGUI pass, so every click is followed by an OnGUI before its
 * result is checked. The widget's debug mode sets debugOverride on the game data, and while that
 * holds the game holds its frame and draws it again.
 */
using UnityEngine;
using Xunit;
using static Meldator.NeoRetroBox.Tests.TestScene;

namespace Meldator.NeoRetroBox.Tests
{
    public class FrameBudgetWidgetTests
    {
        /// <summary>
        /// The recorded text is cleared first, so each assertion sees the output of one GUI pass
        /// only.
        /// </summary>
        private static void OnGUI(TestScene scene)
        {
            GUILayout.shownText.Clear();
            scene.gameObject.SendMessage("OnGUI");
        }

        [Fact]
        public void ShowsTheByteFiguresAndStepsThroughOneFramesInstructions()
        {
            var scene = new TestScene();
            // This flag sends the frame through serialization even with no network, so there are
            // byte figures to show.
            scene.gameData.debugForceFrameBufferThroughNetwork = true;
            scene.gameObject.AddComponent<FrameBudgetWidget>();
            // Awake is sent by hand, as nothing else here runs Unity's lifecycle.
            scene.gameObject.SendMessage("Awake");
            scene.Start();
            scene.Draw(g => { g.Cls(1); g.FillRect(0, 0, 2, 2, 2); });

            OnGUI(scene);
            Assert.Contains("8 / 340 (Buffer Count=1, Sync Count=1)", GUILayout.shownText);

            GUILayout.Click("Framebuffer Debug?");
            OnGUI(scene);
            Assert.True(scene.gameData.debugOverride);
            // The held frame has two instructions, the Cls and the FillRect.
            Assert.Equal(2, scene.gameData.debugOverrideInstructionCount);
            Assert.Contains("1 / 1 - ByteCost:6 Compression:None", GUILayout.shownText);

            // While debugging, the game does not run and the held frame is drawn again.
            scene.Draw(g => g.Cls(3));
            Assert.Equal(1UL, scene.gameData.framesExecuted);
            // Pixel 0,0 keeps colour 2 from the held FillRect, not colour 3 from the new Cls.
            Assert.Equal(Color(2), scene.Pixel(0, 0));

            // Next Frame clears the override for one tick; the following GUI pass sets it again
            // and holds the Cls(3) frame that the tick drew.
            GUILayout.Click("Next Frame");
            OnGUI(scene);
            Assert.False(scene.gameData.debugOverride);
            scene.Tick();
            OnGUI(scene);
            Assert.True(scene.gameData.debugOverride);
            Assert.Equal(Color(3), scene.Pixel(0, 0));

            // Log Buffer writes the held frame buffer's text to the console during the next GUI
            // pass.
            GUILayout.Click("Log Buffer");
            Assert.Contains("[FrameBuffer Instructions[1]", Console(() => OnGUI(scene)));
        }

        [Fact]
        public void DebuggingAnEmptyFrameShowsNoInstruction()
        {
            var scene = new TestScene();
            scene.gameObject.AddComponent<FrameBudgetWidget>();
            scene.gameObject.SendMessage("Awake");
            scene.Start();
            // The draw delegate is still empty, so the frame being held has no instructions.
            scene.Tick();

            GUILayout.Click("Framebuffer Debug?");
            scene.gameObject.SendMessage("OnGUI");

            Assert.True(scene.gameData.debugOverride);
            Assert.Equal(0, scene.gameData.debugOverrideInstructionCount);
            // A tick with an empty held frame must still finish without throwing.
            scene.Tick();
        }
    }
}

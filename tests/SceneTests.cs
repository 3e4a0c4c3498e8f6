/*
 * Scene-level tests: a StandaloneGameHandlerController runs a game from held keys, and a
 * KeyboardInputController maps the static key, mouse button and mouse position state into an
 * InputState.
 */
using UnityEngine;
using Xunit;
using static Meldator.NeoRetroBox.Tests.TestScene;

namespace Meldator.NeoRetroBox.Tests
{
    public class SceneTests
    {
        [Fact]
        public void StandaloneControllerRunsTheGameOnKeyboardInput()
        {
            var scene = new TestScene();
            // The controller is given the game list before Start, which builds its handler.
            scene.gameObject.AddComponent<StandaloneGameHandlerController>().games = new GameData[] { scene.gameData };
            scene.gameObject.SendMessage("Start");
            float x = 0;
            scene.Game.update = g => x += g.Input.joystick.x;
            scene.Game.draw = g => { g.Cls(0); g.Spr(2, x, 0, 1, 1); };

            // Each Update gets a delta of one frame interval, so it runs one game frame.
            Time.deltaTime = scene.gameData.content.FrameInterval;
            Input.heldKeys.Add(KeyCode.RightArrow);
            for (int i = 0; i < 10; i++)
                scene.gameObject.SendMessage("Update");
            Input.heldKeys.Clear();

            // Ten frames at joystick x = 1 leave x at 10, so the 4-pixel sprite covers pixels 10
            // to 13, which includes 13 but not 9.
            Assert.Equal(Color(3), scene.Pixel(13, 0));
            Assert.Equal(Color(0), scene.Pixel(9, 0));
            scene.gameObject.SendMessage("OnDestroy");
            // OnDestroy releases the screen's material property block.
            Assert.Null(scene.gameData.screenMaterialPropertyBlock);
        }

        [Fact]
        public void KeyboardFillsTheInputState()
        {
            var inputState = new InputState();
            Input.heldKeys.UnionWith(new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.X });
            Input.heldMouseButtons.Add(1);
            Input.mousePosition = new Vector3(Screen.width / 4f, 0, 0);

            new KeyboardInputController(inputState).Tick();
            Input.heldKeys.Clear();
            Input.heldMouseButtons.Clear();

            // With left and right both held, x reads -1, and with up and down both held, y reads
            // -1 as well.
            Assert.Equal(-1, inputState.joystick.x);
            Assert.Equal(-1, inputState.joystick.y);
            // The X key sets the secondary button and leaves the primary unset.
            Assert.False(inputState.primaryButton);
            Assert.True(inputState.secondaryButton);
            // The cursor is normalised to the screen: a quarter of the width gives 0.25, and a
            // mouse y of 0 at the bottom gives 1, so cursor y runs down from the top.
            Assert.Equal(0.25f, inputState.cursor.x);
            Assert.Equal(1, inputState.cursor.y);
            Assert.False(inputState.cursorPrimaryButton);
            // Mouse button 1 is the cursor's secondary button.
            Assert.True(inputState.cursorSecondaryButton);
        }
    }
}

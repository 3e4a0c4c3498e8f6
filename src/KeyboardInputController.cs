/*
 * Fills the shared InputState from the keyboard and mouse on each Tick. The arrow keys act as a
 * digital joystick, Z and X are the two buttons, and the mouse gives the cursor and its buttons.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox
{
  public class KeyboardInputController : InputController
  {
    private Vector2 joystickInput;
    private bool primaryButton;
    private bool secondaryButton;
    private Vector2 cursorInput;

    public KeyboardInputController(InputState inputState) : base(inputState)
    {
    }

    public override void Tick()
    {
      // When both arrows are held, left wins because it is tested first; the up-and-down test
      // below does the same.
      if (Input.GetKey(KeyCode.LeftArrow))
      {
        joystickInput.x = -1;
      }
      else if (Input.GetKey(KeyCode.RightArrow))
      {
        joystickInput.x = +1;
      }
      else
      {
        joystickInput.x = 0.0f;
      }

      if (Input.GetKey(KeyCode.UpArrow))
      {
        // Up gives -1, so y grows downward, the same as the flipped cursor y below.
        joystickInput.y = -1;
      }
      else if (Input.GetKey(KeyCode.DownArrow))
      {
        joystickInput.y = +1;
      }
      else
      {
        joystickInput.y = 0;
      }

      primaryButton = Input.GetKey(KeyCode.Z);
      secondaryButton = Input.GetKey(KeyCode.X);

      // The cursor is normalised to 0..1 across the screen. Y is flipped, so the mouse at the
      // bottom edge (y = 0) gives 1.
      cursorInput.x = Input.mousePosition.x / Screen.width;
      cursorInput.y = 1 - (Input.mousePosition.y / Screen.height);

      inputState.joystick = joystickInput;
      inputState.primaryButton = primaryButton;
      inputState.secondaryButton = secondaryButton;
      inputState.cursor = cursorInput;
      inputState.cursorPrimaryButton = Input.GetMouseButton(0);
      inputState.cursorSecondaryButton = Input.GetMouseButton(1);
    }
  }
}

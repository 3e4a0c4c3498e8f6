/*
 * Holds one frame's input: a joystick vector, two buttons, a cursor position and two cursor
 * buttons.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox
{
  public class InputState
  {
    public Vector2 joystick;
    public bool primaryButton;
    public bool secondaryButton;
    public Vector2 cursor;
    public bool cursorPrimaryButton;
    public bool cursorSecondaryButton;

    /// <summary>
    /// Sets every field back to zero or false.
    /// </summary>
    public void Reset()
    {
      joystick = Vector2.zero;
      cursor = Vector2.zero;
      primaryButton = false;
      secondaryButton = false;
      cursorPrimaryButton = false;
      cursorSecondaryButton = false;
    }
  }
}

/*
 * A Unity component that holds an InputState for a game's input.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox
{
  public abstract class GameInputData : MonoBehaviour
  {
    public InputState inputState;
  }
}

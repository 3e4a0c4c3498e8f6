/*
 * Base for input sources, which copy their readings into a shared InputState each time Tick is
 * called.
 */
namespace Meldator.NeoRetroBox
{
  public abstract class InputController : IInputController
  {
    protected InputState inputState;
    public abstract void Tick();

    public InputController(InputState inputState)
    {
      this.inputState = inputState;
    }
  }
}

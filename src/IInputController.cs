/*
 * Input controller that is advanced through repeated Tick calls.
 */
namespace Meldator.NeoRetroBox
{
    public interface IInputController
    {
        void Tick();
    }
}

/*
 * Reports whether something can currently be drawn.
 */
namespace Meldator.NeoRetroBox
{
    public interface IGameCullDraw
    {
        bool CanDraw { get; }

    }
}

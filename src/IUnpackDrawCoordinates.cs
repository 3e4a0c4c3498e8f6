/*
 * Converts packed byte x and y values into screen coordinates.
 */
namespace Meldator.NeoRetroBox
{
    public interface IUnpackDrawCoordinates
    {
        int UnpackXToScreen(byte packedX);
        int UnpackYToScreen(byte packedY);
    }
}

/*
 * Supplies font data for a numeric font id.
 */
namespace Meldator.NeoRetroBox
{
    public interface IFontDataSource
    {
        FontData GetFontData(int fontId);
    }
}

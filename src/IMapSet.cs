/*
 * Sets the sprite number of a map cell at given coordinates.
 */
namespace Meldator.NeoRetroBox
{
    public interface IMapSet
    {
        void MSet(int celX, int celY, int spriteNum);
    }
}

/*
 * Reports filtered-texture use and whether full-scale mipmap textures are supported.
 */
namespace Meldator.NeoRetroBox
{
    public interface IGameFilteredTexture
    {
        bool UseFilteredTexture { get; }
        bool SupportsFullScaleMipMapTexture { get; }

    }
}

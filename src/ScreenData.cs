using UnityEngine;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// The screen's pixels, top row first, and the offsets that centre the screen in the byte range
    /// of packed coordinates, so positions a little off screen still pack.
    /// </summary>
    public class ScreenData
    {
        public readonly int width;
        public readonly int height;
        /// <summary>
        /// Added by FrameBuffer.PackX and removed by UnpackXToScreen; a 128-pixel screen gets 64, so
        /// packed x covers -64 to 191.
        /// </summary>
        public readonly int xOffset;
        public readonly int yOffset;
        public readonly Rect screenBounds;
        public readonly Color32[] pixels;

        private readonly Color32[] texturePixels;

        public ScreenData(int width, int height)
        {
            this.width = width;
            this.height = height;
            this.xOffset = (256 - width) / 2;
            this.yOffset = (256 - height) / 2;
            this.screenBounds = new Rect(0, 0, width, height);
            this.pixels = new Color32[width * height];
            this.texturePixels = new Color32[width * height];
        }

        /// <summary>
        /// Copies the pixels into the texture with the rows bottom-up, as Unity textures run, and
        /// applies it; the filtered texture gets its mipmaps updated.
        /// </summary>
        public void RenderToTexture(Texture2D texture, bool useFilteredTexture)
        {
            if (texture.width != this.width || texture.height != this.height)
                throw new ScreenSizeDoesNotMatchException(this.width, this.height, texture.width, texture.height);

            for (int y = 0; y < this.height; y++)
            {
                System.Array.Copy(this.pixels, y * this.width, this.texturePixels, (this.height - 1 - y) * this.width, this.width);
            }
            texture.SetPixels32(this.texturePixels);
            texture.Apply(updateMipmaps: useFilteredTexture);
        }
    }
}

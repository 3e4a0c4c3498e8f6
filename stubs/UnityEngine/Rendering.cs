// Stand-in for the Unity engine's textures and renderers. A Texture2D keeps its pixels in memory;
// a Renderer keeps the property block it was given, so the screen texture it shows can be read.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24,
        RGBA32
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    public class Texture2D : Object
    {
        private readonly Color32[] pixels;

        public int width { get; }
        public int height { get; }
        public float mipMapBias { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.pixels = new Color32[width * height];
        }

        /// <summary>
        /// Rows run bottom-up, as in Unity.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            this.pixels[y * this.width + x] = color;
        }

        public void SetPixels32(Color32[] colors)
        {
            colors.CopyTo(this.pixels, 0);
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])this.pixels.Clone();
        }

        /// <summary>
        /// The pixels are already where a reader finds them; there is no GPU copy to update.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public void SetTexture(string name, Texture2D value)
        {
            this.textures[name] = value;
        }

        public Texture2D GetTexture(string name)
        {
            return this.textures.TryGetValue(name, out Texture2D texture) ? texture : null;
        }

        public void Clear()
        {
            this.textures.Clear();
        }

        internal void CopyTo(MaterialPropertyBlock destination)
        {
            destination.Clear();
            foreach (KeyValuePair<string, Texture2D> entry in this.textures)
                destination.textures[entry.Key] = entry.Value;
        }
    }

    public class Renderer : Component
    {
        private readonly MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyTo(this.propertyBlock);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            this.propertyBlock.CopyTo(dest);
        }
    }
}

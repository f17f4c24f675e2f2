// Stand-in for UnityEngine's textures and sprites: placeholders that keep their sizes and settings and hold blank pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected internal Texture() { }

        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
        public Color32[] GetPixels32() => new Color32[width * height];
    }

    public class Texture3D : Texture
    {
        internal Texture3D() { }

        /// <summary>
        /// The depth argument is dropped here; Unity's Texture3D keeps it as its depth.
        /// </summary>
        public Texture3D(int width, int height, int depth, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }

        public void SetPixels32(Color32[] colors) { }
        public void Apply(bool updateMipmaps) { }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            : this(width, height, depth) { this.format = format; }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
    }

    public static class ImageConversion
    {
        // Nothing is drawn, so there is no image to encode.
        public static byte[] EncodeToPNG(this Texture2D tex) => new byte[0];
    }
}

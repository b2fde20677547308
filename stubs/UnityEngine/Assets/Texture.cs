// Stand-in for UnityEngine (Unity 4 API): textures. Texture2D keeps real pixels (white until set); nothing is drawn.
namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { Default = 7 }

    public class Texture : Object
    {
        public int width;
        public int height;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// The mipmap and linear arguments are ignored, and no mip levels are kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear = false)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        Color[] Pixels
        {
            get
            {
                if (m_pixels == null || m_pixels.Length != width * height)
                {
                    m_pixels = new Color[width * height];
                    System.Array.Fill(m_pixels, Color.white);
                }
                return m_pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0)
                return Color.white;
            if (m_pixels == null)
                return Color.white;
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, width - 1) : ((x % width) + width) % width;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, height - 1) : ((y % height) + height) % height;
            return m_pixels[y * width + x];
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx),
                Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
                Pixels[y * width + x] = color;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Takes the PNG's size from its header (the pixels stay blank); false when it is not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            m_pixels = null;
            return true;
        }

        static int BigEndian(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

        /// <summary>Nothing is rendered, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// Always makes a new texture; Unity hands back a released one from its pool when one fits.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0,
            RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        /// <summary>
        /// Frees nothing and only clears active when active holds this texture; Unity returns the
        /// texture to its pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (active == temp)
                active = null;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture, Sprite, ImageConversion): textures are
// RGBA32 pixel buffers, rows from the bottom up as in Unity; PNG/JPG through StbImageSharp and StbImageWriteSharp.
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        // RGBA32, 4 bytes a pixel, row 0 at the bottom.
        internal byte[] pixelData = new byte[0];
        internal int pixelWidth;
        internal int pixelHeight;

        public int width
        {
            get { return pixelWidth; }
        }

        public int height
        {
            get { return pixelHeight; }
        }

        internal void Allocate(int w, int h)
        {
            pixelWidth = w;
            pixelHeight = h;
            pixelData = new byte[w * h * 4];
        }

        // Nearest-pixel copy of the whole of source into the whole of this texture.
        internal void CopyScaledFrom(Texture source)
        {
            var copy = new byte[pixelWidth * pixelHeight * 4];
            if (source.pixelWidth > 0 && source.pixelHeight > 0)
            {
                for (int y = 0; y < pixelHeight; y++)
                {
                    int sy = y * source.pixelHeight / pixelHeight;
                    for (int x = 0; x < pixelWidth; x++)
                    {
                        int sx = x * source.pixelWidth / pixelWidth;
                        System.Buffer.BlockCopy(source.pixelData, (sy * source.pixelWidth + sx) * 4, copy, (y * pixelWidth + x) * 4, 4);
                    }
                }
            }
            pixelData = copy;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            Allocate(width, height);
        }

        public Color GetPixel(int x, int y)
        {
            // Coordinates outside the texture are always clamped to the edge here, whereas Unity
            // clamps or repeats them according to the texture's wrap mode.
            int i = (Mathf.Clamp(y, 0, pixelHeight - 1) * pixelWidth + Mathf.Clamp(x, 0, pixelWidth - 1)) * 4;
            return new Color(pixelData[i] / 255f, pixelData[i + 1] / 255f, pixelData[i + 2] / 255f, pixelData[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= pixelWidth || y >= pixelHeight)
                return;
            int i = (y * pixelWidth + x) * 4;
            pixelData[i] = ToByte(color.r);
            pixelData[i + 1] = ToByte(color.g);
            pixelData[i + 2] = ToByte(color.b);
            pixelData[i + 3] = ToByte(color.a);
        }

        public Color[] GetPixels()
        {
            var colors = new Color[pixelWidth * pixelHeight];
            for (int y = 0; y < pixelHeight; y++)
                for (int x = 0; x < pixelWidth; x++)
                    colors[y * pixelWidth + x] = GetPixel(x, y);
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            for (int y = 0; y < pixelHeight; y++)
                for (int x = 0; x < pixelWidth; x++)
                    SetPixel(x, y, colors[y * pixelWidth + x]);
        }

        // As in Unity, the new size's contents are undefined: here they are cleared.
        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        // Copies the rectangle source of RenderTexture.active to (destX, destY) of this texture.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture active = RenderTexture.active;
            // With no active render texture this stub copies nothing, whereas Unity then reads
            // from the screen.
            if (active == null)
                return;
            int sx0 = (int)source.x, sy0 = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                int sy = sy0 + y, dy = destY + y;
                if (sy < 0 || sy >= active.pixelHeight || dy < 0 || dy >= pixelHeight)
                    continue;
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = sx0 + x, dx = destX + x;
                    if (sx < 0 || sx >= active.pixelWidth || dx < 0 || dx >= pixelWidth)
                        continue;
                    System.Buffer.BlockCopy(active.pixelData, (sy * active.pixelWidth + sx) * 4, pixelData, (dy * pixelWidth + dx) * 4, 4);
                }
            }
        }

        // Pixels are kept in memory only, there is no GPU copy to update.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        static byte ToByte(float v)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// The depth argument is ignored and no depth buffer exists, while Unity allocates a depth
        /// buffer with that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored and not kept, while Unity's sprite stores it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public static class ImageConversion
    {
        // Replaces the contents and size with the decoded PNG or JPG; false when data is no image.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // On data that is not an image this stub leaves the texture unchanged, while Unity
            // replaces it with a small question-mark image before returning false.
            if (data == null || data.Length == 0)
                return false;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (System.Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
                return false;
            tex.Allocate(image.Width, image.Height);
            int row = image.Width * 4;
            for (int y = 0; y < image.Height; y++)
                System.Buffer.BlockCopy(image.Data, (image.Height - 1 - y) * row, tex.pixelData, y * row, row);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int row = tex.pixelWidth * 4;
            var topDown = new byte[tex.pixelData.Length];
            for (int y = 0; y < tex.pixelHeight; y++)
                System.Buffer.BlockCopy(tex.pixelData, y * row, topDown, (tex.pixelHeight - 1 - y) * row, row);
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(topDown, tex.pixelWidth, tex.pixelHeight,
                    StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }
}

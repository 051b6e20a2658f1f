/*
 * Rescales textures and sprites by nearest-neighbour sampling, and converts textures to and from
 * PNG bytes.
 */
using AlreNor.Libs.JSON;
using System;
using System.Linq;
using UnityEngine;
using AlreNor.Services.UI.UltimateConsole;

namespace AlreNor.Tools.Extensions
{
    public static class ImageExtensions
    {
        static readonly Vector2 PIVOT = new Vector2(0.5f, 0.5f);

        public static Sprite Rescale(this Sprite sprite, int width, int height, RESCALE_MODE fit = RESCALE_MODE.FIT)
        {
            var img = sprite.texture.Rescale(width, height, fit);
            // In COVER mode the image can be larger than the target, so the sprite rect crops it
            // to the target size from its bottom-left corner.
            var spriteRect = new Rect(0, 0, Mathf.Min(width, img.width), Mathf.Min(height, img.height));
            return Sprite.Create(img, spriteRect, PIVOT);
        }

        public static Texture2D Rescale(this Texture2D texture, int width, int height, RESCALE_MODE fit = RESCALE_MODE.FIT)
        {
            var wScale = width / (float)texture.width;
            var hScale = height / (float)texture.height;
            // FIT takes the smaller ratio and COVER the larger: fitting 200×100 into 100×100 gives
            // 0.5 and a 100×50 result for FIT, but 1 and an unchanged 200×100 for COVER.
            var scale = fit == RESCALE_MODE.COVER ? Mathf.Max(wScale, hScale) : Mathf.Min(wScale, hScale);
            var scaled = new Rect(0, 0, texture.width * scale, texture.height * scale);
            var resized = new Texture2D((int)scaled.width, (int)scaled.height);
            for (int y = 0; y < resized.height; y++)
                for (int x = 0; x < resized.width; x++)
                    resized.SetPixel(x, y, texture.GetPixel((int)((x + .5f) / scale), (int)((y + .5f) / scale)));
            resized.Apply();

            return resized;
        }

		public static byte[] GetBytes(this Texture2D texture)
		{
            try
			{
                return texture.EncodeToPNG();
            }
            catch (Exception e)
			{
                ShellLog.LogError(e);
                return null;
            }
		}

        public static Texture2D LoadTexture(byte[] bytes)
        {
            if (bytes == null)
                return null;

            // The 2×2 size is a placeholder; LoadImage resizes the texture to the image.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return texture;
        }
    }
}

/*
 * Describes one cross-promotion ad format: the format string the server expects, whether it is a
 * video, and its nominal width and height packed into a Vector2.
 */
namespace AlreNor.Services.MetaGame.CrossPromotion
{
	using UnityEngine;

	public class CrossPromotionFormat
    {
        public string adsType { get; private set; }
        public bool isVideo { get; private set; }
        public Vector2 size { get; private set; }

        public CrossPromotionFormat(string adsType, int width, int height, bool isVideo = false)
        {
            this.adsType = adsType;
            this.isVideo = isVideo;
            this.size = new Vector2(width, height);
        }
    }
}

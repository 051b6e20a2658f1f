/*
 * Shows an image-based cross-promotion once the base class has loaded a promotion. It fetches the
 * media sprite, then enables the image and button, wires the click handler and sizes the element
 * to the screen, logging a warning if the sprite fails to load.
 */
namespace AlreNor.Services.MetaGame.CrossPromotion
{
    using UnityEngine;
    using UnityEngine.UI;
    using AlreNor.Tools.Extensions;

    public class CrossPromotionBanner : CrossPromotionBehaviour
    {
        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            // Unity UI objects must be touched on the main thread, which is why both the success
            // and error handlers use the main-thread continuations.
            promotion.PromotionMedia.GetSprite()
                .ThenInMainThread((sprite) =>
                {
                    Image.enabled = true;
                    Button.enabled = true;
                    Image.sprite = sprite;
                    // The listener is added only after the sprite arrives, so OnClickAds cannot
                    // run before the base class has stored the promotion it reads.
                    Button.onClick.AddListener(this.OnClickAds);
                    this.ResizeElement(this.GetComponent<RectTransform>());
                }).CatchInMainThread((err) =>
                {
					UI.UltimateConsole.ShellLog.LogWarning(UI.UltimateConsole.ShellLog.LogSource.CrossPromotion, err); 
                });
        }
    }
}

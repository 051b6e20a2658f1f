/*
 * A promotion pop-up that keeps its panel and close button hidden while loading, then loads the
 * promotion's media sprite.
 */
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionPopUp : CrossPromotionBehaviour
    {
        [SerializeField]
        private GameObject Panel;

        [SerializeField]
        private GameObject CrossButton;
        
        protected override void BeforeLoading()
        {
            Panel.SetActive(false);
            CrossButton.SetActive(false);
        }

        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            // The sprite arrives asynchronously, so the UI updates run on the main thread. The
            // click handler and a resize to this RectTransform are added only once the image is
            // ready; a load failure is only logged.
            promotion.PromotionMedia.GetSprite().ThenInMainThread(
                sprite =>
                {
                    Image.enabled = true;
                    Button.enabled = true;
                    Panel.SetActive(true);
                    CrossButton.SetActive(true);
                    Image.sprite = sprite;
                    Button.onClick.AddListener(OnClickAds);
                    ResizeElement(GetComponent<RectTransform>());
                }).CatchInMainThread((err) =>
            {
                ShellLog.LogError(ShellLog.LogSource.CrossPromotion, err);
            });
        }
    }
}

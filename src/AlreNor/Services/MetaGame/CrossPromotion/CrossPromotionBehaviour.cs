/*
 * Base component that loads one cross-promotion for its configured format the first time it is
 * enabled and hands it to a subclass to display. The image and button stay disabled until the
 * subclass turns them on. The loaded promotion is kept for the click handler, which opens the
 * tracked link and sends a click event to several analytics providers. ResizeElement scales the
 * element to fit a fraction of the screen while keeping the media's aspect ratio.
 */
namespace AlreNor.Services.MetaGame.CrossPromotion
{
    using UnityEngine;
    using UnityEngine.UI;
    using AlreNor.Services.ExternalServices.Analytics;
    using System.Collections.Generic;
    using AlreNor.Tools.Extensions;

    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public abstract class CrossPromotionBehaviour : MonoBehaviour
    {
        [SerializeField]
        protected CROSSPROMOTION_TYPE AdsType;
        [SerializeField]
        protected Image Image;
        [SerializeField]
        protected Button Button;
        /// <summary>
        /// Fractions of the screen width and height the element may fill; 0.8 allows 80% of each.
        /// </summary>
        [SerializeField]
        protected float widthScale = .8f;
        [SerializeField]
        protected float heightScale = .8f;

        public bool IsLoading { get; protected set; }

        private CrossPromotionModel _promotion;
        /// <summary>
        /// Makes the load happen once per component instance; later disable/enable cycles keep the
        /// first promotion.
        /// </summary>
        private bool alreadyEnabled = false;

        protected abstract void DisplayAds(CrossPromotionModel promotion);

        void OnEnable()
        {
            if (!alreadyEnabled)
            {
                alreadyEnabled = true;
                Image.enabled = false;
                Button.enabled = false;
                this.BeforeLoading();
                IsLoading = true;
                // DisplayAds runs inside a plain Then, not a main-thread one, so subclasses that
                // touch Unity objects must switch to the main thread themselves, as the banner
                // does.
                CrossPromotionController.GetPromotion(this.AdsType)
                    .Then((promo) =>
                    {
                        this._promotion = promo;
                        this.DisplayAds(promo);
                        return promo;
                    }).CatchInMainThread((err) =>
                    {
						UI.UltimateConsole.ShellLog.LogWarning(UI.UltimateConsole.ShellLog.LogSource.CrossPromotion, err);
                        this.FailedPromotion();
                        // Only the failure path clears IsLoading in this class.
                        IsLoading = false;
                    });
            }
        }

        protected virtual void BeforeLoading()
        { }

        protected virtual void FailedPromotion()
        { }

        protected virtual void OnClickAds()
        {
            // If no link matches a known platform, GetURL returns null and the click does nothing,
            // with no analytics event.
            var url = _promotion.Links.GetURL();
            if (url != null)
            {
                AnalyticsCenter.SendEvent(
                    "CROSSPROMO_CLICKED",
                    new Dictionary<string, object>()
                    {
                        { "APP_NAME", this._promotion.Name },
                        { "TYPE", this._promotion.AdsType }
                    },
                    AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// Takes the smaller of the two axis scales so the media fits both limits. Example:
        /// 1080x1920 screen, 0.8 factors, 728x90 media: x = 864/728 ≈ 1.19, y = 1536/90 ≈ 17.1, so
        /// the size becomes about 864x107.
        /// </summary>
        protected void ResizeElement(RectTransform transform)
        {
            float xScale = Screen.width * widthScale / this._promotion.PromotionMedia.Width;
            float yScale = Screen.height * heightScale  / this._promotion.PromotionMedia.Height;
            var scale = new Vector2(this._promotion.PromotionMedia.Width, this._promotion.PromotionMedia.Height);
            transform.sizeDelta =
                (xScale < yScale ? xScale : yScale) * scale;
        }
    }
}

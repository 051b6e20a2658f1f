/*
 * A UI view that shows one promotion type through the manager, hides its pieces until a promotion
 * arrives, and hides the video again when disabled. Its buttons open the store page, send a
 * request to the promotion link, and can pause the game behind a resume overlay.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.NET;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionMediasView : MonoBehaviour
    {
        /// <summary>
        /// Chosen in the inspector. It selects the promotion to show and, through OnValidate, the
        /// size of this view.
        /// </summary>
        [SerializeField]
        private CROSSPROMOTION_TYPE crossPromotionType;
        
        [SerializeField]
        private GameObject whiteContainer;
        
        [SerializeField]
        private RawImage videoContainer;
        
        [SerializeField]
        private Image image;

        [SerializeField]
        private Text gameTitle;

        [SerializeField]
        private Image shadow;

        [SerializeField]
        private Image adIcon;

        [SerializeField]
        private GameObject resumeOverlay;

        private string crossPromoUrl;
        private CrossPromotionModel promotedApplication;

        void OnEnable()
        {
            DisplayUI();
        }

        void DisplayUI()
        {
            // Every optional piece starts hidden, so a rejected or pending request leaves nothing
            // half-shown; no Catch is attached below, so on failure the view stays hidden.
            if (whiteContainer != null)
            {
                whiteContainer.SetActive(false);
            }
            
            if (videoContainer != null)
            {
                videoContainer.enabled = false;
            }

            if (image != null)
            {
                image.enabled = false;
            }
            
            if (adIcon != null)
            {
                adIcon.enabled = false;
            }
            
            if (shadow != null)
            {
                shadow.enabled = false;
            }
            
            if (CrossPromotionManager.Instance != null)
            {

                CrossPromotionManager.Instance.CheckAndDisplayCrossPromo(crossPromotionType).Then(
     (crossPromotionApp) =>
     {
         // Video promotions only enable the RawImage. Other promotions, or a video one with no
         // RawImage assigned, enable the Image and load its sprite.
         if (crossPromotionApp.IsVideo && videoContainer != null)
         {
             videoContainer.enabled = true;
         }
         else if (image != null)
         {
             image.enabled = true;
             crossPromotionApp.PromotionMedia.GetSprite().Then((sprite) => { image.sprite = sprite; });
         }
         
         promotedApplication = crossPromotionApp;
         // Stored for GoToStore, which sends a request to this link.
         crossPromoUrl = crossPromotionApp.Links.GetURL();

         if (gameTitle != null)
         {
             gameTitle.text = crossPromotionApp.Name;
         }

         if (whiteContainer != null)
         {
             whiteContainer.SetActive(true);
         }

         if (shadow != null)
         {
             shadow.enabled = true;
         }

         if (adIcon != null)
         {
             adIcon.enabled = true;
         }
     });
            }
        }

        void OnDisable()
        {
            // promotedApplication is set only after a successful display, so a view that never
            // showed anything skips hiding.
            if (promotedApplication != null)
            {
                if (CrossPromotionManager.Instance != null)
                {
                    CrossPromotionManager.Instance.HideCrossPromo(promotedApplication.Slug, crossPromotionType);
                }
            }
        }

        public void GoToStore()
        {
            if (resumeOverlay != null)
            {
                resumeOverlay.SetActive(true);

                // Pauses the game clock while the store is open; OnClickToResume sets it back to
                // 1.
                Time.timeScale = 0;
            }

            // Uses the Android app id for the store call regardless of platform.
            Singleton<AppstoreHandler>.Instance.openAppInStore(promotedApplication.AndroidAppId);
            
            WebRequest.GetRequest(crossPromoUrl);
        }

        public void OnClickToResume()
        {
            if (resumeOverlay != null)
            {
                Time.timeScale = 1;
                resumeOverlay.SetActive(false);    
            }
            else
            {
                ShellLog.Log(ShellLog.LogSource.CrossPromotion, "Need to defined a resumeOverlay in the CrossPromotionMediasView script");
            }   
        }

        public void OnValidate()
        {
            // Runs in the editor and sizes the RectTransform from the size registered for the
            // selected type.
            gameObject.GetComponent<RectTransform>().sizeDelta = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].size;
        }
    }
}

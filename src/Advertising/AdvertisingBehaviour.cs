/*
 * Sets up the shared ad service when the scene starts and shows a banner unless the ad shield
 * counts as purchased. The serialized fields supply interstitial pacing and the loading and
 * consent popup prefabs to AdsCenter. These prefabs are handed over before Init is called. A
 * "non_rewarded_collect" event hides the banner. Other buttons read the purchase flag exposed
 * here.
 */
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.CustomUserData;
using UnityEngine;
using UnityEngine.UI;

namespace Advertising
{
    using EventListenerCenter = AlreNor.Services.DevTools.EventListener.EventListenerCenter;

    public class AdvertisingBehaviour : MonoBehaviour
    {
        [SerializeField]
        private float minDelayBetweenInterstitial = 0;

        [SerializeField]
        private float maxDelayBetweenInterstitial = 30;

        [SerializeField]
        private int nbGamesBetweenInterstitial = 3;

        [SerializeField]
        private bool enableFirstAds = false;

        public bool IsLastMinuteHackNoAdsEnabled = true;
        
        /// <summary>
        /// While IsLastMinuteHackNoAdsEnabled is true (its default), the getter reports false
        /// whatever is saved. The setter still writes the value to DataSave under the key
        /// "IsAdShieldPurchased".
        /// </summary>
        public bool IsAdShieldPurchased
        {
            get
            {
                if(IsLastMinuteHackNoAdsEnabled)
                    return false;

                return DataSave.Get(nameof(IsAdShieldPurchased), false);
            }
            set { DataSave.Set(nameof(IsAdShieldPurchased), value); }
        }

        [SerializeField]
        private GameObject loadingScreenPrefab;

        [SerializeField]
        private Transform loadingParent;
        [SerializeField]
        private Transform gdprPopupParent;
        [SerializeField]
        private GDPRPopup gdprPopupPrefab;

        private const string NoBannerProductId = "com.ssr.noads";

        private void Start()
        {
            AdsCenter.SetLoadingScreen(loadingScreenPrefab, loadingParent);
            AdsCenter.SetCustomGDPR(gdprPopupPrefab, gdprPopupParent);
            AdsCenter.Init(minDelayBetweenInterstitial, maxDelayBetweenInterstitial, nbGamesBetweenInterstitial, enableFirstAds, null, null);
            if (!IsAdShieldPurchased)
            {
                AdsCenter.Instance.DisplayBanner();
            }
            // The subscription is tied to this GameObject, and the bool payload is ignored by the
            // handler.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("non_rewarded_collect",gameObject, OnNonRewardedCollectPressed);
        }

        private void OnNonRewardedCollectPressed(bool obj)
        {
            AdsCenter.Instance.HideBanner();
        }
    }
}

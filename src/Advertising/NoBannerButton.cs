/*
 * Removes its own button when the scene's AdvertisingBehaviour reports the ad shield owned or has
 * the no-ads flag set; otherwise it wires the click to OnClicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advertising
{
    [RequireComponent(typeof(Button))]
    public class NoBannerButton : MonoBehaviour
    {
        private AdvertisingBehaviour advertisingBehaviour;

        private void Awake()
        {
            advertisingBehaviour = FindObjectOfType<AdvertisingBehaviour>();
            // Needs an AdvertisingBehaviour in the scene. Destroy takes effect at frame end, so
            // the listener below is still added.
            if (advertisingBehaviour.IsAdShieldPurchased || advertisingBehaviour.IsLastMinuteHackNoAdsEnabled)
            {
                Destroy(gameObject);
            }
            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
        }
    }
}

/*
 * Removes its GameObject on wake-up whenever the scene's AdvertisingBehaviour has the no-ads flag
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advertising
{
    public class RestorePurchaseButton : MonoBehaviour
    {
        private void Awake()
        {
            if (FindObjectOfType<AdvertisingBehaviour>().IsLastMinuteHackNoAdsEnabled)
            {
                Destroy(gameObject);
            }
            GetComponent<Button>();
        }
    }
}

/*
 * Per-platform MoPub settings that Unity serializes for the inspector: an active flag, banner type
 * and position, two network ids, and id lists for each ad format.
 */
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads
{
    [System.Serializable]
    public class MoPubPlateformIds
    {
        /// <summary>
        /// Defaults to false, so the platform stays off until enabled.
        /// </summary>
        [SerializeField]
        internal bool isActive = false;
        [SerializeField]
        internal MoPubBase.BannerType bannerType;
        [SerializeField]
        internal MoPubBase.AdPosition bannerPosition;
        [SerializeField]
        internal string FyberId = null;
        [SerializeField]
        internal string OguryId = null;
        [SerializeField]
        internal string[] rewardedIds = { "REWARDED_ID" };
        [SerializeField]
        internal string[] interstitialIds = { "INTER_ID" };
        [SerializeField]
        internal string[] bannerIds = { "BANNER_ID" };
    }



}

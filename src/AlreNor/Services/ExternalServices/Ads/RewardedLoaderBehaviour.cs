/*
 * Relays the rewarded-ad loaded notification, which the ads provider raises when a video finishes
 * loading, to inspector-wired listeners through a UnityEvent.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.Events;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class RewardedLoaderBehaviour : MonoBehaviour
    {
        public UnityEvent RewardedReady;
        
        private void Awake()
        {
            // The notified bool value is ignored, so any arrival of this notification fires
            // RewardedReady.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>(AdsCenter.Notif_Rewarded_Loaded, gameObject, a =>
            {
                RewardedReady.Invoke();
            });
        }
    }
}

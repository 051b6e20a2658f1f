/*
 * Opens the ads consent popup on click; Awake wires the click handler and a "gamestart"
 * subscription, tied to this gameObject, that disables the button.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class PrivacySettingsButton : MonoBehaviour
    {
        void Awake()
        {
            var button = GetComponent<Button>();
            button.onClick.AddListener(OnClicked);
            // The bool payload is ignored, so any "gamestart" event disables the button for good.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, _ =>
            {
                button.interactable = false;
            }, null);
        }

        void OnClicked()
        {
            AdsCenter.Instance.ShowGDPRPopUp(true);
        }
    }
}

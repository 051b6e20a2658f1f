using UnityEngine;
using UnityEngine.UI;
using AlreNor.Services.DevTools.EventListener;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class PrivacySettingsButton : MonoBehaviour
    {
        void Awake()
        {
            var button = GetComponent<Button>();
            button.onClick.AddListener(OnClicked);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, _ =>
            {
                button.interactable = false;
            }, null);
        }

        void OnClicked()
        {
        }
    }
}

/*
 * Collect button for the welcome-back reward. It stays non-interactable until SetReward supplies
 * the amount and the menu. A click then disables it, adds the reward through UpgradeMenu.Collect
 * and sends OnCollected upward to WelcomeBackScreen.
 */
using AlreNor.Services.ExternalServices.Analytics;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WelcomeBack
{
    [RequireComponent(typeof(Button))]
    public class WelcomeBackCollectButton : MonoBehaviour
    {
        // Unity methods

        void Awake()
        {
            GetComponent<Button>().interactable = false;
        }


        // Methods

        public void SetReward(int reward, UpgradeMenu upgradeMenu)
        {
            var button = GetComponent<Button>();
            button.interactable = true;
            button.onClick.AddListener(() =>
            {
                // Disabled first so that a second click cannot collect twice.
                button.interactable = false;
                upgradeMenu.Collect(reward);
                SendMessageUpwards("OnCollected");
            });
        }
    }
}

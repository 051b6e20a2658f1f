/*
 * Ad-gated collect button. SetReward stores the amount and shows it in priceText. A click disables
 * the button and plays a video ad. Either outcome collects money and sends OnCollected upward: a
 * watched ad pays the full amount, and a failed ad pays half.
 */
using AlreNor.Services.ExternalServices.Analytics;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WelcomeBack
{
    public class WelcomeBackRewardedCollectButton : MonoBehaviour
    {
        [SerializeField] private Text priceText;

        private int amount;

        public void SetReward(int reward, UpgradeMenu upgradeMenu)
        {
            amount = reward;
            GetComponent<Button>().onClick.AddListener(()=> OnClicked(upgradeMenu));
            priceText.text = MoneyFormatter.Format(reward);
        }

        void OnClicked(UpgradeMenu upgradeMenu)
        {
            GetComponent<Button>().interactable = false;
            GameEvents.OpenMenu("adstime");
            SDKController.instance.ShowVideo(() => OnAdSeen(upgradeMenu), () => OnAdFailed(upgradeMenu));
            FX.Haptic.Heavy();
        }

        void OnAdSeen(UpgradeMenu upgradeMenu)
        {
            // Unity's null check here also catches a menu that was destroyed while the ad played.
            if (upgradeMenu == null)
            {
                return;
            }

            upgradeMenu.Collect(amount);
            SendMessageUpwards("OnCollected");
        }

        private void OnAdFailed(UpgradeMenu upgradeMenu)
        {
            // WelcomeBackScreen passes twice the base reward, so half gives back the base,
            // truncated. For example, 401 gives 200.
            upgradeMenu.Collect((int) (amount / 2f));
            SendMessageUpwards("OnCollected");
        }
    }
}

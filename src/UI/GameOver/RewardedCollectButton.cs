/*
 * Offers a multiplied end-of-race reward behind a video ad. Each SetReward call raises a saved
 * display counter, capped at 4, and the multiplier is that counter plus one. A watched ad pays the
 * multiplied amount and resets the counter, while a failed ad pays the base amount. Both paths
 * then leave through MenuDirector.ReloadScene.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    [RequireComponent(typeof(Button))]
    public class RewardedCollectButton : MonoBehaviour
    {
        [SerializeField] private Text moneyAmountText;
        
        [SerializeField] private Text moneyBonusText;
        
        private int DisplayCount
        {
            get
            {
                // The setter writes under saveKey, which only this getter assigns, so the count
                // must be read before it is set; the increment in SetReward reads first.
                saveKey = "double_reward_display_count";
                return DataSave.Get(saveKey, 0);
            }
            set
            {    
                DataSave.Set<int>(saveKey, Mathf.Min(MaxBonus, value));
            }
        }

        private const int MaxBonus = 4;

        private int moneyAmount;

        private string saveKey;

        private bool clicked;
        private Button button;
        private bool isVictory;
        
        private void Start()
        {
            button = GetComponent<Button>();
        }

        public void SetReward(int amount, bool victory)
        {
            DisplayCount++;
            // Example: a stored count of 1 becomes 2, giving multiplier 3, so an amount of 100
            // shows as 300 and x3. At the cap the count stays 4 and the multiplier is 5.
            int multiplier = DisplayCount + 1;
            moneyAmount = amount * multiplier;
            moneyAmountText.text = MoneyFormatter.Format(moneyAmount);
            moneyBonusText.text = $"x{multiplier}";
            isVictory = victory;
            GetComponent<Button>().onClick.AddListener(ButtonClicked);
        }

        private void Update()
        {
        }

        private void ButtonClicked()
        {
            clicked = true;
            button.interactable = false;
            UpgradeMenu.HasCollectedMoney = true;
            AlreNor.Services.ExternalServices.Analytics.GameEvents.OpenMenu("adstime");
            Debug.Log("Try Display Rewarded EndGame");
            SDKController.instance.ShowVideo(AdSeen, AdFailed);
            FX.Haptic.Heavy();
        }

        private void AdSeen()
        {
            DisplayCount = 0;
            GetComponentInParent<MenuDirector>().Collect(moneyAmount);
            MenuDirector.ReloadScene(isVictory);
        }

        private void AdFailed()
        {
            // Dividing by the unchanged count plus one undoes the multiplier, so 500 at x5 pays
            // 100.
            GetComponentInParent<MenuDirector>().Collect(moneyAmount / (DisplayCount + 1));
            MenuDirector.ReloadScene(isVictory);
        }
    }
}

/*
 * Buys one upgrade type from the parent UpgradeMenu. While the upgrade is affordable, a click
 * spends coins. When a refresh finds it unaffordable, a one-second cooldown switches the button
 * permanently to rewarded mode, where a click plays a video ad and a watched ad grants the upgrade
 * for free. Each purchase spawns particle effects on the player, calls the player's OnUpgrade,
 * notifies ancestors and plays a heavy haptic. "reset_player" reloads the effect list from the
 * player, and "gamestart" makes the button non-interactable.
 */
using AlreNor.Services.ExternalServices.Analytics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;

namespace UI.Upgrade
{
    public class UpgradeButton : MonoBehaviour
    {
        [SerializeField] private List<ParticleSystem> fx = new List<ParticleSystem>();
        [SerializeField] private UpgradeMenu.Upgrade upgrade;

        private UpgradeMenu upgradeMenu;
        private Button button;
        /// <summary>
        /// Only TriggerCooldown sets this, and nothing in this class clears it, so the coin path
        /// never comes back.
        /// </summary>
        private bool isRewardedMode;
        private Animator animator;
        private bool isClicked;

        const float Cooldown = 1.0f;

        // Unity methods

        private void Awake()
        {
            button = GetComponent<Button>();
            animator = GetComponent<Animator>();
            upgradeMenu = GetComponentInParent<UpgradeMenu>();

            RefreshDisplay();
            button.onClick.AddListener(CoinButtonClick);

            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("reset_player", gameObject, PlayerReset);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, a => button.interactable = false);
        }

        void PlayerReset(bool obj)
        {
            // Replaces the serialized list with the player's child particle systems, inactive ones
            // included, whose names contain "Upgrade".
            fx = new List<ParticleSystem>(Snowboarder.Player().GetComponentsInChildren<ParticleSystem>(true))
                .FindAll(p => p.name.Contains("Upgrade"));
        }

        void CoinButtonClick()
        {
            Purchased(false);
        }

        [ContextMenu("Refresh")]
        public void RefreshDisplay()
        {
            if (isRewardedMode)
            {
                // isClicked keeps the button non-interactable while an ad is pending.
                button.interactable = !isClicked && IsRewardedReady();
            }
            else
            {
                bool purchasable = upgradeMenu.IsPurchasable(upgrade);
                button.interactable = purchasable;

                if (!purchasable)
                {
                    TriggerCooldown();
                }
            }
        }

        private void TriggerCooldown()
        {
            // Because the flag is set before the coroutine starts, RefreshDisplay never reaches
            // this method a second time.
            isRewardedMode = true;
            StopAllCoroutines();
            StartCoroutine(ChangeToRewardedMode());
        }

        IEnumerator ChangeToRewardedMode()
        {
            yield return new WaitForSeconds(Cooldown);
            animator.SetLayerWeight(1, 1);
            // Removes the coin listener added in Awake. Listeners set in the Inspector are not
            // removed by RemoveAllListeners.
            this.button.onClick.RemoveAllListeners();
            this.button.onClick.AddListener(RewardedButtonClick);
            this.button.interactable = true;
        }

        void RewardedButtonClick()
        {
            isClicked = true;
            GameEvents.OpenMenu("adstime");
            Debug.Log("Try Display Rewarded Upgrade");
            SDKController.instance.ShowVideo(AdSeen, AdFailed);
            // This runs as soon as ShowVideo returns, not after either ad callback.
            GameEvents.OpenMenu("mainmenu");
        }

        void AdSeen()
        {
            isClicked = false;
            Purchased(forFree: true);
        }

        void AdFailed()
        {
            isClicked = false;
            RefreshDisplay();
        }

        static bool IsRewardedReady()
        {
            // Always returns true, so in rewarded mode interactability depends only on isClicked.
            return true;
        }

        void Purchased(bool forFree = false)
        {
            // forFree skips the coin deduction. PurchaseUpgrade then broadcasts RefreshDisplay,
            // which re-evaluates this button too.
            this.GetComponentInParent<UpgradeMenu>().PurchaseUpgrade(this.upgrade, forFree);
            var player = Snowboarder.Player();
            SpawnFx(player);
            player.OnUpgrade();
            // Reaches receivers on this object and its ancestors, such as TutorialTrigger's
            // OnMoneyChanged.
            gameObject.SendMessageUpwards("OnMoneyChanged");
            FX.Haptic.Heavy();
        }

        void SpawnFx(Component player)
        {
            foreach (var prefab in fx)
            {
                // Skips entries that are null or whose objects have been destroyed.
                if (prefab == null)
                {
                    continue;
                }

                var instance = Instantiate(prefab, player.transform);
                // Activated explicitly because the systems collected in PlayerReset may be
                // inactive.
                instance.gameObject.SetActive(true);
            }
        }
    }
}

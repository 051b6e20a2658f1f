/*
 * Shows the notification while a newly unlocked skin is pending and its tab is not open; disabling
 * the notification clears that flag.
 */
using UI.Upgrade;
using UnityEngine;

namespace UI.Shop
{
    public class NewSkinNotification : UpgradeNotification
    {
        private void OnDisable()
        {
            ShopMenu.hasUnlockedNewSkin = false;
        }

        protected override bool ShouldDisplay()
        {
            return !IsShown && ShopMenu.hasUnlockedNewSkin;
        }
    }
}

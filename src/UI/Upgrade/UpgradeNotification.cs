/*
 * Each frame shows or hides its child image and text according to ShouldDisplay. By default that
 * is true when the parent tab is not shown and the parent UpgradeMenu can buy any upgrade.
 * Subclasses override ShouldDisplay to use other conditions.
 */
using EasyUtils.EasyUpgradeWindow;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
    public class UpgradeNotification : MonoBehaviour
    {
        private Tab tab;
        private UpgradeMenu upgradeMenu;
        private Image image;
        private Text text;

        protected bool IsShown => tab.IsShown;

        void Start()
        {
            text = GetComponentInChildren<Text>(true);
            image = GetComponentInChildren<Image>(true);

            tab = GetComponentInParent<Tab>();
            upgradeMenu = GetComponentInParent<UpgradeMenu>();

            RefreshDisplay();
        }

        protected void Update()
        {
            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            SetDisplay(ShouldDisplay());
        }

        protected virtual bool ShouldDisplay()
        {
            return !IsShown && upgradeMenu.CanPurchaseAnyUpgrade();
        }

        /// <summary>
        /// Only the two components are toggled, so this object keeps receiving Update calls.
        /// </summary>
        private void SetDisplay(bool display)
        {
            image.enabled = display;
            text.enabled = display;
        }
    }
}

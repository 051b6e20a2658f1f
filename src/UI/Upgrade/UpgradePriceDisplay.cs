/*
 * Shows the parent UpgradeMenu's price for the chosen upgrade, formatted without a currency sign,
 * set once on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
    public class UpgradePriceDisplay : MonoBehaviour
    {
        [SerializeField] private UpgradeMenu.Upgrade upgrade;
        
        private void Awake()
        {
            RefreshDisplay();
        }
        
        private void RefreshDisplay()
        {
            int price = GetComponentInParent<UpgradeMenu>().GetUpgradePrice(upgrade);
            GetComponent<Text>().text = MoneyFormatter.FormatWithoutCurrencySign(price);
        }
    }
}

/*
 * Shows the saved money balance as currency text, on Awake and whenever UpgradeMenu broadcasts
 * RefreshDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
    public class MoneyDisplay : MonoBehaviour
    {
        void Awake()
        {
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            var amount = UpgradeMenu.Money;
            GetComponent<Text>().text = MoneyFormatter.Format(amount);
        }
    }
}

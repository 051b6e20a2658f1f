/*
 * Shows one upgrade's level as "LVL n". UpgradeMenu's BroadcastMessage also reaches RefreshDisplay
 * after each purchase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
    public class CurrentUpgradeLevelDisplay : MonoBehaviour
    {
        [SerializeField] UpgradeMenu.Upgrade upgrade;

        void Awake()
        {
            RefreshDisplay();
        }

        void RefreshDisplay()
        {
            int level = GetComponentInParent<UpgradeMenu>().GetUpgradeLevel(upgrade);
            // Stored levels start at 0, so level 0 displays as "LVL 1".
            GetComponent<Text>().text = string.Format("LVL {0}", level + 1);
        }
    }
}

/*
 * Maps the upgrade's level, out of 50, linearly onto min..max and shows it with one decimal and
 * the unit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
    public class UpgradeValueDisplay : MonoBehaviour
    {
        [SerializeField] private UpgradeMenu.Upgrade type;
        [SerializeField] private string unit;
        [SerializeField] private float min;
        [SerializeField] private float max;

        void Awake()
        {
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            const int MAX_UPGRADE_LEVEL = 50;
            
            // For example, level 25 with min 10 and max 20 gives a ratio of 0.5 and shows 15.0;
            // levels above 50 go past max.
            float levelRatio = GetComponentInParent<UpgradeMenu>().GetUpgradeLevel(type) / (float)MAX_UPGRADE_LEVEL;
            GetComponent<Text>().text = $"{levelRatio * (max - min) + min:F1}{unit}";
        }
    }
}

/*
 * Holds the label of one restore currency button; SetText writes the price shown on it into the
 * serialized Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.DailyRewards
{
    public class CustomDailyRewardRestoreCurrencyButton : MonoBehaviour
    {
        [SerializeField] private Text text;

        public void SetText(string value)
        {
            text.text = value;
        }
    }
}

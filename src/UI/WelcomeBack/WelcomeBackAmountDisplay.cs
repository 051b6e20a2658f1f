/*
 * Shows the welcome-back reward amount as currency text.
 */
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WelcomeBack
{
    [RequireComponent(typeof(Text))]
    public class WelcomeBackAmountDisplay : MonoBehaviour
    {
        public void SetReward(int reward)
        {
            GetComponent<Text>().text = MoneyFormatter.Format(reward);
        }
    }
}

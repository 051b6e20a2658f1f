/*
 * Writes an earning amount, formatted by MoneyFormatter, into the sibling Text; MenuDirector
 * supplies the value after a race.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    [RequireComponent(typeof(Text))]
    public class EndOfRaceEarningDisplay : MonoBehaviour
    {
        public void SetReward(int earning)
        {
            GetComponent<Text>().text = MoneyFormatter.Format(earning);
        }
    }
}

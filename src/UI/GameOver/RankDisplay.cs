/*
 * Rewrites the sibling Text every frame with RankIndicator's last player rank, which reads -1
 * until a rank has been computed.
 */
using UI.InGame;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    [RequireComponent(typeof(Text))]
    public class RankDisplay : MonoBehaviour
    {
        private void Update()
        {
            GetComponent<Text>().text = $"{RankIndicator.LastPlayerRank}";
        }
    }
}

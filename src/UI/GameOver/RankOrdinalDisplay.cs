/*
 * Shows an ordinal prefix for the player's last rank, read again every frame.
 */
using System.Collections.Generic;
using UI.InGame;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    [RequireComponent(typeof(Text))]
    public class RankOrdinalDisplay : MonoBehaviour
    {
        private List<string> ordinalStrings = new List<string>
        {
            "第","第","第","第"
        };
        
        private void Update()
        {
            // Clamping maps rank 1 to index 0 and any rank above 4 to index 3; the initial rank of
            // -1 gives -2, which clamps to 0.
            var index = Mathf.Clamp(RankIndicator.LastPlayerRank - 1, 0, ordinalStrings.Count - 1);
            GetComponent<Text>().text = ordinalStrings[index] ?? "";
        }
    }
}

/*
 * Shows the first level index of the current special-level interval, plus offset, between prefix
 * and suffix.
 */
using LevelDesign;
using UnityEngine;
using UnityEngine.UI;

namespace UI.StartMenu
{
    public class CurrentRaceDisplay : MonoBehaviour
    {
        [SerializeField] protected int offset;

        [SerializeField] protected string prefix;
        [SerializeField] protected string suffix;

        protected int intervalStart;

        protected void Awake()
        {
            // Rounds down to a multiple of the interval; for example, index 7 with interval 5
            // gives 5.
            intervalStart = Mathf.FloorToInt(LevelBuilder.CurrentLevelIndex / (float)LevelBuilder.SpecialLevelInterval) * LevelBuilder.SpecialLevelInterval;
            GetComponent<Text>().text = $"{prefix}{intervalStart + offset}{suffix}";
        }
    }
}

/*
 * Writes the prefix and the current level index shifted by offset into the child Text once on
 * Awake; for example, index 0 with offset 1 shows prefix1.
 */
using LevelDesign;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InGame
{
    public class RaceDisplay : MonoBehaviour
    {
        [SerializeField] private string prefix;
        [SerializeField] private int offset;

        private void Awake()
        {
            int index = LevelBuilder.CurrentLevelIndex;

            GetComponentInChildren<Text>().text = $"{prefix}{index + offset}";
        }
    }
}

/*
 * Inspector debug override that, when active, makes ScoreLaw use a fixed score.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    internal class DebugProbability
    {
        [SerializeField]
        internal bool IsActive;
        [SerializeField]
        internal float DebugScore;

    }
}

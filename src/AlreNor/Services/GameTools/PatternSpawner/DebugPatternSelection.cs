/*
 * Inspector debug override that, when active, makes DifficultyPicker use a fixed difficulty tag
 * and pattern index.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    internal class DebugPatternSelection
    {
        [SerializeField]
        internal bool IsActive;
        [SerializeField]
        internal int DifficultyTag;
        [SerializeField]
        internal int PatternIndex;
    }


}

/*
 * Inspector data for a stage range and its ordered pattern steps. IsInRange tests both bounds
 * inclusively, so FromStage 3 and ToStage 5 match stages 3, 4 and 5. The comparison operators
 * order definitions by ToStage alone, which StageLaw uses as a fallback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    internal class LevelDefinition
    {

        [Tooltip("Inclusive number")]
        [SerializeField]
        internal int FromStage;
        [Tooltip("Inclusive number")]
        [SerializeField]
        internal int ToStage;
        [SerializeField]
        internal List<PatternSelection> Patterns;


        internal bool IsInRange(int StageIndex)
        {
            return FromStage <= StageIndex && StageIndex <= ToStage;
        }

        public static bool operator >(LevelDefinition a, LevelDefinition b)
        {
            return a.ToStage > b.ToStage;
        }

        public static bool operator <(LevelDefinition a, LevelDefinition b)
        {
            return a.ToStage < b.ToStage;
        }
    }
}

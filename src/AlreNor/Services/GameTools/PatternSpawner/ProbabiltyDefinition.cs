/*
 * One weighted entry: a difficulty tag and its relative chance of being drawn.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    internal class ProbabiltyDefinition
    {
        [SerializeField]
        internal int Difficulty;
        [SerializeField]
        internal int Weight;
    }
}

/*
 * One step of a level: a difficulty tag, plus either a fixed index or a random pick.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    internal class PatternSelection
    {



        [SerializeField]
        internal int Difficulty;
        [SerializeField]
        internal bool IsRandom;
        [SerializeField]
        internal int Index;
    }
}

/*
 * Serializable data describing a level range and the deck patterns assigned to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    [Serializable]
    internal class ProceduralStageLevel
    {
        [SerializeField] private string LevelDescription;
        
        [Tooltip("Includes this value")]
        [SerializeField] internal int FromLevel;
        
        [Tooltip("Includes this value")]
        [SerializeField] internal int ToLevel;
        
        [SerializeField] internal List<ProceduralStagePattern> Patterns;

        /// <summary>
        /// Both ends count: FromLevel 3 and ToLevel 5 match levels 3, 4 and 5 but not 6.
        /// </summary>
        internal bool isInThisRange(int level)
        {
            return level >= FromLevel && level <= ToLevel;
        }
    }

    [Serializable]
    internal class ProceduralStagePattern
    {
        /// <summary>
        /// Holds a deck name and an index, the same two values DeckPicker reads from its request.
        /// </summary>
        [SerializeField] internal string DeckName;
        [SerializeField] internal bool isRandom;
        [SerializeField] internal int index;
    }
}

/*
 * Score band for endless play that picks a deck name by weight.
 */
using System;
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    [Serializable]
    internal class ProceduralInfiniteConfig
    {
        [SerializeField] private string Description;
        /// <summary>
        /// Highest score, inclusive, for which InfiniteChooser uses this config.
        /// </summary>
        [SerializeField] internal int UntilScore;
        [SerializeField] internal List<ProceduralInfiniteWeight> Probabilities;


        internal string RandomDeckName()
        {
            float totalWeight = 0;
            foreach (var p in Probabilities)
            {
                totalWeight += p.Weight;
            }

            // Weighted draw: weights 1 and 3 give a total of 4; a roll of 0.5 returns the first
            // deck, while a roll of 2 passes the cumulative 1 and returns the second deck at
            // cumulative 4.
            var random = UnityEngine.Random.Range(0, totalWeight);

            totalWeight = 0;
            foreach (var p in Probabilities)
            {
                totalWeight += p.Weight;
                if (totalWeight >= random)
                    return p.DeckName;
            }

            return Probabilities.Last().DeckName;
        }
    }

    [Serializable]
    internal class ProceduralInfiniteWeight
    {
        [SerializeField] internal string DeckName;
        [SerializeField] internal float Weight;
    }
}

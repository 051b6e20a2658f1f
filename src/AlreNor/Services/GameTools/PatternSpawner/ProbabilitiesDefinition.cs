/*
 * Weighted difficulty table that ScoreLaw uses for scores below MaxValue. GetRandomDifficulty sums
 * the weights and draws one entry in proportion to its weight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    internal class ProbabilitiesDefinition
    {
        [SerializeField]
        internal float MaxValue;
        [SerializeField]
        internal List<ProbabiltyDefinition> Probabilities;

        internal int GetRandomDifficulty()
        {
            int weight = 0;
            foreach(ProbabiltyDefinition df in Probabilities)
            {
                weight += df.Weight;
            }

            // Draws from 1 to the total inclusive and subtracts weights in order. With weights 2
            // and 3, draws 1 to 2 pick the first entry and 3 to 5 the second. A zero total, or an
            // empty list, returns 0.
            int rnd = Random.Range(1, weight + 1);
            foreach (ProbabiltyDefinition df in Probabilities)
            {
               rnd -= df.Weight;
                if (rnd <= 0)
                {
                    return df.Difficulty;
                }
            }
            return 0;
        }

    }
}

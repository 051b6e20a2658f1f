/*
 * Spawn law that turns a score into a difficulty and asks the picker for a random pattern of that
 * difficulty. The score comes from the parameters, unless the debug setting is active and
 * overrides it. GetRandomDifficulty picks a table by score and draws a weighted difficulty from
 * it. The new parameter set holds that difficulty plus any position passed in.
 */
using RSG;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    public class ScoreLaw : ISpawnLaw
    {
        [SerializeField]
        internal List<ProbabilitiesDefinition> DifficultyLevels;
        [SerializeField]
        internal DebugProbability DebugProbability;


        public IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters)
        {
            if (!DebugProbability.IsActive && !parameters.ContainsKey( PatternSpawnerManager.SCORE_KEY))
            {
                return Promise<PatternController>.Rejected(new System.SystemException("No " + PatternSpawnerManager.SCORE_KEY + " founded in parameters."));
            }
            // The value is unboxed as float, so the score must be boxed as a float, not an int or
            // double.
            float Score = parameters.ContainsKey(PatternSpawnerManager.SCORE_KEY) ? (float)parameters[PatternSpawnerManager.SCORE_KEY] : DebugProbability.DebugScore;

            if (DebugProbability.IsActive)
            {
                Score = DebugProbability.DebugScore;
            }
            int difficulty = GetRandomDifficulty(Score);

            Dictionary<string, object> resultParams = new Dictionary<string, object>() { { PatternSpawnerManager.DIFFICULTY_KEY, difficulty} };

            if (parameters.ContainsKey(PatternSpawnerManager.POSITION_KEY))
            {
                resultParams.Add(PatternSpawnerManager.POSITION_KEY, parameters[PatternSpawnerManager.POSITION_KEY]);
            }

            return patternPicker.GetRandomPattern(resultParams);
        }

        internal int GetRandomDifficulty(float value)
        {
            // With exactly one table, its MaxValue is ignored. With several, tables are tried in
            // list order: for maxima 100 and 500, a score of 250 uses the second and a score of
            // 500 or more gives difficulty 0.
            if(DifficultyLevels.Count == 1)
            {
                return DifficultyLevels[0].GetRandomDifficulty();
            }
            foreach(ProbabilitiesDefinition lvl in DifficultyLevels)
            {
                if(value < lvl.MaxValue)
                {
                    return lvl.GetRandomDifficulty();
                }
            }
            return 0;
        }

    }


}

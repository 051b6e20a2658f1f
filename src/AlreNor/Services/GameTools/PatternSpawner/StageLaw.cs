/*
 * Spawn law that follows a scripted sequence. The level parameter selects a LevelDefinition and
 * the pattern parameter selects a step within it. The step's difficulty and index go to the
 * picker's random path when the step is random, and to its specific path otherwise.
 * GetLengthOfLevel reports how many steps a level has. An active debug level replaces the level
 * number in every method.
 */
using RSG;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{



    [System.Serializable]
    public class StageLaw : ISpawnLaw
    {


        [SerializeField]
        internal List<LevelDefinition> LevelDefinitions;
        [SerializeField]
        internal DebugLevel DebugLevel;


        public IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters)
        {
            if (!DebugLevel.IsActive)
            {
                if (!parameters.ContainsKey(PatternSpawnerManager.LEVEL_KEY))
                {
                    return Promise<PatternController>.Rejected(new System.Exception("No parameter level founded."));
                }
                if (!parameters.ContainsKey(PatternSpawnerManager.PATTERN_KEY))
                {
                    return Promise<PatternController>.Rejected(new System.Exception("No parameter pattern founded."));
                }
            }

            int Level = parameters.ContainsKey(PatternSpawnerManager.LEVEL_KEY) ? (int)parameters[PatternSpawnerManager.LEVEL_KEY] : DebugLevel.LevelIndex;
            // Without debug a pattern key is required; with debug active a missing one starts at
            // step 0.
            int Index = parameters.ContainsKey(PatternSpawnerManager.PATTERN_KEY) ? (int)parameters[PatternSpawnerManager.PATTERN_KEY] : 0;

            if (DebugLevel.IsActive)
            {
                Level = DebugLevel.LevelIndex;

            }
            LevelDefinition definition = GetCurrentLevelDefinition(Level);

            // An index past the end is clamped to the last step, so the final pattern repeats.
            if (Index >= definition.Patterns.Count)
            {
                Index = definition.Patterns.Count - 1;
            }
            PatternSelection pattern = definition.Patterns[Index];

            Dictionary<string, object> resultParams = new Dictionary<string, object>() {
                { PatternSpawnerManager.DIFFICULTY_KEY, pattern.Difficulty},
                 {PatternSpawnerManager.INDEX_KEY, pattern.Index }
            };


            if (pattern.IsRandom)
            {
                // A random step still sends its Index, but DifficultyPicker.GetRandomPattern
                // replaces it with a random one.
                return patternPicker.GetRandomPattern(resultParams);
            }
            else
            {
                return patternPicker.GetSpecificPattern(resultParams);
            }

        }


        public int GetLengthOfLevel(int level)
        {
            if (DebugLevel.IsActive)
            {
                level = DebugLevel.LevelIndex;

            }
            return GetCurrentLevelDefinition(level).Patterns.Count;

        }

        internal LevelDefinition GetCurrentLevelDefinition(int levelIndex)
        {
            LevelDefinition lastLevel = null;
            if (DebugLevel.IsActive)
            {
                levelIndex = DebugLevel.LevelIndex;

            }
            // Negative level numbers are treated as level 0.
            if (levelIndex < 0)
            {
                levelIndex = 0;
            }
            // Returns the first definition whose range holds the level. If none does, it returns
            // the one with the highest ToStage: with ranges 0 to 4 and 5 to 9, level 12 uses 5 to
            // 9. An empty list returns null.
            foreach (LevelDefinition level in LevelDefinitions)
            {
                if (level.IsInRange(levelIndex))
                {
                    return level;
                }
                else if (lastLevel == null || lastLevel < level)
                {
                    lastLevel = level;
                }
            }
            return lastLevel;
        }



    }


}

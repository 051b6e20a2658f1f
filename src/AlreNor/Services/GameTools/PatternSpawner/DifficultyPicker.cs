/*
 * Picks patterns from lists tagged by difficulty, spawns them, and chains each new pattern to the
 * end point of the previous one. GetRandomPattern resolves the difficulty, draws a random index
 * from the matching list, writes it into the parameters and hands over to GetSpecificPattern.
 * GetSpecificPattern finds the list with the matching tag and takes the pattern at the index,
 * which returns itself or a free clone. It spawns that pattern at OldEnd and moves OldEnd to the
 * pattern's end point. Failures come back as rejected promises, and an active debug selection
 * overrides both difficulty and index.
 */
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    public class DifficultyPicker : IPatternPicker
    {
        /// <summary>
        /// Where the next pattern is placed; null places it at the world origin. Each spawn
        /// replaces it with the new pattern's end point, so spawned patterns form a continuous
        /// chain.
        /// </summary>
        [SerializeField]
        internal Transform OldEnd;
        [SerializeField]
        internal List<PatternControllerLevelList> Difficulties;
        [SerializeField]
        internal DebugPatternSelection DebugPattern;
        public IPromise<PatternController> GetRandomPattern(Dictionary<string, object> parameters)
        {
            // With debug active, a missing difficulty falls back to the debug tag instead of being
            // rejected.
            if (!DebugPattern.IsActive && !parameters.ContainsKey(PatternSpawnerManager.DIFFICULTY_KEY))
            {
                return Promise<PatternController>.Rejected(new System.SystemException("No " + PatternSpawnerManager.DIFFICULTY_KEY + " key founded."));
            }

            int Difficulty = parameters.ContainsKey(PatternSpawnerManager.DIFFICULTY_KEY) ? (int)parameters[PatternSpawnerManager.DIFFICULTY_KEY] : DebugPattern.DifficultyTag;
            PatternControllerLevelList level = null;
            // If several lists share a tag, this loop keeps the last match, while
            // GetSpecificPattern uses the first.
            foreach (PatternControllerLevelList difficulty in Difficulties)
            {
                if (difficulty.Tag == Difficulty)
                {
                    level = difficulty;
                }
            }
            // The caller's dictionary is edited in place. Any old index is removed first so that
            // Add does not throw on a duplicate key.
            if (parameters.ContainsKey(PatternSpawnerManager.INDEX_KEY))
            {
                parameters.Remove(PatternSpawnerManager.INDEX_KEY);
            }
            // When no list matches, index 0 is written. Without debug, GetSpecificPattern then
            // rejects with no difficulty level found.
            parameters.Add(PatternSpawnerManager.INDEX_KEY, level != null ? level.GetRandomIndex() : 0);
            return this.GetSpecificPattern(parameters);


        }

        public IPromise<PatternController> GetSpecificPattern(Dictionary<string, object> parameters)
        {
            if (!DebugPattern.IsActive)
            {
                if (!parameters.ContainsKey(PatternSpawnerManager.DIFFICULTY_KEY))
                {
                    return Promise<PatternController>.Rejected(new System.SystemException("No " + PatternSpawnerManager.DIFFICULTY_KEY + " key founded."));
                }
                else if (!parameters.ContainsKey(PatternSpawnerManager.INDEX_KEY))
                {
                    return Promise<PatternController>.Rejected(new System.SystemException("No " + PatternSpawnerManager.INDEX_KEY + " key founded."));
                }
            }
            int Difficulty = parameters.ContainsKey(PatternSpawnerManager.DIFFICULTY_KEY) ? (int)parameters[PatternSpawnerManager.DIFFICULTY_KEY] : DebugPattern.DifficultyTag;
            int Index = parameters.ContainsKey(PatternSpawnerManager.INDEX_KEY) ? (int)parameters[PatternSpawnerManager.INDEX_KEY] : DebugPattern.PatternIndex;

            // Debug values replace any difficulty and index that were supplied.
            if (DebugPattern.IsActive)
            {
                Difficulty = DebugPattern.DifficultyTag;
                Index = DebugPattern.PatternIndex;
            }
            PatternController pattern = null;
            foreach (PatternControllerLevelList level in Difficulties)
            {
                if (level.Tag == Difficulty)
                {
                    int counter = 0;
                    // Up to ten attempts. The pattern stays null after all of them when the index
                    // is outside the list.
                    do
                    {
                        pattern = level.GetSpecificPattern(Index);
                        if (pattern != null)
                        {
                            pattern = pattern.CheckBeforeSpawn();
                        }
                        counter++;
                    } while (pattern == null && counter < 10);

                    if (pattern == null)
                    {
                        return Promise<PatternController>.Rejected(new System.SystemException("No Pattern founded for difficulty : " + Difficulty + " or index : " + Index));
                    }
                    // Spawn marks the pattern as in use before it is positioned, so later
                    // CheckBeforeSpawn calls for the same entry pass over it.
                    pattern.Spawn();
                    pattern.MyTransform.position = OldEnd != null ? OldEnd.position : Vector3.zero;
                    // A pattern whose end point is null sends the next pattern to the origin.
                    OldEnd = pattern.GetEndPoint();
                    return Promise<PatternController>.Resolved(pattern);
                }
            }
            return Promise<PatternController>.Rejected(new System.SystemException("No difficulty level founded for difficulty : " + Difficulty));

        }
    }


}

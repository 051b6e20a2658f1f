/*
 * Spawns patterns by combining a picker with a spawn law, both chosen through inspector enums.
 * SpawnPattern resolves the picker (only the difficulty picker here) and the law (score or stage).
 * The law then builds the picker's parameters, and each resolved pattern is recorded in the
 * spawned list. Reset despawns every recorded pattern, clears the list and clears the picker's
 * chained end point. The static strings are the dictionary keys that laws and pickers pass between
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RSG;
namespace AlreNor.Services.GameTools.PatternSpawner
{
    [Obsolete("If you are begining a project, use the LevelGenerator module")]
    public class PatternSpawnerManager : MonoBehaviour
    {


        /// <summary>
        /// Readers unbox the values under difficulty, index, level and pattern as int and the value
        /// under score as float, so callers must box exactly those types.
        /// </summary>
        public static string DIFFICULTY_KEY = "difficulty";
        public static string POSITION_KEY = "position";
        public static string SCORE_KEY = "score";
        public static string INDEX_KEY = "index";
        public static string LEVEL_KEY = "level";
        public static string PATTERN_KEY = "pattern";

        public List<PatternController> SpawnedPatterns { get { return this.spawnedPatterns; } }
        private List<PatternController> spawnedPatterns = new List<PatternController>();

        [SerializeField]
        internal PICKER_TYPE selectionType;
        [SerializeField]
        internal DifficultyPicker DifficultyPicker;

        [SerializeField]
        internal LAW_TYPE selectedLaw;
        [SerializeField]
        internal ScoreLaw firstLaw;
        [SerializeField]
        internal StageLaw secondLaw;


        public IPromise<PatternController> SpawnPattern(Dictionary<string, object> parameters)
        {
            IPatternPicker patternPicker = null;
            ISpawnLaw spawnLaw = null;

            switch (this.selectionType)
            {
                case PICKER_TYPE.DIFFICULTY_PICKER:
                    patternPicker = DifficultyPicker;
                    break;
            }

            if (patternPicker == null)
            {
                return Promise<PatternController>.Rejected(new System.SystemException("No picker was founded for " + selectionType));
            }

            switch (selectedLaw)
            {
                case LAW_TYPE.RANDOM_PROBA:
                    spawnLaw = this.firstLaw;
                    break;
                case LAW_TYPE.LEVEL:
                    spawnLaw = this.secondLaw;
                    break;
            }

            if (spawnLaw == null)
            {
                return Promise<PatternController>.Rejected(new System.SystemException("No law was founded for " + selectedLaw));
            }

            return spawnLaw.GetRandomPattern(patternPicker, parameters).Then(pattern =>
            {
                // A pattern already in the list is moved to the end. Each instance keeps one
                // entry, and the most recent spawn is last.
                lock (spawnedPatterns)
                {
                    if (spawnedPatterns.Contains(pattern))
                    {
                        spawnedPatterns.Remove(pattern);
                    }
                    spawnedPatterns.Add(pattern);
                }
                return pattern;
            });
        }

        public int GetLengthOfStage(int level)
        {
            // Only the stage law defines level lengths; with any other law this throws.
            if (selectedLaw == LAW_TYPE.LEVEL)
            {
                return secondLaw.GetLengthOfLevel(level);
            }
            else
            {
                throw new System.SystemException("No.");
            }
        }

        public Vector3 GetOldEndPosition()
        {
            // Needs OldEnd to be set. After Reset it is null and reading its position fails.
            return DifficultyPicker.OldEnd.position;
        }

        public void SetOldEndPosition(Transform initSpawnTransf)
        {
            DifficultyPicker.OldEnd = initSpawnTransf;
        }



        public void Reset()
        {
            lock (spawnedPatterns)
            {
                foreach (var spawnedPattern in spawnedPatterns)
                {
                    spawnedPattern.Despawn();
                }
                spawnedPatterns.Clear();
            }
            // With OldEnd cleared, the next pattern starts at the world origin unless
            // SetOldEndPosition is called first.
            this.SetOldEndPosition(null);

        }



    }
}

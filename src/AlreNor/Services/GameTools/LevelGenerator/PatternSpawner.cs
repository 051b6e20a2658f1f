/*
 * Base for strategies that place chosen patterns in the scene and track them; currentPatternList
 * is not created here, so GetCurrentPatterns returns null until a subclass creates it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public abstract class PatternSpawner : ScriptableObject
    {
        protected List<PatternDescriptor> currentPatternList;
        protected LevelGeneratorBehaviour levelGeneratorInstance;


        internal abstract PatternDescriptor SpawnPattern(PatternDescriptor pattern);
        internal abstract void DespawnAll();

        internal void Init(LevelGeneratorBehaviour instance)
        {
            levelGeneratorInstance = instance;
        }

        internal List<PatternDescriptor> GetCurrentPatterns()
        {
            return currentPatternList;
        }
    }
}

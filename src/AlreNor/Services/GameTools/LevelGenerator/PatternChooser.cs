/*
 * Base for strategies that decide which pattern comes next; Init stores the generator so
 * subclasses can reach its picker, and overrides must call base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public abstract class PatternChooser : ScriptableObject
    {
        protected LevelGeneratorBehaviour levelGeneratorInstance;

        internal abstract PatternDescriptor GetPattern(Dictionary<string, object> data);

        internal virtual void Init(LevelGeneratorBehaviour instance)
        {
            levelGeneratorInstance = instance;
        }
    }
}

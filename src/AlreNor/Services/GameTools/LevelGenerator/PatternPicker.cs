/*
 * Base for objects that select a pattern from request data; the overload with output also reports
 * what was chosen, as DeckPicker does with deck name and index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public abstract class PatternPicker : ScriptableObject
    {
        protected LevelGeneratorBehaviour levelGeneratorInstance;

        internal abstract PatternDescriptor GetPattern(Dictionary<string, object> data,
            out Dictionary<string, object> output);

        internal abstract PatternDescriptor GetPattern(Dictionary<string, object> data);

        internal void Init(LevelGeneratorBehaviour instance)
        {
            levelGeneratorInstance = instance;
        }
    }
}

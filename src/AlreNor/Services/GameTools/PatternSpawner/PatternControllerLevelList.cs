/*
 * One difficulty tag and its list of patterns. GetSpecificPattern returns null for an index
 * outside 0 to Count-1, and GetRandomPattern returns null for an empty list. GetRandomIndex uses
 * Unity's integer Random.Range, whose upper bound is exclusive, so a list of 4 yields 0 to 3.
 */
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [System.Serializable]
    internal class PatternControllerLevelList
    {
        [SerializeField]
        internal int Tag;
        [SerializeField]
        internal List<PatternController> Patterns;

        internal PatternController GetRandomPattern()
        {
            if (Patterns.Count == 0)
            {
                return null;
            }

            return Patterns.GetRandomElement();
        }

        internal PatternController GetSpecificPattern(int index)
        {
            if (Patterns.Count - 1 < index || index < 0)
            {
                return null;
            }
            return Patterns[index];
        }

        internal int GetRandomIndex()
        {
            return Random.Range(0,Patterns.Count);
        }
    }


}

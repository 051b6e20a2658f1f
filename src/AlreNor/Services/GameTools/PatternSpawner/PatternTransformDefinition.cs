/*
 * Inspector data pairing a difficulty value with a list of pattern controllers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [Serializable]
    internal class PatternTransformDefinition
    {
        [SerializeField]
        internal int difficulty;
        [SerializeField]
        internal List<PatternController> patterns;
    }
}

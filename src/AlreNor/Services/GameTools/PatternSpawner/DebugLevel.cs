/*
 * Serializable inspector data holding an on/off flag and an integer level index.
 */
using System;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [Serializable]
    internal class DebugLevel
    {
        [SerializeField]
        internal bool IsActive;

        [SerializeField]
        internal int LevelIndex;
    }
}

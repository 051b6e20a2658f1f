/*
 * Serializable data for a level made of a fixed list of patterns, with a description label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    [Serializable]
    internal class ScriptedStageLevel
    {
        [SerializeField] private string LevelDescription;
        [SerializeField] internal List<PatternDescriptor> Patterns;
    }
}

/*
 * Pattern chooser for testing that ignores the request data and returns either one fixed pattern
 * or a fixed list in a loop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public class DebugChooser : PatternChooser
    {
        private enum DEBUG_MODE
        {
            PATTERN,
            LEVEL
        }

        [SerializeField] private DEBUG_MODE DebugMode;
        [SerializeField] private PatternDescriptor DebugPattern;
        [SerializeField] private List<PatternDescriptor> DebugLevel;

        private int nbSpawned;

        internal override void Init(LevelGeneratorBehaviour instance)
        {
            base.Init(instance);
            nbSpawned = 0;
        }

        internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
        {
            if (DebugMode == DEBUG_MODE.PATTERN) return DebugPattern;

            if (DebugLevel.Count <= 0) return null;
            // Cycles through the list: with three patterns, calls return indices 0, 1, 2, 0 and so
            // on, and Init restarts at 0.
            var index = nbSpawned % DebugLevel.Count;
            var choosenPattern = DebugLevel[index];
            nbSpawned++;
            return choosenPattern;
        }
    }
}

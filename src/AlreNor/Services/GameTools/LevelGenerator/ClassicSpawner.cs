/*
 * Places pattern prefabs one after another, each new copy starting at the previous copy's
 * EndPoint, so the pieces form a chain under the generator's transform. Copies stay in the
 * inherited list until DespawnAll runs their BeforeDespawn hooks and empties it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public class ClassicSpawner : PatternSpawner
    {
        /// <summary>
        /// Anchor for the next spawn; while it is null, the next pattern is placed at the origin
        /// with no rotation.
        /// </summary>
        internal Transform previousEnd;

        public void SetPreviousEndTransform(Transform newEndTransform)
        {
            previousEnd = newEndTransform;
        }

        internal override PatternDescriptor SpawnPattern(PatternDescriptor pattern)
        {
            if (currentPatternList == null) currentPatternList = new List<PatternDescriptor>();

            var position = Vector3.zero;
            var rotation = Quaternion.identity;

            if (previousEnd != null)
            {
                position = previousEnd.position;
                rotation = previousEnd.rotation;
            }


            var newPattern = Instantiate(pattern, position, rotation,
                levelGeneratorInstance.transform);

            lock (currentPatternList)
            {
                currentPatternList.Add(newPattern);
            }


            // A pattern without an EndPoint leaves the anchor unchanged, so the following pattern
            // spawns where this one started.
            if (newPattern.EndPoint != null)
                previousEnd = newPattern.EndPoint;

            newPattern.AfterSpawn();

            return newPattern;
        }

        internal override void DespawnAll()
        {
            if (currentPatternList == null) currentPatternList = new List<PatternDescriptor>();
            lock (currentPatternList)
            {
                foreach (var p in currentPatternList)
                {
                    if (p == null) continue;
                    p.BeforeDespawn();
                }

                currentPatternList.Clear();
            }
        }
    }
}

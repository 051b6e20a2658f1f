/*
 * Base component for a spawnable pattern: endPoint marks where the next pattern attaches, and
 * spawners call the two hooks.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public abstract class PatternDescriptor : MonoBehaviour
    {
        [SerializeField] protected Transform endPoint;

        public Transform EndPoint
        {
            get { return endPoint; }
        }

        public abstract void AfterSpawn();
        public abstract void BeforeDespawn();
    }
}

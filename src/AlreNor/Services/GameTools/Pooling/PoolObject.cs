/*
 * Base component for pooled objects: subclasses implement the spawn and despawn hooks that
 * PoolingManager calls, and Despawn returns the object through the manager's shared instance.
 */
using AlreNor.Services.DevTools;
using UnityEngine;

#pragma warning disable

namespace AlreNor.Services.GameTools.Pooling
{
    public abstract class PoolObject : MonoBehaviour
    {
        public abstract void AfterSpawn();

        public abstract void BeforeDespawn();

        public bool IsSpawned { get; internal set; }

        internal string TypeKey;

        public void Despawn()
        {
            PoolingManager.Instance.Despawn(this);
        }

    }
}

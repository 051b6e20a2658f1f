/*
 * Keeps per-key queues of despawned PoolObject instances and hands them out again instead of
 * instantiating new ones. A pool key is the object's runtime type concatenated with an optional
 * string key, so one type can have several separate pools. Spawn either dequeues an unspawned
 * instance and repositions it or instantiates a fresh copy. Despawn calls BeforeDespawn at once
 * but re-queues the object one frame later through a Sequence. Awake can prewarm pools from the
 * inspector lists and pull scene objects that already exist into their pools.
 */
using AlreNor.Services.DevTools;
using AlreNor.Services.UI.UltimateConsole;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable

namespace AlreNor.Services.GameTools.Pooling
{
    public class PoolingManager : MonoBehaviour
    {
        private static PoolingManager _instance;
        /// <summary>
        /// Lazily creates a "Pooling" GameObject that survives scene loads when no manager exists
        /// yet. Awake also assigns the static field, so a scene-placed manager that wakes
        /// afterwards replaces the reference.
        /// </summary>
        public static PoolingManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("Pooling").AddComponent<PoolingManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Parallel to numberNeeded: entry i of numberNeeded gives how many copies of prefabs[i] to
        /// prewarm. The type-only Spawn overloads also search this list.
        /// </summary>
        [SerializeField]
        private List<PoolObject> prefabs;

        [SerializeField]
        private List<int> numberNeeded;

        [SerializeField]
        private List<PoolObject> existingObjects;

        private void Awake()
        {
            _instance = this;

            // Null prefab entries are skipped, but numberNeeded is indexed with the same i, so it
            // needs an entry at every index that holds a prefab.
            if (prefabs != null)
                for (int i = 0; i < prefabs.Count; i++)
                {
                    if (prefabs[i] == null)
                        continue;
                    this.LoadMultiple(prefabs[i], numberNeeded[i]);
                }

            // Each existing object is despawned with its TypeKey unset. Concatenating a null key
            // adds nothing, so it lands in the same queue as spawns made with the default empty
            // key.
            if (existingObjects != null)
                foreach (var obj in existingObjects)
                {
                    if (obj == null)
                        continue;
                    obj.Despawn();
                }
        }

        public void LoadMultiple(PoolObject poolObject, int number)
        {
            StartCoroutine(_LoadMultiple(poolObject, number));
        }

        /// <summary>
        /// Creates one instance per frame. forceNew makes every iteration instantiate instead of
        /// reusing, because the object despawned in the previous step stays out of its queue until
        /// a frame later. string.Empty keeps the prewarmed copies under the default key.
        /// </summary>
        private IEnumerator _LoadMultiple(PoolObject poolObject, int number)
        {
            for (int i = 0; i < number; i++)
            {
                var added = this.Spawn(poolObject, string.Empty, true);
                added.Despawn();
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Type-only overloads default to the origin, identity rotation and the manager's own
        /// transform as parent.
        /// </summary>
        public T Spawn<T>()
            where T : PoolObject
        {
            return this.Spawn<T>(Vector3.zero, Quaternion.identity, this.transform);
        }

        public T Spawn<T>(Vector3 position)
            where T : PoolObject
        {
            return this.Spawn<T>(position, Quaternion.identity, this.transform);
        }

        public T Spawn<T>(Vector3 position, Quaternion rotation)
            where T : PoolObject
        {
            return this.Spawn<T>(position, rotation, this.transform);
        }

        /// <summary>
        /// Uses the first entry in prefabs whose runtime type is T or derives from it, then defers
        /// to the prefab-based Spawn with the default empty key. With no match it logs a warning
        /// and returns null.
        /// </summary>
        public T Spawn<T>(Vector3 position, Quaternion rotation, Transform parent)
            where T : PoolObject
        {
            var type = typeof(T);
            foreach (var prefab in prefabs)
            {
                if (type.IsAssignableFrom(prefab.GetType()))
                {
                    return this.Spawn(prefab as T, position, rotation, parent);
                }
            }
            ShellLog.LogWarning("This type was not specified in the editor. You should use Spawn<T>(T Object) function.");
            return default(T);
        }

        public T Spawn<T>(T Object, string key = "", bool forceNew = false)
            where T : PoolObject
        {
            return this.Spawn<T>(Object, Vector3.zero, Quaternion.identity, this.transform, key, forceNew);
        }

        public T Spawn<T>(T Object, Vector3 position, string key = "", bool forceNew = false)
            where T : PoolObject
        {
            return this.Spawn<T>(Object, position, Quaternion.identity, this.transform, key, forceNew);
        }

        public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, string key = "", bool forceNew = false)
            where T : PoolObject
        {
            return this.Spawn<T>(Object, position, rotation, this.transform, key, forceNew);
        }

        
        /// <summary>
        /// Maps a pool key to a FIFO of despawned instances. A queue is created on the first
        /// Despawn for its key, not on Spawn.
        /// </summary>
        private Dictionary<string, Queue<PoolObject>> _queues = new Dictionary<string, Queue<PoolObject>>();
        public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, Transform parent, string key = "", bool forceNew = false)
            where T : PoolObject
        {
            Queue<PoolObject> queue = null;
            // A Type concatenated with a string gives the type's full name, so class Bullet in
            // namespace Game with key "red" gives "Game.Bulletred". Despawn rebuilds the same key
            // from TypeKey.
            var poolKey = Object.GetType() + key;
            if (!forceNew && _queues.TryGetValue(poolKey, out queue) && queue.Count > 0)
            {
                T obj = default(T);
                lock (queue)
                {
                    // Dequeues until it reaches an entry not marked as spawned, dropping any
                    // spawned or non-T entries it passes. If the queue empties first, obj may
                    // still be spawned, and the code falls through to instantiate.
                    while (queue.Count > 0 && (obj == null || obj.IsSpawned))
                    {
                        obj = queue.Dequeue() as T;
                    }
                }
                if (obj != null && !obj.IsSpawned)
                {
                    // SetParent with one argument keeps world position, so detaching, placing and
                    // then reparenting leaves the given position and rotation in world space.
                    obj.transform.SetParent(null);
                    obj.transform.position = position;
                    obj.transform.rotation = rotation;
                    obj.transform.SetParent(parent);
                    obj.IsSpawned = true;
                    // A reused object gets AfterSpawn only after its flag is set, and it keeps the
                    // TypeKey from its first spawn.
                    obj.AfterSpawn();
                    return obj;
                }
            }

            // A new instance runs AfterSpawn before TypeKey and IsSpawned are assigned, and it
            // joins no queue until its first Despawn.
            var newObj = Instantiate(Object, position, rotation, parent);
            newObj.AfterSpawn();
            newObj.TypeKey = key;
            newObj.IsSpawned = true;

            return newObj;
        }

        public void Despawn(PoolObject Object)
        {
            if (Object == null)
            {
                return;
            }
            var poolKey = Object.GetType() + Object.TypeKey;
            Queue<PoolObject> pool = null;

            // A queue is created the first time any object with this key is despawned.
            if (!_queues.TryGetValue(poolKey, out pool))
            {
                pool = new Queue<PoolObject>();
                _queues.Add(poolKey, pool);
            }
            Object.BeforeDespawn();
            // Necessary so that the object is not reused while OnDisable and OnDestroy are not called yet.
            Sequence.Create().AddFrameDelay(1).AddAction(() =>
            {
                // IsSpawned is cleared only here, so during the one-frame delay the object still
                // reports itself as spawned.
                Object.IsSpawned = false;
                pool.Enqueue(Object);
            }).Run(0f);
        }
    }
}

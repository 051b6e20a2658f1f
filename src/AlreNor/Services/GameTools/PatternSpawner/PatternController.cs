/*
 * Base behaviour for a spawnable pattern that pools copies of itself. CheckBeforeSpawn returns
 * this instance when it is free, else the first free clone, else a new clone made under the same
 * parent and added to Clones. Spawn and Despawn set and clear IsSpawned around the subclass hooks
 * AfterSpawn and BeforeDespawn. Awake caches the transform before calling Init.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    public abstract class PatternController : MonoBehaviour
    {
        public Transform MyTransform { get; private set; }
        public Transform EndObject;
        public bool IsSpawned { get; protected set; }

        private List<PatternController> Clones = null;
        private bool IsClone;


        protected abstract void AfterSpawn();

        protected abstract void BeforeDespawn();

        public PatternController CheckBeforeSpawn()
        {
            if (!IsSpawned)
            {
                return this;
            }
            // A spawned clone returns null, so clones never make clones of their own; only the
            // original instance grows the pool.
            if (IsClone)
            {
                return IsSpawned ? null : this;
            }
            if(Clones == null)
            {
                Clones = new List<PatternController>();
            }
            PatternController result = null;
            foreach(PatternController controller in Clones)
            {
                if (controller.CheckBeforeSpawn() != null)
                {
                    result = controller;
                    break;
                }
            }
            if (result != null)
            {
                return result;
            }
            // Relies on MyTransform, which is set in Awake. Instantiate runs the clone's own
            // Awake, so the clone caches its transform too.
            result = Instantiate(this, MyTransform.parent);
            result.IsClone = true;
            Clones.Add(result);
            return result;

        }

        private void Awake()
        {
            MyTransform = this.transform;
            Init();
        }

        public Transform GetEndPoint()
        {
            return EndObject;
        }
        public void Spawn()
        {
            IsSpawned = true;
            AfterSpawn();
        }
        protected virtual void Init() { }

        public void Despawn()
        {
            BeforeDespawn();
            IsSpawned = false;
        }
        



    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.DevTools;
using UnityEngine;

namespace AlreNor.Tools.Unity
{
    /// <summary>
    /// Runs work on the main thread: actions in the next Update or LateUpdate (they may be queued
    /// from any thread), coroutines and sequences. Created on first use and kept across scenes.
    /// </summary>
    public class MainThreadExecutor : MonoBehaviour
    {
        private static MainThreadExecutor _instance;

        private static readonly Queue<Action> UpdateActions = new Queue<Action>();
        private static readonly Queue<Action> LateUpdateActions = new Queue<Action>();

        private static MainThreadExecutor Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("MainThreadExecutor");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MainThreadExecutor>();
                }
                return _instance;
            }
        }

        public static void ExecuteInUpdate(Action action)
        {
            Enqueue(UpdateActions, action);
        }

        public static void ExecuteInLateUpdate(Action action)
        {
            Enqueue(LateUpdateActions, action);
        }

        public static void ExecuteCoroutine(IEnumerator routine)
        {
            Instance.StartCoroutine(routine);
        }

        public static void StartSequence(Sequence sequence, int numberOfRepeat, float initialDelay, float repeatRate)
        {
            sequence.RunOn(Instance, initialDelay, repeatRate, numberOfRepeat);
        }

        private static void Enqueue(Queue<Action> queue, Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
            }
            _ = Instance;
        }

        /// <summary>
        /// Runs the actions queued before this frame; those queued while running wait for the next
        /// one. If an action throws, the ones after it stay queued.
        /// </summary>
        private static void Run(Queue<Action> queue)
        {
            int count;
            lock (queue)
            {
                count = queue.Count;
            }
            for (int i = 0; i < count; i++)
            {
                Action action;
                lock (queue)
                {
                    action = queue.Dequeue();
                }
                action();
            }
        }

        private void Update()
        {
            Run(UpdateActions);
        }

        private void LateUpdate()
        {
            Run(LateUpdateActions);
        }
    }
}

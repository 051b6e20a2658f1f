// Stand-in for the Unity engine (UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, WaitForSecondsRealtime, WaitUntil,
// WaitWhile, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation): what a coroutine may yield.
// The host's loop (UnityHost.Engine) resumes the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_Frame;
        internal int m_FixedStep;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }

    // Game time (Time.time, scaled).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // Yielded, it runs as a nested coroutine: the caller waits while keepWaiting is true, checked once a frame.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    // Time.realtimeSinceStartup, which is not scaled; may be yielded again once done.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double waitUntil = -1;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                    waitUntil = Engine.unscaledTime + waitTime;
                bool wait = Engine.unscaledTime < waitUntil - 1e-5;
                if (!wait)
                    waitUntil = -1;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    // Done when a subclass overrides isDone to say so (the loop polls it each frame) or calls SetDone().
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> completedHandlers;

        public virtual bool isDone
        {
            get { return done; }
        }

        // Called at once when already done, else in the frame it gets done.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                    return;
                }
                completedHandlers += value;
                Engine.Watch(this);
            }
            remove { completedHandlers -= value; }
        }

        internal void SetDone()
        {
            done = true;
            InvokeCompleted();
        }

        internal void InvokeCompleted()
        {
            var handlers = completedHandlers;
            completedHandlers = null;
            if (handlers == null)
                return;
            try
            {
                handlers(this);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }
}

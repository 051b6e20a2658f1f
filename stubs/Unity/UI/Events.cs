// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent): plain, enough for the project's code to run.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // Listeners added at run time are not serialized: a copy made by Instantiate starts without them, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only run-time listeners are held; Unity's UnityEventBase also keeps persistent calls
        /// serialized from the Inspector and invokes them on Invoke, which this stub has no place
        /// for.
        /// </summary>
        [NonSerialized] private List<Delegate> m_Calls;

        protected void AddCall(Delegate call)
        {
            if (m_Calls == null)
                m_Calls = new List<Delegate>();
            m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (m_Calls != null)
                m_Calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            if (m_Calls != null)
                m_Calls.Clear();
        }

        // The listeners as they are when Invoke starts: those added or removed by a listener count from the next Invoke.
        protected Delegate[] PrepareInvoke()
        {
            return m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var call in PrepareInvoke())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in PrepareInvoke())
                ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in PrepareInvoke())
                ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var call in PrepareInvoke())
                ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var call in PrepareInvoke())
                ((UnityAction<T0, T1, T2, T3>)call)(arg0, arg1, arg2, arg3);
        }
    }
}

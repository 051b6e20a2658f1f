/*
 * A Unity component that meets IListenerRef by forwarding each call to an inner ListenerRef.
 * Destroying the component disposes that listener, and EventDispatcher.Trigger then drops the
 * handlers registered with it.
 */
using System;
using UnityEngine;

namespace AlreNor.Services.DevTools.Event
{
    public class ComponentListenerRef : MonoBehaviour, IListenerRef
    {
        ListenerRef _listenerRef;
        public Action OnDisposeMethod;

        public ComponentListenerRef()
        {
            _listenerRef = new ListenerRef();
        }

        public void Dispose()
        {
            _listenerRef.Dispose();
        }

        public bool IsDisposed()
        {
            return _listenerRef.IsDisposed();
        }

        public void Dispose(bool disposing)
        {
            _listenerRef.Dispose(disposing);
        }

        public void OnDispose()
        {
            OnDisposeMethod?.Invoke();
        }

        /// <summary>
        /// Unity calls this when the component or its GameObject is destroyed.
        /// </summary>
        void OnDestroy()
        {
            Dispose();
        }
    }
}

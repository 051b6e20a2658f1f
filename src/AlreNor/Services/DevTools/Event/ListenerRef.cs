using System;
using UnityEngine;

namespace AlreNor.Services.DevTools.Event
{
    public class ListenerRef : IListenerRef
    {
        // Flag: Has Dispose already been called?
        bool disposed = false;

        public bool IsDisposed() { return disposed; }

        public void Dispose(bool disposing)
        {
            if(!disposing)
            {
                disposed = false;
                return;
            }

            if (disposed)
                return;

            if (disposing)
            {
                // Free any other managed objects here.
                OnDispose();
            }
            // Indicate that the instance has been disposed.
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void OnDispose()
        {
            // an overridable method for classes inheriting this to cleanup their resources
        }

        // Use C# destructor syntax for finalization code.
        ~ListenerRef()
        {
            Dispose();
        }
    }
}

/*
 * Interfaces for handlers identified by an integer id and for disposable listener references.
 */
using System;

namespace AlreNor.Services.DevTools.Event
{
    internal interface IHandler
    {
        int GetId();
    }

    public interface IListenerRef : IDisposable
    {
        bool IsDisposed();
        void Dispose(bool disposing);
        void OnDispose();
    }
}

/*
 * A static event bus that maps event names to lists of handlers. Listen wraps the action in its
 * optional filter, gives it a new id and appends it. Unlisten removes a handler by that id.
 * Trigger calls the handlers in list order. Trigger casts every entry to Handler<T>, so the
 * listener and the trigger must use the same T. Handlers whose listener has been disposed are
 * pruned during Trigger rather than when the listener is disposed.
 */
using AlreNor.Services.UI.UltimateConsole;
using System;
using System.Collections.Generic;

namespace AlreNor.Services.DevTools.Event
{
    public class EventDispatcher
    {
        /// <summary>
        /// Ids start at 1 and one counter is shared by all event names.
        /// </summary>
        protected static int _id = 0;
        protected static readonly Dictionary<string, List<object>> _listener = new Dictionary<string, List<object>>();

        public static int Listen<T>(IListenerRef listener, string eventName, Action<T> action, Func<T, bool> filter = null)
        {
            Action<T> del = action;
            if (filter != null)
            {
                // The filter is checked on each trigger, and the action runs only when the filter
                // returns true.
                del = (value) =>
                {
                    if (filter(value))
                        action(value);
                };
            }

            if (!_listener.ContainsKey(eventName))
            {
                _listener.Add(eventName, new List<object>());
            }

            var handler = new Handler<T>(listener, del, GetId());
            _listener[eventName].Add(handler);
            return handler.Id;
        }

        /// <summary>
        /// Returns 1 when the handler was removed, -1 when the event name is unknown, and -2 when
        /// no handler has that id.
        /// </summary>
        public static int Unlisten(string eventName, int idHandler)
        {
            if (!_listener.ContainsKey(eventName))
                return -1;
            for (int i = 0; i < _listener[eventName].Count; i++)
            {
                if(((HandlerId)_listener[eventName][i]).GetId() == idHandler)
                {
                    _listener[eventName].RemoveAt(i);
                    // Dropping an empty name makes a later Trigger take the no-listener branch.
                    if (_listener[eventName].Count == 0)
                    {
                        _listener.Remove(eventName);
                    }
                    return 1;
                }
            }
            return -2;
        }

        public static void Trigger<T>(string eventName, T eventValue)
        {
            if (!_listener.ContainsKey(eventName))
            {
                ShellLog.Log("Event " + eventName + " triggered but there is no body to listen... \n" + eventName + " is very sad");
                return;
            }

            var handlers = _listener[eventName];
            for (int i = 0; i < handlers.Count; i++)
            {
                // If this event was registered with a different T, the cast throws
                // InvalidCastException.
                var handler = (Handler<T>)handlers[i];

                if (handler.Listener.IsDisposed())
                {
                    // Stepping back makes the next iteration read the entry that slid into this
                    // index.
                    i--;
                    handlers.Remove(handler);
                    continue;
                }

                // Each handler gets its own clone of an ICloneable value, so changes made by one
                // handler are not seen by the next.
                var newValue = GetValue(eventValue);

                handler.HandlerAction(newValue);
                // A handler may unlisten itself while it runs. With handlers [A,B,C], if A removes
                // itself at i=0, the list becomes [B,C] and handlers[0] is B, so i becomes -1 and
                // the loop then runs B at index 0.
                if (i < handlers.Count && handlers[i] != handler)
                    i--;
            }
        }

        static int GetId()
        {
            // The increment happens before the value is returned, so the first id is 1.
            return _id += 1;
        }

        static T GetValue<T>(T baseValue)
        {
            // we could pass an object, when we use the value to call the method we can clone the object to prevent unintended behavior.
            if (baseValue is ICloneable)
            {
                baseValue = (T)(baseValue as ICloneable).Clone();
            }

            return baseValue;
        }
    }

    class Handler<T> : HandlerId, IHandler
    {
        public readonly Action<T> HandlerAction;

        public Handler(IListenerRef listener, Action<T> action, int id) : base(listener,id)
        {
            HandlerAction = action;
        }
    }

    /// <summary>
    /// This base is not generic, so Unlisten can read the id without knowing T.
    /// </summary>
    class HandlerId : IHandler
    {
        public int Id;
        public readonly IListenerRef Listener;

        public HandlerId(IListenerRef listener, int id)
        {
            Listener = listener;
            Id = id;
        }
        
        public int GetId()
        {
            return Id;
        }
    }
}

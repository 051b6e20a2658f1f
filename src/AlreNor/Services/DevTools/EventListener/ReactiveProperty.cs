/*
 * Holds a current value, the previous one, and a list of ActionDefs. SetValueAndForceNotify moves
 * the current value into the old slot and calls every live subscription, even when the value did
 * not change. Subscribing a delegate that is already present returns its existing ActionDef
 * instead of adding a second one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener
{
    public class ReactiveProperty<T>
    {
        private List<ActionDef<T>> _actions;
        private T _value;
        private T _oldValue;

        public ActionDef<T> Subscribe(Action<T> action, Func<T, bool> filter = null)
        {
            // The wrapper lambda is new on every call, so Source is reset to the caller's
            // delegate. Without this, the next call's Contains could not find the entry.
            var actionDef = Contains(action) ?? Subscribe((v, oldV) => action(v), filter != null ? (v, oldV) => filter(v) : (Func<T, T, bool>)null);
            actionDef.Source = action;
            return actionDef;
        }

        public ActionDef<T> Subscribe(Action<T, T> action, Func<T, T, bool> filter = null)
        {
            var actionDef = Contains(action);
            if (actionDef == null)
            {
                actionDef = new ActionDef<T>(action, filter);
                _actions.Add(actionDef);
            }

            return actionDef;
        }

        public void SetValueAndForceNotify(T value)
        {
            _oldValue = _value;
            _value = value;
            NotifyAll();
        }

        /// <summary>
        /// This also creates the list lazily. Both Subscribe paths call it before Add, so the list
        /// exists by the time Add runs.
        /// </summary>
        private ActionDef<T> Contains(Delegate action)
        {
            if (_actions == null)
                _actions = new List<ActionDef<T>>();
            foreach (var ad in _actions)
            {
                if (ad.Source.Equals(action))
                    return ad;
            }

            return null;
        }

        internal void NotifyAll()
        {
            if (_actions == null || _actions.Count == 0)
                return;
            // Walking backwards means removing index i skips no entry, and subscriptions run
            // newest first.
            for (int i = _actions.Count - 1; i >= 0; i--)
            {
                var ad = _actions[i];
                // Subscriptions whose Unity target was destroyed are removed here, during
                // notification.
                if (!ad.Subscribable())
                {
                    _actions.Remove(_actions[i]);
                    continue;
                }
                ad.Action(_value, _oldValue);
            }
        }
    }
}

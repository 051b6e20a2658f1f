/*
 * Maps string keys to ReactiveProperty instances inside one pool. Every operation goes through
 * GetNotification, which creates the property on first use and fixes its type to that first T.
 * Subscribing binds the subscription to a GameObject, and triggering sets the value and notifies
 * subscribers even if the value did not change.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace AlreNor.Services.DevTools.EventListener
{
    public class ListenerPool
    {
        private readonly Dictionary<string, object> _listeners;

        internal ListenerPool()
        {
            _listeners = new Dictionary<string, object>();
        }

        public ReactiveProperty<T> GetNotification<T>(string key)
        {
            if (_listeners.ContainsKey(key))
            {
                // The as-cast gives null when the stored property has another type. For example, a
                // key first used with int and then asked for as string throws here.
                var oldNotification = _listeners[key] as ReactiveProperty<T>;
                if (oldNotification == null)
                    throw new Exception("The Reactive property you ask is not of the same type.");
                return oldNotification;
            }

            var newNotification = new ReactiveProperty<T>();
            _listeners.Add(key, newNotification);
            return newNotification;
        }

        /// <summary>
        /// Subscribe returns the existing ActionDef for a delegate that is already registered, so a
        /// repeat call rebinds it to the new target.
        /// </summary>
        public void SubscribeUntilDestroy<T>(string key, GameObject target, Action<T, T> action, Func<T, T, bool> filter = null) => GetNotification<T>(key).Subscribe(action, filter).TakeUntilDestroy(target);
        public void SubscribeUntilDestroy<T>(string key, GameObject target, Action<T> action, Func<T, bool> filter = null) => GetNotification<T>(key).Subscribe(action, filter).TakeUntilDestroy(target);

        public void SetValueAndForceNotify<T>(string key, T value) => Trigger(key, value);

        public void Trigger<T>(string key, T value) => GetNotification<T>(key).SetValueAndForceNotify(value);

        /// <summary>
        /// Notifies again with the stored new and old values, without changing either of them.
        /// </summary>
        public void ForceNotify<T>(string key) => GetNotification<T>(key).NotifyAll();
    }
}

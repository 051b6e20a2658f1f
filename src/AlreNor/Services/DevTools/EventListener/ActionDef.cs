/*
 * Describes one subscription to a ReactiveProperty: the action wrapped with its optional filter
 * into a two-argument call on (new value, old value). Source holds the delegate used to spot
 * duplicate subscriptions. An optional Unity target, once destroyed, makes the subscription drop
 * out.
 */
using System;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener
{
    public class ActionDef<T>
    {
        internal Action<T, T> Action { get; private set; }
        internal Func<T, T, bool> Filter;
        internal Delegate Source;
        private bool TargetSet = false;
        internal UnityEngine.Object Target { get; private set; }

        internal ActionDef(Action<T, T> action, Func<T, T, bool> filter = null)
        {
            // The closure captures the filter parameter, so assigning Filter later does not change
            // what Action does.
            Action = new Action<T, T>((param, oldParam) =>
            {
                if (filter != null)
                {
                    if (filter(param, oldParam))
                        action(param, oldParam);
                }
                else
                {
                    action(param, oldParam);
                }
            });
            Filter = filter;
            Source = action;
        }

        /// <summary>
        /// The single-argument form ignores the old value in both the action and the filter.
        /// </summary>
        internal ActionDef(Action<T> action, Func<T, bool> filter = null) : this((newValue, oldValue) => action(newValue), filter != null ? (newValue, oldValue) => filter(newValue) : (Func<T, T, bool>)null) { }

        internal bool Subscribable()
        {
            // Unity makes a destroyed object compare equal to null. TargetSet tells apart "never
            // bound" from "bound and destroyed".
            if (TargetSet && Target == null)
                return false;
            return true;
        }

        /// <summary>
        /// End the Event Listening when target is destroyed.
        /// </summary>
        public void TakeUntilDestroy(UnityEngine.Object target)
        {
            TargetSet = true;
            Target = target;
        }
    }
}

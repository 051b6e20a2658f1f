// Stand-in for the RSG promise library (C-Sharp-Promise, namespace RSG), which NuGet does not serve here:
// own code written from the project's callers. Handlers run synchronously when a promise settles (or at once
// if it has already settled); a handler that throws rejects the promise it derives; settling twice throws.
using System;
using System.Collections.Generic;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise<U> Then<U>(Func<IPromise<U>> onResolved);
        IPromise Catch(Action<Exception> onRejected);
        void Done();
    }

    public interface IPromise<T>
    {
        IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);
        IPromise<U> Then<U>(Func<T, U> transform);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise Then(Action<T> onResolved);
        IPromise<T> Catch(Func<Exception, IPromise<T>> onRejected);
        IPromise<T> Catch(Func<Exception, T> onRejected);
        IPromise Catch(Action<Exception> onRejected);
        IPromise<T> Finally(Action onComplete);
        void Done();
    }

    /// <summary>
    /// Has only the parameterless constructor. The library's constructor that takes a resolver
    /// callback (resolve, reject) does not exist here, so code that calls it will not compile
    /// against this stub.
    /// </summary>
    public class Promise : IPromise
    {
        /// <summary>Raised for a rejection that reaches Done() with no Catch on the way.</summary>
        public static event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

        private Exception _error;
        private List<Action> _waiting = new List<Action>();

        public PromiseState CurState { get; private set; }

        public void Resolve()
        {
            Settle(PromiseState.Resolved, null);
        }

        public void Reject(Exception error)
        {
            Settle(PromiseState.Rejected, error);
        }

        private void Settle(PromiseState state, Exception error)
        {
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Attempt to settle a promise that is already " + CurState + ".");
            _error = error;
            CurState = state;
            List<Action> waiting = _waiting;
            _waiting = null;
            foreach (Action run in waiting)
                run();
        }

        private void Await(Action onResolved, Action<Exception> onRejected)
        {
            Action run = () =>
            {
                if (CurState == PromiseState.Resolved)
                    onResolved();
                else
                    onRejected(_error);
            };
            if (CurState == PromiseState.Pending)
                _waiting.Add(run);
            else
                run();
        }

        public IPromise Then(Action onResolved)
        {
            var next = new Promise();
            Await(() =>
            {
                try { onResolved(); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve();
            }, next.Reject);
            return next;
        }

        public IPromise<U> Then<U>(Func<IPromise<U>> onResolved)
        {
            var next = new Promise<U>();
            Await(() =>
            {
                IPromise<U> inner;
                try { inner = onResolved(); }
                catch (Exception e) { next.Reject(e); return; }
                Promise<U>.Forward(inner, next);
            }, next.Reject);
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            Await(next.Resolve, err =>
            {
                try { onRejected(err); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve();
            });
            return next;
        }

        public void Done()
        {
            Await(() => { }, err => ReportUnhandled(this, err));
        }

        internal static void ReportUnhandled(object promise, Exception error)
        {
            // Writes every unhandled rejection to standard error, even when no handler is
            // subscribed; the library only raises UnhandledException.
            Console.Error.WriteLine("Unhandled promise rejection: " + error);
            EventHandler<UnhandledExceptionEventArgs> handler = UnhandledException;
            if (handler != null)
                handler(promise, new UnhandledExceptionEventArgs(error, false));
        }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception error)
        {
            var promise = new Promise();
            promise.Reject(error);
            return promise;
        }

        /// <summary>Resolves when every promise has resolved; rejects with the first rejection.</summary>
        public static IPromise All(IEnumerable<IPromise> promises)
        {
            var all = new Promise();
            var list = new List<IPromise>(promises);
            int left = list.Count;
            if (left == 0)
                all.Resolve();
            foreach (IPromise promise in list)
            {
                promise.Then(() =>
                {
                    left--;
                    if (left == 0 && all.CurState == PromiseState.Pending)
                        all.Resolve();
                }).Catch(err =>
                {
                    if (all.CurState == PromiseState.Pending)
                        all.Reject(err);
                });
            }
            return all;
        }
    }

    public class Promise<T> : IPromise<T>
    {
        private T _value;
        private Exception _error;
        private List<Action> _waiting = new List<Action>();

        public PromiseState CurState { get; private set; }

        public void Resolve(T value)
        {
            Settle(PromiseState.Resolved, value, null);
        }

        public void Reject(Exception error)
        {
            Settle(PromiseState.Rejected, default(T), error);
        }

        private void Settle(PromiseState state, T value, Exception error)
        {
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Attempt to settle a promise that is already " + CurState + ".");
            _value = value;
            _error = error;
            CurState = state;
            List<Action> waiting = _waiting;
            _waiting = null;
            foreach (Action run in waiting)
                run();
        }

        private void Await(Action<T> onResolved, Action<Exception> onRejected)
        {
            Action run = () =>
            {
                if (CurState == PromiseState.Resolved)
                    onResolved(_value);
                else
                    onRejected(_error);
            };
            if (CurState == PromiseState.Pending)
                _waiting.Add(run);
            else
                run();
        }

        /// <summary>Settles target as source settles.</summary>
        internal static void Forward(IPromise<T> source, Promise<T> target)
        {
            source.Then(v => target.Resolve(v)).Catch(err => target.Reject(err));
        }

        public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved)
        {
            var next = new Promise<U>();
            Await(v =>
            {
                IPromise<U> inner;
                try { inner = onResolved(v); }
                catch (Exception e) { next.Reject(e); return; }
                Promise<U>.Forward(inner, next);
            }, next.Reject);
            return next;
        }

        public IPromise<U> Then<U>(Func<T, U> transform)
        {
            var next = new Promise<U>();
            Await(v =>
            {
                U result;
                try { result = transform(v); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve(result);
            }, next.Reject);
            return next;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var next = new Promise();
            Await(v =>
            {
                IPromise inner;
                try { inner = onResolved(v); }
                catch (Exception e) { next.Reject(e); return; }
                inner.Then(next.Resolve).Catch(next.Reject);
            }, next.Reject);
            return next;
        }

        public IPromise Then(Action<T> onResolved)
        {
            var next = new Promise();
            Await(v =>
            {
                try { onResolved(v); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve();
            }, next.Reject);
            return next;
        }

        public IPromise<T> Catch(Func<Exception, IPromise<T>> onRejected)
        {
            var next = new Promise<T>();
            Await(next.Resolve, err =>
            {
                IPromise<T> inner;
                try { inner = onRejected(err); }
                catch (Exception e) { next.Reject(e); return; }
                Forward(inner, next);
            });
            return next;
        }

        public IPromise<T> Catch(Func<Exception, T> onRejected)
        {
            var next = new Promise<T>();
            Await(next.Resolve, err =>
            {
                T result;
                try { result = onRejected(err); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve(result);
            });
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            Await(v => next.Resolve(), err =>
            {
                try { onRejected(err); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve();
            });
            return next;
        }

        /// <summary>Runs onComplete either way, then settles as this promise did (or rejects if onComplete throws).</summary>
        public IPromise<T> Finally(Action onComplete)
        {
            var next = new Promise<T>();
            Await(v =>
            {
                try { onComplete(); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve(v);
            }, err =>
            {
                try { onComplete(); }
                catch (Exception e) { next.Reject(e); return; }
                next.Reject(err);
            });
            return next;
        }

        public void Done()
        {
            Await(v => { }, err => Promise.ReportUnhandled(this, err));
        }

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception error)
        {
            var promise = new Promise<T>();
            promise.Reject(error);
            return promise;
        }

        public static IPromise<IEnumerable<T>> All(params IPromise<T>[] promises)
        {
            return All((IEnumerable<IPromise<T>>)promises);
        }

        /// <summary>Resolves with the values in the order of the promises; rejects with the first rejection.</summary>
        public static IPromise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            var all = new Promise<IEnumerable<T>>();
            var list = new List<IPromise<T>>(promises);
            var values = new T[list.Count];
            int left = list.Count;
            if (left == 0)
                all.Resolve(values);
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                list[i].Then(v =>
                {
                    values[index] = v;
                    left--;
                    if (left == 0 && all.CurState == PromiseState.Pending)
                        all.Resolve(values);
                }).Catch(err =>
                {
                    if (all.CurState == PromiseState.Pending)
                        all.Reject(err);
                });
            }
            return all;
        }
    }
}

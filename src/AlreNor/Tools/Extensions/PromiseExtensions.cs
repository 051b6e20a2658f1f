/*
 * Continues RSG promises on the main thread: each callback is queued to MainThreadExecutor, and a
 * new promise is settled once the callback has run there.
 */
using System;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Tools.Extensions
{
public static class PromiseExtensions
{
	/// <summary>
	/// Resolves with the same value after func, or rejects with what func throws; a rejection of
	/// the source skips func.
	/// </summary>
	public static Promise<T> ThenInMainThread<T>(this IPromise<T> promise, Action<T> func)
	{
		var prm = new Promise<T> ();
		promise.Then (v => {
			MainThreadExecutor.ExecuteInUpdate(()=>
			{
				try
				{
					func(v);
				}
				catch (Exception e)
				{
					prm.Reject(e);
					return;
				}
				prm.Resolve(v);
			});	
		}).Catch (err => {
			prm.Reject (err);
		}).Done ();
		return prm;
	}
	public static Promise<T2> ThenInMainThread<T1,T2>(this IPromise<T1> promise, Func<T1,IPromise<T2>> func)
	{
		var prm = new Promise<T2> ();
		promise.Then (v => {
			MainThreadExecutor.ExecuteInUpdate(()=>
			{
				// Starting from Promise.Resolved turns an exception thrown by func into a
				// rejection, which is forwarded just as func's own result is.
				Promise<T1>.Resolved(v).Then(func).Then(r => {
					prm.Resolve(r);
				}).Catch(err =>
				{
					prm.Reject(err);
				});
			});
		}).Catch(err => prm.Reject(err));
		return prm;
	}
	public static Promise<T2> ThenInMainThread<T2>(this IPromise promise, Func<IPromise<T2>> func)
	{
		var prm = new Promise<T2> ();
		promise.Then (() => {
			MainThreadExecutor.ExecuteInUpdate(()=>
			{
				Promise.Resolved().Then(func).Then(r => {
					prm.Resolve(r);
				}).Catch(err =>
				{
					prm.Reject(err);
				});
			});
		}).Catch(err => prm.Reject(err));
		return prm;
	}
	public static Promise<T> CatchInMainThread<T>(this IPromise<T> promise, Action<Exception> func)
	{
		var prm = new Promise<T> ();
		// On success the value passes straight through without queuing; on failure func runs in
		// LateUpdate and the result stays rejected, with func's exception if func throws.
		promise.Then (u => {
			prm.Resolve(u);
		}).Catch (err => {
			MainThreadExecutor.ExecuteInLateUpdate(()=>
			{
				try
				{
					func(err);
				}
				catch (Exception e)
				{
					prm.Reject(e);
					return;
				}
				prm.Reject(err);
			});
		}).Done();
		return prm;
	}
	public static IPromise<T> FinallyInMainThread<T>(this IPromise<T> promise, Action func)
	{
		// The returned promise does not wait for func, which only runs in a later Update.
		return promise.Finally (() => {MainThreadExecutor.ExecuteInUpdate(func);});
	}
}
}

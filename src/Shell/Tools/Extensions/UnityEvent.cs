/*
 * Adds MonoBehaviour helpers that run a callback through a coroutine, either after a delay or once
 * a condition holds, plus a destroyed check. It also declares concrete Serializable UnityEvent
 * subclasses for common argument types. The coroutines run on the given MonoBehaviour, so they
 * stop if it is destroyed or its GameObject is deactivated before the callback fires.
 */
using System;
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;

namespace Shell.Tools.Extensions
{
	public static class MonoBehaviourExtensions
	{
		public static bool IsDestroyed(this MonoBehaviour mono)
		{
			// Unity's overloaded == reports a destroyed component as null, so both a null
			// reference and a destroyed component count as destroyed here.
			if(mono == null || mono.gameObject == null) return true;
			return mono.gameObject.IsDestroyed();
		}
		
		public static void ExecuteWithDelay(this MonoBehaviour mono,
			float delay, Action action,
			bool usesRealTime = false)
		{
			mono.StartCoroutine(subExecuteWithDelay(delay,action,usesRealTime));
		}

		/// <summary>
		/// StartCoroutine runs this up to its first yield at once, so with a delay of 0 or less the
		/// action runs before ExecuteWithDelay returns.
		/// </summary>
		private static IEnumerator<Object> subExecuteWithDelay(float delay, Action action, bool usesRealTime = false)
		{
			if (delay > 0)
			{
				if(usesRealTime)
				{
					// The real-time wait ignores Time.timeScale, so it still elapses while the
					// game is paused with timeScale 0.
					yield return new WaitForSecondsRealtime(delay);
				}
				else
				{
					yield return new WaitForSeconds(delay);
				}
				
			}
			
			action();
		}

		public static void Wait(this MonoBehaviour mono, Func<bool> f, Action a)
		{
			mono.StartCoroutine(SubWait(f, a));
		}

		/// <summary>
		/// Checks f before the first yield, then once per frame; if f is already true, a runs
		/// synchronously inside Wait.
		/// </summary>
		private static IEnumerator<Object> SubWait(Func<bool> f, Action a)
		{
			while (!f())
				yield return null;
			a();
		}
	}
	
	
	/// <summary>
	/// Non-generic subclasses marked Serializable so that fields of these event types can be
	/// serialized and wired up in the Inspector.
	/// </summary>
	[Serializable] public class UnityBoolEvent        : UnityEvent<bool>                      { }
	[Serializable] public class UnityDoubleEvent      : UnityEvent<double>                    { }
	[Serializable] public class UnityFloatEvent       : UnityEvent<float>                     { }
	[Serializable] public class UnityGameObjectEvent  : UnityEvent<GameObject>                { }
	[Serializable] public class UnityIntEvent         : UnityEvent<int>                       { }
	[Serializable] public class UnityListBoolEvent    : UnityEvent<List<bool>>                { }
	[Serializable] public class UnityListDoubleEvent  : UnityEvent<List<double>>              { }
	[Serializable] public class UnityListFloatEvent   : UnityEvent<List<float>>               { }
	[Serializable] public class UnityListGameObjectEvent : UnityEvent<List<GameObject>>       { }
	[Serializable] public class UnityListIntEvent     : UnityEvent<List<int>>                 { }
	[Serializable] public class UnityListMonoBehaviourEvent : UnityEvent<List<MonoBehaviour>> { }
	[Serializable] public class UnityListVector2Event : UnityEvent<List<Vector2>>             { }
	[Serializable] public class UnityListVector3Event : UnityEvent<List<Vector3>>             { }
	[Serializable] public class UnityListVector4Event : UnityEvent<List<Vector4>>             { }
	[Serializable] public class UnityMonoBehaviourEvent    : UnityEvent<MonoBehaviour>         { }
	[Serializable] public class UnityVector2Event  : UnityEvent<Vector2>                      { }
	[Serializable] public class UnityVector3Event  : UnityEvent<Vector3>                      { }
	[Serializable] public class UnityVector4Event  : UnityEvent<Vector4>                      { }
}

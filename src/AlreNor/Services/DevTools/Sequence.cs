	/*
	 * Builds a chain of coroutine steps (waits, delays, actions and nested chains) and runs them
	 * in order on a Unity coroutine host, once, a set number of times or without end. Each step is
	 * stored as a factory that is called when its turn comes. GlobalCoroutine walks the list and
	 * yields each step, checking the stop flags before each step and after each pass. The static
	 * Run and RunRepeat overloads wrap one enumerator or action in a new sequence that starts as
	 * soon as it is built.
	 */
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using AlreNor.Tools.Unity;
	using AlreNor.Services.UI.UltimateConsole;
	using UnityEngine;

	namespace AlreNor.Services.DevTools
	{
		public class Sequence
		{
			// Static
			private const string IS_NOT_RUNNING = "Sequence is not Running";
			private const string IS_RUNNING = "Sequence is already Running";
			// Properties
			public bool IsRunning { get; private set; }
			// Private
			private readonly List<Func<IEnumerator>> _registeredCoroutines;
			private bool _stopNow;
			private bool _stop;

			/// <summary>
			/// Passing a function starts the sequence at once through MainThreadExecutor; without
			/// one, steps are added first and Run or RunRepeat starts it.
			/// </summary>
			private Sequence(Func<IEnumerator> func = null, float initialDelay=0f, float repeateRate = -1, int numberOfRepeat = 1)
			{
				_registeredCoroutines = new List<Func<IEnumerator>>();
				_stop = false;
				_stopNow = false;

				if (func != null)
				{
					_registeredCoroutines.Add(func);
					MainThreadExecutor.StartSequence(this, numberOfRepeat, initialDelay, repeateRate);
				}
			}

			public static Sequence Create()
			{
				return new Sequence();
			}

			#region wait

			public Sequence WaitUntil(Func<bool> condition)
			{
				_registeredCoroutines.Add(() => WaitUntilCoroutine(condition));
				return this;
			}

			private IEnumerator WaitUntilCoroutine(Func<bool> condition)
			{
				yield return new WaitUntil(condition);
			}

			#endregion wait

			#region actions

			public Sequence AddAction(Action function)
			{
				// The action runs when its turn comes, and yielding the null result then waits one
				// frame.
				_registeredCoroutines.Add(()=>{function.Invoke();return null;});
				return this;
			}
			public Sequence AddAction(IEnumerator enumerator)
			{
				_registeredCoroutines.Add(() => enumerator);
				return this;
			}

			public Sequence AddSequence(Sequence seq)
			{
				// Copies the other sequence's steps as they are now; steps added to it later are
				// not picked up.
				_registeredCoroutines.AddRange(seq._registeredCoroutines);
				return this;
			}

			#endregion actions

			#region delay

			public Sequence AddDelay(float time)
			{
				_registeredCoroutines.Add(()=>CoroutineDelay(time));
				return this;
			}

			private IEnumerator CoroutineDelay(float time)
			{
				yield return new WaitForSeconds(time);
			}

			#endregion delay

			#region realTimeDelay

			public Sequence AddRealTimeDelay(float time)
			{
				_registeredCoroutines.Add(()=> CouroutineRealTimeDelay(time));
				return this;
			}

			private IEnumerator CouroutineRealTimeDelay(float time)
			{
				// WaitForSecondsRealtime is itself an IEnumerator, so it is returned as the step
				// with no wrapper, and it ignores time scale.
				return new WaitForSecondsRealtime(time);
			}

			#endregion realTimeDelay

			#region frameDelay

			public Sequence AddFrameDelay(int frameCount)
			{
				_registeredCoroutines.Add(()=>CoroutineFrameDelay(frameCount));
				return this;
			}

			private IEnumerator CoroutineFrameDelay(int frameCount)
			{
				for (var i = 0; i < frameCount; i++)
				{
					yield return null;
				}
			}

			#endregion frameDelay

			public void Clear() { _registeredCoroutines.Clear(); }

			public void Stop()
			{
				if(!IsRunning)
					ShellLog.LogWarning(IS_NOT_RUNNING);
				// Takes effect only after the current pass over all steps ends, while StopNow is
				// checked before every step.
				_stop = true;
			}

			public void StopNow()
			{
				if(!IsRunning)
					ShellLog.LogWarning(ShellLog.LogSource.Sequence,IS_NOT_RUNNING);
				_stopNow = true;
			}

			public void Run(float delay = 0)
			{
				RunRepeat(1, delay, 0);
			}

			public static void Run(IEnumerator enumerator,float delay = 0 )
			{
				RunRepeat(enumerator, 1 , delay, 0);
			}

			public static void Run(Action function, float delay = 0f)
			{
				RunRepeat(function, 1, delay, 0f);
			}

			public void RunRepeat(int numberOfRepeat,float initialDelay=0f, float repeateRate = 0)
			{
				if (IsRunning)
				{
					ShellLog.LogWarning(IS_RUNNING);
					return;
				}

				// Flags left set by an earlier Stop or StopNow are cleared so that the new run
				// does not end at once.
				_stop = false;
				_stopNow = false;
				MainThreadExecutor.StartSequence(this, numberOfRepeat, initialDelay, repeateRate);
			}

			private static void RunRepeat(IEnumerator enumerator,int numberOfRepeat,float initialDelay=0f, float repeateRate = 0)
			{
				new Sequence(() => enumerator, initialDelay, repeateRate, numberOfRepeat);
			}

			public static void RunRepeat(Func<IEnumerator> enumerator, int numberOfRepeat, float initialDelay = 0f, float repeateRate = 0)
			{
				new Sequence(enumerator, initialDelay, repeateRate, numberOfRepeat);
			}

			public static void RunRepeat(Action function, int numberOfRepeat,float initialDelay=0f, float repeateRate = 0)
			{
				new Sequence(()=>{function.Invoke();return null;},initialDelay,repeateRate,numberOfRepeat);
			}

			public void RunOn(MainThreadExecutor thread,float initialDelay=0f, float repeateRate = -1, int numberOfRepeat = 1)
			{
				thread.StartCoroutine(GlobalCoroutine(initialDelay, repeateRate, numberOfRepeat));
			}

			private IEnumerator GlobalCoroutine(float initialDelay, float repeateRate, int numberOfRepeat)
			{
				// A numberOfRepeat of -1 repeats until stopped; otherwise the counter drops after
				// each pass. For example, 2 runs the steps, waits repeateRate if it is above zero,
				// runs them again and ends, with no wait after the last pass.
				var numberOfRepeatIndex = numberOfRepeat;
				IsRunning = true;
				if (initialDelay > 0f)
				{
					yield return new WaitForSeconds(initialDelay);
				}

				do {
					foreach (var func in _registeredCoroutines) {
						if (_stopNow)
							break;
						yield return func();
					}
					// Breaking out here still reaches the line that clears IsRunning.
					if (_stop || _stopNow)
						break;
					if (numberOfRepeat != -1)
						numberOfRepeatIndex--;   
					if (numberOfRepeat == -1 || numberOfRepeatIndex > 0) {
						if (repeateRate > 0f)
							yield return new WaitForSeconds (repeateRate);
					}
				} while (numberOfRepeatIndex > 0 || numberOfRepeat == -1);

				IsRunning = false;
			}
		}
	}

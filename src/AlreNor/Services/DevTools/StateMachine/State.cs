	/*
	 * Defines a drawable state with an initialization hook, and a manager that keys states by name
	 * and forwards drawing to the active state. The manager keeps a history stack for going back
	 * and a separate key-value store.
	 */
	using System;
	using AlreNor.Tools.Extensions;

	namespace AlreNor.Services.DevTools.StateMachine
	{
		/// <summary>
		///     Base state
		/// </summary>
		public abstract class State
		{
			public abstract void OnDraw();
			
			public virtual void Initialize()
			{
			}
		}

		/// <summary>
		///     Manage states of an object
		/// </summary>
		public class StateManager
		{
			// Properties
			public bool CanGoBack
			{
				// True only with at least two entries, because going back needs a state below the
				// active one.
				get { return _statesStack.Count > 1; }
			}
			public bool IsInitialized{ get{ return _activeState != null; } }

			// Private
			private State _activeState;
			private readonly System.Collections.Generic.Dictionary<string, State> _states;
			private readonly System.Collections.Generic.List<State> _statesStack;
			private readonly System.Collections.Generic.Dictionary<string, object> _sharedData;

			public StateManager()
			{
				_states = new System.Collections.Generic.Dictionary<string, State>();
				_statesStack = new System.Collections.Generic.List<State>();
				_sharedData = new System.Collections.Generic.Dictionary<string, object>();
			}
			
			public void OnDraw()
			{
				if(_activeState != null)
					_activeState.OnDraw();
			}

			public void RegisterState(string key,State newState)
			{
				// Dictionary.Add throws if the key is already registered.
				_states.Add(key,newState);
			}

			public bool SetState(string stateKey, bool clearStack = false)
			{
				if(!_states.ContainsKey(stateKey))
					throw new Exception("State "+stateKey+" not found");
				
				return SetState(_states[stateKey], clearStack);
			}

			public bool SetState(State newState, bool clearStack = false)
			{
				// Setting the state that is already active does nothing and returns false, so it
				// is neither pushed twice nor initialized again.
				if (_activeState == newState)
					return false;
				
				_activeState = newState;
				if (clearStack)
					_statesStack.Clear();
				_statesStack.Add(newState);
				newState.Initialize();
				return true;
			}

			public bool SetToPreviousState()
			{
				if(!CanGoBack)
					return false;
				
				// Both top entries are removed because SetState pushes the previous state again;
				// for example, a stack of A, B, C becomes A, then A, B, with B initialized again.
				var previousState = _statesStack[_statesStack.Count-2];
				
				_statesStack.RemoveAt(_statesStack.Count-1);
				_statesStack.RemoveAt(_statesStack.Count-1);
				
				SetState(previousState);
				
				return true;
			}
			
			public bool IsState(string state)
			{
				// An unregistered key throws KeyNotFoundException here, unlike the named exception
				// that SetState throws.
				return _activeState == _states[state];
			}

			#region DataStorage
			
			public void StoreData(string key, object data)
			{
				_sharedData[key] = data;
			}

			public void RemoveData(string key)
			{
				_sharedData.Remove(key);
			}

			public object GetData(string key)
			{
				// A missing key and a stored null both return null.
				if (!_sharedData.ContainsKey(key))
					return null;
				
				return _sharedData[key];
			}

			public string[] GetDataKeys()
			{
				string[] keys = new string[0];
				string keylist = "DataKeys : ";
				foreach (var key in _sharedData.Keys)
				{
					keylist += " "+key;
					// Builds the array one key at a time from the Add extension's result and logs
					// all the keys on one line.
					keys = System.Linq.Enumerable.ToArray(keys.Add(key));
				}
				AlreNor.Services.UI.UltimateConsole.ShellLog.Log(keylist);
				return keys;
			}
			
			#endregion
		}
	}

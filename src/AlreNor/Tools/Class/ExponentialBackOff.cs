/*
 * Retries an action with growing delays. Start runs the action with attempt number 0, and the
 * caller then reports each outcome. Failed schedules the next run through a Sequence after the
 * current delay and then multiplies that delay, while Succeded marks success. With an initial
 * delay of 1 and a multiplier of 2, retries come after 1, 2 and 4 seconds.
 */
using System;
using AlreNor.Services.DevTools;
using UnityEngine;

namespace AlreNor.Tools.Class
{
    public class ExponentialBackOff
    {
        private Action<int> _actionToRepeat;
        private float _initialTimeToWait;
        private float _multiplicator;
        private float _currentDelay;
        private bool _hasSucceded;
        private int _nbRepeated;
        private int _maximumRepetition;
        private bool _hasFailed;
        private Sequence _currentSequence;

        public bool HasFailed {
            get { return _hasFailed; }
        }

        public bool HasSucceded
        {
            get { return _hasSucceded; }
        }

        public bool IsPending
        {
            get { return !HasSucceded && !HasFailed; }
        }

        public float CurrentDelay
        {
            get { return _currentDelay; }
        }

        public ExponentialBackOff(Action<int> actionToRepeat, float initialTimeToWait = 1f, float multiplicator = 2f,
            int maximumRepetition = Int32.MaxValue)
        {
            _actionToRepeat = actionToRepeat;
            _multiplicator = multiplicator;
            _maximumRepetition = maximumRepetition;
            _initialTimeToWait = initialTimeToWait;
            Reset();
        }

        public void Start()
        {
            Reset();
            _hasSucceded = false;
            _actionToRepeat(_nbRepeated);
        }
        
        public void Failed()
        {
            _hasSucceded = false;
            _nbRepeated++;
            // The counter rises before the check. With maximumRepetition 3, the third Failed call
            // sets HasFailed instead of scheduling a retry, so the action runs three times in all.
            if (_nbRepeated >= _maximumRepetition)
            {
                _hasFailed = true;
                return;
            }

            // A retry still waiting is stopped, so only one is queued at a time.
            if (_currentSequence != null && _currentSequence.IsRunning)
            {
                _currentSequence.StopNow();
            }

            _currentSequence = Sequence.Create()
                .AddDelay(_currentDelay)
                .AddAction(() => _actionToRepeat(_nbRepeated));
            
            
            _currentSequence.Run();
            _currentDelay *= _multiplicator;
        }

        public void Succeded()
        {
            _hasSucceded = true;
            _hasFailed = false;
            // The attempt count is left as it is; only Reset, which Start calls, sets it back to
            // zero.
            _currentDelay = _initialTimeToWait;
        }

        public void Reset()
        {
            if (_currentSequence != null && _currentSequence.IsRunning)
            {
                _currentSequence.StopNow();
            }
            
            // Reset marks the state as succeeded, so IsPending stays false until Start clears that
            // flag.
            _hasSucceded = true;
            _hasFailed = false;
            _currentDelay = _initialTimeToWait;
            _nbRepeated = 0;
        }
    }
}

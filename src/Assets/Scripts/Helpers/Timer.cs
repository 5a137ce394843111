/*
 * Measures time against Time.time, either counting up or counting down from a set duration, and
 * raises OnTimer on every state change. InitTimer picks the mode and clears the done flag,
 * StartTimer stamps the start and end, PauseTimer stamps a stop time, and RestartTimer moves start
 * and end later by the paused span so the pause is left out. StopTimer, or Update once a countdown
 * passes its end, marks the timer done, after which StartTimer does nothing until InitTimer runs
 * again. Every reader returns the frozen _stopTime - _startTime while paused or done, and the live
 * value otherwise.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public class Timer : MonoBehaviour
    {
        /// <summary>
        /// Init comes from both InitTimer overloads, TimesUp from Update, Reset from ResetTimer,
        /// and each other value from the method of that action.
        /// </summary>
        public enum TimerActivity
        {
            Init,
            Started,
            Paused,
            Restarted,
            Stopped,
            TimesUp,
            Reset
        }

        public delegate void TimerEvent(TimerActivity action);
        public event TimerEvent OnTimer;

        private float _startTime;
        private float _stopTime;
        private float _duration;
        private float _endTime;
        private bool _isCountdown;
        private bool _isDone;
        private bool _isRunning;
        private bool _isPaused;

        public bool IsRunning { get { return _isRunning; } }
        public bool IsPaused { get { return _isPaused; } }

        void Awake()
        {
            _startTime  = 0f;
            _stopTime   = 0f;
            _endTime    = 0f;
            _isCountdown = false;
            _isDone     = false;
            _isRunning  = false;
            // Starting paused makes the readers return the frozen value before StartTimer, which
            // is 0 here.
            _isPaused   = true;
        }

        void Update()
        {
            // Only countdowns expire; a count-up timer runs until StopTimer.
            if (_isCountdown && !_isDone && !_isPaused)
            {
                if (Time.time >= _endTime)
                {
                    _isDone = true;
                    _isRunning = false;
                    // The stop time is set to the exact end, not the frame time: with 10 s started
                    // at 5, a frame at 15.03 stores 15, so CurrentTime reads 10 and the countdown
                    // reads 0.
                    _stopTime = _startTime + _duration;
                    PublishEvent(TimerActivity.TimesUp);
                }
            }
        }

        // Methods //
        public void InitTimer()
        {
            // Clearing _isDone is what lets StartTimer run again after a stop or expiry.
            _isDone = false;
            _isCountdown = false;
            PublishEvent (TimerActivity.Init);
        }

        public void InitTimer(float duration)
        {
            _isDone = false;
            _isCountdown = true;
            _duration = duration;
            PublishEvent(TimerActivity.Init);
        }

        public void StartTimer()
        {
            // Each call starts over from zero; resuming after a pause goes through RestartTimer.
            if (!_isDone)
            {
                _isRunning = true;
                _isPaused = false;
                _startTime = Time.time;
                _endTime = _startTime + _duration;
                PublishEvent(TimerActivity.Started);
            }
        }

        public void RestartTimer()
        {
            if (_isPaused && !_isDone)
            {
                _isPaused = false;
                // Paused at 12 s and resumed at 15 s, start and end move 3 s later, so elapsed
                // time carries on from its value at 12 s.
                var timePaused = (Time.time - _stopTime);
                _startTime += timePaused;
                _endTime += timePaused;
                PublishEvent(TimerActivity.Restarted);
            }
        }

        public void PauseTimer()
        {
            if (!IsPaused && !_isDone)
            {
                _isPaused = true;
                _stopTime = Time.time;
                PublishEvent(TimerActivity.Paused);
            }
        }

        public void StopTimer()
        {
            if (!_isDone)
            {
                _isDone = true;
                _isRunning = false;
                // A paused timer keeps its pause time, so the frozen reading is the value at the
                // pause, not at the stop.
                if (!_isPaused)
                {
                    _stopTime = Time.time;
                }
                // Cleared so the state reads as done, not paused; the readers still freeze through
                // _isDone.
                _isPaused = false;
                PublishEvent(TimerActivity.Stopped);
            }
        }

        public void ResetTimer()
        {
            // Awake restores the initial times and flags, including count-up mode; _duration keeps
            // its value.
            Awake();
            PublishEvent(TimerActivity.Reset);
        }

        public float CurrentTime()
        {
            if (_isPaused || _isDone)
            {
                return _stopTime - _startTime;
            } 
            
            return Time.time - _startTime;
            
        }

        public string CurrentTimeFormatted(int precision)
        {
            if (_isPaused || _isDone)
            {
                // The precision is the number of fixed-point decimals: precision 2 turns 12.3456
                // into "12.35".
                return ((_stopTime - _startTime).ToString("F" + precision));
            }
            return ((Time.time - _startTime).ToString("F" + precision));
        }

        public string CurrentTimeFormatted()
        {
            float elapsed;

            if (_isPaused || _isDone)
            {
                elapsed = (_stopTime - _startTime);
            }
            else
            {
                elapsed = (Time.time - _startTime);
            }

            return BuildTimeSpan(elapsed);
        }
        
        public string CurrentLapFormatted()
        {
            float elapsed;

            if (_isPaused || _isDone)
            {
                elapsed = (_stopTime - _startTime);
            }
            else
            {
                elapsed = (Time.time - _startTime);
            }

            return BuildLapSpan(elapsed);
        }

        public string CountdownTimeFormatted(int precision)
        {
            if (_isPaused || _isDone)
            {
                return ((_duration -(_stopTime - _startTime)).ToString("F" + precision));
            }
            return ((_duration - (Time.time - _startTime)).ToString("F" + precision));
        }

        public string CurrentCountdownFormatted()
        {
            float remaining;

            if (_isPaused || _isDone)
            {
                remaining = (_duration - (_stopTime - _startTime));
            }
            else
            {
                remaining = (_duration - (Time.time - _startTime));
            }

            return BuildTimeSpan(remaining);
        }

        private string BuildTimeSpan(float secs)
        {
            TimeSpan timeSpan;
            int tenths;
            
            timeSpan = TimeSpan.FromSeconds(secs);
            // Tenths are truncated: 3725.46 s gives 01:02:05.4. Only the Hours component is shown,
            // so whole days drop out.
            tenths = timeSpan.Milliseconds / 100;

            return (String.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, tenths));
        }

        private string BuildLapSpan(float secs)
        {
            TimeSpan timeSpan;
            int tenths;

            timeSpan = TimeSpan.FromSeconds(secs);
            tenths = timeSpan.Milliseconds / 100;

            // As BuildTimeSpan without hours: 3725.46 s gives 02:05.4.
            return (String.Format("{0:D2}:{1:D2}.{2:D1}", timeSpan.Minutes, timeSpan.Seconds, tenths));
        }


        void PublishEvent(TimerActivity action)
        {
            // With no subscribers the event is null and nothing is raised.
            if(OnTimer != null)
                OnTimer(action);
        }
    }
}

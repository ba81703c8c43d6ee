/*
 * Keeps a saved game clock in DateTime ticks that runs at full speed while the app has focus and
 * at one tenth speed while it is unfocused or closed. Each period is closed by reading the saved
 * timestamp, adding the elapsed ticks scaled by the rate of the state that just ended, and saving
 * a new timestamp. GetGameTimer counts on from the last saved total at the current rate. Setup
 * runs on the first Start or GetGameTimer call and adds the gap since the last session at the
 * reduced rate.
 */
using System;
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class FarmTimeKeeper : MonoBehaviour
    {
        private const string TimerPref = "FarmTimeKeeper_timer";
        private const string LastUpdatePref = "FarmTimeKeeper_update_time";

        /// <summary>
        /// Out-of-focus ticks are divided by this: 100 s away (1,000,000,000 ticks) adds
        /// 100,000,000 ticks, which is 10 s of game time.
        /// </summary>
        private const int OutGameCoef = 10;

        /// <summary>
        /// Seconds between periodic saves in Update.
        /// </summary>
        private const float UpdateFrequency = 5;

        private bool _initialized;

        /// <summary>
        /// Saved total as returned by the data helper, the base for GetGameTimer.
        /// </summary>
        private long _gameTimer;

        /// <summary>
        /// Tick timestamp of the last save, from which GetGameTimer counts on.
        /// </summary>
        private long _lastUpdateTime;
        private float _updateTimer;

        private bool _focusStatus = false;


        private void Start()
        {
            InitializeIfNeed();
        }

        private void Update()
        {
            _updateTimer += Time.deltaTime;
            // Periodic save limits how much game time a crash can lose; it closes the period at
            // the focus state's rate, as quitting does.
            if (_updateTimer > UpdateFrequency)
            {
                OnApplicationQuit();
                _updateTimer = 0;
            }
        }

        private void InitializeIfNeed()
        {
            if (!_initialized)
            {
                _initialized = true;
                AddOutGameTime();

                // This is set after AddOutGameTime, so the gap before startup counts at the
                // reduced rate and time from here counts at full rate.
                _focusStatus = true;
            }
        }

        public void OnApplicationFocus(bool focusStatus)
        {
            _focusStatus = focusStatus;
            // Gaining focus closes an unfocused period at one tenth; losing it closes a focused
            // period at full rate.
            if (focusStatus)
            {
                AddOutGameTime();
            }
            else
            {
                AddInGameTime();
            }
        }

        private void OnApplicationQuit()
        {
            if (_focusStatus)
            {
                AddInGameTime();
            }
            else
            {
                AddOutGameTime();
            }
        }

        private void AddInGameTime()
        {
            long now = DateTime.UtcNow.Ticks;

            long lastUpdate = BitcoinStaticContainer.BitcoinDataHelper.GetPrefLongValue(LastUpdatePref);
            if (lastUpdate > 0)
            {
                // Math.Max keeps a clock that moves backwards from lowering the total.
                _gameTimer = BitcoinStaticContainer.BitcoinDataHelper.AppendPrefLong(TimerPref, Math.Max(0, now - lastUpdate));
            }
            else
            {
                // With no saved timestamp nothing is added and the in-memory total becomes 1; the
                // timestamp saved below starts the next period.
                _gameTimer = 1;
            }

            BitcoinStaticContainer.BitcoinDataHelper.SetPrefLong(LastUpdatePref, now);

            _lastUpdateTime = now;
        }

        private void AddOutGameTime()
        {
            long now = DateTime.UtcNow.Ticks;

            long lastUpdate = BitcoinStaticContainer.BitcoinDataHelper.GetPrefLongValue(LastUpdatePref);
            if (lastUpdate > 0)
            {
                _gameTimer = BitcoinStaticContainer.BitcoinDataHelper.AppendPrefLong(TimerPref, Math.Max(0, now - lastUpdate) / OutGameCoef);
            }
            else
            {
                _gameTimer = 1;
            }

            BitcoinStaticContainer.BitcoinDataHelper.SetPrefLong(LastUpdatePref, now);

            _lastUpdateTime = now;
        }


        public long GetGameTimer()
        {
            InitializeIfNeed();

            // Example: unfocused, 50,000,000 ticks after the last save with a total of 1,000 gives
            // 1,000 + 5,000,000.
            return _gameTimer + (DateTime.UtcNow.Ticks - _lastUpdateTime) / (_focusStatus ? 1 : OutGameCoef);
        }
    }
}

using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// Shows the real time left until start + duration (UTC ticks) as hh:mm:ss and calls
    /// OnCountdownEnd once when it runs out.
    /// </summary>
    public class CountdownTimer : MonoBehaviour
    {
        [SerializeField]
        private Text _text;

        public Action OnCountdownEnd;

        private long _endTicks;
        private bool _running;

        public void StartCountdown(long startTicks, long durationTicks)
        {
            _endTicks = startTicks + durationTicks;
            _running = true;
            ShowRemaining(Math.Max(0, _endTicks - DateTime.UtcNow.Ticks));
        }

        public void StopCountdown()
        {
            _running = false;
        }

        private void Update()
        {
            if (!_running)
            {
                return;
            }

            long remaining = _endTicks - DateTime.UtcNow.Ticks;
            if (remaining > 0)
            {
                ShowRemaining(remaining);
                return;
            }

            _running = false;
            ShowRemaining(0);
            if (OnCountdownEnd != null)
            {
                OnCountdownEnd();
            }
        }

        /// <summary>
        /// Whole seconds rounded up, so 00:00:00 shows only at the end.
        /// </summary>
        private void ShowRemaining(long remainingTicks)
        {
            long seconds = (remainingTicks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond;
            _text.text = string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}",
                seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }
}

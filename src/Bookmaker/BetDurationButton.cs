/*
 * A duration toggle whose length comes from serialized hours or minutes, with minutes taking
 * precedence when positive; it inherits the highlight sprite swap from BetSwitcher and labels
 * itself on Start with the matching interval text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
	[RequireComponent(typeof(Button))]
	public class BetDurationButton : BetSwitcher
	{
		[SerializeField]
		private long _hours;

		[SerializeField]
		private long _minutes;

        public long Duration
        {
            // A minute is 600,000,000 ticks and an hour is 36,000,000,000. So _minutes = 30 gives
            // 18,000,000,000, while _minutes = 0 with _hours = 6 gives 216,000,000,000.
            get { return _minutes > 0 ? _minutes * 600000000L : _hours * 36000000000L; }
        }

        private void Start()
        {
            if (_minutes >0)
            {
                GetComponentInChildren<Library.View.LocalizedText>().SetText("ViewUtils_interval_mm", _minutes);
            }
            else
            {
                GetComponentInChildren<Library.View.LocalizedText>().SetText("ViewUtils_interval_hh", _hours);
            }
		}
	}
}

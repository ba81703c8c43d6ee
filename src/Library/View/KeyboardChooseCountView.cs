using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// A count typed on the Keyboard it owns, kept within [min, max] and a multiple of step.
    /// Only typed keys raise OnCountChanged; SetCount does not.
    /// </summary>
    public class KeyboardChooseCountView : MonoBehaviour
    {
        [SerializeField]
        private Text _countText;

        /// <summary>
        /// Called with (count, rate for that count; 0 without a rate function).
        /// </summary>
        public Action<long, long> OnCountChanged;

        private Keyboard _keyboard;
        private long _step = 1;
        private long _min;
        private long _max = long.MaxValue;
        private Func<long, long> _rateForCount;

        /// <summary>
        /// The keyboard whose keys change the count; null detaches it.
        /// </summary>
        public Keyboard Keyboard
        {
            get { return _keyboard; }
            set
            {
                if (ReferenceEquals(_keyboard, value))
                {
                    return;
                }
                if (!ReferenceEquals(_keyboard, null))
                {
                    _keyboard.KeyPressed -= OnKeyPressed;
                }
                _keyboard = value;
                if (!ReferenceEquals(_keyboard, null))
                {
                    _keyboard.KeyPressed += OnKeyPressed;
                }
            }
        }

        public long Count { get; private set; }

        public void SetCount(long count)
        {
            Count = Normalize(count);
            UpdateText();
        }

        /// <param name="rateForCount">Gives OnCountChanged's second value; may be null.</param>
        public void Setup(long step, long min, long max, Func<long, long> rateForCount)
        {
            _step = Math.Max(1, step);
            _min = min;
            _max = Math.Max(min, max);
            _rateForCount = rateForCount;
            SetCount(Count);
        }

        private void OnKeyPressed(int key)
        {
            long count;
            if (key == Keyboard.DeleteKey)
            {
                count = Count / 10;
            }
            else if (Count > (_max - key) / 10)
            {
                // Another digit would pass the maximum (and could overflow).
                count = _max;
            }
            else
            {
                count = Count * 10 + key;
            }

            SetCount(count);
            if (OnCountChanged != null)
            {
                OnCountChanged(Count, _rateForCount != null ? _rateForCount(Count) : 0);
            }
        }

        private long Normalize(long count)
        {
            count = Math.Min(Math.Max(count, _min), _max);
            return count - count % _step;
        }

        private void UpdateText()
        {
            _countText.text = Count.ToString(CultureInfo.InvariantCulture);
        }
    }
}

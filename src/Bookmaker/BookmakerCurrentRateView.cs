/*
 * Shows one currency's current rate with an up or down arrow compared with its previous rate. Both
 * rates are read from the game options at Start and again on each currency-rate broadcast received
 * while enabled; equal rates hide both arrows.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
    [RequireComponent(typeof(LocalizedText))]
    public class BookmakerCurrentRateView : MonoBehaviour
    {
        [SerializeField]
        private Currency _currency;

        [SerializeField]
        private Image _upImage;

        [SerializeField]
        private Image _downImage;

        private LocalizedText _text;

        private void Awake()
        {
            _text = GetComponent<LocalizedText>();
        }

        /// <summary>
        /// Subscribing on enable and unsubscribing on disable keeps a disabled view off the
        /// broadcast and avoids duplicate subscriptions.
        /// </summary>
        private void OnEnable()
        {
            Messenger.AddListener("MessengerKeys_currency_rates_changed", UpdateRate);
        }

        private void Start()
        {
            UpdateRate();
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("MessengerKeys_currency_rates_changed", UpdateRate);
        }

        private void UpdateRate()
        {
            long currentRate = BitcoinStaticContainer.GameOptions.GetCurrentRealRate(_currency);
			long prevRate = BitcoinStaticContainer.GameOptions.GetPrevRealRate(_currency);
            _text.SetText("BookmakerScene_current_rate_format", currentRate);
			// Example: a current rate of 5000 after 4900 shows only the up arrow; 5000 after 5000
			// shows neither.
			_upImage.gameObject.SetActive(currentRate > prevRate);
			_downImage.gameObject.SetActive(currentRate < prevRate);
        }
    }
}

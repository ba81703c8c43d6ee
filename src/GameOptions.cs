using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Branovia.BitcoinDealer.App
{
    /// <summary>
    /// The real cryptocurrency rates: fetched from the price service at start and every minute;
    /// each rate that changed is saved as a RateChange.
    /// </summary>
    public class GameOptions : MonoBehaviour
    {
        private const string RatesUrl = "https://min-api.cryptocompare.com/data/pricemulti?fsyms=BTC,ETH,LTC,DASH,XMR&tsyms=USD";
        private const float UpdateIntervalSeconds = 60;

        /// <summary>
        /// Newest first.
        /// </summary>
        private readonly List<RateChange> _rateChanges = new List<RateChange>();

        /// <summary>
        /// The rate history, newest first.
        /// </summary>
        public IEnumerable<RateChange> RateChanges => _rateChanges;

        /// <summary>
        /// Runs after BitcoinDataHelper's Start (added before this component), so the saved history
        /// is loaded.
        /// </summary>
        private void Start()
        {
            var container = GetComponent<StaticContainer>();
            if (container != null && container.Redundant)
            {
                return;
            }

            var savedChanges = BitcoinStaticContainer.BitcoinDataHelper.GetRateChanges();
            savedChanges.Reverse();
            _rateChanges.AddRange(savedChanges);

            InvokeRepeating(nameof(UpdateRates), 0, UpdateIntervalSeconds);
        }

        /// <summary>
        /// The newest rate of the currency, 0 when none is known.
        /// </summary>
        public long GetCurrentRealRate(Currency currency)
        {
            var change = _rateChanges.FirstOrDefault(rc => rc.Currency == currency);
            return change?.Rate ?? 0;
        }

        /// <summary>
        /// The rate before the newest one; the newest when there is only one, 0 when none.
        /// </summary>
        public long GetPrevRealRate(Currency currency)
        {
            var changes = _rateChanges.Where(rc => rc.Currency == currency).Take(2).ToList();
            return changes.Count > 0 ? changes[changes.Count - 1].Rate : 0;
        }

        private void UpdateRates()
        {
            StartCoroutine(RequestRates());
        }

        private IEnumerator RequestRates()
        {
            using var www = UnityWebRequest.Get(RatesUrl);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("[GameOptions] RequestRates : request failed, code " + www.responseCode);
                yield break;
            }

            var prices = ParsePrices(www.downloadHandler.text);
            if (prices == null)
            {
                Debug.Log("[GameOptions] RequestRates : unexpected answer " + www.downloadHandler.text);
                yield break;
            }

            // Time is the key of a saved change, so changes found together get consecutive ticks.
            long time = DateTime.UtcNow.Ticks;
            bool changed = false;
            foreach (var currency in CurrencyItem.Cryptocurrencies)
            {
                Dictionary<string, double> currencyPrices;
                double usd;
                if (!prices.TryGetValue(CurrencyItem.Items[currency].Ticker, out currencyPrices)
                    || currencyPrices == null
                    || !currencyPrices.TryGetValue("USD", out usd))
                {
                    continue;
                }

                long rate = (long) Math.Round(usd);
                if (rate != GetCurrentRealRate(currency))
                {
                    var rateChange = new RateChange { Time = time++, Currency = currency, Rate = rate };
                    BitcoinStaticContainer.BitcoinDataHelper.Save(rateChange);
                    _rateChanges.Insert(0, rateChange);
                    changed = true;
                }
            }

            if (changed)
            {
                Messenger.Broadcast("MessengerKeys_currency_rates_changed");
            }
        }

        /// <summary>
        /// The service's {"BTC":{"USD":97000.5},...}; null for anything else (e.g. its error answer).
        /// </summary>
        private static Dictionary<string, Dictionary<string, double>> ParsePrices(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, double>>>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}

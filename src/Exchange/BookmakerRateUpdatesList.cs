/*
 * Feeds a ListView with the recent rate changes of one currency. On Start and on every
 * currency-rate broadcast while enabled, it copies the matching entries from the game options and
 * tells the list to redraw. The list always reports four slots, and slots beyond the available
 * changes are set up with null.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Bookmaker;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Exchange
{
    public class BookmakerRateUpdatesList : MonoBehaviour, ListView.IListAdapter
    {

        [SerializeField]
        private Currency _currency;
        /// <summary>
        /// Fixed slot count reported to the ListView whatever the number of changes; entries past
        /// the fourth are never shown.
        /// </summary>
        private const int MaxItemsCount = 4;
        [SerializeField]
        private ListView _listView;

        /// <summary>
        /// Rebuilt in place on each update, keeping the order of GameOptions.RateChanges.
        /// </summary>
        private List<RateChange> _rateUpdates = new List<RateChange>();
        private void OnEnable()
        {
            Messenger.AddListener("MessengerKeys_currency_rates_changed", UpdateItems);
        }

        private void Start()
        {
            // The adapter is set before the first UpdateItems so OnItemsChanged has data to
            // request.
            _listView.SetAdapter(this);
            UpdateItems();
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("MessengerKeys_currency_rates_changed", UpdateItems);
        }

        private void UpdateItems()
        {
            _rateUpdates.Clear();
            _rateUpdates.AddRange(BitcoinStaticContainer.GameOptions.RateChanges.Where(ru => ru.Currency == _currency));
            _listView.OnItemsChanged();
        }

        public int GetItemsCount()
        {
            return MaxItemsCount;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            var rateUpdateView = itemObject.GetComponent<BookmakerRateUpdateView>();
            // Example: with two matching changes, slots 0 and 1 show them and slots 2 and 3
            // receive null.
            if (i < _rateUpdates.Count)
            {
                rateUpdateView.Setup(_rateUpdates[i]);
            }
            else
            {
                rateUpdateView.Setup(null);
            }
        }
    }
}

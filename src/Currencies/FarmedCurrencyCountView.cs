/*
 * Shows the farmed amount of one currency for the current scene's location in a LocalizedText on
 * the same object. Awake resolves the currency's format item and the location, Start draws the
 * first value, and while the object is enabled each farmed-count-changed message redraws it.
 */
using UnityEngine;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;

namespace Branovia.BitcoinDealer.App.Currencies
{
    public class FarmedCurrencyCountView : MonoBehaviour
    {
        public Currency Currency => _currency;
        
        [SerializeField]
        private Currency _currency;

        private CurrencyItem _currencyItem;
        private Location _location;

        private void Awake()
        {
            _currencyItem = CurrencyItem.Items[_currency];
            _location = FindObjectOfType<BitcoinCommonScene>().Location;
            // The Comp and StorageComp scenes read their counts under Home and Storage, so both
            // views of a place show the same total.
            if (_location == Location.Comp)
            {
                _location = Location.Home;
            }
            else if (_location == Location.StorageComp)
            {
                _location = Location.Storage;
            }
        }

        private void OnEnable()
        {
            Messenger.AddListener("MessengerKeys_farmed_currency_count_changed", UpdateCount);
        }

        private void Start()
        {
            UpdateCount();
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("MessengerKeys_farmed_currency_count_changed", UpdateCount);
        }

        public void UpdateCount()
        {
            // Needs a LocalizedText on this object, and Awake must have run so that _currencyItem
            // and _location are set.
            GetComponent<LocalizedText>().SetText(_currencyItem.FormatKey, FarmUtils.GetFarmedCount(_location, _currency));
        }
    }
}

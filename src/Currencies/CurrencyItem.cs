using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Branovia.BitcoinDealer.App.Currencies
{
    /// <summary>
    /// Fixed facts about a currency. Counts are kept in its smallest unit, 10^-FractionValue of a
    /// coin.
    /// </summary>
    public class CurrencyItem
    {
        public static IDictionary<Currency, CurrencyItem> Items { get; } = CreateItems();

        public static IEnumerable<Currency> Cryptocurrencies { get; } = new ReadOnlyCollection<Currency>(new[]
        {
            Currency.Bitcoin, Currency.Ethereum, Currency.Litecoin, Currency.Dash, Currency.Monero,
        });

        private CurrencyItem(Currency type, int fractionValue, string name, string ticker)
        {
            Type = type;
            FractionValue = fractionValue;
            NameKey = "currency_" + name;
            FormatKey = "currency_" + name + "_format";
            Ticker = ticker;
        }

        public Currency Type { get; }

        public int FractionValue { get; }

        public string NameKey { get; }

        /// <summary>
        /// Text key formatting a count in the smallest unit.
        /// </summary>
        public string FormatKey { get; }

        /// <summary>
        /// Symbol at the price service; null for currencies whose rate is not fetched.
        /// </summary>
        public string Ticker { get; }

        private static IDictionary<Currency, CurrencyItem> CreateItems()
        {
            var items = new[]
            {
                // A farm saved before it had a currency holds None until FarmsController gives it one.
                new CurrencyItem(Currency.None, 0, "none", null),
                new CurrencyItem(Currency.Bitcoin, 5, "bitcoin", "BTC"),
                new CurrencyItem(Currency.Ethereum, 4, "ethereum", "ETH"),
                new CurrencyItem(Currency.Litecoin, 2, "litecoin", "LTC"),
                new CurrencyItem(Currency.Dash, 2, "dash", "DASH"),
                new CurrencyItem(Currency.Monero, 3, "monero", "XMR"),
                new CurrencyItem(Currency.Dollar, 0, "dollar", null),
                new CurrencyItem(Currency.Crystals, 0, "crystals", null),
            };
            var dictionary = new Dictionary<Currency, CurrencyItem>();
            foreach (var item in items)
            {
                dictionary[item.Type] = item;
            }
            return new ReadOnlyDictionary<Currency, CurrencyItem>(dictionary);
        }
    }
}

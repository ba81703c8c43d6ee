using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Data;

namespace Branovia.BitcoinDealer.App.Farming
{
    /// <summary>
    /// Balance values of a farm type. Money in whole dollars, time in game ticks (1 s =
    /// 10,000,000), power in micro-watts. The mining durations make a farm earn roughly price/20
    /// dollars per game hour at rates BTC 100000, ETH 4000, LTC 100, DASH 30, XMR 200.
    /// </summary>
    public class FarmTypeItem
    {
        /// <summary>
        /// Forty game hours: at price/20 dollars an hour a farm earns its WorkingMoney (2 x price) in
        /// this time.
        /// </summary>
        private const long DefaultWorkingTime = 40 * 36000000000L;

        private readonly FarmType _type;

        public static IDictionary<FarmType, FarmTypeItem> Items { get; } = CreateItems();

        public static IList<FarmType> NormalFarmTypes { get; } = new ReadOnlyCollection<FarmType>(new[]
        {
            FarmType.Type1, FarmType.Type2, FarmType.Type3, FarmType.Type4, FarmType.Type5,
            FarmType.Type6, FarmType.Type7, FarmType.Type8, FarmType.Type9, FarmType.Type10,
        });

        /// <param name="durations">Ticks per smallest unit of Bitcoin, Ethereum, Litecoin, Dash and
        /// Monero, in that order; the type mines the first durations.Length of them.</param>
        private FarmTypeItem(FarmType type, long price, long powerConsumptionW, params long[] durations)
        {
            _type = type;
            NameKey = type <= FarmType.Type10
                ? "farm_type_" + (int) type
                : "farm_type_prem_" + (type - FarmType.Type10);
            Price = new ObusfactedLong(price);
            WorkingMoney = new ObusfactedLong(2 * price);
            WorkingTime = new ObusfactedLong(DefaultWorkingTime);
            PowerConsumptionMicroW = new ObusfactedLong(powerConsumptionW * 1000000);
            CurrencyData = CurrencyItem.Cryptocurrencies
                .Zip(durations, (currency, duration) => new FarmCurrencyData(currency, duration))
                .ToList();
        }

        public string NameKey { get; }

        public ObusfactedLong Price { get; }

        /// <summary>
        /// The money a farm earns before it needs a repair.
        /// </summary>
        public ObusfactedLong WorkingMoney { get; }

        /// <summary>
        /// The game time matching WorkingMoney in the time-in-work figure.
        /// </summary>
        public ObusfactedLong WorkingTime { get; }

        public ObusfactedLong PowerConsumptionMicroW { get; }

        /// <summary>
        /// The currencies this type can mine; the first is the default.
        /// </summary>
        public List<FarmCurrencyData> CurrencyData { get; }

        /// <summary>
        /// Game ticks per smallest unit of the currency; throws for a currency the type cannot mine.
        /// </summary>
        public long GetDuration(Currency currency)
        {
            var data = CurrencyData.FirstOrDefault(d => d.Currency == currency);
            if (data == null)
            {
                throw new ArgumentException("Farm type " + NameKey + " cannot mine " + currency, nameof(currency));
            }
            return data.Duration;
        }

        private static IDictionary<FarmType, FarmTypeItem> CreateItems()
        {
            var items = new[]
            {
                // type                                price watts        BTC        ETH        LTC       DASH        XMR
                new FarmTypeItem(FarmType.Type1,        1000,  300, 720000000, 290000000),
                new FarmTypeItem(FarmType.Type2,        2000,  450, 360000000, 140000000),
                new FarmTypeItem(FarmType.Type3,        4000,  600, 180000000,  72000000, 180000000),
                new FarmTypeItem(FarmType.Type4,        8000,  800,  90000000,  36000000,  90000000),
                new FarmTypeItem(FarmType.Type5,       15000, 1000,  48000000,  19000000,  48000000),
                new FarmTypeItem(FarmType.Type6,       30000, 1300,  24000000,   9600000,  24000000,   7200000),
                new FarmTypeItem(FarmType.Type7,       60000, 1700,  12000000,   4800000,  12000000,   3600000),
                new FarmTypeItem(FarmType.Type8,      120000, 2200,   6000000,   2400000,   6000000,   1800000),
                new FarmTypeItem(FarmType.Type9,      250000, 2800,   2900000,   1200000,   2900000,    860000,    580000),
                new FarmTypeItem(FarmType.Type10,     500000, 3500,   1400000,    580000,   1400000,    430000,    290000),
                new FarmTypeItem(FarmType.PremType1,  800000, 2000,    900000,    360000,    900000,    270000,    180000),
                new FarmTypeItem(FarmType.PremType2, 1200000, 2500,    600000,    240000,    600000,    180000,    120000),
                new FarmTypeItem(FarmType.PremType3, 2000000, 3000,    360000,    140000,    360000,    110000,     72000),
            };
            return new ReadOnlyDictionary<FarmType, FarmTypeItem>(items.ToDictionary(item => item._type));
        }
    }
}

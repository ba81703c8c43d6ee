using Branovia.BitcoinDealer.App.Currencies;

namespace Branovia.BitcoinDealer.App.Farming
{
    /// <summary>
    /// A currency a farm type can mine, and the game ticks it takes per smallest unit.
    /// </summary>
    public class FarmCurrencyData
    {
        public FarmCurrencyData(Currency currency, long duration)
        {
            Currency = currency;
            Duration = duration;
        }

        public Currency Currency { get; }

        public long Duration { get; }
    }
}

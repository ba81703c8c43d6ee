using Branovia.BitcoinDealer.App.Currencies;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    /// <summary>
    /// Stored row: a currency's real rate (whole dollars) from Time (UTC ticks) on.
    /// </summary>
    public class RateChange
    {
        [PrimaryKey]
        public long Time { get; set; }

        public Currency Currency { get; set; }

        public long Rate { get; set; }
    }
}

using Branovia.BitcoinDealer.Library.Common;

namespace Branovia.BitcoinDealer.App.Currencies
{
    /// <summary>
    /// The player's money (whole dollars), bank money and coin counts (smallest units), kept as
    /// saved longs, and the conversions between coins and money at a rate in dollars per coin.
    /// </summary>
    public static class CurrencyUtils
    {
        private const string MoneyKey = "CurrencyUtils_money";
        private const string BankMoneyKey = "CurrencyUtils_bank_money";
        private const string CurrencyKeyPrefix = "CurrencyUtils_currency_";

        public static long GetMoneyCount()
        {
            return StaticContainer.DataHelper.GetLong(MoneyKey);
        }

        /// <summary>
        /// A negative count takes money away.
        /// </summary>
        public static void AddMoneyCount(long count)
        {
            StaticContainer.DataHelper.AppendLong(MoneyKey, count);
        }

        public static long GetBankMoneyCount()
        {
            return StaticContainer.DataHelper.GetLong(BankMoneyKey);
        }

        public static long GetCurrencyCount(Currency currency)
        {
            return StaticContainer.DataHelper.GetLong(CurrencyKeyPrefix + (int) currency);
        }

        public static void AddCurrencyCount(CurrencyItem currencyItem, long count)
        {
            StaticContainer.DataHelper.AppendLong(CurrencyKeyPrefix + (int) currencyItem.Type, count);
        }

        /// <summary>
        /// count x rate / 10^FractionValue, truncated; e.g. 150 units of Bitcoin (5 fraction
        /// digits) at 100000 give 150.
        /// </summary>
        public static long GetMoneyForCurrency(Currency currency, long rate, long count)
        {
            return (long) decimal.Truncate((decimal) count * rate / GetUnitsInCoin(currency));
        }

        /// <summary>
        /// money x 10^FractionValue / rate, truncated; 0 when the rate is not known (0 or less).
        /// </summary>
        public static long GetCurrencyForMoney(Currency currency, long rate, long money)
        {
            if (rate <= 0)
            {
                return 0;
            }
            return (long) decimal.Truncate((decimal) money * GetUnitsInCoin(currency) / rate);
        }

        private static decimal GetUnitsInCoin(Currency currency)
        {
            decimal units = 1;
            for (int i = 0; i < CurrencyItem.Items[currency].FractionValue; i++)
            {
                units *= 10;
            }
            return units;
        }
    }
}

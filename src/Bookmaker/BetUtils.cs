/*
 * Static helpers behind betting: storing bets through the shared data helper, payout coefficients,
 * and the request URLs and JSON parsing used to settle a bet from public price history. A bet's
 * coefficient is its type's base value times a duration factor. Times and durations are DateTime
 * ticks throughout and become Unix seconds only inside the request URLs. BetListView calls the URL
 * builders and GetRateFromJsonData, and the dialogs call the storage and coefficient methods.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Currencies;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
    public class BetUtils
    {
        public const double RiseCoefficient = 1.3;
        public const double FallCoefficient = 1.35;
        public const int ExactRateCoefficient = 10;

        /// <summary>
        /// {0} takes the ticker from GetRequestUrl and {1:0} takes the Unix time in seconds,
        /// formatted without decimals.
        /// </summary>
        private const string MinutesUrl = "https://min-api.cryptocompare.com/data/histominute?fsym={0}&tsym=USD&limit=1&aggregate=1&toTs={1:0}";
        private const string HoursUrl = "https://min-api.cryptocompare.com/data/histohour?fsym={0}&tsym=USD&limit=1&aggregate=1&toTs={1:0}";

        /// <summary>
        /// AddBet and SaveBet perform the same save; the callers use AddBet for a new bet and
        /// SaveBet after a result is set.
        /// </summary>
        public static void AddBet(Bet bet)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(bet);
        }

        public static void SaveBet(Bet bet)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(bet);
        }

        public static void RemoveBet(Bet bet)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Delete(bet);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet checked; an invalid bet is
        /// dropped from the list and deleted from storage.
        /// </summary>
        public static List<Bet> GetBets()
        {
            var bets = BitcoinStaticContainer.BitcoinDataHelper.GetBets();
            for (int i = bets.Count - 1; i >= 0; i--)
            {
                var bet = bets[i];
                if (!bet.IsValid())
                {
                    bets.RemoveAt(i);
                    RemoveBet(bet);
                }
            }
            return bets;
        }

        public static double GetCoefficient(Bet bet)
        {
            return GetCoefficient(bet.BetType, bet.Duration);
        }

        /// <summary>
        /// Example: Fall for one hour gives 1.35 * 1.13, about 1.53. Any other type gets 1 with no
        /// duration factor.
        /// </summary>
        public static double GetCoefficient(BetType betType, long duration)
        {
            switch (betType)
            {
                case BetType.Rise:
                    return RiseCoefficient * GetDurationCoefficient(duration);
                case BetType.Fall:
                    return FallCoefficient * GetDurationCoefficient(duration);
                case BetType.ExactForecast:
                    return ExactRateCoefficient * GetDurationCoefficient(duration);
                default:
                    return 1;
            }
        }

        public static double GetDurationCoefficient(Bet bet)
        {
            return GetDurationCoefficient(bet.Duration);
        }

        /// <summary>
        /// Six preset durations, from 5 minutes to 24 hours, map to fixed factors. Any other
        /// duration grows linearly from 1, e.g. 2 hours (72,000,000,000 ticks) gives 1 + 0.5 *
        /// 0.0417, about 1.02. The f suffixes widen float values to double, so 1.13f becomes
        /// 1.1299999952..., which still displays as x1.13.
        /// </summary>
        public static double GetDurationCoefficient(long duration)
        {
            switch (duration)
            {
                case 24L * 60L * 600000000:
                    return 1.5;
                case 6L * 60L * 600000000:
                    return 1.25;
                case 60L * 600000000:
                    return 1.13f;
                case 30L * 600000000:
                    return 1.06f;
                case 10L * 600000000:
                    return 1.03f;
                case 5L * 600000000:
                    return 1.01f;
                default:
                    return 1 + 0.5*(duration/1.728e12);
            }
        }

        public static string GetMinutesRequestUrl(Currency currency, long time)
        {
            return GetRequestUrl(MinutesUrl, currency,time);
        }

        public static string GetHoursRequestUrl(Currency currency, long time)
        {
            return GetRequestUrl(HoursUrl, currency, time);
        }

        private static string GetRequestUrl(string baseUrl, Currency currency, long time)
        {
            var currencyTicker = string.Empty;
            switch (currency)
            {
                case Currency.Bitcoin:
                    currencyTicker = "BTC";
                    break;
                case Currency.Ethereum:
                    currencyTicker = "ETH";
                    break;
                case Currency.Litecoin:
                    currencyTicker = "LTC";
                    break;
                case Currency.Dash:
                    currencyTicker = "DASH";
                    break;
                case Currency.Monero:
                    currencyTicker = "XMR";
                    break;
                case Currency.Dollar:
                    currencyTicker = "USD";
                    break;
                default:
                    // A currency without a ticker mapping throws instead of building a request.
                    throw new ArgumentOutOfRangeException("currency", currency, null);
            }
            return string.Format(baseUrl, currencyTicker, UnixTimeFromTicks( time));
        }

        /// <summary>
        /// Succeeds only when the reply reports "Success", holds at least one candle, and the first
        /// candle's time lies strictly within maxDiffInterval ticks of the target. The candle's
        /// open price is then rounded to a whole number; Math.Round rounds halves to even, so 100.5
        /// gives 100. In every other case rate is -1.
        /// </summary>
        public static bool GetRateFromJsonData(string data, long time, long maxDiffInterval, out long rate)
        {
            var container = JsonConvert.DeserializeObject<JsonRateDataContainer>(data);
            if (!"Success".Equals(container.Response))
            {
                rate = -1;
                return false;
            }

            if (container.Data != null && container.Data.Length >0  && Math.Abs(TicksFromUnixTime(container.Data[0].time) - time) < maxDiffInterval)
            {
                rate = (long) Math.Round(container.Data[0].open);
                return true;
            }
            rate = -1;
            return false;
        }

        /// <summary>
        /// Shapes for Json.NET; only the response status, each candle's time in Unix seconds and
        /// its opening price are read.
        /// </summary>
        [Serializable]
        private class JsonRateDataContainer
        {
            public string Response { get; set; }
            public JsonRateData[] Data { get; set; }
        }

        [Serializable]
        private class JsonRateData
        {
            public long time { get; set; }
            public double open { get; set; }
        }

        /// <summary>
        /// Subtracts the ticks of 1970-01-01 and divides by 10,000,000 ticks per second, truncating
        /// any fraction. The input is expected as UTC ticks, like the DateTime.UtcNow.Ticks stored
        /// in BetDialog. Example: the epoch plus 36,000,000,000 ticks gives 3600.
        /// </summary>
        private static long UnixTimeFromTicks(long ticks)
        {
            long unixTime = ticks - new DateTime(1970, 1, 1).Ticks;
            unixTime /= 10000000;
            return unixTime;
        }

        /// <summary>
        /// Inverse of UnixTimeFromTicks for whole seconds: 3600 gives the 1970-01-01 ticks plus
        /// 36,000,000,000.
        /// </summary>
        private static long TicksFromUnixTime(long unixTime)
        {
            long unixTimeConverted = unixTime * 10000000;
            return new DateTime(1970, 1, 1).Ticks + unixTimeConverted;
        }
    }
}

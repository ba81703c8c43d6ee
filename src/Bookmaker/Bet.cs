/*
 * Stores one bet as a SimpleSQL row and guards some of its fields with a hash. Each guarded field
 * has a setter that stores the value together with the hash of a string built from Id, type name
 * and value. Its getter recomputes that hash through CheckValue before returning. On a mismatch
 * the value is reset, the row is saved, and an exception is thrown. Duration, ResultRate, Currency
 * and BetType carry no hash.
 */
using Branovia.BitcoinDealer.App.Currencies;
using net.branovia.miner.Helpers;
using SimpleSQL;
using System;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
    public class Bet
    {

        [PrimaryKey]
        public int Id { get; set; }

        
        public Currency Currency { get; set; }

        
        public BetType BetType { get; set; }


        public long BetValue { get; set; }
        public string BetValueHash { get; set; }


        public long StartTime { get; set; }
        public string StartTimeHash { get; set; }

        
        public long Duration { get; set; }


        public long StartRate { get; set; }
        public string StartRateHash { get; set; }


        public long ExactForecastValue { get; set; }
        public string ExactForecastValueHash { get; set; }


        public BetResult Result { get; set; }
        public string ResultHash { get; set; }

        public long ResultRate { get; set; }


        public long GetBetValue()
        {
            CheckValue(BetValue, BetValueHash, ResetBetValue);
            return BetValue;
        }

        public void SetBetValue(long betValue)
        {
            BetValue = betValue;
            BetValueHash = HashHelper.GetHash(GetStringForHash(BetValue));
        }

        private void ResetBetValue()
        {
            BetValue = 0;
        }


        public long GetStartTime()
        {
            CheckValue(StartTime, StartTimeHash, ResetStartTime);
            return StartTime;
        }

        public void SetStartTime(long betStartTime)
        {
            StartTime = betStartTime;
            StartTimeHash = HashHelper.GetHash(GetStringForHash(StartTime));
        }

        private void ResetStartTime()
        {
            StartTime = 0;
        }


        public long GetStartRate()
        {
            CheckValue(StartRate, StartRateHash, ResetStartRate);
            return StartRate;
        }

        public void SetStartRate(long price)
        {
            StartRate = price;
            StartRateHash = HashHelper.GetHash(GetStringForHash(StartRate));
        }

        private void ResetStartRate()
        {
            StartRate = 0;
        }


        public long GetExactForecast()
        {
            CheckValue(ExactForecastValue, ExactForecastValueHash, ResetExactForecast);
            return ExactForecastValue;
        }

        public void SetExactForecast(long price)
        {
            ExactForecastValue = price;
            ExactForecastValueHash = HashHelper.GetHash(GetStringForHash(ExactForecastValue));
        }

        private void ResetExactForecast()
        {
            ExactForecastValue = 0;
        }

        public BetResult GetResult()
        {
            // Result is checked as its int value cast to long, so an enum member whose value is 0
            // skips the check like any other zero.
            CheckValue((int)Result, ResultHash, ResetResult);
            return Result;
        }

        public void SetResult(BetResult result)
        {
            Result = result;
            ResultHash = HashHelper.GetHash(GetStringForHash((int)Result));
        }

        private void ResetResult()
        {
            // Resets to BetResult.Loose rather than to zero.
            Result = BetResult.Loose;
        }


        public bool IsValid() {
            // Each getter here runs CheckValue and can throw. An ExactForecast bet also needs a
            // positive forecast, and bets in Crystals are never valid.
            return GetStartTime() > 0 && BetType != BetType.Unknown
                && (BetType != BetType.ExactForecast || GetExactForecast() > 0)
                && GetBetValue() > 0 && Currency != Currency.Crystals
                && GetStartRate() > 0;
        }


        /// <summary>
        /// A zero value skips the check, so a field reset to 0 reads back without error. A nonzero
        /// value whose hash differs leads to reset, save and then the throw.
        /// </summary>
        private void CheckValue(long value, string hash, ResetValueHandler resetValueHandler)
        {
            if (value != 0 && !HashHelper.GetHash(GetStringForHash(value)).Equals(hash))
            {
                string storedHash = hash;
                string correctHash = HashHelper.GetHash(GetStringForHash(value));

                resetValueHandler();

                // Save runs after the reset, so the stored row holds the reset value.
                BitcoinStaticContainer.BitcoinDataHelper.Save(this);

                throw new SystemException("[ERROR] Value corrupted : v=" + value + "; h=" + storedHash + "; ch=" + correctHash + ";");
            }
        }

        private string GetStringForHash(long value)
        {
            // With Id 7 and value 500, the string is "7_Bet_7_500". Because Id is part of it,
            // changing Id after a setter makes that field's hash stale.
            return Id + "_" + GetType().Name + "_" + Id + "_" + value;
        }

        delegate void ResetValueHandler();

    }
}

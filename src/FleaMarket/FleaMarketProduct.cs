/*
 * Holds a saved flea-market listing whose guarded fields each carry a hash column keyed to the
 * listing's Id. Setters store a value with its fresh hash. Getters check it through CheckValue, so
 * an edited non-zero value is reset to 0, the row saved and an exception thrown.
 */
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.DataSaving;
using SimpleSQL;

namespace Branovia.BitcoinDealer.FleaMarket
{
    /// <summary>
    /// Stored row: a farm listed at the flea market.
    /// </summary>
    public class FleaMarketProduct : HashedRecord
    {
        /// <summary>
        /// Every hash depends on this Id, so assign it before calling any setter.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public int FarmId { get; set; }
        public string FarmIdHash { get; set; }

        public long Duration { get; set; }
        public string DurationHash { get; set; }

        public long StartTime { get; set; }
        public string StartTimeHash { get; set; }

        public long Price { get; set; }
        public string PriceHash { get; set; }

        public long PriceUpdateTime { get; set; }
        public string PriceUpdateTimeHash { get; set; }

        public long ResultPrice { get; set; }
        public string ResultPriceHash { get; set; }

        public int GetFarmId()
        {
            // A FarmId of 0 skips the check and is also the value a failed check leaves behind.
            CheckValue(FarmId, FarmIdHash, () => FarmId = 0);
            return FarmId;
        }

        public void SetFarmId(int farmId)
        {
            FarmId = farmId;
            FarmIdHash = GetHash(FarmId);
        }

        public long GetDuration()
        {
            CheckValue(Duration, DurationHash, () => Duration = 0);
            return Duration;
        }

        public void SetDuration(long duration)
        {
            Duration = duration;
            DurationHash = GetHash(Duration);
        }

        public long GetStartTime()
        {
            // Like every getter here, a mismatch throws only after the reset row has been saved,
            // so the next read returns 0 without throwing.
            CheckValue(StartTime, StartTimeHash, () => StartTime = 0);
            return StartTime;
        }

        public void SetStartTime(long startTime)
        {
            StartTime = startTime;
            StartTimeHash = GetHash(StartTime);
        }

        public long GetPrice()
        {
            CheckValue(Price, PriceHash, () => Price = 0);
            return Price;
        }

        public void SetPrice(long price)
        {
            Price = price;
            PriceHash = GetHash(Price);
        }

        public long GetPriceUpdateTime()
        {
            CheckValue(PriceUpdateTime, PriceUpdateTimeHash, () => PriceUpdateTime = 0);
            return PriceUpdateTime;
        }

        public void SetPriceUpdateTime(long priceUpdateTime)
        {
            PriceUpdateTime = priceUpdateTime;
            PriceUpdateTimeHash = GetHash(PriceUpdateTime);
        }

        public long GetResultPrice()
        {
            CheckValue(ResultPrice, ResultPriceHash, () => ResultPrice = 0);
            return ResultPrice;
        }

        public void SetResultPrice(long resultPrice)
        {
            ResultPrice = resultPrice;
            ResultPriceHash = GetHash(ResultPrice);
        }

        protected override int GetHashKey()
        {
            // The hash key; FarmSlotState keys its hash by slot, but this row keys by Id.
            return Id;
        }

        /// <summary>
        /// Called by CheckValue to save the reset value before it throws.
        /// </summary>
        protected override void SaveRecord()
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(this);
        }
    }
}

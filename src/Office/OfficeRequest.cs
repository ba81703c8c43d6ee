/*
 * Stores one office request as a row of farm type, price and count, each with a hash string.
 * Setters store a value together with its GetHash result. Getters call CheckValue with value, hash
 * and a reset to None or zero before returning, so a reset may change the returned value.
 * SaveRecord sends the row to BitcoinStaticContainer.BitcoinDataHelper.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Office
{
    /// <summary>
    /// Stored row: an office request for Count farms of a type.
    /// </summary>
    public class OfficeRequest : HashedRecord
    {
        [PrimaryKey]
        public int Id { get; set; }

        public FarmType FarmType { get; set; }
        public string FarmTypeHash { get; set; }

        public long Price { get; set; }
        public string PriceHash { get; set; }

        public long Count { get; set; }
        public string CountHash { get; set; }

        public FarmType GetFarmType()
        {
            CheckValue((int) FarmType, FarmTypeHash, () => FarmType = FarmType.None);
            // Returns the field after CheckValue, so a reset shows up here as FarmType.None.
            return FarmType;
        }

        public void SetFarmType(FarmType farmType)
        {
            FarmType = farmType;
            FarmTypeHash = GetHash((int) FarmType);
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

        public long GetCount()
        {
            CheckValue(Count, CountHash, () => Count = 0);
            return Count;
        }

        public void SetCount(long count)
        {
            Count = count;
            // Count must go through this setter; a direct assignment keeps CountHash from the old
            // count.
            CountHash = GetHash(Count);
        }

        protected override int GetHashKey()
        {
            return Id;
        }

        protected override void SaveRecord()
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(this);
        }
    }
}

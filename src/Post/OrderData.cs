/*
 * Stores a post order as a row of farm type and price, each with a hash string. Setters pair each
 * value with its GetHash result, and getters run CheckValue with a reset to None or zero before
 * returning the field. SaveRecord passes the row to BitcoinStaticContainer.BitcoinDataHelper.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Post
{
    /// <summary>
    /// Stored row: a farm order at the post.
    /// </summary>
    public class OrderData : HashedRecord
    {
        [PrimaryKey]
        public int Id { get; set; }

        public FarmType FarmType { get; set; }
        public string FarmTypeHash { get; set; }

        public long Price { get; set; }
        public string PriceHash { get; set; }

        public FarmType GetFarmType()
        {
            CheckValue((int) FarmType, FarmTypeHash, () => FarmType = FarmType.None);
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
            // Setting Price directly skips this and leaves PriceHash stale.
            PriceHash = GetHash(Price);
        }

        protected override int GetHashKey()
        {
            // Id is the hash key this row hands the base class.
            return Id;
        }

        protected override void SaveRecord()
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(this);
        }
    }
}

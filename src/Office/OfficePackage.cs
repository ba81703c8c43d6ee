/*
 * Stores one office parcel as a row: farm type, start time and count, each paired with a hash
 * string. Each setter assigns the value and then its hash. Each getter first runs CheckValue with
 * the value, its hash and a reset to None or zero, then returns the field, which the reset may
 * have changed. SaveRecord passes the row to BitcoinStaticContainer.BitcoinDataHelper.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Office
{
    /// <summary>
    /// Stored row: an office parcel of Count farms of a type.
    /// </summary>
    public class OfficePackage : HashedRecord
    {
        [PrimaryKey]
        public int Id { get; set; }

        public FarmType FarmType { get; set; }
        public string FarmTypeHash { get; set; }

        public long StartTime { get; set; }
        public string StartTimeHash { get; set; }

        public long Count { get; set; }
        public string CountHash { get; set; }

        public FarmType GetFarmType()
        {
            // The enum is checked as its int, the same form SetFarmType hashes.
            CheckValue((int) FarmType, FarmTypeHash, () => FarmType = FarmType.None);
            return FarmType;
        }

        public void SetFarmType(FarmType farmType)
        {
            FarmType = farmType;
            FarmTypeHash = GetHash((int) FarmType);
        }

        public long GetStartTime()
        {
            CheckValue(StartTime, StartTimeHash, () => StartTime = 0);
            return StartTime;
        }

        public void SetStartTime(long startTime)
        {
            StartTime = startTime;
            // Setting StartTime without this method leaves StartTimeHash describing the previous
            // time.
            StartTimeHash = GetHash(StartTime);
        }

        public long GetCount()
        {
            CheckValue(Count, CountHash, () => Count = 0);
            return Count;
        }

        public void SetCount(long count)
        {
            Count = count;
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

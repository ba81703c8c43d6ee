/*
 * Stores a post parcel as a row of farm type, duration and start time, each next to a hash string.
 * Every setter writes the value and then its hash. Every getter runs CheckValue with a reset to
 * None or zero and then returns the field. SaveRecord hands the row to
 * BitcoinStaticContainer.BitcoinDataHelper.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Post
{
    /// <summary>
    /// Stored row: a parcel at the post, delivered Duration after StartTime.
    /// </summary>
    public class Package : HashedRecord
    {
        [PrimaryKey]
        public int Id { get; set; }

        public FarmType FarmType { get; set; }
        public string FarmTypeHash { get; set; }

        public long Duration { get; set; }
        public string DurationHash { get; set; }

        public long StartTime { get; set; }
        public string StartTimeHash { get; set; }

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

        public long GetDuration()
        {
            CheckValue(Duration, DurationHash, () => Duration = 0);
            // After a reset both Duration and, through GetStartTime, StartTime can read zero, so
            // callers may see a zero-length parcel.
            return Duration;
        }

        public void SetDuration(long duration)
        {
            Duration = duration;
            DurationHash = GetHash(Duration);
        }

        public long GetStartTime()
        {
            CheckValue(StartTime, StartTimeHash, () => StartTime = 0);
            return StartTime;
        }

        public void SetStartTime(long startTime)
        {
            StartTime = startTime;
            // Writing StartTime directly instead of here leaves StartTimeHash matching the old
            // time.
            StartTimeHash = GetHash(StartTime);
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

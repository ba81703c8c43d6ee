using System;
using net.branovia.miner.Helpers;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    /// <summary>
    /// Base of the stored records whose guarded values are paired with a hash, as in Bet, so that
    /// edited saved values are detected on read. It has no public properties, so it adds no column.
    /// </summary>
    public abstract class HashedRecord
    {
        /// <summary>
        /// The number that ties a hash to its record: the Id, or the slot for slot states.
        /// </summary>
        protected abstract int GetHashKey();

        /// <summary>
        /// Saves this row through BitcoinDataHelper (the overload for the record's type).
        /// </summary>
        protected abstract void SaveRecord();

        protected string GetHash(long value)
        {
            return HashHelper.GetHash(GetStringForHash(value));
        }

        /// <summary>
        /// Zero is never checked, so a reset value reads back cleanly afterwards. On a mismatch the
        /// value is reset, the row saved and a SystemException thrown.
        /// </summary>
        protected void CheckValue(long value, string hash, Action resetValue)
        {
            if (value != 0 && !GetHash(value).Equals(hash))
            {
                string correctHash = GetHash(value);

                resetValue();

                SaveRecord();

                throw new SystemException("[ERROR] Value corrupted : v=" + value + "; h=" + hash + "; ch=" + correctHash + ";");
            }
        }

        /// <summary>
        /// E.g. key 3 with value 50 in an InventoryFarm gives "3_InventoryFarm_3_50".
        /// </summary>
        private string GetStringForHash(long value)
        {
            int key = GetHashKey();
            return key + "_" + GetType().Name + "_" + key + "_" + value;
        }
    }
}

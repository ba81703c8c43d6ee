using Branovia.BitcoinDealer.App.DataSaving;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Farming
{
    /// <summary>
    /// Stored row: the farm placed in a slot (FarmId 0 when empty). The hash is tied to the slot.
    /// </summary>
    public class FarmSlotState : HashedRecord
    {
        [PrimaryKey]
        public int Slot { get; set; }

        public int FarmId { get; set; }
        public string FarmIdHash { get; set; }

        public int GetFarmId()
        {
            CheckValue(FarmId, FarmIdHash, () => FarmId = 0);
            return FarmId;
        }

        public void SetFarmId(int farmId)
        {
            FarmId = farmId;
            FarmIdHash = GetHash(FarmId);
        }

        protected override int GetHashKey()
        {
            return Slot;
        }

        protected override void SaveRecord()
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(this);
        }
    }
}

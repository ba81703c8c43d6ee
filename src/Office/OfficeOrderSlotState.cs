using Branovia.BitcoinDealer.App.DataSaving;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Office
{
    /// <summary>
    /// Stored row: the office order and parcel held by a slot (0 when none). The hashes are tied
    /// to the slot.
    /// </summary>
    public class OfficeOrderSlotState : HashedRecord
    {
        [PrimaryKey]
        public OfficeOrderSlot Slot { get; set; }

        public int OfficeOrderId { get; set; }
        public string OfficeOrderIdHash { get; set; }

        public int OfficePackageId { get; set; }
        public string OfficePackageIdHash { get; set; }

        public void SetOfficeOrderId(int officeOrderId)
        {
            OfficeOrderId = officeOrderId;
            OfficeOrderIdHash = GetHash(OfficeOrderId);
        }

        public void SetOfficePackageId(int officePackageId)
        {
            OfficePackageId = officePackageId;
            OfficePackageIdHash = GetHash(OfficePackageId);
        }

        protected override int GetHashKey()
        {
            return (int) Slot;
        }

        protected override void SaveRecord()
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(this);
        }
    }
}

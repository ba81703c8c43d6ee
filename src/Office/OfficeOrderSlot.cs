/*
 * Numbers the office order slots; None, zero, means no slot.
 */
namespace Branovia.BitcoinDealer.App.Office
{
    public enum OfficeOrderSlot
    {
        None = 0,
        Slot1,
        Slot2,
        Slot3,
    }
}

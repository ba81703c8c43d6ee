/*
 * Stored record of one shop slot, keyed by slot, holding UTC tick timestamps.
 */
using Branovia.BitcoinDealer.App.Farming;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Shop
{
	public class ShopSlotState
	{
		[PrimaryKey]
		public ShopSlot Slot { get; set; }
		public FarmType FarmType { get; set; }
		/// <summary>
		/// UTC ticks of the last purchase from this slot, set by ShopUtils.OnFarmPurchased.
		/// </summary>
		public long RedeemTime { get; set; }
		/// <summary>
		/// UTC ticks of the last time UpdateSlots assigned a farm type.
		/// </summary>
		public long UpdateTime { get; set; }
	}
}

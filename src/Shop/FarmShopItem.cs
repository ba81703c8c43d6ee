using Branovia.BitcoinDealer.App.DataSaving;

namespace Branovia.BitcoinDealer.App.Shop
{
	/// <summary>
	/// A farm offered in the shop and its price in money.
	/// </summary>
	public class FarmShopItem
	{
		public FarmShopItem(InventoryFarm farm, long price)
		{
			Farm = farm;
			Price = price;
		}

		public InventoryFarm Farm { get; }

		public long Price { get; }
	}
}

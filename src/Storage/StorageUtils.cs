/*
 * Keeps the purchased storage room count in saved data under one key, and derives farm capacity at
 * 25 farms per room.
 */
using Branovia.BitcoinDealer.App.Shop;

namespace Branovia.BitcoinDealer.App.Storage
{
	public static class StorageUtils
	{
		private const string RoomsCountPref = "StorageUtils_screen";

		public static int GetStorageFarmsCount()
		{
			return (int)(GetRoomsCount() * StorageRoom.FarmsCount);
		}

		public static long AddRoom()
		{
			return BitcoinStaticContainer.BitcoinDataHelper.AppendLong(RoomsCountPref, 1);
		}
		
		public static long GetRoomsCount()
		{
			return BitcoinStaticContainer.BitcoinDataHelper.GetLong(RoomsCountPref);
		}
	}
}

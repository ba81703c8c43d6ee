using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.Library.Common;

namespace Branovia.BitcoinDealer.App.Farming
{
    /// <summary>
    /// Farm slots and mining. Farmed totals are saved per location value, so GuyRoom and Home
    /// (Highway and Storage) share them.
    /// </summary>
    public static class FarmUtils
    {
        private const int HomeSlotsCount = 9;
        private const string FarmedCountKeyFormat = "FarmUtils_farmed_count_{0}_{1}";
        private const string FarmedMoneyKeyFormat = "FarmUtils_farmed_money_{0}";

        /// <summary>
        /// Slots 1-9 are at home, the rest in the storage.
        /// </summary>
        public static bool IsHome(int slot)
        {
            return slot <= HomeSlotsCount;
        }

        public static long GetFarmedCount(Location location, Currency currency)
        {
            return StaticContainer.DataHelper.GetLong(GetFarmedCountKey(location, currency));
        }

        public static void AddFarmedCount(Location location, Currency currency, long count)
        {
            StaticContainer.DataHelper.AppendLong(GetFarmedCountKey(location, currency), count);
        }

        public static void AddFarmedMoneyCount(Location location, long money)
        {
            StaticContainer.DataHelper.AppendLong(string.Format(FarmedMoneyKeyFormat, (int) location), money);
        }

        /// <summary>
        /// Puts newFarm (or nothing, when null) into the slot and saves the slot state; the old farm
        /// stops, the new one starts at the current game time when it has working money left.
        /// </summary>
        public static void SetSlotFarm(FarmSlotState slotState, InventoryFarm newFarm, InventoryFarm oldFarm)
        {
            slotState.SetFarmId(newFarm?.Id ?? 0);
            BitcoinStaticContainer.BitcoinDataHelper.Save(slotState);

            if (oldFarm != null && oldFarm != newFarm)
            {
                StopMine(oldFarm);
            }

            if (newFarm != null && newFarm.GetWorkingMoneyLeft() > 0)
            {
                StartMine(newFarm, BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());
            }
        }

        public static void StartMine(InventoryFarm farm, long gameTime)
        {
            farm.SetStartTime(gameTime);
            BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
        }

        public static void StopMine(InventoryFarm farm)
        {
            farm.SetStartTime(0);
            BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
        }

        public static void SetFarmCurrency(InventoryFarm farm, Currency currency)
        {
            farm.SetCurrency(currency);
            BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
        }

        private static string GetFarmedCountKey(Location location, Currency currency)
        {
            return string.Format(FarmedCountKeyFormat, (int) location, (int) currency);
        }
    }
}

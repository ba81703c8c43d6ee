using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.Library.Common;

namespace Branovia.BitcoinDealer.App.Inventory
{
    /// <summary>
    /// The player's farms, and which farm types can be bought.
    /// </summary>
    public static class InventoryUtils
    {
        private const string PurchasedKeyPrefix = "InventoryUtils_purchased_";

        /// <summary>
        /// The first normal types that are unlocked from the start.
        /// </summary>
        private const int InitiallyUnlockedCount = 3;

        public static IEnumerable<InventoryFarm> GetAllFarms()
        {
            return BitcoinStaticContainer.BitcoinDataHelper.GetFarms();
        }

        /// <summary>
        /// Null for an unknown id (0 included).
        /// </summary>
        public static InventoryFarm GetFarm(int id)
        {
            return BitcoinStaticContainer.BitcoinDataHelper.GetFarm(id);
        }

        public static void SaveFarm(InventoryFarm farm)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
        }

        /// <summary>
        /// Saves a newly bought farm, giving it its type's first currency when it has none, and
        /// records the purchase of its type, which unlocks the next normal type.
        /// </summary>
        public static void AddFarm(InventoryFarm farm)
        {
            var farmType = farm.GetFarmType();
            if (farm.GetCurrency() == Currency.None)
            {
                farm.SetCurrency(FarmTypeItem.Items[farmType].CurrencyData.First().Currency);
            }
            BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
            StaticContainer.DataHelper.SetLong(PurchasedKeyPrefix + (int) farmType, 1);
        }

        /// <summary>
        /// Premium types and the first three normal types are always unlocked; any other normal
        /// type once a farm of the type before it has been bought.
        /// </summary>
        public static bool IsFarmUnlocked(FarmType farmType)
        {
            if (farmType >= FarmType.PremType1)
            {
                return true;
            }
            int index = FarmTypeItem.NormalFarmTypes.IndexOf(farmType);
            if (index < 0)
            {
                return false;
            }
            return index < InitiallyUnlockedCount
                   || StaticContainer.DataHelper.GetLong(PurchasedKeyPrefix + (int) FarmTypeItem.NormalFarmTypes[index - 1]) > 0;
        }

        /// <summary>
        /// Half the price the farm was bought for.
        /// </summary>
        public static long GetRepairPrice(InventoryFarm farm)
        {
            return farm.GetPrice() / 2;
        }

        /// <summary>
        /// A repaired farm gets its type's full working money.
        /// </summary>
        public static long GetFarmRepairWorkingMoney(InventoryFarm farm)
        {
            return FarmTypeItem.Items[farm.GetFarmType()].WorkingMoney.Value;
        }
    }
}

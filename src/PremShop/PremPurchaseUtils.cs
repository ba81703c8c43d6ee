using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public static class PremPurchaseUtils
    {
        /// <summary>
        /// Gives the player what a paid sku buys: a premium farm goes to the inventory, a feature
        /// is recorded in PremFeaturesState. An unknown sku is only logged.
        /// </summary>
        public static void ApplyPurchase(string sku)
        {
            var item = PremPurchaseItem.GetItem(sku);
            if (item == null)
            {
                Debug.Log("[PremPurchaseUtils] ApplyPurchase : unknown sku " + sku);
                return;
            }

            if (item.FarmType != FarmType.None)
            {
                var farm = ShopUtils.CreateNewFarm(item.FarmType);
                farm.SetNormalDuration(true);
                InventoryUtils.AddFarm(farm);
            }
            else if (item.Purchase == PremPurchase.NuclearReactor)
            {
                BitcoinStaticContainer.PremFeaturesState.AddPurchase(PremPurchase.NuclearReactor);
                Messenger.Broadcast("MessengerKeys_nuclear_reactor_purchased");
            }
        }
    }
}

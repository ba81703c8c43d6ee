using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Branovia.BitcoinDealer.App.Farming;

namespace Branovia.BitcoinDealer.App.PremShop
{
    /// <summary>
    /// Something sold for real money under a store sku: a premium farm type or a premium feature.
    /// </summary>
    public class PremPurchaseItem
    {
        public static IList<PremPurchaseItem> Items { get; } = new ReadOnlyCollection<PremPurchaseItem>(new[]
        {
            new PremPurchaseItem("prem_type_1", FarmType.PremType1),
            new PremPurchaseItem("prem_type_2", FarmType.PremType2),
            new PremPurchaseItem("prem_type_3", FarmType.PremType3),
            new PremPurchaseItem("nuclear_reactor", PremPurchase.NuclearReactor, "prem_purchase_nuclear_reactor"),
        });

        private PremPurchaseItem(string sku, FarmType farmType)
        {
            Sku = sku;
            FarmType = farmType;
            NameKey = FarmTypeItem.Items[farmType].NameKey;
        }

        private PremPurchaseItem(string sku, PremPurchase purchase, string nameKey)
        {
            Sku = sku;
            Purchase = purchase;
            NameKey = nameKey;
        }

        public string Sku { get; }

        /// <summary>
        /// The premium farm type sold, or None for a feature.
        /// </summary>
        public FarmType FarmType { get; }

        /// <summary>
        /// The feature sold, or null for a farm.
        /// </summary>
        public PremPurchase? Purchase { get; }

        public string NameKey { get; }

        /// <summary>
        /// The item selling this farm type; null for a type not sold for real money.
        /// </summary>
        public static PremPurchaseItem GetItem(FarmType farmType)
        {
            return farmType == FarmType.None ? null : Items.FirstOrDefault(item => item.FarmType == farmType);
        }

        /// <summary>
        /// Null for an unknown sku.
        /// </summary>
        public static PremPurchaseItem GetItem(string sku)
        {
            return Items.FirstOrDefault(item => item.Sku == sku);
        }
    }
}

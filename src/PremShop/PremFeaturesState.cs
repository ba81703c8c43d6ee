/*
 * Records owned premium features as saved longs through StaticContainer.DataHelper, one key per
 * feature.
 */
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.PremShop
{
    /// <summary>
    /// The premium features the player owns, kept as saved longs.
    /// </summary>
    public class PremFeaturesState : MonoBehaviour
    {
        /// <summary>
        /// Keys end in the enum's int, so renumbering PremPurchase points saved purchases at other
        /// features.
        /// </summary>
        private const string PurchaseKeyPrefix = "PremFeaturesState_purchase_";

        public bool HasPurchase(PremPurchase purchase)
        {
            return StaticContainer.DataHelper.GetLong(PurchaseKeyPrefix + (int) purchase) > 0;
        }

        public void AddPurchase(PremPurchase purchase)
        {
            StaticContainer.DataHelper.SetLong(PurchaseKeyPrefix + (int) purchase, 1);
        }
    }
}

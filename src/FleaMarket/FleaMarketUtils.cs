using Branovia.BitcoinDealer.App.Farming;

namespace Branovia.BitcoinDealer.FleaMarket
{
    public static class FleaMarketUtils
    {
        /// <summary>
        /// A farm sold at the flea market brings 70 % of its type's price.
        /// </summary>
        public static long GetResultPrice(FarmType farmType)
        {
            return FarmTypeItem.Items[farmType].Price.Value * 7 / 10;
        }
    }
}

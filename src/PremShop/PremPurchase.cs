namespace Branovia.BitcoinDealer.App.PremShop
{
    /// <summary>
    /// Premium features bought for real money.
    /// </summary>
    public enum PremPurchase
    {
        NuclearReactor,
    }
}

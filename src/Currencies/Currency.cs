namespace Branovia.BitcoinDealer.App.Currencies
{
    /// <summary>
    /// The first five are the cryptocurrencies; None (0) means no currency chosen.
    /// </summary>
    public enum Currency
    {
        None = 0,
        Bitcoin,
        Ethereum,
        Litecoin,
        Dash,
        Monero,
        Dollar,
        Crystals,
    }
}

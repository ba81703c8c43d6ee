namespace Branovia.BitcoinDealer.App.Bookmaker
{
    /// <summary>
    /// None (0) marks a bet that is still pending.
    /// </summary>
    public enum BetResult
    {
        None = 0,
        Win,
        Loose,
    }
}

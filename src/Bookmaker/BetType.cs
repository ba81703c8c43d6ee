namespace Branovia.BitcoinDealer.App.Bookmaker
{
    /// <summary>
    /// Unknown (0) is not a valid bet.
    /// </summary>
    public enum BetType
    {
        Unknown = 0,
        Rise,
        Fall,
        ExactForecast,
    }
}

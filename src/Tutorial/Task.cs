namespace Branovia.BitcoinDealer.App.Tutorial
{
    /// <summary>
    /// Tutorial steps in the order the player does them.
    /// </summary>
    public enum Task
    {
        BuyFarm,
        ApplyFarm,
        ChangeCurrency,
        Finish,
    }
}

namespace Branovia.BitcoinDealer.App.Farming
{
    /// <summary>
    /// Consecutive from 0: the values index the inspector arrays ordered by this enum. Normal
    /// types in rising price order, then the premium ones.
    /// </summary>
    public enum FarmType
    {
        None = 0,
        Type1,
        Type2,
        Type3,
        Type4,
        Type5,
        Type6,
        Type7,
        Type8,
        Type9,
        Type10,
        PremType1,
        PremType2,
        PremType3,
    }
}

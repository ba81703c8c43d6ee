using Branovia.BitcoinDealer.App.Farming;

namespace Branovia.BitcoinDealer.App.Post
{
    /// <summary>
    /// What a package holds: a number of farms of one type.
    /// </summary>
    public class PackageContent
    {
        public PackageContent(FarmType farmType, long count)
        {
            FarmType = farmType;
            Count = count;
        }

        public FarmType FarmType { get; }

        public long Count { get; }
    }
}

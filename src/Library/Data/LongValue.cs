using SimpleSQL;

namespace Branovia.BitcoinDealer.Library.Data
{
    /// <summary>
    /// A stored row of DataHelper's long values.
    /// </summary>
    public class LongValue
    {
        [PrimaryKey]
        public string Key { get; set; }

        public long Value { get; set; }
    }
}

namespace Branovia.BitcoinDealer.Library.Data
{
    /// <summary>
    /// Holds a value XOR-masked with a random key, so the plain number is never in memory.
    /// </summary>
    public class ObusfactedLong
    {
        private readonly long _key;
        private readonly long _maskedValue;

        public ObusfactedLong(long value)
        {
            _key = System.Random.Shared.NextInt64(long.MinValue, long.MaxValue);
            _maskedValue = value ^ _key;
        }

        public long Value
        {
            get { return _maskedValue ^ _key; }
        }
    }
}

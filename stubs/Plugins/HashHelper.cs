// Stand-in for the maker's hash helper (net.branovia.miner.Helpers): SHA-256 of a string as lowercase hex.
using System;
using System.Security.Cryptography;
using System.Text;

namespace net.branovia.miner.Helpers
{
    public static class HashHelper
    {
        /// <summary>SHA-256 digest of the UTF-8 bytes of <paramref name="value"/>, as lowercase hex.</summary>
        public static string GetHash(string value)
        {
            return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(value)));
        }
    }
}

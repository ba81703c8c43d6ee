using System;
using System.Globalization;

namespace Branovia.BitcoinDealer.App.Common
{
    public static class TextUtils
    {
        /// <summary>
        /// Formats a tick interval as "h:mm:ss" with the total hours, e.g. 25:01:01.
        /// </summary>
        public static string FormatInterval(long ticks)
        {
            long totalSeconds = ticks / TimeSpan.TicksPerSecond;
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}",
                totalSeconds / 3600, totalSeconds / 60 % 60, totalSeconds % 60);
        }
    }
}

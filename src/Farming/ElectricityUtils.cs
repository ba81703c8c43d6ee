/*
 * Stores two electricity meters, Home and Storage, each under its own set of DataHelper keys. Each
 * set holds unpaid used energy, total paid energy, the last pay time in real UTC ticks and the
 * last metering time from the farm game timer. Energy is kept in micro-watt-hours and prices are
 * in money per kWh. GetPrefs maps a meter to its key set, and NeedForcePayElectricity combines the
 * stored values to decide when a bill must be paid.
 */
using System;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.App.PremShop;

namespace Branovia.BitcoinDealer.App.Farming
{
    public static class ElectricityUtils
    {
        /// <summary>
        /// Storage energy costs twice the Home price per kWh.
        /// </summary>
        private const long PriceForHomeKWH = 2;
        private const long PriceForStorageKWH = 4;
        /// <summary>
        /// The number of micro-watt-hours in one kWh; CalculatePrice and the forced-pay limit
        /// divide or multiply by it.
        /// </summary>
        public const long MicroInKilo = 1000000000;
        /// <summary>
        /// The number of micro-watt-hours in one Wh, used to turn stored values into the displayed
        /// readings.
        /// </summary>
        public const long MicroInOne = 1000000;
        // One week in ticks
        public const long MaxPayInterval = 6048000000000;
        /// <summary>
        /// The amount of unpaid energy, 10 kWh, that must be exceeded before payment can be forced.
        /// </summary>
        private const long ForcePayMinUsedMicroWH = 10000000000;

        private static readonly CounterTypePrefs HomeCounterPrefs = new CounterTypePrefs(
            "ElectricityUtils_electricity_used",
            "ElectricityUtils_electricity_paid_count",
            "ElectricityUtils_pay_time",
            "ElectricityUtils_electricity_time",
            PriceForHomeKWH);

        private static readonly CounterTypePrefs StorageCounterPrefs = new CounterTypePrefs(
            "ElectricityUtils_storage_electricity_used",
            "ElectricityUtils_storage_electricity_paid_count",
            "ElectricityUtils_storage_pay_time",
            "ElectricityUtils_storage_electricity_time",
            PriceForStorageKWH);

        public static long GetPriceForKWH(CounterType counterType)
        {
            return GetPrefs(counterType).Price;
        }

        public static long GetUsedCountMicroWH(CounterType counterType)
        {
            return StaticContainer.DataHelper.GetLong(GetPrefs(counterType).UsedPrefKey);
        }

        /// <summary>
        /// Callers pass a negative count to take paid energy off the unpaid total.
        /// </summary>
        public static long AddUsedCount(CounterType counterType, long count)
        {
            return StaticContainer.DataHelper.AppendLong(GetPrefs(counterType).UsedPrefKey, count);
        }

        public static long GetPaidCount(CounterType counterType)
        {
            return StaticContainer.DataHelper.GetLong(GetPrefs(counterType).PaidValuePrefKey);
        }

        public static long AddPaidCount(CounterType counterType, long count)
        {
            return StaticContainer.DataHelper.AppendLong(GetPrefs(counterType).PaidValuePrefKey, count);
        }

        /// <summary>
        /// If no time is stored, the current time is saved and returned, so the one-week interval
        /// starts at the first query rather than counting as already overdue.
        /// </summary>
        public static long GetLastPayTime(CounterType counterType)
        {
            long lastPayTime = StaticContainer.DataHelper.GetLong(GetPrefs(counterType).PayTimePrefKey);
            if (lastPayTime > 0)
            {
                return lastPayTime;
            }

            long now = DateTime.UtcNow.Ticks;
            SetLastPayTime(counterType, now);
            return now;
        }

        /// <summary>
        /// All three conditions must hold. Because &amp;&amp; short-circuits, GetLastPayTime, which
        /// may write a value, runs only when usage is over the limit and no reactor is owned.
        /// </summary>
        public static bool NeedForcePayElectricity(CounterType counterType)
        {
            return GetUsedCountMicroWH(counterType) > ForcePayMinUsedMicroWH
                   && !BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NuclearReactor)
                   && DateTime.UtcNow.Ticks - GetLastPayTime(counterType) > MaxPayInterval;
        }

        public static void SetLastPayTime(CounterType counterType, long time)
        {
            StaticContainer.DataHelper.SetLong(GetPrefs(counterType).PayTimePrefKey, time);
        }

        /// <summary>
        /// An unknown meter value throws instead of falling back to one of the two key sets.
        /// </summary>
        private static CounterTypePrefs GetPrefs(CounterType counterType)
        {
            switch (counterType)
            {
                case CounterType.Home:
                    return HomeCounterPrefs;
                case CounterType.Storage:
                    return StorageCounterPrefs;
                default:
                    throw new ArgumentOutOfRangeException(nameof(counterType), counterType, null);
            }
        }

        /// <summary>
        /// With nothing stored, this returns the current game timer, so the first metering interval
        /// is zero and earlier time is not charged.
        /// </summary>
        public static long GetUpdateTime(CounterType counterType)
        {
            long updateTime = StaticContainer.DataHelper.GetLong(GetPrefs(counterType).UpdateTimePrefKey);
            return updateTime > 0 ? updateTime : BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer();
        }

        public static void SetUpdateTime(CounterType counterType, long gameTime)
        {
            StaticContainer.DataHelper.SetLong(GetPrefs(counterType).UpdateTimePrefKey, gameTime);
        }

        /// <summary>
        /// Holds one meter's storage keys together with its price, so each meter is described by a
        /// single value.
        /// </summary>
        private struct CounterTypePrefs
        {
            public readonly string UsedPrefKey;
            public readonly string PaidValuePrefKey;
            public readonly string PayTimePrefKey;
            public readonly string UpdateTimePrefKey;
            public readonly long Price;

            public CounterTypePrefs(string usedPrefKey, string paidValuePrefKey, string payTimePrefKey,
                string updateTimePrefKey, long price)
            {
                UsedPrefKey = usedPrefKey;
                PaidValuePrefKey = paidValuePrefKey;
                PayTimePrefKey = payTimePrefKey;
                UpdateTimePrefKey = updateTimePrefKey;
                Price = price;
            }
        }

        public enum CounterType
        {
            Home = 0,
            Storage = 1
        }
    }
}

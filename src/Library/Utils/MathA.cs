using System;

namespace Branovia.BitcoinDealer.Library.Utils
{
    public static class MathA
    {
        /// <summary>
        /// Rounds to the nearest whole number, halves away from zero (2.5 -> 3, -2.5 -> -3).
        /// </summary>
        public static long Round(double value)
        {
            return (long) Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        /// <summary>
        /// F(0) = 0, F(1) = F(2) = 1, F(n) = F(n-1) + F(n-2); zero for n below 1.
        /// </summary>
        public static long Fibonacci(long n)
        {
            long previous = 0;
            long current = n > 0 ? 1 : 0;
            for (long i = 2; i <= n; i++)
            {
                long next = previous + current;
                previous = current;
                current = next;
            }
            return current;
        }
    }
}

/*
 * Truncates a double toward zero to a multiple of 0.5; for example, 2.7 gives 2.5 and -2.7 gives
 * -2.5.
 */
using System;

namespace LT8277.Converters
{
    public static class ZeroFiveRounder
    {
        public static Double Round(Double value)
        {
            var v = value * 10.0;
            return (v - v%5) / 10.0;
        }
    }
}

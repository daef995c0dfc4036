/*
 * Random integer helper; maxValue is exclusive, so GetInt(1, 7) gives a value from 1 to 6.
 */
using System;

namespace SafetyProduct.Utilities
{
    public static class RandomNumberGenerator
    {
        public static int GetInt(int minValue, int maxValue) => Random.Shared.Next(minValue, maxValue);
    }
}

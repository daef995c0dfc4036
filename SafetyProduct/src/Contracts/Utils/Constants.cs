/*
 * Holds named zero and one constants for int and double comparisons.
 */
namespace SafetyProduct.Contracts.Utils
{
    public static class Constants
    {
        public const int ZERO_VALUE_INT = 0;
        public const int ONE_VALUE_INT = 1;
        public const double ZERO_VALUE_DOUBLE = 0d;
    }
}

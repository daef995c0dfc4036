/*
 * Maps a SIF type to its localized display label.
 */
using SafetyProduct.Resources;

namespace SafetyProduct.Models
{
    public static class SIFTypesExtensions
    {
        public static string ToSifTypeNameLoclized(this SIFTypes value)
        {
            switch (value)
            {
                case SIFTypes.ActualSIF:
                    return LocalizationStrings.ActualSIF;
                case SIFTypes.PotentialSIF:
                    return LocalizationStrings.PotentialSIF;
                // Any other value, including No and any undefined number, gives the No label.
                default:
                    return LocalizationStrings.No;
            }
        }
    }
}

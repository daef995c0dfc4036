/*
 * SIF classification numbered from 1: ActualSIF is 1, PotentialSIF 2 and No 3.
 */
namespace SafetyProduct.Models
{
    public enum SIFTypes
    {
        ActualSIF = 1,
        PotentialSIF,
        No
    }
}

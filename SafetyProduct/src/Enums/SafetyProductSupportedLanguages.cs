/*
 * Eight languages with fixed numeric ids 2 through 9; no member has 0 or 1.
 */
namespace SafetyProduct.Enums
{
    public enum SafetyProductSupportedLanguages
    {
        Spanish = 2,
        French = 3,
        German = 4,
        Russian = 5,
        Vietnamese = 6,
        Chinese = 7,
        Italian = 8,
        Portuguese = 9
    }
}

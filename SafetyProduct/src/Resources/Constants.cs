/*
 * Web addresses of the privacy policy and terms-and-conditions pages, as compile-time string
 * constants.
 */
namespace SafetyProduct.Resources
{
    public static class Constants
    {
        public const string PrivacyPolicy = "https://www.fendenex.com/privacy-policy";
        public const string TermsAndConditions = "https://www.fendenex.com/terms-and-conditions";
    }
}

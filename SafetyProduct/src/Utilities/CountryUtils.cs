/*
 * Country and phone-number helpers built on the phone-number library and .NET RegionInfo. They
 * build a country model from an ISO code, format a number in international form and get a
 * localized country name, falling back to the US region when no code is given.
 */
using System;
using System.Globalization;
using System.Linq;
using PhoneNumbers;
using SafetyProduct.CustomControls.CountrySelectionControl;

namespace SafetyProduct.Utilities
{
    public static class CountryUtils
    {
        private const string DefaultIsoCode = "us";

        public static CountryModel GetCountryByISOCode(string isoCode)
        {
            // For example, " GB " becomes "gb" with dial code 44 and CountryCode "44"; an unknown
            // region gives dial code 0 and an empty CountryCode.
            var iso = string.IsNullOrWhiteSpace(isoCode) ? DefaultIsoCode : isoCode.Trim().ToLowerInvariant();
            var dialCode = PhoneNumberUtil.GetInstance().GetCountryCodeForRegion(iso.ToUpperInvariant());
            return new CountryModel
            {
                TwoLetterISORegionName = iso,
                CountryName = GetCountryName(iso),
                CountryCode = dialCode == 0 ? string.Empty : dialCode.ToString(CultureInfo.InvariantCulture)
            };
        }

        public static string GetFormattedParsedPhoneNumberWithCode(string phoneNumber, string isoCode)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return phoneNumber;
            try
            {
                var util = PhoneNumberUtil.GetInstance();
                var region = string.IsNullOrWhiteSpace(isoCode) ? DefaultIsoCode : isoCode.Trim();
                // The region is used only for numbers without a leading +; for example,
                // "2015550123" with "us" formats as "+1 201-555-0123".
                var number = util.Parse(phoneNumber.Trim(), region.ToUpperInvariant());
                return util.Format(number, PhoneNumberFormat.INTERNATIONAL);
            }
            catch (NumberParseException)
            {
                // Input that cannot be parsed comes back unchanged instead of throwing.
                return phoneNumber;
            }
        }

        internal static string GetCountryName(string isoCode)
        {
            try
            {
                // DisplayName follows the current culture. isoCode must be non-null, because a
                // null throws NullReferenceException, which the catch does not handle.
                return new RegionInfo(isoCode.ToUpperInvariant()).DisplayName;
            }
            catch (ArgumentException)
            {
                // Codes that RegionInfo does not know come back upper-cased, so "zz" gives "ZZ".
                return isoCode.ToUpperInvariant();
            }
        }
    }
}

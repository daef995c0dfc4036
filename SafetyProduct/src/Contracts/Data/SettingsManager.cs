/*
 * Stores each setting under its own property name in Preferences as an invariant-culture string,
 * with objects stored as JSON. IdToken instead lives in SecureStorage, and a copy left in
 * Preferences is moved there on first read. Setting null removes the key. Getters fall back to a
 * default when the key is missing or its value does not parse: 0, false, null, or 1 for the
 * language code.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using Xamarin.Essentials;

namespace SafetyProduct.Contracts.Data
{
    public class SettingsManager : ISettingsManager
    {
        /// <summary>
        /// A value found in Preferences is moved into SecureStorage by GetSecure.
        /// </summary>
        public string IdToken { get => GetSecure(); set => SetSecure(value); }
        public string TokenType { get => Get(); set => Set(value); }
        /// <summary>
        /// A missing or non-numeric value reads as 0.
        /// </summary>
        public long UsersId { get => long.TryParse(Get(), out var v) ? v : 0; set => Set(value); }
        public string UserName { get => Get(); set => Set(value); }
        public string LastLoggedInEmail => Get();

        public string UsersEmail
        {
            get => Get();
            set
            {
                Set(value);
                // The key is passed explicitly because the caller's member name here is
                // UsersEmail. Only non-empty emails are copied.
                if (!string.IsNullOrEmpty(value)) Set(value, nameof(LastLoggedInEmail));
            }
        }

        /// <summary>
        /// Defaults to 1 when no value is stored.
        /// </summary>
        public int UsersLanguageCode { get => int.TryParse(Get(), out var v) ? v : 1; set => Set(value); }
        public int ConnectionTypeId { get => GetInt(); set => Set(value); }
        public UserRolesModel UserRoles { get => GetObject<UserRolesModel>(); set => SetObject(value); }
        public CertifiedEmployeeModel MyCertifiedEmployeeModel { get => GetObject<CertifiedEmployeeModel>(); set => SetObject(value); }
        public string UsersCredentialsFilter { get => Get(); set => Set(value); }
        public string CompanyCountryIsoName { get => Get(); set => Set(value); }
        public string CompanyName { get => Get(); set => Set(value); }
        public string BusinessName { get => Get(); set => Set(value); }
        public int BusinessUnitId { get => GetInt(); set => Set(value); }
        public long UsersFacilityId { get => long.TryParse(Get(), out var v) ? v : 0; set => Set(value); }
        public string CustomLogoUrl { get => Get(); set => Set(value); }
        public bool IsStructuralAssetEnabled { get => GetBool(); set => Set(value); }
        public bool IsSIFReportFlagEnabled { get => GetBool(); set => Set(value); }
        public bool IsSecuritySocialConcernEnabled { get => GetBool(); set => Set(value); }
        public bool IssUserIDsEnabled { get => GetBool(); set => Set(value); }
        public bool IsContractorReportingEnabled { get => GetBool(); set => Set(value); }
        public bool IsMySubmittedReportsEnabled { get => GetBool(); set => Set(value); }
        public bool IsSummaryEnabled { get => GetBool(); set => Set(value); }

        /// <summary>
        /// CallerMemberName makes the key the property's name, so CompanyName is stored as
        /// "CompanyName". Renaming a property changes its key and loses the stored value.
        /// </summary>
        private static string Get([CallerMemberName] string key = null) => Preferences.Get(key, null);

        private static int GetInt([CallerMemberName] string key = null) => int.TryParse(Get(key), out var v) ? v : 0;

        /// <summary>
        /// Convert.ToString writes "True" or "False", which bool.TryParse reads back. A missing or
        /// other value gives false.
        /// </summary>
        private static bool GetBool([CallerMemberName] string key = null) => bool.TryParse(Get(key), out var v) && v;

        private static T GetObject<T>([CallerMemberName] string key = null) where T : class
        {
            var json = Get(key);
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Invariant culture keeps numbers readable under any locale; for example, long 12345 is
        /// stored as "12345". Null removes the key, so the getter returns its default.
        /// </summary>
        private static void Set(object value, [CallerMemberName] string key = null)
        {
            if (value == null)
                Preferences.Remove(key);
            else
                Preferences.Set(key, System.Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static void SetObject(object value, [CallerMemberName] string key = null) =>
            Set(value == null ? null : JsonConvert.SerializeObject(value), key);

        private static string GetSecure([CallerMemberName] string key = null)
        {
            // Waits synchronously for SecureStorage to return.
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value != null) return value;
            value = Get(key);
            // A value found in Preferences is written to secure storage, and SetSecure then
            // removes the Preferences copy.
            if (value != null) SetSecure(value, key);
            return value;
        }

        private static void SetSecure(string value, [CallerMemberName] string key = null)
        {
            if (value == null)
                SecureStorage.Remove(key);
            else
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            // Runs after both the set and the remove, so after any assignment the token is no
            // longer kept in Preferences.
            Preferences.Remove(key);
        }
    }
}

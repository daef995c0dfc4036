/*
 * Holds user settings: the chosen language id and the language list, the phone number with its ISO
 * country code, the verification and text-message flags, and the alert settings. The nullable
 * fields can be left unset.
 */
using System.Collections.Generic;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public class UserSettingsModelResponse
    {
        public int? LanguageId { get; set; }

        public List<NameApiModel> Languages { get; set; }

        public string PhoneNumber { get; set; }

        public string IsoCountryCode { get; set; }

        public bool? IsPhoneVerified { get; set; }

        public bool? IsEnableTextMessage { get; set; }

        public List<UserAlertSettingModel> Alerts { get; set; }
    }
}

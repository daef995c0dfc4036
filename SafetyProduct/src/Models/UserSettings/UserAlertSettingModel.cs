/*
 * One alert with its text and email choices, whether SMS is available, and its list of
 * per-facility settings.
 */
using System.Collections.Generic;

namespace SafetyProduct.Models.UserSettings
{
    public class UserAlertSettingModel
    {
        public int Id { get; set; }

        public string AlertName { get; set; }

        public bool? IsText { get; set; }

        public bool? IsEmail { get; set; }

        public bool SMSAlertEnabled { get; set; }

        public List<UserAlertFacilitySettingModel> Settings { get; set; }
    }
}

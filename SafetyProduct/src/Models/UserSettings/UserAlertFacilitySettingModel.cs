/*
 * On or off status of one alert setting for one facility.
 */
namespace SafetyProduct.Models.UserSettings
{
    public class UserAlertFacilitySettingModel
    {
        public int FacilityId { get; set; }

        public string Name { get; set; }

        public bool Status { get; set; }
    }
}

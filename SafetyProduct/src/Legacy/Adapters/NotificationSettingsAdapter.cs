/*
 * Maps user alert settings between the back-end models and the settings screen's view models.
 * Going to the screen, each alert's facility settings are copied into BackupList and a placeholder
 * entry with FacilityId -1 is put first. Going back, that placeholder is dropped by keeping only
 * entries with a positive FacilityId. Null alerts are skipped in both directions.
 */
using MvvmHelpers;
using SafetyProduct.Enums;
using SafetyProduct.Models.UserSettings;
using System.Collections.Generic;
using System.Linq;

namespace SafetyProduct.Legacy.Adapters
{
    public static class NotificationSettingsAdapter
    {
        public static ObservableRangeCollection<UserAlertSettingViewModel> SettingsFromBackEndToUI (List<UserAlertSettingModel> alertsCollection) 
        {
            var result = new ObservableRangeCollection<UserAlertSettingViewModel>();

            foreach (var alert in alertsCollection)
            {
                if (alert != null)
                {
                    var resultAlert = new UserAlertSettingViewModel()
                    {
                        Id = alert.Id,
                        AlertName = alert?.AlertName,
                        IsText = alert.IsText,
                        IsEmail = alert.IsEmail,
                        SMSAlertEnabled = alert.SMSAlertEnabled,
                        BackupList = alert.Settings?.Select(setting =>
                        {
                            var settingVM = new UserAlertFacilitySettingViewModel()
                            {
                                FacilityId = setting.FacilityId,
                                Name = setting.Name,
                                Status = setting.Status,
                                StatusEnabled = alert.IsEmail == true || alert.IsText != false ? SwitcherButtonStatus.Activated : SwitcherButtonStatus.Deactivated,
                            };
                            
                            return settingVM;
                        }).ToList() ?? new List<UserAlertFacilitySettingViewModel>()
                    };

                    // The placeholder at index 0 carries only FacilityId -1, with no name or
                    // status. SettingsFromUIToBackEnd relies on that non-positive id to leave it
                    // out.
                    resultAlert.BackupList.Insert(0, new UserAlertFacilitySettingViewModel() {FacilityId = -1});

                    result.Add(resultAlert);
                }

            }
            return result;
        }

        public static List<UserAlertSettingModel> SettingsFromUIToBackEnd(ObservableRangeCollection<UserAlertSettingViewModel> alertsVMCollection) 
        {
            var result = new List<UserAlertSettingModel>();

            foreach (var alert in alertsVMCollection)
            {
                if (alert != null)
                {
                    var resultAlert = new UserAlertSettingModel()
                    {
                        Id = alert.Id,
                        AlertName = alert?.AlertName,
                        IsText = alert.IsText,
                        IsEmail = alert.IsEmail,
                        SMSAlertEnabled = alert.SMSAlertEnabled,
                        Settings = alert.BackupList?.Select(setting =>
                        {
                            var settingVM = new UserAlertFacilitySettingModel()
                            {
                                FacilityId = setting.FacilityId,
                                Name = setting.Name,
                                Status = setting.Status,
                            };

                            return settingVM;
                        }).Where(s => s.FacilityId > 0).ToList()
                    };

                    result.Add(resultAlert);
                }

            }
            return result;
        }
    }
}

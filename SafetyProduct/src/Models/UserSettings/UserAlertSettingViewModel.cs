/*
 * Alert settings that are also the observable list of their facility rows, so a view shows or
 * hides the rows by filling or emptying the collection. BackupList keeps all rows, and a header
 * tap either clears the visible rows or restores them from BackupList. Changing the email or text
 * choice raises its property. It then enables or disables every facility switch in BackupList
 * whose FacilityId is not -1.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using MvvmHelpers;
using SafetyProduct.Enums;
using Xamarin.Forms;

namespace SafetyProduct.Models.UserSettings
{
    public class UserAlertSettingViewModel : ObservableRangeCollection<UserAlertFacilitySettingViewModel>
    {
        private bool? _isText;
        private bool? _isEmail;
        private ICommand _tapOnEmailCommand;
        private ICommand _tapOnTextCommand;
        private ICommand _tapOnHeaderCommand;

        public int Id { get; set; }

        public string AlertName { get; set; }

        public bool SMSAlertEnabled { get; set; }

        /// <summary>
        /// SMSAlertEnabled expressed as 1 or 0.
        /// </summary>
        public int SMSAlertEnabledIntFlag => SMSAlertEnabled ? 1 : 0;

        public List<UserAlertFacilitySettingViewModel> BackupList { get; set; } = new List<UserAlertFacilitySettingViewModel>();

        public bool? IsText
        {
            get => _isText;
            set
            {
                // There is no equality check, so every assignment raises the change and re-applies
                // the switch state, even for the same value.
                _isText = value;
                OnSettingChanged(nameof(IsText));
            }
        }

        public bool? IsEmail
        {
            get => _isEmail;
            set
            {
                _isEmail = value;
                OnSettingChanged(nameof(IsEmail));
            }
        }

        /// <summary>
        /// Null or false becomes true, and true becomes false.
        /// </summary>
        public ICommand TapOnEmailCommand => _tapOnEmailCommand ?? (_tapOnEmailCommand = new Command(() => IsEmail = IsEmail != true));

        public ICommand TapOnTextCommand => _tapOnTextCommand ?? (_tapOnTextCommand = new Command(() =>
        {
            if (SMSAlertEnabled)
            {
                // Text can be toggled only while SMS is enabled.
                IsText = IsText != true;
            }
        }));

        public ICommand TapOnHeaderCommand => _tapOnHeaderCommand ?? (_tapOnHeaderCommand = new Command(() =>
        {
            // Clearing and then AddRange let one command switch the section between collapsed and
            // expanded.
            if (Count > 0)
            {
                Clear();
            }
            else
            {
                AddRange(BackupList);
            }
        }));

        private void OnSettingChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            // A null IsText counts as on: with IsEmail false and IsText null the switches are
            // activated, and they are deactivated only when IsEmail is not true and IsText is
            // false.
            var statusEnabled = IsEmail == true || IsText != false ? SwitcherButtonStatus.Activated : SwitcherButtonStatus.Deactivated;
            // Rows with FacilityId -1 keep their state, and a null BackupList is treated as empty.
            foreach (var setting in BackupList?.Where(s => s.FacilityId != -1) ?? Enumerable.Empty<UserAlertFacilitySettingViewModel>())
            {
                setting.StatusEnabled = statusEnabled;
            }
        }
    }
}

/*
 * Bindable switch for one facility's alert. StatusEnabled controls whether the switch can be used:
 * only while it is Activated does a tap flip Status, and only then is the on/off text visible. Its
 * setter re-raises IsOnOffTextVisible because that property is computed from it.
 */
using System.Windows.Input;
using Prism.Mvvm;
using SafetyProduct.Enums;
using Xamarin.Forms;

namespace SafetyProduct.Models.UserSettings
{
    public class UserAlertFacilitySettingViewModel : BindableBase
    {
        private bool _status;
        private SwitcherButtonStatus _statusEnabled;
        private ICommand _tapOnStatusCommand;

        public int FacilityId { get; set; }

        public string Name { get; set; }

        public bool Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public SwitcherButtonStatus StatusEnabled
        {
            get => _statusEnabled;
            set
            {
                if (SetProperty(ref _statusEnabled, value))
                {
                    RaisePropertyChanged(nameof(IsOnOffTextVisible));
                }
            }
        }

        public bool IsOnOffTextVisible => StatusEnabled == SwitcherButtonStatus.Activated;

        public ICommand TapOnStatusCommand => _tapOnStatusCommand ?? (_tapOnStatusCommand = new Command(() =>
        {
            // A tap on a switch that is not Activated does nothing.
            if (StatusEnabled == SwitcherButtonStatus.Activated)
            {
                Status = !Status;
            }
        }));
    }
}

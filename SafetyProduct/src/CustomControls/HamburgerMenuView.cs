/*
 * Builds a slide-out menu with a Home row and, when the user's roles enable incidents, Incognito
 * and Emergency switch rows, and keeps those switches in step with the report flags in
 * ReportData.SharedInstance. The constructor resolves the settings manager first and then builds
 * the layout, so the role check runs once per menu. Home asks for confirmation, then clears the
 * in-progress report and closes the modal page. The two toggle handlers read and write the same
 * shared flags and can set each other's switches; because setting a switch's IsToggled raises its
 * Toggled event again, one handler may run nested inside the other or inside itself.
 */
using System;
using System.Threading.Tasks;
using MediaManager;
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class HamburgerMenuView : ContentView
    {
        /// <summary>
        /// Resolved once in the constructor from the app's container; it is null when
        /// Application.Current is not the App type, and CreateUI reads its UserRoles straight
        /// after.
        /// </summary>
        private readonly ISettingsManager _settings;
        public StackLayout EmergancyStack;
        /// <summary>
        /// The icons and switches stay null when incidents are disabled for the user's roles, which
        /// is why the public setters check the switches for null; the Toggled handlers are attached
        /// only when the switches exist.
        /// </summary>
        private Image _emergencyIcon;
        public StackLayout IncognitoStack;
        private Image _incognitoIcon;
        private Switch _incognitoSwitch;
        private Switch _emergencySwitch;


        /// <summary>
        /// Both toggle handlers show their alerts through this page, so it has to be assigned
        /// before the user can flip either switch.
        /// </summary>
        public QuestionNavigationPage NavPage { get; set; }

        public HamburgerMenuView()
        {
            _settings = Application.Current is App app
                ? app.Container.Resolve<ISettingsManager>()
                : null;
            CreateUI();
        }

        /// <summary>
        /// The switch is set before the shared flag, so if its value changes, OnIncognitoToggled
        /// runs while IncognitoMode still holds the old value.
        /// </summary>
        public void SetIncognitoStatus(bool isIncognito)
        {
            if (_incognitoSwitch != null) _incognitoSwitch.IsToggled = isIncognito;
            ReportData.SharedInstance.IncognitoMode = isIncognito;
        }

        /// <summary>
        /// Same order as SetIncognitoStatus: setting the switch can run OnEmergencyToggled before
        /// EmergencyMode is written here.
        /// </summary>
        public void SetEmergencyStatus(bool isEmergency)
        {
            if (_emergencySwitch != null) _emergencySwitch.IsToggled = isEmergency;
            ReportData.SharedInstance.EmergencyMode = isEmergency;
        }

        /// <summary>
        /// Only moves the switch; ReportData is then updated by OnIncognitoToggled, which the
        /// change triggers, and if the switch is already off nothing happens.
        /// </summary>
        public void DisableIncognitoMode()
        {
            if (_incognitoSwitch != null) _incognitoSwitch.IsToggled = false;
        }

        // Handles creating the appropriate GUI elements for the hamburger menu
        private void CreateUI()
        {
            IsClippedToBounds = true;

            var outerStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = App.LookupColor("backgroundHamburgerMenuColor")
            };

            // Home stack
            var homeStack = new StackLayout
            {
                Spacing = 20,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20, 20, 20, 0)
            };

            homeStack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await OnHomeTappedAsync())
            });

            var label = new Label
            {
                Text = LocalizationStrings.Home,
                VerticalOptions = LayoutOptions.Center,
                TextColor = App.LookupColor("BlueTextColor")
            };

            var homeIcon = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Source = "home.png"
            };

            var divider = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.Gray
            };

            homeStack.Children.Add(homeIcon);
            homeStack.Children.Add(label);

            outerStack.Children.Add(homeStack);
            outerStack.Children.Add(divider);

            // The incognito and emergency rows depend on the same role flag, so either both exist
            // or neither does.
            if (_settings.UserRoles.IsIncidentEnabled)
            {
                // Populate Incognito Stack
                IncognitoStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 40,
                    Spacing = 20,
                    Margin = new Thickness(20, 0, 20, 0)
                };

                var incognitoLbl = new Label
                {
                    Text = LocalizationStrings.Incognito,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = App.LookupColor("BlueTextColor")
                };

                _incognitoSwitch = new Switch
                {
                    OnColor = Color.FromHex("#43bdac"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };

                _incognitoSwitch.Toggled += OnIncognitoToggled;

                _incognitoIcon = new Image
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Source = "incognito_off.png",
                    HorizontalOptions = LayoutOptions.Start
                };

                IncognitoStack.Children.Add(_incognitoIcon);
                IncognitoStack.Children.Add(incognitoLbl);
                IncognitoStack.Children.Add(_incognitoSwitch);

                var divider2 = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.Gray
                };

                outerStack.Children.Add(IncognitoStack);
                outerStack.Children.Add(divider2);
            }

            // Populate Panic / Emergency Stack
            if (_settings.UserRoles.IsIncidentEnabled)
            {
                EmergancyStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 40,
                    Spacing = 20,
                    Margin = new Thickness(20, 0, 20, 0)
                };

                var emergencyLbl = new Label
                {
                    Text = LocalizationStrings.Emergency_Cell,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = App.LookupColor("BlueTextColor")
                };

                _emergencySwitch = new Switch
                {
                    OnColor = Color.FromHex("#43bdac"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };

                _emergencySwitch.Toggled += OnEmergencyToggled;

                _emergencyIcon = new Image
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Source = "emergency_off.png",
                    HorizontalOptions = LayoutOptions.Start
                };

                EmergancyStack.Children.Add(_emergencyIcon);
                EmergancyStack.Children.Add(emergencyLbl);
                EmergancyStack.Children.Add(_emergencySwitch);
                outerStack.Children.Add(EmergancyStack);
            }

            Content = outerStack;
        }

        private async Task StopAudioIfExistsAsync()
        {
            // Any exception from stopping playback is swallowed, so it never keeps
            // OnHomeTappedAsync from resetting the report and leaving.
            try
            {
                await CrossMediaManager.Current.Stop();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private async Task OnHomeTappedAsync()
        {
            // Nothing changes when the user cancels; on confirm, audio is stopped first, then the
            // shared report fields and saved states are cleared, and the modal page is popped
            // last.
            if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(LocalizationStrings.NotSavedChangesReportDialog,
                LocalizationStrings.Warning, LocalizationStrings.GoHome, LocalizationStrings.Cancel))
            {
                await StopAudioIfExistsAsync();
                ReportData.SharedInstance.CurrentStatementData.Clear();
                ReportData.SharedInstance.ReportDraftId = 0;
                ReportData.SharedInstance.AudioRecordingBase64 = null;
                ReportData.SharedInstance.AudioRecordingType = null;

                ReportData.SharedInstance.IsWasPreventativeactions = false;
                ReportData.SharedInstance.EmergencyMode = false;

                ((App) Application.Current).ClearAllSavedStates();
                await Navigation.PopModalAsync();
            }
        }

        private async void OnIncognitoToggled(object sender, EventArgs args)
        {
            // The switch has already changed when this runs, so IsToggled is the new value while
            // ReportData still holds the old one; the branches compare the two.
            var incognitoSwitch = sender as Switch;
            // When neither mode is on, the outcome depends on the stored answers rather than on
            // the switch: incognito is refused when the reporter was injured or when preventative
            // actions were recorded.
            if (!ReportData.SharedInstance.EmergencyMode && !ReportData.SharedInstance.IncognitoMode)
            {
                // A missing IsInjury answer counts as IDontKnow, while a stored one must be a
                // member name of YesNoDecisionEnumeration for Enum.Parse to accept it; a missing
                // InjuryHappenedToSelf answer counts as false.
                var isInjury = ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(StatementProperties.IsInjury, out var isInjuryStr) ?
                    (YesNoDecisionEnumeration)Enum.Parse(typeof(YesNoDecisionEnumeration), isInjuryStr) :
                    YesNoDecisionEnumeration.IDontKnow;

                var injuryHappenedToSelf =
                    ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(StatementProperties.InjuryHappenedToSelf, out var injuryHappenedToSelfStr) &&
                    bool.Parse(injuryHappenedToSelfStr);

                // Example: IsInjury "Yes" with InjuryHappenedToSelf "true" turns the switch back
                // off and shows the injury alert; "Yes" with "false" falls through, and incognito
                // goes on unless preventative actions were recorded.
                if (injuryHappenedToSelf && isInjury == YesNoDecisionEnumeration.Yes)
                {
                    SetIncognitoStatus(false);
                    await NavPage.DisplayAlert(LocalizationStrings.Injured, LocalizationStrings.NoIncognitoWithInjury, LocalizationStrings.OK);
                }
                else if (ReportData.SharedInstance.IsWasPreventativeactions)
                {
                    SetIncognitoStatus(false);
                }
                else
                {
                    SetIncognitoStatus(true);
                }
            }
            else if (ReportData.SharedInstance.EmergencyMode && incognitoSwitch.IsToggled)
            {
                // If tries to make a report incognito when in panic mode throw a pop up error letting user know
                await NavPage.DisplayAlert(LocalizationStrings.Warning, LocalizationStrings.CannotIncognitoIfEmergencyAlert, LocalizationStrings.Close);
                // The alert is awaited first, so the switch stays on until the user closes it.
                SetIncognitoStatus(false);
            }
            else if (!incognitoSwitch.IsToggled)
            {
                SetIncognitoStatus(false);
            }

            // The icon follows the shared flag, not the switch, so it shows whatever the branches
            // above settled on.
            _incognitoIcon.Source = ReportData.SharedInstance.IncognitoMode ? "incognito_on" : "incognito_off";
        }

        private async void OnEmergencyToggled(object sender, EventArgs args)
        {
            var emergencySwitch = sender as Switch;
            // Without incognito, emergency can be turned on only for incident reports and only
            // after the user confirms; for any other report type the switch is forced back off.
            if (!ReportData.SharedInstance.IncognitoMode)
            {
                if (emergencySwitch.IsToggled && ReportData.SharedInstance.CurrentReportType == ReportTypeEnumeration.Incident && !ReportData.SharedInstance.EmergencyMode)
                {
                    if (!await NavPage.DisplayAlert(LocalizationStrings.EmergencyHeader, LocalizationStrings.EmergencyAlertBody, LocalizationStrings.Yes, LocalizationStrings.No))
                    {
                        // Setting the switch back raises Toggled again; the nested run finds the
                        // switch off, matches no branch, and ends with EmergencyMode false.
                        emergencySwitch.IsToggled = false;
                    }

                    ReportData.SharedInstance.EmergencyMode = emergencySwitch.IsToggled;
                }
                else if (ReportData.SharedInstance.CurrentReportType != ReportTypeEnumeration.Incident)
                {
                    // You can't have Emergency mode on if youre not making an incident report
                    emergencySwitch.IsToggled = false;
                    ReportData.SharedInstance.EmergencyMode = false;
                }
            }
            else
            {
                // With incognito on, turning emergency on asks whether to go on: Continue switches
                // incognito off through SetIncognitoStatus, which also runs OnIncognitoToggled,
                // while No puts the emergency switch back off.
                if (emergencySwitch.IsToggled)
                {
                    // If tries to make a report panic when in incognito mode throw a pop up warning the side effects
                    if (await NavPage.DisplayAlert(LocalizationStrings.EmergencyHeader, LocalizationStrings.CannotEmergencyAlertIfIncognito, LocalizationStrings.Continue, LocalizationStrings.No))
                    {
                        SetIncognitoStatus(false);
                    }
                    else
                    {
                        emergencySwitch.IsToggled = false;
                    }
                }
            }
            // Whatever branch ran, the shared flag ends up equal to the switch; turning the switch
            // off on an incident report matches no branch above and is cleared only here.
            ReportData.SharedInstance.EmergencyMode = emergencySwitch.IsToggled;
            _emergencyIcon.Source = ReportData.SharedInstance.EmergencyMode ? "emergency_on" : "emergency_off";
        }
    }
}

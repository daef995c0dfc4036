/*
 * Renders one report question in which the user picks a facility, then one of that facility's
 * locations, types free text when the location counts as "Other", adds optional detail text and
 * can attach a GPS fix. The constructor builds the controls and wires their commands.
 * RetrieveStoredAnswers restores the selections from ReportData.SharedInstance, and the two picker
 * handlers replace them, clearing dependent answers such as observation tags when a selection
 * changes. ReportData.SharedInstance.SelectedFacilityId is the shared value that filters which
 * locations are offered. Each change ends in CheckAllDataCaptured, which enables the Next button,
 * and GetUserAnswer writes all the values back.
 */
using System;

using Xamarin.Forms;
using SafetyProduct.Resources;


using System.Collections.Generic;

using System.Threading.Tasks;

using System.Linq;

using UserDialogs = Acr.UserDialogs.UserDialogs;

using SafetyProduct.Models;

using Rg.Plugins.Popup.Extensions;

using SafetyProduct.Contracts.Data;

using System.Globalization;

using System.Text;

using SafetyProduct.Helpers;

using Prism.Ioc;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class LocationQuestionView : QuestionView
    {

        /// <summary>
        /// Resolved from the app container in the constructor and used to show the facility and
        /// location picker popups.
        /// </summary>
        private readonly ITplPopupNavigation _popupService;

        private readonly ISettingsManager _settingsManager;

        private Label _locationMessageLabel;

        private MultyLineButton _facilityButton;

        private MultyLineButton _locationButton;

        private CustomBorderEntry _locationEntry;

        private MultyLineButton _getMyLocationButton;

        private MultyLineButton _clearMyLocationButton;

        /// <summary>
        /// Fresh GPS fix from the current session; while set, it takes precedence over
        /// _savedLocation.
        /// </summary>
        private Xamarin.Essentials.Location _myLocation;

        private SYLARIAEntry _trackingIdEntry;

        private Data.WebServices.Response_Objects.FacilityResponse _selectedFacility;

        private Data.WebServices.Response_Objects.LocationResponse _selectedLocation;

        /// <summary>
        /// Previous selections let the picker handlers tell whether a new pick differs from the old
        /// one. On facility dismissal they also let the handler restore the last facility.
        /// </summary>
        private Data.WebServices.Response_Objects.FacilityResponse _previouslySelectedFacility;

        private Data.WebServices.Response_Objects.LocationResponse _previouslySelectedLocation;
        /// <summary>
        /// True when the free-text location entry holds non-blank text; CheckAllDataCaptured
        /// requires it only for locations flagged IsOther.
        /// </summary>
        private bool _isValidOther;

        /// <summary>
        /// GPS text restored from the stored answer, used when no fresh fix has been taken.
        /// </summary>
        private string _savedLocation;

        private List<Data.WebServices.Response_Objects.LocationResponse> _locations;

        private bool _isFacilitySelected => _selectedFacility != null;

        /// <summary>
        /// Returns the fresh fix as "latitude, longitude", else the saved string, else null. For
        /// example, 51.5 and -0.12 give "51.5, -0.12". Invariant culture keeps a decimal point on
        /// devices whose locale uses a comma, so it cannot clash with the separator.
        /// </summary>
        private string GetMyLocationFormatted()
        {
            if (_myLocation == null && string.IsNullOrEmpty(_savedLocation)) { return null; }
            if (_myLocation != null)
            {
                return $"{_myLocation.Latitude.ToString(CultureInfo.InvariantCulture)}, {_myLocation.Longitude.ToString(CultureInfo.InvariantCulture)}";
            }
            return _savedLocation;
        }

        /// <summary>
        /// Setting a message also shows and enables the label. The getter reads the label directly,
        /// so it assumes the label already exists.
        /// </summary>
        private string LocationMessage
        {
            get
            {
                return _locationMessageLabel.Text;
            }
            set
            {
                if (_locationMessageLabel == null)
                { return; }

                _locationMessageLabel.Text = value;
                _locationMessageLabel.IsVisible = true;
                _locationMessageLabel.IsEnabled = true;
            }
        }

        private Color LocationMessageTextColor
        {
            get
            {
                return _locationMessageLabel.TextColor;
            }
            set
            {
                _locationMessageLabel.TextColor = value;
            }
        }

        public LocationQuestionView(QuestionObject question) : base(question)
        {
            _locations = new List<Data.WebServices.Response_Objects.LocationResponse>();

            // Both services come from the application's container instead of constructor
            // parameters.
            if (_popupService == null) { _popupService = App.Current.AppContainer().Resolve<ITplPopupNavigation>(); }
            if (_settingsManager == null) { _settingsManager = App.Current.AppContainer().Resolve<ISettingsManager>(); }

            StackLayout view = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10,
                Margin = new Thickness(0, 20, 0, 0)
            };

            _facilityButton = new MultyLineButton
            {
                FontSize = Fonts.DefaultEntryFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Text = SafetyProduct.Resources.LocalizationStrings.SelectFacility,
                HeightRequest = 45
            };

            _facilityButton.Command = new Command(async () =>
            {
                await TapFacilityPickerItemsAsync();
            });

            // Starts disabled because locations are filtered by facility. SetSelectedFacility and
            // the restore paths enable it once a facility is chosen.
            _locationButton = new MultyLineButton
            {
                FontSize = Fonts.DefaultEntryFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Text = SafetyProduct.Resources.LocalizationStrings.SelectLocation,
                IsEnabled = false,
                HeightRequest = 45
            };

            _locationButton.Command = new Command(async () =>
            {
                await TapOnLocationPickerItemsAsync();
            });

            // Free-text location field, shown only when the chosen location counts as "Other". Its
            // border is red while empty and gray once text is typed.
            _locationEntry = new CustomBorderEntry
            {
                FontFamily = Fonts.DefaultEntryFont,
                FontSize = Fonts.DefaultEntryFontSize,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = SafetyProduct.Resources.LocalizationStrings.EnterLocation,
                IsVisible = false,
                HasBorder = true,
                MaxLength = 50,
                BorderColor = Color.Red,
                HeightRequest = 45
            };

            _locationEntry.BorderColor = SafetyProduct.Resources.Colors.Red;
            // Removing before adding keeps at most one subscription; CleanUp removes it again.
            _locationEntry.TextChanged -= Location_Entered;
            _locationEntry.TextChanged += Location_Entered;

            _getMyLocationButton = new MultyLineButton
            {
                FontSize = Fonts.DefaultEntryFontSize,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                Text = SafetyProduct.Resources.LocalizationStrings.GetMyGPSLocation,
                HeightRequest = 45
            };

            _getMyLocationButton.Command = new Command(GetMyLocation_Clicked);

            _clearMyLocationButton = new MultyLineButton
            {
                FontSize = Fonts.DefaultEntryFontSize,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                Text = SafetyProduct.Resources.LocalizationStrings.ClearMyGPSLocation,
                HeightRequest = 45
            };

            _clearMyLocationButton.Command = new Command(ClearMyLocation_Clicked);

            var mylocationLabel = new Label
            {
                FontFamily = Fonts.BoldFontName,
                FontSize = Fonts.SummaryResponseFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                Text = SafetyProduct.Resources.LocalizationStrings.GPSLocation,
                HeightRequest = 35,
                IsVisible = true
            };

            var locationDetailsLabel = new Label
            {
                FontFamily = Fonts.BoldFontName,
                FontSize = Fonts.SummaryResponseFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                Text = SafetyProduct.Resources.LocalizationStrings.LocationDetails,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = true
            };

            _locationMessageLabel = new Label
            {
                FontFamily = Fonts.DefaultEntryFont,
                FontSize = Fonts.DefaultEntryFontSize,
                TextColor = SafetyProduct.Resources.Colors.Green,
                Text = string.Empty,
                HeightRequest = 100,
                IsVisible = true,
                IsEnabled = false
            };

            // Tapping the message opens the app's system settings page, where location permission
            // can be granted after a failure.
            _locationMessageLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Xamarin.Essentials.AppInfo.ShowSettingsUI();
                })
            });

            _trackingIdEntry = new SYLARIAEntry
            {
                FontFamily = Fonts.DefaultEntryFont,
                FontSize = Fonts.DefaultEntryFontSize,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                TextXAlignment = TextAlignment.Center,
                MaxLength = 50,
                Placeholder = SafetyProduct.Resources.LocalizationStrings.LocationDetailOptional,
                HeightRequest = 45
            };

            StackLayout mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _facilityButton,
                    _locationButton,
                    _locationEntry,
                    locationDetailsLabel,
                    _trackingIdEntry,
                    mylocationLabel,
                    _getMyLocationButton,
                    _clearMyLocationButton,
                    _locationMessageLabel
                },
                Spacing = 10
            };

            view.Padding = new Thickness(15, 0, 15, 0);
            view.Children.Add(mainStack);
            contentLayout.Children.Add(view);
            Content = contentLayout;
        }

        public async override Task GetUserAnswer()
        {

            // The location name sent is normally the picked item's name.
            string facility = _selectedFacility?.FacilityName, location = _selectedLocation?.Name;

            // A location counts as "Other" if its name equals the localized or English "Other"
            // text, ignoring case, or if its IsOther flag is set. In that case the typed text
            // replaces the name.
            if (location?.ToLowerInvariant() == SafetyProduct.Resources.LocalizationStrings.Other.ToLowerInvariant() || 
                location?.ToLowerInvariant() == SafetyProduct.Resources.LocalizationStrings.OtherInEnglish.ToLowerInvariant() ||
                (_selectedLocation?.IsOther ?? false))
            {
                location = _locationEntry.Text;
            }

            string trackingId = _trackingIdEntry.Text;

            // AnswerKeys must hold at least five entries, in this order: facility, location, GPS,
            // tracking ID and location ID. Unset selections are stored as null.
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], facility, false, SpecialQuestionType.None); // Facility
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], location, false, SpecialQuestionType.None); // Location
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], GetMyLocationFormatted(), false, SpecialQuestionType.None); // GPS location
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], trackingId, false, SpecialQuestionType.None); // Tracking ID
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], _selectedLocation?.ID.ToString(), false, SpecialQuestionType.None); // Location ID
            // The facility ID goes to three places: the answer, the statement data and
            // SelectedFacilityId, which falls back to 0 when no facility is chosen.
            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.FacilityId, _selectedFacility?.ID.ToString(), false, SpecialQuestionType.None);
            ReportData.SharedInstance.CurrentStatementData.FacilityId = _selectedFacility?.ID.ToString();
            ReportData.SharedInstance.SelectedFacilityId = _selectedFacility?.ID ?? 0;

            // Runs only after every value has been stored, so the question's follow-up action sees
            // the new answers.
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        /// <summary>
        /// Rebuilds the view from answers already saved for this report, then records the restored
        /// selections as the "previous" ones for later change detection.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            // A stored facility answer or facility-location ID means a facility was chosen before.
            // It is looked up by matching its FacilityId string against SelectedFacilityId.
            // Without either answer, the user's default facility from settings is used.
            if (ReportData.SharedInstance.CurrentStatementData.Answers.ContainsKey(DisplayedQuestion.AnswerKeys[0]) || ReportData.SharedInstance.CurrentStatementData.Answers.ContainsKey(StatementProperties.FacilityLocationId))
            {
                _selectedFacility = ReportData.SharedInstance.UserFacilities.FirstOrDefault(t =>
                    t.FacilityId == ReportData.SharedInstance.SelectedFacilityId.ToString());

                if (_selectedFacility != null)
                {
                    _locationButton.IsEnabled = true;
                    _facilityButton.Text = _selectedFacility.FacilityName;
                }
            }
            else
            {
                SetupUsersFacility();
            }

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[4], out var savedAnswer))
            {
                // If parsing fails, locationID stays 0, so a location is found only if one has ID
                // 0. Candidates are limited to the current SelectedFacilityId.
                long.TryParse(savedAnswer, out var locationID);
                _locations = ReportData.SharedInstance.LocationList.Where(t => t.FacilityID == ReportData.SharedInstance.SelectedFacilityId).ToList();
                _selectedLocation = _locations.FirstOrDefault(t=>t.ID == locationID);
                if (_selectedLocation != null)
                {
                    // For an "Other" location, answer key 1 holds the typed text, as GetUserAnswer
                    // stored it. Assigning it to the entry raises TextChanged when the value
                    // differs, which recomputes _isValidOther.
                    ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[1], out var savedEntryResponse);
                    _locationButton.Text = _selectedLocation.Name;
                    _locationEntry.Text = savedEntryResponse;
                    _locationEntry.IsVisible = _selectedLocation.Name.ToLowerInvariant() == SafetyProduct.Resources.LocalizationStrings.Other.ToLowerInvariant() ||
                                               _selectedLocation.Name.ToLowerInvariant() == SafetyProduct.Resources.LocalizationStrings.OtherInEnglish.ToLowerInvariant() ||
                                               _selectedLocation.IsOther;
                    ReportData.SharedInstance.FacilitiesLocationId = _selectedLocation.FacilitiesLocationId;
                }
            }

            // The out parameter writes _savedLocation even when the key is missing, leaving it
            // null in that case.
            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[2], out _savedLocation))
            {
                LocationMessage = _savedLocation;
            }

            // The clear button appears only when a non-blank GPS string was restored.
            _clearMyLocationButton.IsVisible = !string.IsNullOrWhiteSpace(_savedLocation);

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[3], out var savedTrackingID))
            {
                _trackingIdEntry.Text = savedTrackingID;
            }

            // Runs after all fields are restored so the Next button reflects the complete restored
            // state.
            CheckAllDataCaptured();

            _previouslySelectedFacility = _selectedFacility;
            _previouslySelectedLocation = _selectedLocation;
        }

        /// <summary>
        /// Preselects the facility whose ID matches the settings' UsersFacilityId; a value of 0 or
        /// less means no default. It also sets SelectedFacilityId so the location picker filters
        /// correctly.
        /// </summary>
        private void SetupUsersFacility()
        {
            if (_settingsManager.UsersFacilityId > 0)
            {
                _selectedFacility = ReportData.SharedInstance.UserFacilities.FirstOrDefault(f =>
                    f.ID == _settingsManager.UsersFacilityId);

                if (_selectedFacility != null)
                {
                    _facilityButton.Text = _selectedFacility.FacilityName;
                    ReportData.SharedInstance.SelectedFacilityId = _selectedFacility.ID;
                    _previouslySelectedFacility = _selectedFacility;
                    _locationButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Detaches the text handler attached in the constructor.
        /// </summary>
        public override void CleanUp()
        {
            _locationEntry.TextChanged -= Location_Entered;
        }

        /// <summary>
        /// Whitespace-only text counts as empty. For example, "   " gives a red border and
        /// _isValidOther false, so an IsOther location keeps Next disabled.
        /// </summary>
        private void Location_Entered(object sender, TextChangedEventArgs e)
        {
            var enteredLocation = sender as CustomBorderEntry;
            if (string.IsNullOrWhiteSpace(enteredLocation.Text))
            {
                enteredLocation.BorderColor = SafetyProduct.Resources.Colors.Red;
                _isValidOther = false;
            }
            else
            {
                enteredLocation.BorderColor = SafetyProduct.Resources.Colors.GrayBackground;
                _isValidOther = true;
            }

            CheckAllDataCaptured();
        }

        /// <summary>
        /// An async void command handler, so every failure is caught here. The finally block always
        /// re-evaluates Next, which is disabled for the whole attempt.
        /// </summary>
        private async void GetMyLocation_Clicked()
        {
            try
            {
                NavPage.SetNextButtonEnabled(false);
                _locationMessageLabel.IsEnabled = false;
                _locationMessageLabel.Text = string.Empty;
                // Without permission, it waits 800 ms, shows the failure message in red and stops;
                // the tappable message can then open settings. _isValidOther is recomputed from
                // the current entry text.
                if (!await PermissionsHelper.IsLocationsPermissionsGrantedAsync())
                { 
                    await Task.Delay(800);
                    LocationMessageTextColor = SafetyProduct.Resources.Colors.Red;
                    _isValidOther = !string.IsNullOrWhiteSpace(_locationEntry.Text);
                    LocationMessage = SafetyProduct.Resources.LocalizationStrings.LocationFailureMessage;
                    _locationMessageLabel.IsEnabled = true;
                    return;
                }

                // The loading dialog is disposed when the using block ends, so it closes after the
                // fix arrives or when the call throws.
                using (var GTDialog = GetUserDialogInstance.Loading(SafetyProduct.Resources.LocalizationStrings.GettingLocation, null, null, true))
                {
                    // The request waits up to 10 seconds for a high-accuracy fix; a timeout or
                    // other error lands in the catch block.
                    _myLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest()
                    { 
                        Timeout = TimeSpan.FromSeconds(10),
                        DesiredAccuracy = Xamarin.Essentials.GeolocationAccuracy.High
                    });
                }

                LocationMessageTextColor = SafetyProduct.Resources.Colors.Green;

                _locationMessageLabel.IsEnabled = false;
                var msg = new StringBuilder();

                msg.AppendLine(SafetyProduct.Resources.LocalizationStrings.LocationSuccessMessageFormat);
                // If no fix came back, the formatted value falls back to _savedLocation. If that
                // is also empty, it falls back to the label text, which was cleared at the start.
                msg.AppendLine(GetMyLocationFormatted() ?? LocationMessage);

                LocationMessage = msg.ToString();
                _clearMyLocationButton.IsVisible = true;
            }
            catch (Exception)
            {
                LocationMessageTextColor = SafetyProduct.Resources.Colors.Red;
                _isValidOther = !string.IsNullOrWhiteSpace(_locationEntry.Text);
                LocationMessage = SafetyProduct.Resources.LocalizationStrings.LocationFailureMessage;
                _locationMessageLabel.IsEnabled = true;
            }
            finally
            {
                CheckAllDataCaptured();
            }
        }

        /// <summary>
        /// Clearing both the fresh fix and the saved string makes GetMyLocationFormatted return
        /// null, so GetUserAnswer stores no GPS value. Observation tags are cleared as well.
        /// </summary>
        private void ClearMyLocation_Clicked()
        {
            _myLocation = null;
            _savedLocation = string.Empty;
            LocationMessage = string.Empty;
            _clearMyLocationButton.IsVisible = false;
            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.CompanyTag.ObservationTags, null);
        }

        /// <summary>
        /// Next is enabled only when a facility and a location are chosen and, for a location
        /// flagged IsOther, the free text is non-blank. Name-based "Other" matches are not checked
        /// here.
        /// </summary>
        private void CheckAllDataCaptured()
        {
            NavPage.SetNextButtonEnabled(_selectedFacility != null && _selectedLocation != null && (_isValidOther || !_selectedLocation.IsOther));
        }

        /// <summary>
        /// Resets the facility, the location and the free text before the picker opens.
        /// SelectedFacilityId is also 0 while the popup is shown.
        /// </summary>
        private async Task TapFacilityPickerItemsAsync()
        {
            _locations = null;
            _selectedLocation = null;
            _locationButton.Text = SafetyProduct.Resources.LocalizationStrings.SelectLocation;
            _locationEntry.Text = string.Empty;
            _locationEntry.IsVisible = false;
            _selectedFacility = null;
            _facilityButton.Text = SafetyProduct.Resources.LocalizationStrings.SelectFacility;
            ReportData.SharedInstance.SelectedFacilityId = 0;

            // The popup receives a copy of the user's facilities, with search and visibility
            // filtering enabled.
            var facilityItems = ReportData.SharedInstance.UserFacilities.ToList();

            var config = new PickerConfigurationModel<Data.WebServices.Response_Objects.FacilityResponse>
            {
                EnableSearch = true,
                Items = facilityItems,
                DisplayNameSelector = (m) => m.ToString(),
                IsVisibleFilter = true
            };

            var paramK = new Prism.Navigation.NavigationParameters
            {
                { "FacilityResponse", config}
            };

            // The popup returns the chosen facility, or null when dismissed without a choice.
            var model = await _popupService?
                    .GetPopupTaskForResult<PickerPopupPageViewModel<SafetyProduct.Data.WebServices.Response_Objects.FacilityResponse>, Data.WebServices.Response_Objects.FacilityResponse>(paramK);

            // Because _selectedFacility was cleared above, this is the popup's result.
            _selectedFacility = model ?? _selectedFacility;
            if (_selectedFacility != null)
            {
                _facilityButton.Text = _selectedFacility.FacilityName;
                ReportData.SharedInstance.SelectedFacilityId = _selectedFacility.ID;
                // Choosing a different facility invalidates the structural asset (reset to "-1")
                // and the observation tags, which depend on the facility.
                if (_previouslySelectedFacility?.ID != _selectedFacility.ID)
                {
                    ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.StructuralAsset.StructuralAssetId, "-1");
                    ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.CompanyTag.ObservationTags, null);
                }
                _previouslySelectedFacility = _selectedFacility;
            }
            else if(_selectedFacility == null && _previouslySelectedFacility == null)
            {
                _facilityButton.Text = SafetyProduct.Resources.LocalizationStrings.SelectFacility;
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.StructuralAsset.StructuralAssetId, "-1");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.CompanyTag.ObservationTags, null);
            }
            else if(_selectedFacility == null && _previouslySelectedFacility != null)
            {
                _facilityButton.Text = _previouslySelectedFacility.FacilityName;
                _selectedFacility = _previouslySelectedFacility;
                ReportData.SharedInstance.SelectedFacilityId = _previouslySelectedFacility.ID;
            }

            SetSelectedFacility();
        }

        /// <summary>
        /// Does nothing until a facility is chosen. Offers only the locations whose FacilityID
        /// matches SelectedFacilityId.
        /// </summary>
        private async Task TapOnLocationPickerItemsAsync()
        {
            if (_selectedFacility == null) { return; }

            // Without AsOrdered, PLINQ does not guarantee that the list keeps the order of
            // LocationList.
            _locations = ReportData.SharedInstance.LocationList.AsParallel().Where(t => t.FacilityID == ReportData.SharedInstance.SelectedFacilityId).ToList();
            PickerConfigurationModel<Data.WebServices.Response_Objects.LocationResponse> config = new PickerConfigurationModel<Data.WebServices.Response_Objects.LocationResponse>
            {
                EnableSearch = true,
                Items = _locations,
                DisplayNameSelector = (m) => m.ToString()
            };

            var paramK = new Prism.Navigation.NavigationParameters
            {
                { "LocationResponse", config}
            };

            var model = await _popupService?
                    .GetPopupTaskForResult<PickerPopupPageViewModel<SafetyProduct.Data.WebServices.Response_Objects.LocationResponse>, Data.WebServices.Response_Objects.LocationResponse>(paramK);


            // Dismissing the popup returns null, which keeps the current location.
            _selectedLocation = model ?? _selectedLocation;
            if (_selectedLocation != null)
            {
                _locationButton.Text = _selectedLocation.Name;

                // A location with a different ID clears the observation tags. Reselecting the same
                // ID keeps them.
                if (_previouslySelectedLocation?.ID != _selectedLocation.ID)
                {
                    ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.CompanyTag.ObservationTags, null);
                }

                _previouslySelectedLocation = _selectedLocation;
                ReportData.SharedInstance.FacilitiesLocationId = _selectedLocation.FacilitiesLocationId;
            }
            else
            {
                _locationButton.Text = SafetyProduct.Resources.LocalizationStrings.SelectLocation;
                ReportData.SharedInstance.FacilitiesLocationId = 0;
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.CompanyTag.ObservationTags, null);
            }

            // Uses the same three "Other" tests as GetUserAnswer. When no location is chosen, the
            // null-conditional comparisons are false and the entry stays hidden.
            _locationEntry.IsVisible = _selectedLocation?.Name.ToLowerInvariant() == SafetyProduct.Resources.LocalizationStrings.Other.ToLowerInvariant() ||
                                       _selectedLocation?.Name.ToLowerInvariant() == SafetyProduct.Resources.LocalizationStrings.OtherInEnglish.ToLowerInvariant() ||
                                       _selectedLocation?.IsOther == true;
            // The free text is always emptied, even when the same "Other" location is reselected
            // or the popup is dismissed. This sets _isValidOther false if the text changed.
            _locationEntry.Text = string.Empty;
            SetSelectedLocation();
        }

        /// <summary>
        /// Keeps the location button enabled only while a facility is chosen, then refreshes Next.
        /// </summary>
        private void SetSelectedFacility()
        {
            _locationButton.IsEnabled = _isFacilitySelected;
            CheckAllDataCaptured();
        }

        private void SetSelectedLocation()
        {
            CheckAllDataCaptured();
        }
    }
}

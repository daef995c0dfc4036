/*
 * Collects a vehicle answer in two ways, chosen by a radio selection built from the question's
 * available answers. Index 0 shows a category button and a vehicle button; each opens a searchable
 * popup fed from the shared ReportData asset lists. Any other index shows free-text make and model
 * entries and a year picker. Every input change runs Validate, which writes a display name into
 * the current vehicle data and enables the page's Next button only when the visible branch is
 * complete. GetUserAnswer writes the result into answer-key slots 0 to 6, RetrieveStoredAnswers
 * reads the same slots back to rebuild the controls, and CleanUp detaches the event handlers
 * attached while the UI is built.
 */
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.PopupViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SafetyProduct.CustomControls.Question_Views
{
    internal class VehiclePickerQuestionView : QuestionView
    {
        /// <summary>
        /// Popup navigation service, resolved from the App's container in the constructor and used
        /// by both picker buttons to await a selection.
        /// </summary>
        private ITplPopupNavigation _popupService;

        /// <summary>
        /// Year strings shown by the year picker, newest first; built before CreateUI because the
        /// picker's ItemsSource is bound to this list.
        /// </summary>
        private List<string> _yearsList;
        private QuestionObject _question;

        /// <summary>
        /// Radio selection whose SelectedIndex drives every branch: 0 is the company-vehicle
        /// picker, 1 is the free-text vehicle, and any other value counts as unanswered.
        /// </summary>
        private RadioSelection _answerSelection;

        private Button _categoryButton;
        private Button _vehicleButton;

        private StackLayout _companyVehiclePickerStack;
        private StackLayout _vehicleInfoStack;

        private StandardLabel _modelIdLabel;
        private StandardLabel _manufacturerLabel;
        private StandardLabel _descriptionLabel;
        private StandardLabel _facilityLabel;
        private StandardLabel _licensePlateLabel;
        private StandardLabel _licenseStateLabel;
        private StandardLabel _tracingIdLabel;
        private StandardLabel _vinLabel;
        private StandardLabel _licenseExpirationLabel;

        private Entry _makeEntry;
        private StandardEntry _modelEntry;
        private Picker _yearPicker;

        private StackLayout _otherVehicleStack;

        /// <summary>
        /// Current picker choices; both are null until chosen, and Validate requires both to be set
        /// on the index-0 branch.
        /// </summary>
        private AssetCategoryModelRmt _selectedCategory;
        private AssetModelRmt _selectedVechicle;
        /// <summary>
        /// Active assets in the selected category, fed to the vehicle popup; rebuilt whenever a
        /// category is chosen or restored.
        /// </summary>
        private List<AssetModelRmt> _allModelsList;

        /// <summary>
        /// Order matters: the service and year list must exist before CreateUI, and Validate runs
        /// last so the Next button starts out disabled until an answer is complete.
        /// </summary>
        public VehiclePickerQuestionView(QuestionObject question) : base(question)
        {
            _question = question;

            if(_popupService is null)
            {
                // Requires Application.Current to be the App class, because the cast throws
                // otherwise.
                _popupService = ((App)Application.Current).Container.Resolve<ITplPopupNavigation>();
            }

            CreateYearCollection();
            CreateUI();

            Validate();
        }

        private void CreateYearCollection()
        {
            _yearsList = new List<string>();

            // Builds 100 entries counting down from three years ahead; with current year Y, i = 0
            // gives Y+3 and i = 99 gives Y-96.
            for (int i = 0; i<100; i++)
            {
                _yearsList.Add((DateTime.Now.Year + 3 - i).ToString());
            }
        }

        private void CreateRadioSelection()
        {
            // Selecting an answer raises ItemSelected, which switches the visible stack and
            // revalidates.
            _answerSelection = new RadioSelection(_question.AvailableAnswers) { Padding = new Thickness(20) };
            _answerSelection.ItemSelected += RadioSelectionSelected;
        }

        private void CreateUI()
        {
            #region Main Picker

            CreateRadioSelection();

            // Added first so the radio sits above both branch stacks, which are appended at the
            // end of CreateUI.
            contentLayout.Children.Add(_answerSelection);

            // The command awaits the async handler, so the popup result is applied on the same
            // flow that opened it.
            _categoryButton = new Button
            {
                CornerRadius = 8,
                TextColor = Color.FromHex(LocalizationStrings.BlueFontColor),
                BackgroundColor = Colors.ButtonBackgroundColor,
                FontSize = Fonts.DefaultEntryFontSize,
                Text = LocalizationStrings.SelectCategory
            }; _categoryButton.Command = new Command(async () => await TapOnCategoryButtonAsync());

            // Starts disabled because the vehicle list depends on a category;
            // TapOnCategoryButtonAsync enables it once a category is chosen.
            _vehicleButton = new Button
            {
                CornerRadius = 8,
                TextColor = Color.FromHex(LocalizationStrings.BlueFontColor),
                BackgroundColor = Colors.ButtonBackgroundColor,
                FontSize = Fonts.DefaultEntryFontSize,
                Text = LocalizationStrings.SelectVehicle,
                IsEnabled = false
            }; _vehicleButton.Command = new Command(async () => await TapOnVehickleButtonAsync());

            // Child order sets the display order of the vehicle details; the stack stays hidden
            // until a vehicle is chosen or restored.
            _vehicleInfoStack = new StackLayout
            {
                Children =
                {
                    (_tracingIdLabel = new StandardLabel()),
                    (_facilityLabel = new StandardLabel()),
                    (_manufacturerLabel = new StandardLabel()),
                    (_modelIdLabel = new StandardLabel()),
                    (_descriptionLabel = new StandardLabel()),
                    (_licensePlateLabel = new StandardLabel()),
                    (_licenseStateLabel = new StandardLabel()),
                    (_licenseExpirationLabel = new StandardLabel()),
                    (_vinLabel = new StandardLabel()),
                },
                IsVisible = false,
            };

            // Hidden until the radio selection picks index 0 in SetVisibleStateForVehicleView.
            _companyVehiclePickerStack = new StackLayout
            {
                Children =
                {
                    _categoryButton,
                    _vehicleButton,
                    _vehicleInfoStack,
                },
                IsVisible = false,
                Spacing = 10,
                Padding = new Thickness(16, 0),
            };

            #endregion


            #region Year Picker
            _yearPicker = new Picker
            {
                FontFamily = Fonts.DefaultEntryFont,
                HeightRequest = 45,
                FontSize = Fonts.DefaultEntryFontSize,
                TextColor = Color.FromHex(LocalizationStrings.SystemTextColor),
                BackgroundColor = Colors.ValidationPickerColor,
                ItemsSource = _yearsList,
                Style = (Xamarin.Forms.Style)Application.Current.Resources["DoneTextStyle"],
                HorizontalTextAlignment = TextAlignment.Center,
            };

            // On iOS the selection is committed only when the picker is dismissed, so
            // SelectedIndexChanged and Validate fire once per choice instead of while the wheel
            // scrolls.
            _yearPicker.On<iOS>().SetUpdateMode(UpdateMode.WhenFinished);
            _yearPicker.SelectedIndexChanged += YearPickerOnSelectedIndexChanged;
            #endregion

            // Free-text branch, shown for any radio index other than 0; the bold labels are static
            // captions, and only the two entries and the picker hold answers.
            _otherVehicleStack = new StackLayout
            {
                Children =
                {
                    new StandardLabel { Text = LocalizationStrings.Make + ": ", FontFamily = Fonts.BoldFontName },
                    (_makeEntry = new StandardEntry { HeightRequest = 45, HorizontalTextAlignment = TextAlignment.Center }),
                    new StandardLabel { Text = LocalizationStrings.Model + ": ", FontFamily = Fonts.BoldFontName },
                    (_modelEntry = new StandardEntry{ HeightRequest = 45, HorizontalTextAlignment = TextAlignment.Center }),
                    new StandardLabel { Text = LocalizationStrings.Year + ": ", FontFamily = Fonts.BoldFontName },
                    _yearPicker
                },
                Spacing = 5,
                IsVisible = false,
                Padding = new Thickness(16, 0)
            };

            // Each keystroke revalidates so Next tracks whether make and model are non-blank.
            _makeEntry.TextChanged += EntryText_Changed;
            _modelEntry.TextChanged += EntryText_Changed;

            contentLayout.Children.Add(_companyVehiclePickerStack);
            contentLayout.Children.Add(_otherVehicleStack);
        }

        /// <summary>
        /// Clears both selections and the detail view before opening the popup, so cancelling the
        /// popup leaves no category and no vehicle selected.
        /// </summary>
        private async Task TapOnCategoryButtonAsync()
        {
            _vehicleButton.Text = LocalizationStrings.SelectVehicle;
            _categoryButton.Text = LocalizationStrings.SelectCategory;

            _vehicleInfoStack.IsVisible = false;

            _selectedVechicle = null;
            _selectedCategory = null;

            // Only motor-vehicle categories are offered, sorted by name.
            List<AssetCategoryModelRmt> list = ReportData.SharedInstance.AssetCategoriesList
                                         .Where(c => c.CategoryType == AssetCategoryTypes.MotorVehicle)
                                         .OrderBy(category => category.Name)
                                         .ToList();

            // The configuration goes to the popup under the category type's name; the popup shows
            // each item's ToString and offers search.
            PickerConfigurationModel<AssetCategoryModelRmt> configuration = new PickerConfigurationModel<AssetCategoryModelRmt>
            {
                EnableSearch = true,
                Items = list,
                DisplayNameSelector = m => m.ToString(),
            };

            NavigationParameters navParam = new NavigationParameters
            {
                { nameof(AssetCategoryModelRmt), configuration }
            };

            AssetCategoryModelRmt selectedSafetyEquipmentModel = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetCategoryModelRmt>, AssetCategoryModelRmt>(navParam);
            // _selectedCategory was nulled above, so the fallback keeps it null on a null popup
            // result and the else branch resets the button caption.
            _selectedCategory = selectedSafetyEquipmentModel ?? _selectedCategory;

            if (_selectedCategory != null)
            {
                _categoryButton.Text = _selectedCategory.Name;
                // Only active assets of the chosen category, ordered by manufacturer then serial
                // number.
                _allModelsList = ReportData.SharedInstance.AssetsList.Where(a => a.AssetCategoryId == _selectedCategory.ID && a.IsActive)?
                                                                .OrderBy(l => l.Manufacturer)
                                                                .ThenBy(a => a.SerialNumber)
                                                                .ToList();
                _vehicleButton.IsEnabled = true;
            }
            else
            {
                _categoryButton.Text = LocalizationStrings.SelectCategory;
            }

            Validate();
        }

        /// <summary>
        /// Does nothing until a category is chosen. Unlike the category handler, it keeps the
        /// previous vehicle and restores it if the popup returns null.
        /// </summary>
        private async Task TapOnVehickleButtonAsync()
        {
            if (_selectedCategory != null)
            {
                _vehicleButton.Text = LocalizationStrings.SelectVehicle;
                var previousVehicle = _selectedVechicle;
                _selectedVechicle = null;

                PickerConfigurationModel<AssetModelRmt> configuration = new PickerConfigurationModel<AssetModelRmt>
                {
                    EnableSearch = true,
                    Items = _allModelsList,
                    DisplayNameSelector = m => m.ToString(),
                    IsVisibleFilter = true
                };

                NavigationParameters navParam = new NavigationParameters
                {
                    { nameof(AssetModelRmt), configuration }
                };

                AssetModelRmt selectedSafetyEquipmentModel = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetModelRmt>, AssetModelRmt>(navParam);
                // A null popup result restores the vehicle chosen before the tap.
                _selectedVechicle = selectedSafetyEquipmentModel ?? previousVehicle;

                if (_selectedVechicle != null)
                {
                    _vehicleButton.Text = _selectedVechicle.ToString();
                    _vehicleInfoStack.IsVisible = true;
                    // Fills every detail label from the chosen asset before the stack is shown on
                    // screen.
                    SetDescriptionLabels(_selectedVechicle);
                }
                else
                {
                    _vehicleButton.Text = LocalizationStrings.SelectVehicle;
                }

                // Runs only when a category exists, since the handler skips everything without
                // one.
                Validate();
            }


        }

        /// <summary>
        /// Both handlers only revalidate; the year and text values are read directly from the
        /// controls in Validate and GetUserAnswer.
        /// </summary>
        private void YearPickerOnSelectedIndexChanged(object sender, EventArgs e)
        {
            Validate();
        }

        private void EntryText_Changed(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Writes each detail label as a bold localized caption followed by the asset's value in
        /// regular weight.
        /// </summary>
        private void SetDescriptionLabels(AssetModelRmt assetModel)
        {
            _vinLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.VIN + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.Vin},
                }
            };

            _tracingIdLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.TracingID + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.SerialNumber},
                }
            };

            _licenseExpirationLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.PlatExpiration + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.LicensePlateExpiration.GetValueOrDefault().ToString(LocalizationStrings.DateWithMonthAndYear, System.Globalization.CultureInfo.DefaultThreadCurrentCulture)},
                }
            };

            _manufacturerLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.Manufacturer + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.Manufacturer},
                }
            };

            _modelIdLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.ModelIdentifier + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.ModelNumber},
                }
            };

            _descriptionLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.Description + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.Description},
                }
            };

            _facilityLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.FacilityLocation + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.FormattedLocation},
                }
            };

            _licensePlateLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.PlateNumber + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.LicensePlateNumber},
                }
            };

            _licenseStateLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span{ FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.PlateState + ": "},
                    new Span{ FontAttributes = FontAttributes.None, Text = assetModel.LicensePlateState},
                }
            };
        }



        /// <summary>
        /// Visibility is updated before validation so the Next state matches the branch now on
        /// screen.
        /// </summary>
        private void RadioSelectionSelected(object sender, RadioSelectedArgs args)
        {
            SetVisibleStateForVehicleView();
            Validate();
        }

        /// <summary>
        /// Choosing index 0 clears the make, model and year inputs, each of which revalidates
        /// through its change handler. Choosing another index hides the picker stack but keeps the
        /// category and vehicle fields.
        /// </summary>
        private void SetVisibleStateForVehicleView()
        {
            if (_answerSelection.SelectedIndex == 0)
            {
                _companyVehiclePickerStack.IsVisible = true;
                _otherVehicleStack.IsVisible = false;

                _modelEntry.Text = string.Empty;
                _makeEntry.Text = string.Empty;
                _yearPicker.SelectedItem = null;
            }
            else
            {
                _companyVehiclePickerStack.IsVisible = false;
                _otherVehicleStack.IsVisible = true;
            }
        }

        /// <summary>
        /// The company-vehicle flag goes to slot 0 as "True" or "False", the text bool.TryParse
        /// accepts in RetrieveStoredAnswers. ExecuteOnAnswer receives NavPage right after that
        /// write and before the branch slots are written.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], (_answerSelection.SelectedIndex == 0).ToString(), false, DisplayedQuestion.SpecialQuestionType);
            DisplayedQuestion.ExecuteOnAnswer.Invoke(NavPage);

            if(_answerSelection.SelectedIndex == 0)
            {
                // An unset category or vehicle writes a null value, since the null-conditional
                // yields null before ToString.
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], _selectedCategory?.ID.ToString(), false, DisplayedQuestion.SpecialQuestionType);
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], _selectedVechicle?.ID.ToString(), false, DisplayedQuestion.SpecialQuestionType);
                // Slot 6 repeats the branch flag. The other branch's slots are not overwritten, so
                // earlier values there stay stored.
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], true.ToString(), false, DisplayedQuestion.SpecialQuestionType);
            }
            else
            {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], _makeEntry.Text, false, DisplayedQuestion.SpecialQuestionType);
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], _modelEntry.Text, false, DisplayedQuestion.SpecialQuestionType);
                // Stores the year string as listed in _yearsList, or null when no year is
                // selected.
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], _yearPicker.SelectedItem?.ToString(), false, DisplayedQuestion.SpecialQuestionType);
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], false.ToString(), false, DisplayedQuestion.SpecialQuestionType);
            }
        }

        /// <summary>
        /// Acts only when slot 0 parses as a bool; "True" selects index 0 and "False" selects index
        /// 1.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            if (bool.TryParse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0], DisplayedQuestion.SpecialQuestionType), out bool chooseSuccess))
            {
                _answerSelection.SelectedIndex = chooseSuccess ? 0 : 1;

                if (_answerSelection.SelectedIndex == 0)
                {
                    // A missing stored ID becomes "-1", which matches only an ID of -1. Stored
                    // text that is not an integer makes int.Parse throw, and the lambda parses the
                    // stored answer again for each element it checks.
                    _selectedCategory = ReportData.SharedInstance.AssetCategoriesList
                                                            .FirstOrDefault(a => a.ID == int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1], DisplayedQuestion.SpecialQuestionType) ?? "-1"));

                    _selectedVechicle = ReportData.SharedInstance.AssetsList
                                                            .FirstOrDefault(a => a.ID == int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[2], DisplayedQuestion.SpecialQuestionType) ?? "-1"));

                    Validate();
                }
                else
                {
                    // The free-text slots are read with the MotorVehicleCycledQuestion type, not
                    // the displayed question's type. A stored year that is not one of the 100
                    // listed strings leaves the picker with no selection.
                    _yearPicker.SelectedItem = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[5], SpecialQuestionType.MotorVehicleCycledQuestion);
                    _makeEntry.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[3], SpecialQuestionType.MotorVehicleCycledQuestion);
                    _modelEntry.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[4], SpecialQuestionType.MotorVehicleCycledQuestion);
                    Validate();
                }

                // Runs for either branch, so the category button caption is reset even when the
                // free-text branch is restored.
                if (_selectedCategory != null)
                {
                    _categoryButton.Text = _selectedCategory.Name;
                    // Rebuilds the vehicle list for a restored category, ordered by serial number
                    // then manufacturer.
                    _allModelsList = ReportData.SharedInstance.AssetsList.Where(a => a.AssetCategoryId == _selectedCategory.ID && a.IsActive)?
                                                                    .OrderBy(a => a.SerialNumber)
                                                                    .ThenBy(a => a.Manufacturer)
                                                                    .ToList();
                }
                else
                {
                    _categoryButton.Text = LocalizationStrings.SelectCategory;
                }

                // Mirrors the display update in TapOnVehickleButtonAsync so a restored vehicle
                // shows its details.
                if (_selectedVechicle != null)
                {
                    _vehicleButton.Text = _selectedVechicle.ToString();
                    _vehicleInfoStack.IsVisible = true;
                    SetDescriptionLabels(_selectedVechicle);
                }
                else
                {
                    _vehicleButton.Text = LocalizationStrings.SelectVehicle;
                }
            }

            // Also runs when slot 0 is missing or does not parse, so the Next button reflects the
            // current state.
            Validate();
        }

        /// <summary>
        /// Detaches the four event handlers attached in CreateUI and CreateRadioSelection.
        /// </summary>
        public override void CleanUp()
        {
            _makeEntry.TextChanged -= EntryText_Changed;
            _modelEntry.TextChanged -= EntryText_Changed;
            _yearPicker.SelectedIndexChanged -= YearPickerOnSelectedIndexChanged;
            _answerSelection.ItemSelected -= RadioSelectionSelected;
        }

        /// <summary>
        /// Disables Next first, so any radio index other than 0 or 1, such as no selection, leaves
        /// it disabled.
        /// </summary>
        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(false);

            if (_answerSelection.SelectedIndex == 0)
            {
                // With no vehicle, both null parts concatenate to a single space; with
                // manufacturer A and model number B the name is "A B".
                ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.Name = _selectedVechicle?.Manufacturer + " " + _selectedVechicle?.ModelNumber;
                bool result = _selectedCategory != null && _selectedVechicle != null;
                NavPage?.SetNextButtonEnabled(result);
            }
            else if (_answerSelection.SelectedIndex == 1)
            {
                ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.Name = _makeEntry.Text + " " + _modelEntry.Text;
                // Needs non-blank make and model plus a chosen year; a whitespace-only make or
                // model fails, as does SelectedIndex -1 after the reset in
                // SetVisibleStateForVehicleView.
                bool result = !string.IsNullOrWhiteSpace(_makeEntry.Text) && !string.IsNullOrWhiteSpace(_modelEntry.Text) && !(_yearPicker.SelectedIndex == -1);
                NavPage?.SetNextButtonEnabled(result);
            }
        }

    }
}

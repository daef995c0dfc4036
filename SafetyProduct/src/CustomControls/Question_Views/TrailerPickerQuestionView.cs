 /*
  * Presents a yes/no question. Choosing the first answer reveals a two-step picker: the user picks
  * a trailer category from the shared report data, then an active asset in that category, and the
  * asset's details appear in labelled rows. The chosen category and vehicle are kept in fields
  * that the tap handlers, stored-answer restoration and Validate all read; Validate enables the
  * page's Next button only when the answer is complete. GetUserAnswer writes the yes/no choice
  * under the first answer key and, for the first option, the category and asset IDs under the
  * second and third keys, which RetrieveStoredAnswers reads back.
  */
 using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Interfaces;
using SafetyProduct.Enums;
using SafetyProduct.Helpers.Extentions;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ResourceStrings = SafetyProduct.Resources.LocalizationStrings;

namespace SafetyProduct.CustomControls.Question_Views
{
    /// <summary>
    /// Builds on QuestionView, using its contentLayout, NavPage and DisplayedQuestion members to
    /// place controls, toggle the Next button and reach the answer keys.
    /// </summary>
    class TrailerPickerQuestionView : QuestionView
    {
        /// <summary>
        /// Resolved from the application's container in the constructor; both picker popups go
        /// through it.
        /// </summary>
        private ITplPopupNavigation _popupService;
        /// <summary>
        /// Index 0 is the "Yes" answer and index 1 the other answer, matching how
        /// SetRadioButtonState maps the stored value.
        /// </summary>
        private RadioSelection _answerSelection;

        private Button _categoryButton;
        private Button _vehicleButton;
        private StackLayout _companyVehiclePickerStack;
        private StackLayout _vehicleInfoStack;
        private StandardLabel _modelIdLabel, _manufacturerLabel, _descriptionLabel, _facilityLabel,
            _licensePlateLabel, _licenseStateLabel, _tracingIdLabel, _vinLabel, _licenseExpirationLabel;

        private AssetCategoryModelRmt _selectedCategory;
        /// <summary>
        /// Active assets of the selected category, rebuilt whenever a category is picked or
        /// restored; it is the item source for the vehicle popup.
        /// </summary>
        private List<AssetModelRmt> _allModelsList;
        private AssetModelRmt _selectedVechicle;
        public TrailerPickerQuestionView(QuestionObject question) : base(question)
        {
            // The field has no initializer, so it is always null here and each new view resolves
            // the service.
            if (_popupService == null)
            {
                _popupService = (Application.Current as App).Container.Resolve<ITplPopupNavigation>();
            }

            // The UI must exist before Validate runs, because Validate reads
            // _answerSelection.SelectedIndex.
            CreateUI();
            Validate();
        }
        private void CreateRadioSelection()
        {
            // Options come from the question's AvailableAnswers; ItemSelected drives picker
            // visibility and revalidation.
            _answerSelection = new RadioSelection(DisplayedQuestion.AvailableAnswers, StackOrientation.Horizontal)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            _answerSelection.ItemSelected += RadioSelectionSelected;
            _answerSelection.Padding = new Thickness(20);
        }
        private void CreateUI()
        {
            CreateRadioSelection();

            contentLayout.Children.Add(_answerSelection);
            _categoryButton = new Button
            {
                CornerRadius = 8,
                FontSize = SafetyProduct.Resources.Fonts.DefaultEntryFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Text = ResourceStrings.SelectCategory
            };
            _categoryButton.Command = new Command(async () => await TapOnCategoryButtonAsync());
            // Starts disabled; TapOnCategoryButtonAsync enables it once a category has been
            // chosen.
            _vehicleButton = new Button
            {
                CornerRadius = 8,
                FontSize = SafetyProduct.Resources.Fonts.DefaultEntryFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Text = ResourceStrings.SelectVehicle,
                IsEnabled = false
            };
            _vehicleButton.Command = new Command(async () => await TapOnVehickleButtonAsync());
            // Each label is assigned to its field inline so SetDescriptionLabels can fill it; the
            // block stays hidden until a vehicle is selected.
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
                    (_vinLabel = new StandardLabel())
                },
                IsVisible = false
            };
            // Holds both buttons and the details block; SetVisibleStateForTrailerView shows it
            // only while the first answer is selected.
            _companyVehiclePickerStack = new StackLayout
            {
                Children =
                {
                     _categoryButton,
                     _vehicleButton,
                     _vehicleInfoStack
                },
                Padding = new Thickness(horizontalSize: 16, verticalSize: 0),
                Spacing = 10,
                IsVisible = false
            };
            contentLayout.Children.Add(_companyVehiclePickerStack);
        }

        /// <summary>
        /// Does nothing until a category exists. The previous vehicle is cleared before the popup
        /// opens, so dismissing the popup without a choice leaves no vehicle and Validate keeps
        /// Next disabled.
        /// </summary>
        private async Task TapOnVehickleButtonAsync()
        {
            if (_selectedCategory != null)
            {
                _vehicleButton.Text = ResourceStrings.SelectVehicle;
                _selectedVechicle = null;
                // The popup searches and filters over the cached category assets, showing each by
                // its ToString text.
                var modelVehickle = new PickerConfigurationModel<AssetModelRmt>()
                {
                    EnableSearch = true,
                    Items = _allModelsList,
                    DisplayNameSelector = (AssetModelRmt m) => m.ToString(),
                    IsVisibleFilter = true
                };
                NavigationParameters parameters = new NavigationParameters();
                // The parameter key is the type name, the same text the category picker uses as a
                // literal string.
                parameters.Add(nameof(AssetModelRmt), modelVehickle);
                var vehiclePicked = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetModelRmt>, AssetModelRmt>
                    (parameters);
                _selectedVechicle = vehiclePicked;
                // A non-null result updates the button text and fills the details; a null result
                // puts the placeholder text back on the button.
                if (_selectedVechicle != null)
                {
                    _vehicleButton.Text = _selectedVechicle.ToString();
                    _vehicleInfoStack.IsVisible = true;
                    SetDescriptionLabels(_selectedVechicle);
                }
                else
                    _vehicleButton.Text = ResourceStrings.SelectVehicle;
                Validate();
            }
        }

        /// <summary>
        /// Both selections and the vehicle details are reset first, so a newly chosen category is
        /// never paired with a vehicle from an earlier one.
        /// </summary>
        private async Task TapOnCategoryButtonAsync()
        {

            _vehicleButton.Text = ResourceStrings.SelectVehicle;
            _categoryButton.Text = ResourceStrings.SelectCategory;
            _vehicleInfoStack.IsVisible = false;
            _selectedVechicle = null;
            _selectedCategory = null;
            // Only categories of the Trailer type are offered, sorted by name.
            var trCategoriesSelector = ReportData.SharedInstance.AssetCategoriesList.Where(c => c.CategoryType == AssetCategoryTypes.Trailer).OrderBy(category => category.Name).ToList();
            var cateogoriesModel = new PickerConfigurationModel<AssetCategoryModelRmt>()
            {
                EnableSearch = true,
                Items = trCategoriesSelector,
                DisplayNameSelector = (AssetCategoryModelRmt m) => m.ToString()
            };
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("AssetCategoryModelRmt", cateogoriesModel);
            var catSelected = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetCategoryModelRmt>, AssetCategoryModelRmt>
                (parameters);
            // The selection was cleared above, so a null popup result leaves no category.
            _selectedCategory = catSelected ?? _selectedCategory;
            if (_selectedCategory != null)
            {
                _categoryButton.Text = _selectedCategory.Name;
                // Keeps active assets whose category ID matches, sorted by manufacturer and then
                // serial number; if AssetsList is null the cached list becomes null.
                _allModelsList = ReportData.SharedInstance.AssetsList?.Where(a => a.AssetCategoryId == _selectedCategory.ID && a.IsActive).OrderBy(l => l.Manufacturer).ThenBy(a => a.SerialNumber).ToList();
                _vehicleButton.IsEnabled = true;
            }
            else
                _categoryButton.Text = ResourceStrings.SelectCategory;
            Validate();
        }
        private void EntryText_Changed(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Each row shows a bold caption followed by the asset's value in normal weight.
        /// </summary>
        private void SetDescriptionLabels(AssetModelRmt assetModel)
        {
            _vinLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.VIN + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.Vin, FontAttributes = FontAttributes.None } }
            };
            _tracingIdLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.TracingID + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.SerialNumber, FontAttributes = FontAttributes.None } }
            };
            // A missing expiration date falls back to the type's default value and is still
            // formatted with the month-and-year pattern, not left blank.
            _licenseExpirationLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.PlatExpiration + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = (assetModel.LicensePlateExpiration ?? default).ToString(ResourceStrings.DateWithMonthAndYear,CultureInfo.DefaultThreadCurrentCulture), FontAttributes = FontAttributes.None } }
            };
            _manufacturerLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.Manufacturer + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.Manufacturer, FontAttributes = FontAttributes.None } }
            };
            _modelIdLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.ModelIdentifier + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.ModelNumber, FontAttributes = FontAttributes.None } }
            };
            _descriptionLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.Description + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.Description, FontAttributes = FontAttributes.None } }
            };
            _facilityLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.FacilityLocation + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.FormattedLocation, FontAttributes = FontAttributes.None } }
            };
            _licensePlateLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.PlateNumber + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.LicensePlateNumber, FontAttributes = FontAttributes.None } }
            };
            _licenseStateLabel.FormattedText = new FormattedString
            {
                Spans = { new Span { Text = ResourceStrings.PlateState + ": ", FontAttributes = FontAttributes.Bold },
                          new Span { Text = assetModel.LicensePlateState, FontAttributes = FontAttributes.None } }
            };
        }

        /// <summary>
        /// Each change of answer updates the picker's visibility and the Next button state.
        /// </summary>
        private void RadioSelectionSelected(object sender, RadioSelectedArgs args)
        {
            SetVisibleStateForTrailerView();
            Validate();
        }

        private void SetVisibleStateForTrailerView()
        {
            // Only index 0 shows the picker; any other index, including no selection, hides it
            // while keeping the chosen category and vehicle in their fields.
            _companyVehiclePickerStack.IsVisible = _answerSelection.SelectedIndex == 0;
        }

        /// <summary>
        /// Key 0 stores the yes/no text. Keys 1 and 2 are written only for the first answer, and an
        /// unset category or vehicle is passed as a null string.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], _answerSelection.SelectedIndex.ToYesNoString(),false,DisplayedQuestion.SpecialQuestionType);
            if(_answerSelection.SelectedIndex == 0)
            {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], _selectedCategory?.ID.ToString(),false,DisplayedQuestion.SpecialQuestionType);
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], _selectedVechicle?.ID.ToString(),false,DisplayedQuestion.SpecialQuestionType);
                
            }
            // Runs after the answers are stored, handing the navigation page to the question's
            // follow-up action.
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        private void SetRadioButtonState()
        {
            // Any stored value other than the Yes text, including a missing one, selects index 1.
            var isYes = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0], DisplayedQuestion.SpecialQuestionType) == YesNoDecisionEnumeration.Yes.ToString();
            _answerSelection.SelectedIndex = isYes ? 0 : 1;
        }

        /// <summary>
        /// Restores in order: the base state, then the radio answer, then the category and vehicle
        /// from their stored IDs. A missing answer becomes "-1", so no item is found unless one has
        /// that ID. A non-numeric stored value makes int.Parse throw.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            SetRadioButtonState();
            _selectedCategory = ReportData.SharedInstance.AssetCategoriesList.FirstOrDefault
                (a => a.ID == int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1],DisplayedQuestion.SpecialQuestionType) ?? "-1"));
            _selectedVechicle = ReportData.SharedInstance.AssetsList.FirstOrDefault
                (a => a.ID == int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[2], DisplayedQuestion.SpecialQuestionType) ?? "-1"));
            if (_selectedCategory != null)
            {
                _categoryButton.Text = _selectedCategory.Name;
                // This rebuild sorts by serial number and then manufacturer.
                _allModelsList = ReportData.SharedInstance.AssetsList?.Where(a => a.AssetCategoryId == _selectedCategory.ID && a.IsActive).OrderBy(a => a.SerialNumber).ThenBy(a => a.Manufacturer).ToList();
            }
            else
                _categoryButton.Text = ResourceStrings.SelectCategory;

            // The stored vehicle is looked up among all assets, not only those in the restored
            // category.
            if (_selectedVechicle != null)
            {
                _vehicleButton.Text = _selectedVechicle.ToString();
                _vehicleInfoStack.IsVisible = true;
                SetDescriptionLabels(_selectedVechicle);
            }
            else
                _vehicleButton.Text = ResourceStrings.SelectVehicle;

            // Brings the Next button in line with the restored selections.
            Validate();
        }

        public override void CleanUp()
        {
            // Unsubscribes from the radio selection so it no longer calls back into this view.
            _answerSelection.ItemSelected -= RadioSelectionSelected;
        }

        /// <summary>
        /// Next is disabled first and re-enabled only for a valid case. For example, with "Yes"
        /// selected, a category picked and no vehicle, it stays disabled; with index 1 it is
        /// enabled at once; with no selection it stays disabled.
        /// </summary>
        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(false);
            if (_answerSelection.SelectedIndex == 0)
            {
                var isValid = _selectedCategory != null && _selectedVechicle !=null;
                NavPage?.SetNextButtonEnabled(isValid);
            }
            else if(_answerSelection.SelectedIndex == 1)
            {
                NavPage?.SetNextButtonEnabled(true);
            }
           
        }
    }
}

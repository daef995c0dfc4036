/*
 * Presents a damaged-property question where the user chooses between a company asset and
 * something else, and for a company asset picks a category and then an asset from searchable
 * popups. Choosing the first radio option shows the picker area. The category picker narrows the
 * asset list that the asset picker then offers. Each change re-runs Validate, which gates the Next
 * button. GetUserAnswer writes the choice, category ID and asset ID into the shared ReportData
 * under the question's first three answer keys, and RetrieveStoredAnswers reads them back to
 * rebuild the same state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using SafetyProduct.Enums;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms;
using SafetyProduct.CustomControls;
using SafetyProduct.Resources;
using SafetyProduct.Legacy.Data.Audit;
using ReportData = SafetyProduct.Legacy.Data.Audit.ReportData;
using QuestionObject = SafetyProduct.Legacy.Data.Audit.QuestionObject;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class PropertyDamagedAssetsView: SafetyProduct.CustomControls.Question_Views.QuestionView
    {
        #region Properties

        /// <summary>
        /// Resolved once in the constructor from the application's container; every picker popup is
        /// opened through it.
        /// </summary>
        private ITplPopupNavigation _popupService;

        private List<string> _yearsList;

        private QuestionObject _question;

        RadioSelection _answerSelection;

        Button _categoryButton;

        Button _assetButton;

        StackLayout _companyAssetPickerStack;

        StackLayout _assetInfoStack;

        StandardLabel _modelIdLabel;

        StandardLabel _manufacturerLabel;

        StandardLabel _descriptionLabel;

        StandardLabel _facilityLabel;

        StandardLabel _licensePlateLabel;

        StandardLabel _licenseStateLabel;

        StandardLabel _tracingIdLabel;

        StandardLabel _vinLabel;

        StandardLabel _licenseExpirationLabel;

        /// <summary>
        /// Set by the category picker or by restored answers; SetDescriptionLabels reads its
        /// CategoryType, so an asset is only shown while a category is set.
        /// </summary>
        AssetCategoryModelRmt _selectedCategory;

        AssetModelRmt _selectedAsset;

        /// <summary>
        /// Active assets of the selected category, rebuilt whenever a category is chosen or
        /// restored, and handed to the asset picker as its items.
        /// </summary>
        List<AssetModelRmt> _allModelsList;


        #endregion

        #region Constructors

        /// <summary>
        /// The question is kept for building the radio options; the UI must exist before Validate
        /// runs because Validate reads the radio selection.
        /// </summary>
        public PropertyDamagedAssetsView(QuestionObject question) : base(question)
        {
            _question = question;

            if (_popupService == null)
            {
                _popupService = (Xamarin.Forms.Application.Current as App).Container.Resolve<ITplPopupNavigation>();
            }

            CreateUI();
            
            Validate();
        }

        #endregion

        #region Private methods

        private void CreateRadioSelection()
        {
            // The order of AvailableAnswers matters: index 0 is treated as the company-asset
            // answer and index 1 as the other answer throughout this class.
            _answerSelection = new RadioSelection(_question.AvailableAnswers, StackOrientation.Vertical);

            _answerSelection.ItemSelected += RadioSelectionSelected;

            _answerSelection.Padding = new Thickness(20);
        }

        private void CreateUI()
        {
            CreateRadioSelection();
            contentLayout.Children.Add(_answerSelection);

            // Category and asset buttons act as picker launchers; their text doubles as the
            // display of the current choice or the placeholder prompt.
            _categoryButton = new Button
            {
                CornerRadius = 8,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                FontSize = Fonts.DefaultEntryFontSize,
                Text = LocalizationStrings.PleaseSelectAssetCategory
            };
            _categoryButton.Command = new Command(async () => await TapOnCategoryButtonAsync());

            _assetButton = new Button
            {
                CornerRadius = 8,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                FontSize = Fonts.DefaultEntryFontSize,
                Text = LocalizationStrings.PleaseSelectAsset,
                IsEnabled = false
            };
            _assetButton.Command = new Command(async () => await TapOnAssetButtonAsync());

            // One label per asset detail, filled by SetDescriptionLabels; the whole block stays
            // hidden until an asset is selected.
            _assetInfoStack = new StackLayout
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
                IsVisible = false
            };

            // Hidden until the first radio option is chosen; SetVisibleStateForAssetView toggles
            // it.
            _companyAssetPickerStack = new StackLayout
            {
                Children =
                {
                    _categoryButton,
                    _assetButton,
                    _assetInfoStack
                },
                IsVisible = false,
                Spacing = 10,
                Padding = new Thickness(16, 0),
            };

            contentLayout.Children.Add(_companyAssetPickerStack);
        }
        /// <summary>
        /// Resets both picks and their button captions and hides the details; the asset button's
        /// enabled state is left as it is.
        /// </summary>
        private void ClearAssetStackInfo()
        {
            _assetButton.Text = LocalizationStrings.PleaseSelectAsset;
            _categoryButton.Text = LocalizationStrings.PleaseSelectAssetCategory;
            _selectedAsset = null;
            _selectedCategory = null;
            _assetInfoStack.IsVisible = false;
        }

        private async Task TapOnCategoryButtonAsync()
        {
            // Picking a category always drops the earlier category and asset first, because the
            // asset list depends on the category.
            ClearAssetStackInfo();

            // Categories are shown sorted by name, with search enabled in the popup.
            var itemsList = ReportData.SharedInstance.AssetCategoriesList.OrderBy(category => category.Name).ToList();
            var config = new PickerConfigurationModel<AssetCategoryModelRmt>
            {
                EnableSearch = true,
                Items = itemsList,
                DisplayNameSelector = m => m.ToString()
            };

            // The key names the parameter under which the picker popup receives its configuration.
            var parameters = new NavigationParameters
            {
                {"AssetCategoryModelRmt", config }
            };

            var result = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetCategoryModelRmt>, AssetCategoryModelRmt>(parameters);
            // Because ClearAssetStackInfo already set _selectedCategory to null, a popup that
            // returns no result leaves no category selected and the caption falls back to the
            // prompt.
            _selectedCategory = result ?? _selectedCategory;
            if (_selectedCategory != null)
            {
                _categoryButton.Text = _selectedCategory.Name;
                // Only active assets whose AssetCategoryId equals the chosen category ID are
                // offered, sorted by Manufacturer and then SerialNumber.
                _allModelsList = ReportData.SharedInstance.AssetsList.Where(a => a.AssetCategoryId == _selectedCategory.ID && a.IsActive)?.OrderBy(l => l.Manufacturer)?.ThenBy(a => a.SerialNumber)?.ToList();
                _assetButton.IsEnabled = true;
            }
            else
            {
                _categoryButton.Text = LocalizationStrings.PleaseSelectAssetCategory;
            }
            Validate();
        }

        private async Task TapOnAssetButtonAsync()
        {
            // Does nothing while no category is selected, since _allModelsList would not match any
            // category.
            if (_selectedCategory != null)
            {
                _assetButton.Text = LocalizationStrings.PleaseSelectAsset;
                // The earlier asset is remembered so that cancelling the popup restores it instead
                // of clearing it.
                var previousAsset = _selectedAsset;
                _selectedAsset = null;

                var config = new PickerConfigurationModel<AssetModelRmt>
                {
                    EnableSearch = true,
                    Items = _allModelsList,
                    DisplayNameSelector = m => m.ToString(),
                    IsVisibleFilter = true
                };

                var parameters = new NavigationParameters
                {
                    {"AssetModelRmt", config }
                };

                var result = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetModelRmt>, AssetModelRmt>(parameters);
                // For example, with asset A selected and the popup dismissed without a result,
                // _selectedAsset goes back to A and its details are shown again.
                _selectedAsset = result ?? previousAsset;
                if (_selectedAsset != null)
                {
                    _assetButton.Text = _selectedAsset.ToString();
                    _assetInfoStack.IsVisible = true;
                    SetDescriptionLabels(_selectedAsset);
                }
                else
                {
                    _assetButton.Text = LocalizationStrings.PleaseSelectAsset;
                }
                Validate();
            }
        }
        /// <summary>
        /// Fills the detail labels for the given asset, using the selected category to decide which
        /// vehicle-style fields appear.
        /// </summary>
        private void SetDescriptionLabels(AssetModelRmt assetModel)
        {
            // Every label is blanked first so that values from a previously shown asset do not
            // remain when the new asset lacks that field.
            _vinLabel.Text = string.Empty;
            _tracingIdLabel.Text = string.Empty;
            _licenseExpirationLabel.Text = string.Empty;
            _manufacturerLabel.Text = string.Empty;
            _modelIdLabel.Text = string.Empty;
            _descriptionLabel.Text = string.Empty;
            _facilityLabel.Text = string.Empty;
            _licensePlateLabel.Text = string.Empty;
            _licenseStateLabel.Text = string.Empty;

            // Structural categories never show VIN, plate number, plate state or plate expiration;
            // the other labels depend only on the value being non-blank.
            if (_selectedCategory.CategoryType != AssetCategoryTypes.Structural && !string.IsNullOrWhiteSpace(assetModel.Vin))
            {
                // Each filled label shows a bold localized caption followed by the plain value.
                _vinLabel.FormattedText = new FormattedString
                {
                    Spans = {
                            new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.VIN + ": " },
                            new Span { FontAttributes = FontAttributes.None, Text = assetModel.Vin }}
                };
            }
               
            if (!string.IsNullOrWhiteSpace(assetModel.SerialNumber))
            {
                _tracingIdLabel.FormattedText = new FormattedString
                {
                    Spans = {
                        new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.TracingID + ": " },
                        new Span { FontAttributes = FontAttributes.None, Text = assetModel.SerialNumber }
                    }
                };
            } 
            
            if (_selectedCategory.CategoryType != AssetCategoryTypes.Structural)
            {
                // A null expiration or DateTimeOffset.MinValue counts as no expiration and leaves
                // the label empty.
                if (assetModel.LicensePlateExpiration != null && assetModel.LicensePlateExpiration != DateTimeOffset.MinValue)
                {
                    _licenseExpirationLabel.FormattedText = new FormattedString
                    {
                        Spans = {
                            new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.PlatExpiration + ": " },
                            new Span { FontAttributes = FontAttributes.None, Text = assetModel.LicensePlateExpiration.Value.ToString(LocalizationStrings.DateWithMonthAndYear, CultureInfo.DefaultThreadCurrentCulture) }
                        }
                    };
                }

            }
            
            if (!string.IsNullOrWhiteSpace(assetModel.Manufacturer))
            {
                _manufacturerLabel.FormattedText = new FormattedString
                {
                    Spans = {
                        new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.Manufacturer + ": " },
                        new Span { FontAttributes = FontAttributes.None, Text = assetModel.Manufacturer }
                    }
                };
            }
            
            if (!string.IsNullOrWhiteSpace(assetModel.ModelNumber))
            {
                _modelIdLabel.FormattedText = new FormattedString
                {
                    Spans = {
                        new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.ModelIdentifier + ": " },
                        new Span { FontAttributes = FontAttributes.None, Text = assetModel.ModelNumber }
                    }
                }; 

            }
            
            if (!string.IsNullOrWhiteSpace(assetModel.Description))
            {
                _descriptionLabel.FormattedText = new FormattedString
                {
                    Spans = {
                            new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.Description + ": " },
                            new Span { FontAttributes = FontAttributes.None, Text = assetModel.Description }}
                };
            }
            if (!string.IsNullOrWhiteSpace(assetModel.FormattedLocation))
            {
                _facilityLabel.FormattedText = new FormattedString
                {
                    Spans = {
                            new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.FacilityLocation + ": " },
                            new Span { FontAttributes = FontAttributes.None, Text = assetModel.FormattedLocation }}
                };
            }
            if (_selectedCategory.CategoryType != AssetCategoryTypes.Structural && !string.IsNullOrWhiteSpace(assetModel.LicensePlateNumber))
            {
                _licensePlateLabel.FormattedText = new FormattedString
                {
                    Spans = {
                            new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.PlateNumber + ": " },
                            new Span { FontAttributes = FontAttributes.None, Text = assetModel.LicensePlateNumber }}
                };
            }
            if (_selectedCategory.CategoryType != AssetCategoryTypes.Structural && !string.IsNullOrWhiteSpace(assetModel.LicensePlateState))
            {
                _licenseStateLabel.FormattedText = new FormattedString
                {
                    Spans = {
                            new Span { FontAttributes = FontAttributes.Bold, Text = LocalizationStrings.PlateState + ": " },
                            new Span { FontAttributes = FontAttributes.None, Text = assetModel.LicensePlateState }}
                };
            }  
        }

        /// <summary>
        /// Handler for the radio control, subscribed in CreateRadioSelection and removed in
        /// CleanUp.
        /// </summary>
        void RadioSelectionSelected(object sender, RadioSelectedArgs args)
        {
            SetVisibleStateForAssetView();

            Validate();
        }

        private void SetVisibleStateForAssetView()
        {
            // Only the first option shows the asset pickers; any other index hides them.
            _companyAssetPickerStack.IsVisible = _answerSelection.SelectedIndex == 0;

            // Switching to the second option discards the asset choices so they are not saved with
            // an Other answer.
            if (_answerSelection.SelectedIndex == 1)
            {
                ClearAssetStackInfo();
            }
        }
#endregion
        
        #region Public methods

        /// <summary>
        /// Writes three answers in a fixed key order: what was damaged, the category ID and the
        /// asset ID.
        /// </summary>
        public async override Task GetUserAnswer()
        {
            // Any index other than 0, including no selection, is stored as Other.
            var damageSource = _answerSelection.SelectedIndex == 0 ? Enums.WhatWasDamaged.CompanyAsset.ToString() : Enums.WhatWasDamaged.Other.ToString();
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], damageSource);
            // When nothing is selected the null-conditional yields null, so a null value is passed
            // for the category or asset ID.
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], _selectedCategory?.ID.ToString());
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], _selectedAsset?.ID.ToString());

            // Hands control to the question's own follow-up action once the answers are stored.
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            // The first answer key decides whether the rest of the stored state is restored at
            // all; an empty or missing value leaves the view unselected.
            var damageSource = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0]);

            if (!string.IsNullOrEmpty(damageSource))
            {
                // The stored text is compared case-insensitively by lowering both sides; any value
                // other than CompanyAsset selects the second option.
                _answerSelection.SelectedIndex = damageSource?.ToLower() == Enums.WhatWasDamaged.CompanyAsset.ToString().ToLower() ? 0 : 1;

                if (_answerSelection.SelectedIndex == 0)
                {
                    // A missing stored ID becomes "-1", which is used as the ID to look up, so a
                    // missing ID normally leaves the category or asset unselected; a non-numeric
                    // stored value would make int.Parse throw.
                    _selectedCategory = ReportData.SharedInstance.AssetCategoriesList.FirstOrDefault(a => a.ID == int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1]) ?? "-1"));
                    // The asset is looked up across all assets, not only the restored category's
                    // list.
                    _selectedAsset = ReportData.SharedInstance.AssetsList.FirstOrDefault(a => a.ID == int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[2]) ?? "-1"));
                }
                
                if (_selectedCategory != null)
                {
                    _categoryButton.Text = _selectedCategory.Name;
                    // The restored list is sorted by SerialNumber and then Manufacturer.
                    _allModelsList = ReportData.SharedInstance.AssetsList.Where(a => a.AssetCategoryId == _selectedCategory.ID && a.IsActive)?.OrderBy(a => a.SerialNumber)?.ThenBy(a => a.Manufacturer)?.ToList();
                   
                }
                else
                {
                    _categoryButton.Text = LocalizationStrings.PleaseSelectAssetCategory;
                }

                // Restoring an asset shows its details immediately, just as after a picker
                // selection.
                if (_selectedAsset != null)
                {
                    _assetButton.Text = _selectedAsset.ToString();
                    _assetInfoStack.IsVisible = true;
                    SetDescriptionLabels(_selectedAsset);
                }
                else
                {
                    _assetButton.Text = LocalizationStrings.PleaseSelectAsset;
                }
            }
            // Runs even when nothing was restored, so Next reflects the restored state.
            Validate();
        }

        /// <summary>
        /// Unsubscribing releases the radio control's reference to this view; call it when the view
        /// is discarded.
        /// </summary>
        public override void CleanUp()
        {
            _answerSelection.ItemSelected -= RadioSelectionSelected;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Next is disabled first and then re-enabled only for a complete answer.
        /// </summary>
        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(false);

            if (_answerSelection.SelectedIndex == 0)
            {
                // The company-asset answer needs both a category and an asset.
                var assetsNotEmpty = _selectedCategory != null && _selectedAsset != null;

                NavPage?.SetNextButtonEnabled(assetsNotEmpty);

            } else if (_answerSelection.SelectedIndex == 1)
            {
                // The other answer needs nothing more; any other index, such as no selection,
                // keeps Next disabled.
                NavPage?.SetNextButtonEnabled(true);
            }
        }
        #endregion
    }
}

/*
 * Lets the user pick one structural asset from a searchable popup picker opened by a single
 * button. On each tap the list is rebuilt from the shared asset list, keeping only structural
 * assets at the selected facility and at the location id stored in the statement answers, and a
 * None entry with ID 0 is added. The previous pick is kept if the popup returns nothing.
 * GetUserAnswer stores the chosen asset's ID under the first answer key. RetrieveStoredAnswers
 * finds that ID again and shows the asset on the button. Next is enabled only while an asset is
 * held.
 */
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels.PopupViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using AssetCategoryTypes = SafetyProduct.Models.RemoteModels.General.AssetCategoryTypes;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class StructuralAssetsQuestionView : QuestionView
    {
        private ITplPopupNavigation _popupService;
        private Button _structuralAssetButton;
        private AssetModelRmt _selectedStructurallAsset;
        private List<AssetModelRmt> _allModelsList;

        #region Constructor

        public StructuralAssetsQuestionView(QuestionObject question) : base(question)
        {
            if (_popupService == null)
            {
                // The popup service is resolved from the application's Prism container.
                _popupService = Xamarin.Forms.Application.Current
                    .As<App>().Container.Resolve<ITplPopupNavigation>();
            }
            CreateUI();
            Validate();
        }

        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(_selectedStructurallAsset != null);
        }

        #endregion

        #region UI
        void CreateUI()
        {
            _structuralAssetButton = new Button()
            {
                CornerRadius = 8,
                FontSize = Fonts.DefaultEntryFontSize
            };
            _structuralAssetButton.TextColor = App.LookupColor("BlueTextColor");
            _structuralAssetButton.BackgroundColor = App.LookupColor("backgroundEditorColor");
            _structuralAssetButton.Text = LocalizationStrings.PleaseSpecify;
            _structuralAssetButton.Margin = new Thickness(16, 20, 16, 0);
            
            // Tapping the button rebuilds the asset list and opens the picker.
            _structuralAssetButton.Command = new Command(async () => await TapOnStructuralAssetButtonAsync());
            contentLayout.Children.Add(_structuralAssetButton);
        }
        #endregion
        private void PrepareAssetCollection()
        {
            // If the stored location id is missing or not an integer, the list is left as it was
            // and no None entry is added.
            if (int.TryParse(
                ReportData.SharedInstance.CurrentStatementData.Answers.GetValueOrDefault(StatementProperties.FacilityLocationId),
                out int locationId))
            {
                _allModelsList = ReportData.SharedInstance.AssetsList.Where(asset =>
                        asset.AssetCategoryType == AssetCategoryTypes.Structural
                        && asset.FacilityId == ReportData.SharedInstance.SelectedFacilityId
                        && asset.FacilityLocationId == locationId
                    )
                    .ToList();
                AddNoneAssetToCollection();
            }
        }

        private async Task TapOnStructuralAssetButtonAsync()
        {
            PrepareAssetCollection();
            // The current pick is saved before clearing so that a null popup result at the end
            // restores it.
            var previousAsset = _selectedStructurallAsset;
            ClearAssetSelected();
            var assetPickerConfig = new PickerConfigurationModel<AssetModelRmt>
            {
                EnableSearch = true,
                Items = _allModelsList,
                DisplayNameSelector = m => m.ToString(),
                IsVisibleFilter = false
            };
            var assetNavigationParameter = new NavigationParameters
            {
                {nameof(AssetModelRmt), assetPickerConfig}
            };

            // The picker configuration is passed to the popup under the key nameof(AssetModelRmt).
            var assetResponse = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetModelRmt>, AssetModelRmt>(assetNavigationParameter);
            _selectedStructurallAsset = assetResponse ?? previousAsset;
            _structuralAssetButton.Text = _selectedStructurallAsset?.ToString() ?? LocalizationStrings.PleaseSpecify;    
            Validate();
        }

        private void ClearAssetSelected()
        {
            _selectedStructurallAsset = null;
            _structuralAssetButton.Text = LocalizationStrings.PleaseSpecify;
        }

        #region CleanUp
        public override void CleanUp()
        {

        }
        #endregion
        #region Methods

        public override async Task GetUserAnswer()
        {
            // Nothing is written while no asset is selected; picking the None entry stores "0".
            if (_selectedStructurallAsset != null)
            {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0],
                    _selectedStructurallAsset?.ID.ToString());
            }
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            // Starts from the whole shared asset list; PrepareAssetCollection replaces it with the
            // filtered list only when the location id parses.
            _allModelsList = ReportData.SharedInstance.AssetsList;
            PrepareAssetCollection();
            // A missing stored answer is parsed as -1 before the lookup; no match leaves the
            // selection null and the button showing the prompt.
            var asset = _allModelsList.FirstOrDefault(a =>
                a.ID == int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0])
                                  ?? "-1"));
            _selectedStructurallAsset = asset;
            _structuralAssetButton.Text = _selectedStructurallAsset?.ToString() ?? LocalizationStrings.PleaseSpecify;
            Validate();
        }
        #endregion

        private void AddNoneAssetToCollection()
        {
            // The None entry goes first when the list has items and does not already start with
            // None, otherwise it is appended. For example, [A, B] becomes [None, A, B] and an
            // empty list becomes [None].
            if (_allModelsList.Count > 0 && _allModelsList[0].SerialNumber != LocalizationStrings.None)
            {
                _allModelsList.Insert(0, new AssetModelRmt
                {
                    SerialNumber = LocalizationStrings.None,
                    ID = 0,
                    AssetCategoryTypeId = (int)AssetCategoryTypes.Structural
                });
            }
            else
            {
                _allModelsList.Add(new AssetModelRmt
                {
                    SerialNumber = LocalizationStrings.None,
                    ID = 0,
                    AssetCategoryTypeId = (int)AssetCategoryTypes.Structural
                });
            }
        }
    }
}

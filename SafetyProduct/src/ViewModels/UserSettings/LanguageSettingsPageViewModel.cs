/*
 * Lets the user view and change the app language. On navigation it loads the language list,
 * preferring the server and falling back to the locally cached table, then preselects the entry
 * whose ID matches the stored language code. Saving sends the chosen ID to the server, and only
 * after that succeeds does it refetch units, language-dependent picker data and tags, then switch
 * the stored code and the active localization. The stored language code in the settings manager is
 * shared state: loading and saving both write it, and selection reads it. Every save attempt ends
 * by navigating back, whether it succeeds or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Contracts.LocalisationServices;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Data.Remote.Services;
using SafetyProduct.Data.Remote.Services.GetAllDataService;
using SafetyProduct.Data.Remote.Services.User;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.UserSettings
{
    public class LanguageSettingsPageViewModel : NewBaseViewModel
    {
        private readonly ISettingsManager _settings;
        private readonly ILanguageSettingsService _languageSettingsService;
        private readonly IUserSettingsService _userService;
        private readonly ILocalizationService _localizationService;
        private readonly ICompanyDataForPickersService _companyDataForPickersService;
        private readonly ICompanyDataService _companyDataService;
        private UserSettingsModelResponse _userSettingsModel;
        private List<NameApiModel> _languagesCollection;
        private NameApiModel _selectedLanguage;

        public List<NameApiModel> LanguagesCollection
        {
            get => _languagesCollection;
            set
            {
                SetProperty(ref _languagesCollection, value);
            }
        }

        public NameApiModel SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                SetProperty(ref _selectedLanguage, value);
            }
        }

        private ICommand _saveSettingsCommand;
        public ICommand SaveSettingsCommand => _saveSettingsCommand ?? (_saveSettingsCommand = new Command(async () => await SaveSettingsCommandAsync()));

        public LanguageSettingsPageViewModel(
            INavigationService navigationService,
            ISettingsManager settings,
            ILanguageSettingsService languageSettingsService,
           IUserSettingsService userService,
            ILocalizationService localizationService,
            ICompanyDataForPickersService companyDataForPickersService,
            ICompanyDataService companyDataService) : base(navigationService)
        {
            _settings = settings;
            _languageSettingsService = languageSettingsService;
            _userService = userService;
            _localizationService = localizationService;
            _companyDataForPickersService = companyDataForPickersService;
            _companyDataService = companyDataService;
   
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // The list must be loaded before selecting, because SetSelectedLanguage matches
            // against LanguagesCollection and against the language code the online load may have
            // just overwritten.
            await CreatePickErCollectionAsync();
            SetSelectedLanguage();
        }

        private async Task CreatePickErCollectionAsync()
        {
            // The list comes from the local NameApiModel table when the device is offline, or when
            // the server call fails or returns no data. If that table is empty, the list is empty
            // and nothing is selected.
            if (WebServices.HasNetworkConnection())
            {
                IResponseData<UserSettingsModelResponse> response = null;
                using (DialogService.Loading(LocalizationStrings.Loading))
                {
                    response = await _userService.GetUserCurrentSettingsSettingsAsync();
                }
                if (response != null && response.IsSuccess && response.Data != null)
                {
                    _userSettingsModel = response.Data;
                    LanguagesCollection = response.Data.Languages;
                    // If the server sends no language ID, the stored code falls back to 1.
                    _settings.UsersLanguageCode = response.Data.LanguageId ?? 1;
                    // The table is emptied before inserting, so the cache holds only the latest
                    // server list.
                    DataAccess.Instance.DeleteTable<NameApiModel>();
                    DataAccess.Instance.InsertItems(response.Data.Languages);
                }
                else
                {
                    LanguagesCollection = DataAccess.Instance.GetItems<NameApiModel>().ToList();
                }
            }
            else
            {
                LanguagesCollection = DataAccess.Instance.GetItems<NameApiModel>().ToList();
            }
        }

        private void SetSelectedLanguage()
        {
            // Picks the language whose ID equals the stored code. With no match, or a null
            // collection, the selection is null and the stored code stays as it was.
            SelectedLanguage = LanguagesCollection?.FirstOrDefault(l => l.ID == _settings.UsersLanguageCode);
            if (SelectedLanguage != null) _settings.UsersLanguageCode = (int) SelectedLanguage.ID;
        }

        private async Task SaveSettingsCommandAsync()
        {
            IResponseData<bool?> response = null;
            // When offline, nothing is sent: the user gets an online-only alert and the page still
            // navigates back.
            if (WebServices.HasNetworkConnection())
            {
                using (DialogService.Loading(LocalizationStrings.Loading))
                {
                    // With no selection the request is skipped, and the null response leads to the
                    // failure alert below.
                    response = SelectedLanguage == null ? null : await _languageSettingsService.SaveLanguageAsync((int) SelectedLanguage.ID);
                }

                if (response != null &&response.IsSuccess)
                {
                    // Runs only after the server accepted the new language, so units, picker data
                    // and tags are refetched before the local language switch.
                    using (DialogService.Loading(LocalizationStrings.Loading))
                    {
                        var unitsResponse = await _companyDataForPickersService.GetAllUnitsAsync();
                        // If the units call fails, the shared and cached units lists keep their
                        // previous contents.
                        if (unitsResponse != null && unitsResponse.IsSuccess && unitsResponse.Data != null)
                        {
                            // Units are sorted by name, and that same ordered list goes into
                            // ReportData's shared instance and into the local table.
                            var orderedUnits = unitsResponse?.Data
                                ?.OrderBy(i => i.Name)?.ToList();
                            ReportData.SharedInstance.UnitsList = orderedUnits;
                            DataAccess.Instance.DeleteTable<UnitsResponse>();
                            DataAccess.Instance.InsertItems(orderedUnits);
                        }

                        // Picker data and observation tags are fetched concurrently, and the
                        // loading dialog stays up until both finish.
                        await Task.WhenAll(_companyDataService.GetFillDataForPickersLocalizationDependingAsync(),
                            _companyDataService.GetObservationTagsAsync());
                    }
                    // SelectedLanguage cannot be null here, because a non-null response is only
                    // produced when a language was selected.
                    _settings.UsersLanguageCode = (int) SelectedLanguage.ID;
                    _localizationService.SetCurrentLanguage(_settings.UsersLanguageCode);
                    await Task.Delay(200);
                    await DialogService.AlertAsync(LocalizationStrings.SavedSuccesfylly,
                        LocalizationStrings.Success, LocalizationStrings.OK);
                }
                else
                {
                    // Shows the server's error message when there is one, and otherwise the
                    // generic Info text.
                    await DialogService.AlertAsync(response?.ErrorMessage??LocalizationStrings.Info,
                        LocalizationStrings.SomethingWentWrong, LocalizationStrings.OK);
                }
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse,
                    LocalizationStrings.Info, LocalizationStrings.OK);
            }
            
            // Every path reaches this line, so success, failure and the offline case all close the
            // page.
            await NavigationService.GoBackAsync();
        }
    }
}

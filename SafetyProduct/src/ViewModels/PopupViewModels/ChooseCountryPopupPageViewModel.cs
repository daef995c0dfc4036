/*
 * Shows a searchable list of countries and reports the chosen one both to the settings and to
 * whoever awaits SelectCountryTask. The constructor takes the country collection and gives each
 * country a command that routes its tap into the selection logic. It keeps an unfiltered copy,
 * preselects the country whose ISO name matches the stored one, then wires up the search. Changes
 * to SearchText go through an Rx pipeline that throttles them, filters the copy off the UI thread
 * and replaces Countries on the main thread. Closing cancels the task, while selecting completes
 * it with the country.
 */
using Prism.Mvvm;
using SafetyProduct.Contracts.Data;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    public class ChooseCountryPopupPageViewModel : BindableBase
    {
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Unfiltered copy that every search runs against, because Countries is replaced by each
        /// search result.
        /// </summary>
        private ObservableCollection<CountryModel> _allCountries;

        public ChooseCountryPopupPageViewModel(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
            LoadCountries();
            SubsribeOnSearch();
        }

        public TaskCompletionSource<CountryModel> SelectCountryTask { get; set; }

        private ObservableCollection<CountryModel> _countries;

        public ObservableCollection<CountryModel> Countries
        {
            get => _countries;
            set => SetProperty(ref _countries, value);
        }

        private string _searchText;

        public string SearchText
        {
            get => _searchText;
            // Null becomes empty, and an empty query matches every country because Contains("") is
            // true.
            set => SetProperty(ref _searchText, value ?? string.Empty);
        }

        private CountryModel _selectedCountry;

        public CountryModel SelectedCountry
        {
            get => _selectedCountry;
            set => SetProperty(ref _selectedCountry, value);
        }

        private ICommand _closeCommand;
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new Command(async () => await CloseCommandAsync()));

        private ICommand _tappedOnSelectedCountry;
        public ICommand TappedOnSelectedCountry => _tappedOnSelectedCountry ?? (_tappedOnSelectedCountry = new Command(async () => await TappedOnSelectedCountryAsync()));

        private async Task TappedOnSelectedCountryAsync()
        {
            await ProcessSelectedCountryAsync();
        }

        private async Task ProcessSelectedCountryAsync()
        {
            if (SelectedCountry != null)
            {
                _settingsManager.CompanyCountryIsoName = SelectedCountry.TwoLetterISORegionName;
            }
            else
            {
                // With nothing selected the stored ISO name falls back to "us", but the awaiting
                // task still receives null.
                _settingsManager.CompanyCountryIsoName = "us";
            }

            // The result is set before popping so the caller resumes with the selection, and
            // TrySetResult does not throw if the task is already finished.
            SelectCountryTask?.TrySetResult(SelectedCountry);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async Task SelectCountryCommandAsync(CountryModel selectedCountry)
        {
            SelectedCountry = selectedCountry;
            await ProcessSelectedCountryAsync();
        }

        private async Task CloseCommandAsync()
        {
            // The awaiting caller sees a cancelled task rather than a null country.
            SelectCountryTask?.SetCanceled();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private void LoadCountries()
        {
            Countries = CountriesHelper.GetInstance().CountriesCollection;
            // Each country's command sets SelectedCountry and then runs the same save-and-close
            // path as a tap.
            Countries.ForEach(country =>
                country.SelectCountryCommand = new Command<CountryModel>(async (selectedCountry) =>
                    await SelectCountryCommandAsync(selectedCountry)));
            // The copy is taken after the commands are attached, so filtered results keep them.
            _allCountries = new ObservableCollection<CountryModel>(Countries);
            // The exact, case-sensitive match leaves SelectedCountry null when the stored name
            // matches no country.
            SelectedCountry = _allCountries.FirstOrDefault(country =>
                country.TwoLetterISORegionName == _settingsManager.CompanyCountryIsoName);
        }

        public void SubsribeOnSearch()
        {
            // Typing "fra" quickly yields one search 450 ms after the last keystroke, and Switch
            // drops the result of any earlier query still running.
            Observable.FromEventPattern<PropertyChangedEventArgs>(this, nameof(PropertyChanged))
                .Where(x => x.EventArgs.PropertyName == nameof(SearchText))
                .Throttle(TimeSpan.FromMilliseconds(450))
                .Select(_ => SearchText)
                .Select(async (searchText) =>
                {
                    var query = searchText?.ToLowerInvariant();

                    return await Task
                        .Run(() => _allCountries.Where(e => (e.CountryName?.ToLowerInvariant().Contains(query) ?? false) || (e.CountryCode?.ToLowerInvariant().Contains(query) ?? false)))
                        .ConfigureAwait(false);
                })
                .Switch()
                .Subscribe(result => Device.BeginInvokeOnMainThread(() => Countries = new ObservableCollection<CountryModel>(result)));

            // _searchText starts as null, so setting it to empty raises PropertyChanged and
            // triggers an initial search that fills Countries with every country.
            SearchText = string.Empty;
        }
    }
}

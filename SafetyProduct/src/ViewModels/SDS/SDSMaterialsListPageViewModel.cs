/*
 * Drives a searchable, paged list of SDS materials with optional facility and location filters. On
 * navigation it loads the facilities, preselects the user's facility from settings, and then
 * fetches page one. Further pages come from the infinite-scroll collection's load-more callback,
 * which uses the current SearchText and filters. The page number, Total and the filter selections
 * are state shared by the first-page load and load-more, so load-more fetches nothing until a
 * first-page load has set Total. Clearing the search text resets both filters and, after
 * initialisation, reloads page one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.Remote.Services.SdsService;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.SDS;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace SafetyProduct.ViewModels.SDS
{
  public class SDSMaterialsListPageViewModel : NewBaseViewModel
  {
    private readonly IMaterialService _materialService;
    private readonly IKeyboardService _keyboardService;
    private readonly ITplPopupNavigation _popupService;
    private readonly ISettingsManager _settingsManager;
    /// <summary>
    /// Gathers every fetched page and is cleared on each first-page load; in this class it is only
    /// added to and cleared.
    /// </summary>
    private InfiniteScrollCollection<SDSMaterialModel> _allModelsList;
    private SdsFacilityFilterModel _selectedFacility;
    private FacilityLocationViewModel _selectedLocation;

    private List<SdsFacilityFilterModel> _facilities = new List<SdsFacilityFilterModel>();
    private List<FacilityLocationViewModel> _locations = new List<FacilityLocationViewModel>();
    /// <summary>
    /// Holds the next page to request: the first-page load resets it to 1, and each successful page
    /// increments it.
    /// </summary>
    private int _pageNumber = 1;
    /// <summary>
    /// Stays true until OnNavigatingTo has started the first load, so the SearchText setter does
    /// not start a load of its own during initialisation.
    /// </summary>
    private bool _isThisFirsInit = true;

    private string _searchText = string.Empty;
    private string _facilityText = LocalizationStrings.SelectFacility;
    private string _locationText = LocalizationStrings.SelectLocation;
    /// <summary>
    /// Total stays null until the first successful response, and while it is null load-more fetches
    /// nothing.
    /// </summary>
    private int? _total;
    private int? _totalDownloaded;
    private bool _isVisibleEmptyStateLabel = true;
    private InfiniteScrollCollection<SDSMaterialModel> _sdsModelsList = new InfiniteScrollCollection<SDSMaterialModel>();

    public SDSMaterialsListPageViewModel(
      INavigationService navigationService, 
      IMaterialService materialService, 
      IKeyboardService keyboardService,
      ITplPopupNavigation popupService,
      ISettingsManager settingsManager) :
      base(navigationService)
    {
      _materialService = materialService;
      _keyboardService = keyboardService;
      _popupService = popupService;
      _settingsManager = settingsManager;

      _allModelsList = new InfiniteScrollCollection<SDSMaterialModel>();

      SearchCommand = new Command(async () =>
      {
        await OnSearchCommandAsync();
      });

      GoToRequestNewSdsCommand = new Command(async () =>
      {
        await GoToRequestNewSdsCommandAsync();
      });

      TapOnFacilityCommand = new Command(async () =>
      {
        await TapOnFacilityCommandAsync();
      });

      TapOnLocationCommand = new Command(async () =>
      {
        await TapOnLocationCommandAsync();
      });
    }

    public string SearchText
    {
      get => _searchText;
      set
      {
        SetProperty(ref _searchText, value);
        // An empty or null search empties the list and drops both filters; once initialisation is
        // done it also reloads page one with no filters.
        if (value == string.Empty || value == null)
        {
          SdsModelsList.Clear();
          CleanFacilityLocationFilters();
          if (!_isThisFirsInit) LoadFirtsData();
          _keyboardService?.DismissKeyboard();
        }
      }
    }

    public int? Total
    {
      get => _total;
      set => SetProperty(ref _total, value);
    }

    public int? TotalDownloaded
    {
      get => _totalDownloaded;
      set => SetProperty(ref _totalDownloaded, value);
    }

    public string FacilityText
    {
      get => _facilityText;
      set => SetProperty(ref _facilityText, value);
    }

    public string LocationText
    {
      get => _locationText;
      set => SetProperty(ref _locationText, value);
    }

    public bool IsVisibleEmptyStateLabel
    {
      get => _isVisibleEmptyStateLabel;
      set => SetProperty(ref _isVisibleEmptyStateLabel, value);
    }

    public InfiniteScrollCollection<SDSMaterialModel> SdsModelsList
    {
      get => _sdsModelsList;
      set => SetProperty(ref _sdsModelsList, value);
    }

    public ICommand SearchCommand { get; }

    public ICommand GoToRequestNewSdsCommand { get; }

    public ICommand TapOnFacilityCommand { get; }
    
    public ICommand TapOnLocationCommand { get; }

    public override async void OnNavigatingTo(NavigationParameters parameters)
    {
      base.OnNavigatingTo(parameters);
      // Setting the empty text runs the setter's reset, but the first-init flag keeps that reset
      // from loading; the load follows after facilities are fetched, so a preselected user
      // facility applies to page one.
      SearchText = string.Empty;
      await SetUpFacilityAsync();
      LoadFirtsData();
      // LoadFirtsData is not awaited, so the flag is cleared while the first load may still be
      // running.
      _isThisFirsInit = false;
    }

    private async Task SetUpFacilityAsync()
    {
      using (DialogService.Loading(LocalizationStrings.Loading))
      {
        var response = await _materialService.GetSDSFacilitiesAsync();
        if (response != null && response.Data != null)
        {
          // Facilities are sorted by name for the picker. A UsersFacilityId of 0 or less, or one
          // that is not in the list, leaves no facility preselected, and a null response keeps the
          // earlier list.
          _facilities = response.Data.OrderBy(location => location.Name).ToList();
          if (_settingsManager.UsersFacilityId > 0)
          {
            var facilityById = _facilities.FirstOrDefault(facility => facility.Id == _settingsManager.UsersFacilityId);
            if (facilityById != null)
            {
              _selectedFacility = facilityById;
              FacilityText = _selectedFacility.Name;
            }
          }
        }
      }
    }

    private async Task TapOnLocationCommandAsync()
    {
      // The location picker needs a chosen facility; without one the tap does nothing.
      if (_selectedFacility != null)
      {
        _locations = _selectedFacility.FacilityLocations.OrderBy(location => location.Name).ToList();
        var pickerConfig = new PickerConfigurationModel<FacilityLocationViewModel>()
        {
          EnableSearch = true,
          Items = _locations,
          DisplayNameSelector = m => m.ToString()
        };

        var parameters = new NavigationParameters
                    {
                        { "FacilityLocationViewModel", pickerConfig }
                    };

        var selectedLocation = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<FacilityLocationViewModel>, FacilityLocationViewModel>(parameters);
        // A cancelled picker returns null, which keeps the previous location.
        _selectedLocation = selectedLocation ?? _selectedLocation;
        if (_selectedLocation != null)
        {
          LocationText = _selectedLocation.Name;
        }
        else
        {
          LocationText = LocalizationStrings.SelectLocation;
        }
      }
    }

    private void CleanFacilityLocationFilters()
    {
      _selectedFacility = null;
      _selectedLocation = null;
      FacilityText = LocalizationStrings.SelectFacility;
      LocationText = LocalizationStrings.SelectLocation;
    }

    private async Task TapOnFacilityCommandAsync()
    {
      // Both filters are cleared before the picker opens, so cancelling leaves neither a facility
      // nor a location, and the labels fall back to their prompts. Picking a facility does not
      // reload the list; the filters apply to the next search or load.
      CleanFacilityLocationFilters();
      var pickerConfig = new PickerConfigurationModel<SdsFacilityFilterModel>()
      {
        EnableSearch = true,
        Items = _facilities,
        DisplayNameSelector = m => m.ToString(),
        IsVisibleFilter = true,
      };

      var parameters = new NavigationParameters
                    {
                        { "SdsFacilityFilterModel", pickerConfig }
                    };

      var selectedFacility = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<SdsFacilityFilterModel>, SdsFacilityFilterModel>(parameters);
      _selectedFacility = selectedFacility ?? _selectedFacility;
      if (_selectedFacility != null) 
      {
        FacilityText = _selectedFacility.Name;
      }
      else
      {
        FacilityText = LocalizationStrings.SelectFacility;
      }
    }

    /// <summary>
    /// Callers cannot await this method; the loading dialog stays up until the whole first-page
    /// fetch ends, and only then is the keyboard dismissed.
    /// </summary>
    private async void LoadFirtsData()
    {
      using (DialogService.Loading(LocalizationStrings.Loading))
      {
        await InitDataAsync();
      }
      _keyboardService?.DismissKeyboard();
    }

    private async Task InitDataAsync()
    {
      // A new collection replaces the bound one on each initialisation, and its OnLoadMore fetches
      // the next page using the current SearchText and filters.
      SdsModelsList = new InfiniteScrollCollection<SDSMaterialModel>
      {
        OnLoadMore = async () =>
        {
          var sdsResultModels = new List<SDSMaterialModel>();
          // For example, with Total 45 and 20 items shown, page 2 is requested; once the count
          // reaches 45, or while Total is null, an empty list is returned.
          if (Total != null && SdsModelsList.Count < Total)
          {
            var response = await _materialService.GetSdsAsync(new SDSSearchModel()
            {
              Page = _pageNumber,
              SearchText = SearchText,
              FacilityId = _selectedFacility?.Id,
              FacilityLocationId = _selectedLocation?.Id
            });
            if (response != null && response.IsSuccess && response.Data != null)
            {
              sdsResultModels = response.Data.Results;
              Total = response.Data.Total;
              sdsResultModels.ForEach(
                sds => { sds.SelectOneSDSCommand = new Command<SDSMaterialModel>(async (oneSds) => { await SelectOneSdsCommandAsync(oneSds); }); });
              _allModelsList.AddRange(sdsResultModels);
              // These values count only this page; the CollectionChanged handler then sets
              // TotalDownloaded to the full count as the collection changes.
              IsVisibleEmptyStateLabel = sdsResultModels.Count <= 0;
              TotalDownloaded = sdsResultModels?.Count;
              _pageNumber++;
            }
          }

          // The returned list is what the collection appends, so an empty list adds nothing.
          return sdsResultModels;
        }
      };

      // Page one is fetched before the handler is attached, which is why the first-page load sets
      // TotalDownloaded itself.
      await LoadDataFirstInitDataAsync();
      // Removing the handler before adding it keeps exactly one subscription on this collection.
      SdsModelsList.CollectionChanged -= SdsModelsList_CollectionChanged;
      SdsModelsList.CollectionChanged += SdsModelsList_CollectionChanged;
    }

    private void SdsModelsList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      TotalDownloaded = SdsModelsList?.Count;
    }

    /// <summary>
    /// The search text comes in as a parameter, so LoadFirtsData fetches page one with no text,
    /// while OnSearchCommandAsync passes SearchText.
    /// </summary>
    private async Task LoadDataFirstInitDataAsync(string serarchText = null)
    {
      // Paging resets here, so the next load-more asks for page 2.
      _pageNumber = 1;
      var response = await _materialService.GetSdsAsync(new SDSSearchModel()
      {
        Page = _pageNumber,
        SearchText = serarchText,
        FacilityId = _selectedFacility?.Id,
        FacilityLocationId = _selectedLocation?.Id
      });
      if (response != null && response.IsSuccess && response.Data != null)
      {
        var sdsResultModels = response.Data.Results;
        Total = response.Data.Total;
        sdsResultModels.ForEach(sds => { sds.SelectOneSDSCommand = new Command<SDSMaterialModel>(async (oneSds) => { await SelectOneSdsCommandAsync(oneSds); }); });
        // Old results are cleared only after a successful response, so a failed request keeps the
        // previous list.
        _allModelsList.Clear();
        SdsModelsList.Clear();
        SdsModelsList.AddRange(sdsResultModels);
        _allModelsList.AddRange(sdsResultModels);
        IsVisibleEmptyStateLabel = sdsResultModels.Count() <= 0;
        TotalDownloaded = sdsResultModels?.Count;
        _pageNumber++;
      }
      else
      {
        // A null, failed or data-less response shows an alert and then leaves this page.
        await SdsServerErrorAlertAcync();
      }
    }

    public async Task OnSearchCommandAsync()
    {
      using (DialogService.Loading(LocalizationStrings.Loading))
      {
        await LoadDataFirstInitDataAsync(SearchText);
      }
    }

    private async Task GoToRequestNewSdsCommandAsync()
    {
      // The network is checked first; when offline, an alert is shown instead of navigating.
      if (WebServices.HasNetworkConnection())
      {
        await NavigationService.NavigateAsync<NewSDSRequestPageViewModel>();
      }
      else
      {
        await DialogService.AlertAsync(
          LocalizationStrings.NoInternet,
          LocalizationStrings.Info,
          LocalizationStrings.OK);
      }
    }

    private async Task SelectOneSdsCommandAsync(SDSMaterialModel model)
    {
      // A null model from the command is ignored.
      if (model != null)
      {
        var parameters = new NavigationParameters
                    {
                        { "SDSMaterialModel", model }
                    };
        await NavigationService.NavigateAsync<MaterialDetailPageViewModel>(parameters);
      }
    }

    private async Task SdsServerErrorAlertAcync()
    {
      await DialogService.AlertAsync(
        LocalizationStrings.SDSServerAlert,
        LocalizationStrings.SomethingWentWrong,
        LocalizationStrings.OK);

      // Runs only after the alert has been dismissed.
      await NavigationService.GoBackAsync();
    }
  }
}

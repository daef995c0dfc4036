/*
 * View model for a searchable checkbox list page. When navigated to, it receives a filter
 * definition and keeps its items as a master list. ApplyFilter rebuilds the shown Items from that
 * list by business unit and search text whenever either input changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Enums;
using SafetyProduct.Models.DomainModels.CertificationManagement;

namespace SafetyProduct.ViewModels.CertificationManagement
{
    public class MultySelectionCheckBoxListPageViewModel : NewBaseViewModel
    {
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Master list; Items holds the same CheckBoxItem instances, so a check made in a filtered
        /// view stays set on the item when the filter changes.
        /// </summary>
        private IList<CheckBoxItem> _allItems = new List<CheckBoxItem>();
        private ObservableCollection<CheckBoxItem> _items = new ObservableCollection<CheckBoxItem>();
        private string _title;
        private string _searchText;
        private bool _isVisibleBUFilter;
        private bool _isDisplayAll;

        public MultySelectionCheckBoxListPageViewModel(INavigationService navigationService, ISettingsManager settingsManager) : base(navigationService)
        {
            _settingsManager = settingsManager;
        }

        public ObservableCollection<CheckBoxItem> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        public bool IsVisibleBUFilter
        {
            get => _isVisibleBUFilter;
            private set => SetProperty(ref _isVisibleBUFilter, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value))
                {
                    ApplyFilter();
                }
            }
        }

        public bool IsDisplayAll
        {
            get => _isDisplayAll;
            set
            {
                if (SetProperty(ref _isDisplayAll, value))
                {
                    ApplyFilter();
                }
            }
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // A missing or null FilterSettings parameter leaves the page as it was.
            if (!parameters.TryGetValue("FilterSettings", out CredentialFilterItem filter) || filter == null)
            {
                return;
            }

            Title = filter.Title;
            // A null item list counts as empty.
            _allItems = filter.Items ?? new ObservableCollection<CheckBoxItem>();
            // Set before ApplyFilter, which reads it; the business-unit filter applies only to
            // Facility filters.
            IsVisibleBUFilter = filter.CredentialsFilter == CredentialsFilterType.Facility;
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            IEnumerable<CheckBoxItem> items = _allItems;
            // When the filter is visible and Display all is off, only items whose BusinessUnitId
            // equals the settings' current one remain; otherwise every item passes.
            if (IsVisibleBUFilter && !IsDisplayAll)
            {
                items = items.Where(item => item.BusinessUnitId == _settingsManager.BusinessUnitId);
            }

            // The name search runs after the unit filter and fills a new collection.
            Items = new ObservableCollection<CheckBoxItem>(items.WhereNameContains(SearchText, item => item.Name));
        }
    }
}

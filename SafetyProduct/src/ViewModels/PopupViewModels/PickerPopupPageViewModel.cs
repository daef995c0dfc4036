/*
 * Generic picker popup that takes its items and options from a configuration passed in navigation
 * parameters. Each value is wrapped in a PickerItem with a display name, so searching runs on
 * names while the result stays the original value. The list is rebuilt when the configuration
 * arrives, when the search text changes, or when the show-all switch changes. Choosing an entry
 * closes the popup and hands its value to the base class as the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    public class PickerPopupPageViewModel<TItem> : BaseResultPopupPageViewModel<TItem>
    {
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// An empty default configuration lets the bindings and ApplyFilter run before any
        /// configuration arrives.
        /// </summary>
        private PickerConfigurationModel<TItem> _configuration = new PickerConfigurationModel<TItem>();
        private List<PickerItem> _items = new List<PickerItem>();
        private string _searchText;
        private bool _isDisplayAll;
        private ICommand _itemSelectedCommand;

        public PickerPopupPageViewModel(ITplPopupNavigation popupNavigation, ISettingsManager settingsManager) : base(popupNavigation)
        {
            _settingsManager = settingsManager;
        }

        public List<PickerItem> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        public bool EnableSearch => _configuration.EnableSearch;

        public bool IsVisibleFilter => _configuration.IsVisibleFilter;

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

        public ICommand ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new Command<PickerItem>(item =>
        {
            if (item != null)
            {
                // A null selection is ignored and the popup stays open.
                DismissPopupWithResult(item.Value);
            }
        }));

        public override void OnNavigatingFrom(NavigationParameters parameters)
        {
            // The key is the simple type name of TItem, so a picker of EmployeeResponse looks for
            // "EmployeeResponse"; a missing or mismatched value keeps the previous configuration.
            if (parameters?[typeof(TItem).Name] is PickerConfigurationModel<TItem> configuration)
            {
                _configuration = configuration;
            }

            // Both properties are read through the configuration, so a new configuration only
            // reaches the bindings through these explicit notifications.
            RaisePropertyChanged(nameof(EnableSearch));
            RaisePropertyChanged(nameof(IsVisibleFilter));
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            IEnumerable<TItem> items = _configuration.Items ?? new List<TItem>();
            if (IsVisibleFilter && !IsDisplayAll)
            {
                // The business unit is read from settings each time the list is rebuilt; 0 leaves
                // every item in.
                items = items.InBusinessUnit(_settingsManager.BusinessUnitId);
            }

            // The name comes from DisplayNameSelector, or ToString when there is no selector or it
            // returns null; a null name never matches a non-blank search.
            Items = items.Select(item => new PickerItem(_configuration.DisplayNameSelector?.Invoke(item) ?? item?.ToString(), item))
                .WhereNameContains(SearchText, item => item.Name).ToList();
        }

        public class PickerItem
        {
            public PickerItem(string name, TItem value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; }

            public TItem Value { get; }
        }
    }
}

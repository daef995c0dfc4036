/*
 * Builds the item list for a selection popup, taking employees, contractors, stored templates or a
 * caller-supplied list depending on the list type. It drops items the caller has already added and
 * can put an extra "add new" entry at the top. The result is kept in a fixed full list, and Items
 * is rebuilt from it whenever the search text or the show-all switch changes. Choosing an item
 * closes the popup and sends the item through MessagingCenter under "ItemSelected", where the
 * opening page is expected to be subscribed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Mvvm;
using Rg.Plugins.Popup.Extensions;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.Response_Objects;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels
{
    public class DataListViewPageModel : BindableBase
    {
        private readonly INavigation _navigation;
        /// <summary>
        /// Full candidate list, fixed once the constructor finishes; Items is always a filtered
        /// copy of it and never the list itself.
        /// </summary>
        private readonly List<ResponseObject> _allItems;
        /// <summary>
        /// Falls back to 0 when no settings manager exists, and InBusinessUnit treats 0 as "no
        /// restriction", so every item stays visible.
        /// </summary>
        private readonly int _businessUnitId;
        private List<ResponseObject> _items;
        private string _searchText;
        private bool _isDisplayAll;
        private ICommand _itemSelectedCommand;

        public DataListViewPageModel(INavigation navigation, EListDataType listDataType, ContractorResponse addNewItem,
            bool isRestrictedDisabled, IEnumerable<ResponseObject> alreadyAddedItemsList, object parameter)
        {
            _navigation = navigation;
            _businessUnitId = App.SettingsManagerInstance?.BusinessUnitId ?? 0;

            IEnumerable<ResponseObject> source;
            switch (listDataType)
            {
                case EListDataType.Employees:
                    PageTitle = LocalizationStrings.SelectEmployee;
                    // With isRestrictedDisabled true, restricted employees are dropped; with
                    // false, every employee is kept.
                    source = (ReportData.SharedInstance.EmployeeList ?? new List<EmployeeResponse>())
                        .Where(e => !isRestrictedDisabled || !e.IsRestricted);
                    // Only the employee list turns on the business-unit filter, so for every other
                    // type ApplyFilter skips InBusinessUnit regardless of IsDisplayAll.
                    IsVisibleFilter = true;
                    break;
                case EListDataType.Contractors:
                    PageTitle = LocalizationStrings.SelectContractor;
                    source = ReportData.SharedInstance.ContractorList ?? new List<ContractorResponse>();
                    break;
                case EListDataType.ProjectTemplate: // stored by MultiAssetPageViewModel when it loads the projects
                    PageTitle = LocalizationStrings.PleaseSpecify;
                    source = DataAccess.Instance.GetItems<ProjectTemplateResponse>();
                    break;
                case EListDataType.AssetTemplate: // parameter: the project id
                    PageTitle = LocalizationStrings.PleaseSpecify;
                    // A parameter that is not an int becomes 0, which matches only templates whose
                    // ProjectId is 0.
                    source = DataAccess.Instance.GetItems<AssetTemplateResponse>().Where(a => a.ProjectId == (parameter as int? ?? 0));
                    break;
                case EListDataType.Tag:
                    PageTitle = LocalizationStrings.SelectTag;
                    // Here the parameter is the list itself; anything that is not a sequence of
                    // ResponseObject gives an empty list.
                    source = parameter as IEnumerable<ResponseObject> ?? Enumerable.Empty<ResponseObject>();
                    break;
                default:
                    PageTitle = LocalizationStrings.PleaseSpecify;
                    source = parameter as IEnumerable<ResponseObject> ?? Enumerable.Empty<ResponseObject>();
                    break;
            }

            // Materialised once so the duplicate check below, which scans it for every source
            // item, does not re-run a lazy sequence each time.
            var alreadyAdded = alreadyAddedItemsList?.ToList() ?? new List<ResponseObject>();
            _allItems = source.Where(item => !alreadyAdded.Any(added => IsSameItem(added, item))).ToList();
            if (addNewItem != null)
            {
                // Inserted after the duplicate removal, so the add-new entry can never be excluded
                // as already added, though search text can still hide it.
                _allItems.Insert(0, addNewItem);
            }

            // PageTitle and IsVisibleFilter must already be set here, because ApplyFilter reads
            // IsVisibleFilter.
            ApplyFilter();
        }

        public string PageTitle { get; }

        public bool IsVisibleFilter { get; }

        public List<ResponseObject> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // SetProperty returns true only when the value actually changed, so re-setting the
                // same text does not rebuild the list.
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

        public ICommand ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new Command<ResponseObject>(OnItemSelected));

        private void ApplyFilter()
        {
            // Example: employees, IsDisplayAll false, business unit 5 keeps employees in unit 5
            // plus items that do not implement IBusinessUnit; turning IsDisplayAll on shows all of
            // them.
            var items = IsVisibleFilter && !IsDisplayAll ? _allItems.InBusinessUnit(_businessUnitId) : _allItems;
            // Search matches the item's ToString text, case-insensitively, after trimming the
            // search text.
            Items = items.WhereNameContains(SearchText, item => item.ToString()).ToList();
        }

        /// <summary>
        /// Treats two items as the same when they are equal, when both are tags with the same Id,
        /// or when both have the same runtime type and the same non-zero ID; two untagged items
        /// with ID 0 only match through Equals.
        /// </summary>
        private static bool IsSameItem(ResponseObject first, ResponseObject second)
        {
            if (ReferenceEquals(first, second) || first.Equals(second))
            {
                return true;
            }

            if (first is TagModelResponseObject firstTag && second is TagModelResponseObject secondTag)
            {
                return firstTag.Id == secondTag.Id;
            }

            return first.GetType() == second.GetType() && first.ID != 0 && first.ID == second.ID;
        }

        private async void OnItemSelected(ResponseObject item)
        {
            if (item == null)
            {
                return;
            }

            await _navigation.PopPopupAsync();
            // The sender type is inferred as ResponseObject, so subscribers must subscribe with
            // ResponseObject to receive it; it is sent only after the popup has been popped.
            MessagingCenter.Send(item, "ItemSelected");
        }
    }
}

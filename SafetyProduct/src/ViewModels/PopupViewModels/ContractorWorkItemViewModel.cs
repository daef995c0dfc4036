/*
 * Edits one contractor work item in a popup and returns it as the popup result. OnNavigatingFrom
 * takes the item from the navigation parameters and maps its contractor and work-type ids to list
 * entries. A contractor name without an id is treated as a new contractor. Both lists begin with
 * an "Add new" placeholder, and selecting it flips the matching IsNew flag. Saving first checks
 * the numeric fields and then branches on whether the contractor placeholder is selected. It
 * copies contractor and work-type data into the item and dismisses with that item only when its
 * numeric values are valid; otherwise the user confirms closing without a result. Contractors are
 * picked on a separate list page that answers through MessagingCenter, while work types come from
 * a picker popup awaited for its result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Ioc;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    public class ContractorWorkItemViewModel : BaseResultPopupPageViewModel<AuditFormContractorWorkItem>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly ITplPopupNavigation _popupService;

        private ContractorResponse _selectedContractor;
        /// <summary>
        /// Placeholder entry; selections are compared with == against this instance to tell "add
        /// new" from a real contractor.
        /// </summary>
        private readonly ContractorResponse _addNewContractorFiller = new ContractorResponse() { Name = LocalizationStrings.AddNew };
        private bool _isNewContractorSelected;
        private WorkTypeRm _selectedWorkType;
        private readonly WorkTypeRm _addNewWorkTypeFiller = new WorkTypeRm() {Name = LocalizationStrings.AddNew };
        private bool _isNewWorkTypeSelected;
        private AuditFormContractorWorkItem _workItemModel;
        private ICommand _closeCommand;
        private ICommand _saveCommand;
        private ICommand _onSelectContractor;
        private ICommand _onSelectWorkType;
        private readonly List<ContractorResponse> _allContractorsList = ReportData.SharedInstance.ContractorList;
        private string _workTypeName = LocalizationStrings.SelectWorkType;
        private bool _isVisibleWorkType = true;
        private string _contractorsName = LocalizationStrings.SelectContractor;

        public AuditFormContractorWorkItem WorkItemModel
        {
            get => _workItemModel;
            set => SetProperty(ref _workItemModel, value);
        }

        public string WorkTypeName
        {
            get => _workTypeName;
            set => SetProperty(ref _workTypeName, value);
        }

        public bool IsVisibleWorkType
        {
            get => _isVisibleWorkType;
            set => SetProperty(ref _isVisibleWorkType, value);
        }

        public string ContractorsName
        {
            get => _contractorsName;
            set => SetProperty(ref _contractorsName, value);
        }

        public List<ContractorResponse> ContractorsList { get; set; }

        public bool IsNewContractorSelected
        {
            get => _isNewContractorSelected;
            set => SetProperty(ref _isNewContractorSelected, value);
        }

        public WorkTypeRm SelectedWorkType
        {
            get => _selectedWorkType;
            set
            {
                IsNewWorkTypeSelected = value == _addNewWorkTypeFiller;
                _selectedWorkType = value;
            }
        }

        /// <summary>
        /// The list is copied so that inserting the placeholder does not change the list held by
        /// ReportData.
        /// </summary>
        public List<WorkTypeRm> WorkTypeList { get; set; } = new List<WorkTypeRm>(ReportData.SharedInstance.WorkTypeList);

        public bool IsNewWorkTypeSelected
        {
            get => _isNewWorkTypeSelected;
            set => SetProperty(ref _isNewWorkTypeSelected, value);
        }

        public ContractorResponse SelectedContractor
        {
            get => _selectedContractor;
            set
            {
                // The flag is updated before the selection itself, so bindings see it as soon as
                // the new contractor raises its change.
                IsNewContractorSelected = value == _addNewContractorFiller;
                SetProperty(ref _selectedContractor, value);
            }
        }

        public ContractorResponse NewContractor { get; set; } = new ContractorResponse();

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new Command(async () => await OnClosePressedAsync()));
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SavePressedAsync()));
        public ICommand OnSelectContractor => _onSelectContractor ?? (_onSelectContractor = new Command(async () => await OnSelectContractorAsync()));
        public ICommand OnSelectWorkType => _onSelectWorkType ?? (_onSelectWorkType = new Command(async () => await OnSelectWorkTypeAsync()));

        public ContractorWorkItemViewModel(ITplPopupNavigation popupNavigation, IUserDialogs userDialogs) : base(popupNavigation)
        {
            if (_popupService == null)
            {
                // Popup navigation comes from the application's container and is used to open the
                // work-type picker.
                _popupService = ((App) Application.Current).Container.Resolve<ITplPopupNavigation>();
            }
             
            _userDialogs = userDialogs;
            // The contractors are copied and the placeholder is put at index 0, which keeps the
            // shared contractor list unchanged.
            var contractorsList = new List<ContractorResponse>(_allContractorsList);
            contractorsList.Insert(0, _addNewContractorFiller);
            ContractorsList = contractorsList;
            WorkTypeList.Insert(0,_addNewWorkTypeFiller);
        }

        public override void OnNavigatingFrom(Prism.Navigation.NavigationParameters parameters)
        {
            // extract data passed in navigation parameters
            WorkItemModel = (AuditFormContractorWorkItem)parameters[nameof(AuditFormContractorWorkItem)];
            // An item with a name but no id holds a contractor that is not in the list, so its
            // data is restored into NewContractor with the placeholder selected.
            if (WorkItemModel.ContractorId == null && WorkItemModel.ContractorName != null)
            {
                SelectedContractor = _addNewContractorFiller;
                NewContractor.Name = WorkItemModel.ContractorName;
                NewContractor.WorkTypeName = WorkItemModel.WorkTypeName;
            }
            else
            {
                // When no contractor matches the id, SelectedContractor stays null and the label
                // falls back to the default prompt.
                SelectedContractor = ContractorsList.FirstOrDefault(c => c.ID == WorkItemModel.ContractorId);
                ContractorsName = SelectedContractor?.Name ?? LocalizationStrings.SelectContractor;
            }

            // Work types are looked up by id; when none matches, SelectedWorkType is null and the
            // label shows the default prompt.
            SelectedWorkType = WorkTypeList.FirstOrDefault(w => w.ID == WorkItemModel?.WorkTypeId);
            WorkTypeName = SelectedWorkType?.Name ?? LocalizationStrings.SelectWorkType;
        }

        /// <summary>
        /// A bad percentage alerts and returns at once. A bad worker count alerts and marks the
        /// item invalid, but only when the value is non-null.
        /// </summary>
        private async Task<bool> IsValidUnits()
        {
            bool isValid = true;
            if (!WorkItemModel.IsValidDecimalValue && WorkItemModel.FinishedPercent != null)
            {
                if (WorkItemModel.FinishedPercent != null)
                {
                    await UserDialogs.Instance.AlertAsync(
                        string.Format(LocalizationStrings.MaxTextAlertDigit,
                            LocalizationStrings.PercentageFinished, 100),
                        LocalizationStrings.Warning, LocalizationStrings.OK);
                    return false;
                }
            }

            if (!WorkItemModel.IsValidIntValue)
            {
                if (WorkItemModel.WorkersNumber != null)
                {
                    if (WorkItemModel.WorkersNumber != null)
                        await UserDialogs.Instance.AlertAsync(
                            string.Format(LocalizationStrings.MaxTextAlertDigit,
                                LocalizationStrings.NumberOfWorkers, int.MaxValue),
                            LocalizationStrings.Warning, LocalizationStrings.OK);
                    isValid = false;
                }
            }

            return isValid;
        }

        private async Task SavePressedAsync()
        {
            var valid = await IsValidUnits();
            // When the units are invalid, only the alert is shown and the popup stays open.
            if(valid)
            {
                // The placeholder instance decides whether a new contractor is built or a listed
                // one is used.
                if (SelectedContractor == _addNewContractorFiller)
                {
                    await FinalizeNewContractor();
                }
                else
                {
                    await FinalizeExistingContractor();
                }
            }
        }

        private async Task OnClosePressedAsync()
        {
            DismissPopup();
        }

        private async Task OnSelectContractorAsync()
        {
            // The subscription is made after the list page is pushed, and its handler unsubscribes
            // after the first message. A later "ItemSelected" therefore does not change the
            // selection.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Contractors, _addNewContractorFiller), true);
            
            // pickup the response
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) =>
            {
                // A message that is not a ContractorResponse sets the selection to null and leaves
                // the label unchanged.
                SelectedContractor = obj as ContractorResponse;
                if (SelectedContractor != null)
                {
                    ContractorsName = SelectedContractor.Name;
                    // The work-type field is hidden when the placeholder is chosen, which is
                    // detected by comparing its localized name.
                    IsVisibleWorkType = ContractorsName != LocalizationStrings.AddNew;
                }

                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            });
        }

        private async Task OnSelectWorkTypeAsync()
        {
            PickerConfigurationModel<WorkTypeRm> configModel = new PickerConfigurationModel<WorkTypeRm>()
            {
                EnableSearch = true,
                Items = ReportData.SharedInstance.WorkTypeList,
                DisplayNameSelector = m => m.ToString()
            };

            var navigationParams = new Prism.Navigation.NavigationParameters
            {
                { "WorkTypeRm", configModel}
            };

            var result = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<WorkTypeRm>, WorkTypeRm>(navigationParams);
            // A null result, meaning nothing was picked, keeps the previous work type.
            SelectedWorkType = result != null ? result : SelectedWorkType;

            if (SelectedWorkType != null)
            {
                WorkTypeName = SelectedWorkType.Name;
            }
            else
            {
                WorkTypeName = LocalizationStrings.SelectWorkType;
            }
        }

        private async Task FinalizeWorkItem()
        {
            // This is the only path where the edited item is returned as the popup's result.
            if (IsWorkItemValid())
            {
                DismissPopupWithResult(WorkItemModel);
            }
            else
            {
                await ConfirmClose(LocalizationStrings.NotAllFieldsHaveValues);
            }
        }

        private async Task FinalizeExistingContractor()
        { 
            if (SelectedContractor != null)
            {
                // The contractor's own work type is copied into the item, and the separately
                // chosen SelectedWorkType is not used here.
                WorkItemModel.ContractorId = (int)SelectedContractor.ID;
                WorkItemModel.ContractorName = SelectedContractor.Name;
                WorkItemModel.WorkTypeName = SelectedContractor.WorkTypeName;
                WorkItemModel.WorkTypeId = _selectedContractor.WorkTypeId;
                await FinalizeWorkItem();
            }
            else
            {
                await ConfirmClose(LocalizationStrings.YouShouldPickContractor);
            }
        }
        private async Task FinalizeNewContractor()
        {
            if (IsNewContractorValid())
            {
                WorkItemModel.ContractorId = null;
                WorkItemModel.ContractorName = NewContractor.Name;
                // With the work-type placeholder chosen, the item keeps its current work-type
                // fields. IsNewContractorValid has already required a non-null SelectedWorkType.
                if (SelectedWorkType != _addNewWorkTypeFiller)
                {
                    WorkItemModel.WorkTypeName = SelectedWorkType.Name;
                    WorkItemModel.WorkTypeId = (int?)SelectedWorkType.ID;
                }
               
                await FinalizeWorkItem();
            }
            else
            {
                await ConfirmClose(LocalizationStrings.NewContractorConfirmCloseDataInvalid);
            }
        }

        private bool IsNewContractorValid()
        {
            // The new contractor needs a non-blank name and some work type, and the placeholder
            // counts as one.
            return !string.IsNullOrWhiteSpace(NewContractor.Name) && SelectedWorkType != null;
        }

        private bool IsWorkItemValid()
        {
            // The same flags are checked earlier by IsValidUnits, but that check lets a bad
            // percentage through when FinishedPercent is null, so the item can still fail here.
            return WorkItemModel.IsValidDecimalValue && WorkItemModel.IsValidIntValue;
        }

        private async Task ConfirmClose(string message)
        {
            // Confirming closes the popup without a result, while cancelling leaves it open for
            // further editing.
            if (await _userDialogs.ConfirmAsync(message, LocalizationStrings.Warning, LocalizationStrings.OK, LocalizationStrings.Cancel))
            {
                DismissPopup();
            }
        }
    }
}

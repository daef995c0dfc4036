/*
 * Represents one contractor work entry on an inspection form, bound to the UI through Prism's
 * BindableBase so that edits to name, work type and worker count raise change notifications. Each
 * item keeps its parent ContractorsViewModel. The edit command opens a ContractorWorkItemViewModel
 * popup and, when a result comes back, refreshes the item's slot in the parent's collection; the
 * delete command hands the item to the parent. Commands are created lazily and excluded from JSON.
 */
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SafetyProduct.ViewModels.Inspections.Contractors;
using SafetyProduct.ViewModels.PopupViewModels;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditFormContractorWorkItem : BindableBase
    {
        private readonly ITplPopupNavigation _tplPopupNavigation;

        private ContractorsViewModel _parentVM;

        private string _contractorName;

        private string _workTypeName;

        private int? _workersNumber;

        [JsonIgnore]
        private ICommand _openDetailedWorkItemPopupCommand;

        [JsonIgnore]
        private ICommand _deleteCommand;

        public bool IsValidDecimalValue { get; set; } = true;

        public bool IsValidIntValue { get; set; } = true;

        /// <summary>
        /// This is used on UI for validation, when user enters not decimal value
        /// </summary>
        public decimal? BindableFinishedPercent
        {
            get
            {
                return FinishedPercent;
            }
            set
            {
                FinishedPercent = value;
            }
        }

        public int Id { get; set; }

        public int FormQuestionId { get; set; }

        public int? ContractorId { get; set; }

        public string ContractorName
        {
            get => _contractorName;
            set => SetProperty(ref _contractorName, value);
        }

        public int? WorkTypeId { get; set; }

        public string WorkTypeName
        {
            get => _workTypeName;
            set => SetProperty(ref _workTypeName, value);
        }

        public int? WorkersNumber
        {
            get => _workersNumber;
            set => SetProperty(ref _workersNumber, value);
        }

        public decimal? FinishedPercent { get; set; }

        /// <summary>
        /// Created once on first read and then reused; the command parameter is the item to edit,
        /// which need not be this instance.
        /// </summary>
        [JsonIgnore]
        public ICommand OpenDetailedWorkItemPopupCommand =>
            _openDetailedWorkItemPopupCommand ??
            (_openDetailedWorkItemPopupCommand = new Command<AuditFormContractorWorkItem>(async obj => await OpenDetailedWorkItemPopupAsync(obj)));

        private async Task OpenDetailedWorkItemPopupAsync(AuditFormContractorWorkItem obj)
        {
            var parameters = new NavigationParameters();
            if (obj != null)
            {
                parameters.Add(nameof(AuditFormContractorWorkItem), obj);
                // Passes the item under the key AuditFormContractorWorkItem and waits for the
                // popup's result; a null result leaves the list unchanged.
                var resultModel = await this._tplPopupNavigation.GetPopupTaskForResult<ContractorWorkItemViewModel, AuditFormContractorWorkItem>(parameters);
                if(resultModel != null)
                {
                    // Removes the same object and reinserts it at its own index, which keeps the
                    // order while producing a remove and an insert for that slot; the item must
                    // already be in the collection.
                    var indexOfItem = _parentVM.AuditFormContractorWorkItemCollection.IndexOf(obj);
                    _parentVM.AuditFormContractorWorkItemCollection.RemoveAt(indexOfItem);
                    _parentVM.AuditFormContractorWorkItemCollection.Insert(indexOfItem, obj);
                }
            }
        }

        [JsonIgnore]
        public ICommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new Command<AuditFormContractorWorkItem>(async itemToDelete => await DeleteItemAsync(itemToDelete)));

        private async Task DeleteItemAsync(object itemToDelete)
        {
            // Parameters of any other type are ignored.
            if (itemToDelete is AuditFormContractorWorkItem)
            {
                await _parentVM.DeleteItemAsync(itemToDelete as AuditFormContractorWorkItem);
            }
        }

        public AuditFormContractorWorkItem(ContractorsViewModel parentVM)
        {
            _parentVM = parentVM;
            // Always true here because the readonly field starts null; the service comes from the
            // App's Prism container, so Application.Current must be the App.
            if (this._tplPopupNavigation == null)
            {
                this._tplPopupNavigation = (Application.Current as App).Container.Resolve<ITplPopupNavigation>();
            }
        }
    }
}

/*
 * Keeps the list of contractor work items for one audit question, together with a height value
 * that the list's size drives. At construction the list is either built by an adapter from the
 * question's stored items or started empty. It is then watched through CollectionChanged, so every
 * add or remove recomputes the height. New items come back from a popup opened through a popup
 * navigation service taken from the app's container, and the list is then handed to the parent
 * question view model. Deletion asks the user to confirm first, and on iOS both paths post a
 * "ChangedPersoneCollection" message.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.Inspections.Contractors
{
    public class ContractorsViewModel : BaseViewModel
    {
        /// <summary>
        /// Height given to each row, so three items give a ContractorsCollectionHeight of 3 * 138 =
        /// 414.
        /// </summary>
        private const int ONE_ROW_HEIGHT = 138;

        private readonly ITplPopupNavigation _tplPopupNavigation;

        private Legacy.Data.Audit.AuditQuestion _question;
        private AuditQuestionViewModel _parentVM;

        private int _contractorsCollectionHeight;
        public int ContractorsCollectionHeight
        {
            get => _contractorsCollectionHeight;
            set => SetProperty(ref _contractorsCollectionHeight, value);
        }

        private ObservableCollection<Legacy.Data.Audit.AuditFormContractorWorkItem> _auditFormContractorWorkItemCollection;
        public ObservableCollection<Legacy.Data.Audit.AuditFormContractorWorkItem> AuditFormContractorWorkItemCollection
        {
            get => _auditFormContractorWorkItemCollection;
            set => SetProperty(ref _auditFormContractorWorkItemCollection, value);
        }

        private ICommand _addNewTappedCommand;
        public ICommand AddNewTappedCommand =>
            _addNewTappedCommand ?? (_addNewTappedCommand = new Command(
                                    async () => await AddNewItemAsync()));

        public ContractorsViewModel(INavigation navigation, Legacy.Data.Audit.AuditQuestion question, AuditQuestionViewModel parentVM)
            : base(navigation)
        {
            // The readonly field has no initializer, so this check is always true here and the
            // service is always resolved. The resolve needs Application.Current to be App, because
            // the as-cast gives null otherwise.
            if (_tplPopupNavigation == null)
            {
                _tplPopupNavigation = (Application.Current as App).Container.Resolve<ITplPopupNavigation>();
            }

            this._question = question;
            this._parentVM = parentVM;

            // The adapter receives this view model along with the question's stored items and
            // returns the collection bound here.
            if (question.ContractorWorkItemsCollection != null)
            {
                AuditFormContractorWorkItemCollection = Legacy.Adapters.ContractorsworkItemAdapter.BackEndModelToContractorsCollectionVM
                                                    (this, question.ContractorWorkItemsCollection);
            }
            else
            {
                AuditFormContractorWorkItemCollection = new ObservableCollection<Legacy.Data.Audit.AuditFormContractorWorkItem>();
            }

            // Setting the property does not raise CollectionChanged, so the starting height has to
            // be computed here by hand.
            ContractorsCollectionHeight = AuditFormContractorWorkItemCollection.Count * ONE_ROW_HEIGHT;

            // The handler is attached only to the collection present now, so assigning a new
            // collection to the property later would stop the height from tracking it.
            AuditFormContractorWorkItemCollection.CollectionChanged += AuditFormContractorWorkItemCollection_CollectionChanged;
        }

        private void AuditFormContractorWorkItemCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ContractorsCollectionHeight = AuditFormContractorWorkItemCollection.Count * ONE_ROW_HEIGHT;
        }

        /// <summary>
        /// Does nothing unless the argument is a work item already in the list. On iOS the message
        /// is sent whether or not the user confirmed the removal, and a confirmed Remove updates
        /// the height through CollectionChanged.
        /// </summary>
        public async Task DeleteItemAsync(object itemToDelete)
        {
            var itemToDel = itemToDelete as Legacy.Data.Audit.AuditFormContractorWorkItem;
            if( itemToDel != null && AuditFormContractorWorkItemCollection != null && AuditFormContractorWorkItemCollection.Contains(itemToDel))
            {
                if (await ShowConfirmAsync(Resources.LocalizationStrings.DeleteQuestion, Resources.LocalizationStrings.Yes, Resources.LocalizationStrings.No))
                {
                    AuditFormContractorWorkItemCollection.Remove(itemToDel);
                }
                if(Device.RuntimePlatform == Device.iOS)
                {
                    MessagingCenter.Send<object>(true, "ChangedPersoneCollection");
                }
            }
        }

        private async Task AddNewItemAsync()
        {

            NavigationParameters navParam = new NavigationParameters();
            // The seed item passed to the popup is owned by this view model and carries the
            // question ID cast to int as its FormQuestionId.
            navParam.Add("AuditFormContractorWorkItem", new Legacy.Data.Audit.AuditFormContractorWorkItem(this) { FormQuestionId = (int)_question.ID });
            var posibleAddedContractorWorkItem = await _tplPopupNavigation.GetPopupTaskForResult<ContractorWorkItemViewModel, Legacy.Data.Audit.AuditFormContractorWorkItem> (navParam);
            // A null result from the popup is treated as nothing added, so the list, the parent
            // and the message are all left untouched.
            if (posibleAddedContractorWorkItem != null)
            {
                AuditFormContractorWorkItemCollection.Add(posibleAddedContractorWorkItem);
                // The parent receives the same collection instance, so later removals made here
                // also show through the parent's property.
                _parentVM.AuditFormContractorWorkItemCollection = AuditFormContractorWorkItemCollection;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    MessagingCenter.Send<object>(true, "ChangedPersoneCollection");
                }
            }
        }
    }
}

/*
 * Holds the editable list of employee rows for one audit question and keeps a pixel height for
 * that list in step with the row count. The constructor builds the rows from the question's
 * EmployeeLists through the adapter, or starts empty when there are none. It then subscribes to
 * CollectionChanged, so any add or remove recomputes the height at 61 per row. Adds come from the
 * add command and removes from DeleteItemAsync.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class MultyEmployeeViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed height per row; three rows give a list height of 3 × 61 = 183.
        /// </summary>
        private const int RowHeight = 61;
        private int _employeesCollectionHeight;
        private ICommand _addNewTappedCommand;

        public MultyEmployeeViewModel(INavigation navigation, AuditQuestion question, AuditQuestionViewModel parentViewModel) : base(navigation)
        {
            EmployeeCollection = question.EmployeeLists != null
                ? new ObservableCollection<MultyEmployeeListViewModel>(EmloyeeListAdapter.BackModelToEmployeeListVM(navigation, this, question.EmployeeLists))
                : new ObservableCollection<MultyEmployeeListViewModel>();
            // The handler is attached only after the initial fill, so the starting height is set
            // directly on the next line rather than through the handler.
            EmployeeCollection.CollectionChanged += OnEmployeeCollectionChanged;
            EmployeesCollectionHeight = EmployeeCollection.Count * RowHeight;
        }

        public ObservableCollection<MultyEmployeeListViewModel> EmployeeCollection { get; }

        public int EmployeesCollectionHeight
        {
            get => _employeesCollectionHeight;
            set => SetProperty(ref _employeesCollectionHeight, value);
        }

        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public ICommand AddNewTappedCommand => _addNewTappedCommand ?? (_addNewTappedCommand = new Command(AddNewItem));

        /// <summary>
        /// Only an item that is in the list is removed, and only after the user confirms; a null or
        /// unknown item returns without asking.
        /// </summary>
        public async Task DeleteItemAsync(MultyEmployeeListViewModel item)
        {
            if (item != null && EmployeeCollection.Contains(item)
                && await ShowConfirmAsync(LocalizationStrings.DeleteQuestion, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                EmployeeCollection.Remove(item);
            }
        }

        private void AddNewItem()
        {
            // The new row gets true as its third argument; the Add raises CollectionChanged, which
            // updates the height.
            EmployeeCollection.Add(new MultyEmployeeListViewModel(Navigation, this, true));
        }

        private void OnEmployeeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EmployeesCollectionHeight = EmployeeCollection.Count * RowHeight;
        }
    }
}

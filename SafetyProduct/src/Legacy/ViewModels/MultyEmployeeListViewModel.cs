/*
 * Backs one employee row. The row starts with a localized prompt shown in red, opens an
 * employee-list popup on command, and takes the first ItemSelected message as its choice. Once an
 * employee is set, the name turns blue. Delete hands the row to the parent view model, and a
 * static field records which row opened the popup most recently.
 */
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class MultyEmployeeListViewModel : BaseViewModel
    {
        private readonly MultyEmployeeViewModel _parentViewModel;
        private EmployeeResponse _selectedEmployee;
        private string _selectedEmployeeFullName;
        private Color _employeeColor;
        private ICommand _selectEmployeeCommand;
        private ICommand _deleteCommand;
        /// <summary>
        /// Shared by all rows, so only the row that opened the popup most recently applies a
        /// selection; stale handlers discard theirs.
        /// </summary>
        private static MultyEmployeeListViewModel _activeSelector;

        public MultyEmployeeListViewModel(INavigation navigation, MultyEmployeeViewModel parentViewModel, bool isNew) : base(navigation)
        {
            _parentViewModel = parentViewModel;
            SelectedEmployeeFullName = LocalizationStrings.SelectEmployee;
        }

        public int MainQuestionId { get; set; }

        public EmployeeResponse SelectedEmployee
        {
            get => _selectedEmployee;
            set => SetProperty(ref _selectedEmployee, value);
        }

        public string SelectedEmployeeFullName
        {
            get => _selectedEmployeeFullName;
            set
            {
                SetProperty(ref _selectedEmployeeFullName, value);
                EmployeeColor = SelectedEmployee != null ? App.LookupColor("BlueTextColor") : Color.Red;
            }
        }

        public Color EmployeeColor
        {
            get => _employeeColor;
            set => SetProperty(ref _employeeColor, value);
        }

        public ICommand SelectEmployeeCommand => _selectEmployeeCommand ?? (_selectEmployeeCommand = new Command(OpenEmployeeSelection));

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await _parentViewModel.DeleteItemAsync(this)));

        private async void OpenEmployeeSelection()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees, null, true), true);

            _activeSelector = this;
            // Unsubscribing first keeps repeated taps from stacking handlers.
            MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", obj =>
            {
                // The handler is one-shot: it removes itself before checking, so a stale row also
                // stops listening.
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (_activeSelector != this)
                    return;
                _activeSelector = null;
                if (obj is EmployeeResponse employee)
                {
                    // SelectedEmployee must be set before the name, because the name setter picks
                    // the color from it.
                    SelectedEmployee = employee;
                    SelectedEmployeeFullName = employee.FullName;
                }
            });
        }
    }
}
